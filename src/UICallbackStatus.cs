/// <summary>
/// What Lobby.UIInvoke does with a UIParams: switch to the panel, show or hide it as an overlay,
/// or run Back / Close.
/// </summary>
public enum UICallbackStatus
{
    SWITCH,
    SHOW,
    HIDE,
    BACK,
    CLOSE
}
