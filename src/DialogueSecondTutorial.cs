using UnityEngine;

/// <summary>
/// The dialog (or bubble) that tells the player a mode has opened. "Go" takes the player to the
/// lobby panel given by switchId (13 endless, 14 boss, 23 stage select) the way the mission "Go"
/// does, and closes the dialog. The bubble form points at highlightRect (x, y, width, height).
/// Showing it finishes the second tutorial (event 430), after which the modes can be entered.
/// </summary>
public class DialogueSecondTutorial : MonoBehaviour
{
    private const int SECOND_TUTORIAL_EVENT = 430;

    public UILabel TitleLabel;
    public UILabel TextLabel;
    [Tooltip("高亮框")]
    public UIWidget HighlightWidget;

    private GameObject mDialogueGo;
    private int mSwitchId;

    public void CreateDialogue(GameObject go, string title, string text, int switchId, Vector4 highlightRect, bool isBubble)
    {
        mDialogueGo = go;
        mSwitchId = switchId;
        go.transform.parent = Game.NGUICamera.transform.parent;
        go.transform.localPosition = Vector3.zero;
        go.transform.localScale = Vector3.one;
        TitleLabel.text = title;
        TextLabel.text = text;
        HighlightWidget.gameObject.SetActive(isBubble);
        if (isBubble)
        {
            HighlightWidget.transform.localPosition = new Vector3(highlightRect.x, highlightRect.y, 0);
            HighlightWidget.width = (int)highlightRect.z;
            HighlightWidget.height = (int)highlightRect.w;
        }
        go.SetActive(true);
        KXTutorial.Singleton.IsEventFinished(SECOND_TUTORIAL_EVENT, true);
    }

    public void Go()
    {
        Lobby lobby = GameScene.Singleton.mLobby;
        if (lobby != null)
        {
            lobby.MissionPanel.GetComponent<KXMissionPanel>().SwitchPanel(mSwitchId);
        }
        Close();
    }

    public void Close()
    {
        Destroy(mDialogueGo);
    }
}
