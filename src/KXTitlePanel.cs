/// <summary>
/// @Description: 标题栏板
/// </summary>

using UnityEngine;

/// <summary>
/// Carries the settings for the title bar. text names the sprite shown as the title, while
/// backStatus and closeStatus switch the back and close buttons on or off. The constants are those
/// sprite names.
/// </summary>
public class Title
{
    public const string LOGIN = "title_LoginReward";
    public const string LUCKY_DRAW = "title_DrawTreasures";
    public const string LUCKY_DRAW_RESULT = "title_DTResult_";
    public const string CHAR_SELECT = "title_SelectChar";
    public const string UPGRADE = "title_Upgrade";
    public const string TASK = "title_TaskList";
    public const string STAGE_SELECT = "title_LevelMap";
    public const string RESULT = "title_GameResult";
    public const string RESULT_REWARD_CARD = "title_LVCReward";
    public const string RESULT_GET_ALL_REWARDS = "title_GetAllRewards";
    public const string PET_INFO = "title_PetsInfo";
    public const string ARMOR_INFO = "title_ArmorInfo";
    public const string SHOP = "title_Shop";

    public string text;
    public bool backStatus;
    public bool closeStatus;
    /// <summary>
    /// cs is optional and defaults to false, which hides the close button.
    /// </summary>
    public Title(bool bs, string text, bool cs = false)
    {
        backStatus = bs;
        this.text = text;
        closeStatus = cs;
    }
}

public class KXTitlePanel : KXPanel
{
    public GameObject BackBtnGo;
    public UISprite TextUISprite;
    public GameObject CloaseBtnGo;

    Title currentTitle;

    /// <summary>
    /// Only a Title parameter changes the bar. Any other value leaves the buttons and text as they
    /// were.
    /// </summary>
    protected override void PanelShow()
    {

        if (PanelParams != null)
        {
            Title t = PanelParams as Title;
            if (t != null)
            {
                currentTitle = t;
                SetGOActive(BackBtnGo, t.backStatus);
                SetGOActive(CloaseBtnGo, t.closeStatus);
                Game.Singleton.SetSpriteName(TextUISprite, t.text);
            }

        }
    }

    public void Back()
    {
        // Leaving the shop through this button first runs exitStore and resets the current panel
        // to Lobby. It then goes back like any other panel.
        if (Game.Singleton.CurrentPanelID == KXPanel.PanelID.Shop)
        {
            //退出商店前执行退店相关操作
            Game.Singleton.exitStore();
            Game.Singleton.CurrentPanelID = KXPanel.PanelID.Lobby;
        }
        mLobby.Back();
    }

    public void Close()
    {
        // The close button only forwards to the lobby.
        mLobby.Close();
    }
}
