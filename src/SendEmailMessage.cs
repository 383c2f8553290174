using UnityEngine;

/// <summary>
/// The feedback form in the settings menu: the typed text is checked for emptiness and for
/// forbidden words, then sent as a feedback event to the analytics service.
/// </summary>
public class SendEmailMessage : MonoBehaviour
{
    [Tooltip("反馈内容")]
    public UILabel ContentLabel;
    public WordFilter Filter;

    /// <summary>
    /// Clears the form.
    /// </summary>
    public void InitUi()
    {
        ContentLabel.text = string.Empty;
    }

    public void Send()
    {
        Lobby lobby = GameScene.Singleton.mLobby;
        string content = ContentLabel.text;
        string filtered;
        if (StringUtil.IsNull(content) || content.Trim().Length == 0)
        {
            lobby.ShowToast(ToastTextUtil.TOAST_SENDEMAIL_CANT_NULL);
        }
        else if (Filter != null && Filter.filter(content, out filtered))
        {
            lobby.ShowToast(ToastTextUtil.TOAST_SENDEMAIL_CONTENT_ERROR);
        }
        else
        {
            DCEvent.onEvent("反馈意见:" + content);
            lobby.ShowToast(ToastTextUtil.TOAST_SENDEMAIL_SUCESS);
            InitUi();
        }
    }
}
