/*
 * Hosts four mission contents as tabs, shows each tab's badge from the mission container's flags,
 * and routes a mission's Go button to the matching lobby screen. UIStart looks up the tab sprites
 * and hands itself to every content. PanelShow and UpdateList refresh the badges and rebind every
 * content's rows. The contents call back into UpdateNotification, SwitchPanel and ShowToast.
 */
using UnityEngine;

public class KXMissionPanel : KXPanel
{
	public KXMissionContent MainMC;
	public KXMissionContent DailyMC;
	public KXMissionContent AchieveMC;
	public KXMissionContent EventMC;

	public GameObject MainGO;
	public GameObject DailyGO;
	public GameObject AchieveGO;
	public GameObject EventGO;

    UISprite MainNotification;
    UISprite DailyNotification;
    UISprite AchieveNotification;
    UISprite EventNotification;

    UISprite DailyUISprite;
    UISprite EventUISprite;
    
    UIToggle DailyToggle;
    UIToggle EventToggle;        

	protected override void UIStart()
	{
        // Each tab object holds a child named "Notification"; the Daily and Event tabs also hold a
        // "Select" sprite and a UIToggle, which the event lock below uses.
        if (MainGO != null)
        {
            MainNotification = MainGO.transform.FindChild("Notification").GetComponent<UISprite>();
        }
        if (DailyGO != null)
        {
            DailyNotification = DailyGO.transform.FindChild("Notification").GetComponent<UISprite>();
            DailyUISprite = DailyGO.transform.FindChild("Select").GetComponent<UISprite>();
            DailyToggle = DailyGO.GetComponent<UIToggle>();
        }
        if (AchieveGO != null)
        {
            AchieveNotification = AchieveGO.transform.FindChild("Notification").GetComponent<UISprite>();
        }
        if (EventGO != null)
        {
            EventNotification = EventGO.transform.FindChild("Notification").GetComponent<UISprite>();
            EventUISprite = EventGO.transform.FindChild("Select").GetComponent<UISprite>();
            EventToggle = EventGO.GetComponent<UIToggle>();
        }

        MainMC.SetMissionPanel(this);
        DailyMC.SetMissionPanel(this);
        AchieveMC.SetMissionPanel(this);
        EventMC.SetMissionPanel(this);

        // Outside the event mission time, the event tab gets its locked sprite and its toggle is
        // disabled, so the tab cannot be selected.
        if (!GameData.Singleton.MissionContainer.CheckEventMissionTime())
        {
			Game.Singleton.SetSpriteName(EventUISprite, "tag_Task-Event_locked");
			EventToggle.enabled = false;
		}
	}

	protected override void PanelShow()
	{
		mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.Null);
        mLobby.BackId = Lobby.MAIN;
        ShowUI(Lobby.TITLE, new Title(true, Title.TASK));
        ShowUI(Lobby.PLAYER_PROPERTY);
        HideUI(Lobby.MAIN_MENU);

        UpdateNotification();

        MainMC.UpdateData();
        DailyMC.UpdateData();
        AchieveMC.UpdateData();
        EventMC.UpdateData();
	}

    /// <summary>
    /// Same refresh as PanelShow, without changing the lobby title, menus or back target.
    /// </summary>
    public void UpdateList()
    {
        UpdateNotification();

        MainMC.UpdateData();
        DailyMC.UpdateData();
        AchieveMC.UpdateData();
        EventMC.UpdateData();
    }

    public void UpdateNotification()
    {
        MainNotification.gameObject.SetActive(GameData.Singleton.MissionContainer.MainNotification);
        DailyNotification.gameObject.SetActive(GameData.Singleton.MissionContainer.DailyNotification);
        AchieveNotification.gameObject.SetActive(GameData.Singleton.MissionContainer.AchieveNotification);
        EventNotification.gameObject.SetActive(GameData.Singleton.MissionContainer.EventNotification);

        // Without server time, the daily and event badges are hidden whatever the container flags
        // say.
        if (GameData.Singleton.STime == null)
        {
            SetGOActive(DailyNotification.gameObject, false);
            SetGOActive(EventNotification.gameObject, false);
        }
        

        if (mLobby != null)
        {
            mLobby.RefreshPlayerProperty();
        }
    }

    /// <summary>
    /// Ids for story, boss and endless mode are entered through the main panel's Go2 methods
    /// instead of a plain UI switch; any other id is passed to SwitchUI as a lobby UI id.
    /// </summary>
    public void SwitchPanel(int id)
    {
        if (id == Lobby.STAGE_SELECT)
        {
            mLobby.MainPanel.GetComponent<KXMainPanel>().Go2StoryMode();
        }
        else if (id == Lobby.BOSS_MODE)
        {
            mLobby.MainPanel.GetComponent<KXMainPanel>().Go2BossMode();
        }
        else if (id == Lobby.ENDLESS_MODE)
        {
            mLobby.MainPanel.GetComponent<KXMainPanel>().Go2EndlessMode();
        }
        else
        {
            SwitchUI(id);
        }

    }
}
