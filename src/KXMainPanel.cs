/*
 * Drives the lobby home screen: each time it is shown, it fills the hero's stats, experience bar,
 * skill, pet and VIP status, sets the back action, and may pop an opening gift. The extreme gift
 * entry depends on a countdown owned by Game. UIStart registers ExtremeTimeCallback, PanelShow
 * starts or stops the countdown, and the callback writes the time, or hides the entry when given
 * null. Buttons switch the lobby to the story, endless, boss, gift, draw and upgrade screens.
 * Story mode and the two extra modes are gated by tutorial events and open flags.
 */
using UnityEngine;
using System.Collections;
using LitJson;

/// <summary>
/// 2014年2月24日 15:26:24
/// </summary>
public class KXMainPanel : KXPanel
{
	public GameObject VipGroup;
	public UILabel VipLabel;
    public GameObject VipName;
    public UISprite SuperManSprite;
    public UISprite PetSprite;
    public TweenPosition OptionTp;
    public UISprite EndlessSprite;
    public UISprite BossSprite;
    public GameObject ExtremeGo;
	public UILabel ExtremeTime;
    
    public UISprite SmNameSprite;
    public UISprite VipMarkSprite;
    public UISprite SkillSprite;
    public UILabel SmLevel;
    public UILabel SmHp;
    public UILabel SmAttack;
    public UILabel SmDef;
    public UILabel PetName;
    public UILabel PetLevel;
    public UILabel SkillLevel;
    public UILabel SkillName;
    public UIProgressBar ExpProgressBar;


    /// <summary>
    /// Whether the option tray is open; Option flips it and tweens between vOFF (y 360) and vON (y
    /// 0).
    /// </summary>
    private bool optionState = false;
    private Vector2 vOFF = new Vector2(0 , 360);
    private Vector2 vON = new Vector2(0, 0);

    protected override void UIStart()
    {
        Game.Singleton.ExtremeTimeCallback = ExtremeTimeCallback;
    }
	
	/// <summary>
	/// Called by Game's countdown with the formatted time; a null time hides the entry instead.
	/// </summary>
	private void ExtremeTimeCallback(string time)
	{
        if (time != null)
        {
            ExtremeTime.text = time;
        }
        else 
        {
            SetGOActive(ExtremeGo, false);
        }
	}

    /// <summary>
    /// The purchase callback is set before the gift opens so a successful buy hides the entry;
    /// ExtremeConfigCallback then clears it on either result.
    /// </summary>
    public void PurchaseExtremeGift()
    {
        mLobby.GiftPackagePanel.PurchaseStateCallback = ExtremeConfigCallback;
        mLobby.ShowGift(GameData.Singleton.PopContainer.ExtremeConfigMain);
    }

    private void ExtremeConfigCallback(bool f)
    {
        if (f)
        {
            SetGOActive(ExtremeGo, false);
        }
        mLobby.GiftPackagePanel.PurchaseStateCallback = null;
    }

    public void HideExtremeGift()
    {
    	SetGOActive(ExtremeGo, false);
    }
	
    protected override void PanelShow()
    {
    	// The extreme gift shows only after tutorial event 430 and while IsByGangById is false for
    	// SpecialReward.GangMuscle; otherwise its countdown is stopped.
    	if (KXTutorial.Singleton.IsEventFinished(430) && !GameData.Singleton.GangContainer.IsByGangById((int)SpecialReward.GangMuscle))
        {
            Game.Singleton.StartCountDownExtremeTime();
            SetGOActive(ExtremeGo, true);
        }
        else 
        {
            Game.Singleton.StopCountDownExtremeTime();
            SetGOActive(ExtremeGo, false);
        }
        mLobby.BackId = Lobby.BACK_EXIT_GAME;//禁止返回
        HideUI(Lobby.TITLE);
        ShowUI(Lobby.PLAYER_PROPERTY);
        ShowUI(Lobby.MAIN_MENU);

        Gang gang = GameData.Singleton.CurrentGang;

        Game.Singleton.SetSpriteName(SmNameSprite, "charname_" + gang.SuperManId);
        Game.Singleton.SetSpriteName(SuperManSprite, ResourceNameUtil.BuildResourceName(gang.SuperManId, ResourceCatelog.SUPERMAN, ResourceDetail.FRONT));
        if (PlayerInfo.Singleton.IsVip())
        {
            VipMarkSprite.gameObject.SetActive(true);
        }
        SmLevel.text = gang.ArmorM.Level.ToString();

        SmHp.text = ((int)gang.FinalHp).ToString();
        SmAttack.text = ((int)gang.FinalAtk).ToString();
        SmDef.text = ((int)gang.FinalDef).ToString();


        // Rows of Base-ArmorUp.csv, indexed by the current armor level to get the requirement for
        // the next level.
        ArrayList list = CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Base-ArmorUp.csv"] as ArrayList;

        // Example: at level 3 with ExpLeft 150 and list[3].ExpRequired 600, the bar is 150 / 600 =
        // 0.25; float division keeps the fraction, and at max level the bar is empty.
        if (gang.ArmorM.Level < gang.ArmorM.MaxLevel)
        {
            ArmorUpgRequirement ar = list[gang.ArmorM.Level] as ArmorUpgRequirement;
            float total = ar.ExpRequired;
            float current = GameData.Singleton.CurrentGang.ExpLeft;
            ExpProgressBar.value = current / total;

        }
        else
        {
            ExpProgressBar.value = 0;
        }

        SkillName.text = gang.SkillM.Name;
        SkillLevel.text = "等级 " + gang.SkillM.Level.ToString();

        Game.Singleton.SetSpriteName(SkillSprite, ResourceNameUtil.BuildResourceName(gang.SkillId, ResourceDetail.ICON));
        // With a pet, its sprite, name and level show and the demo gets both ids; without one, pet
        // id 0 is passed and the pet widgets hide.
        if (GameData.Singleton.CurrentPetModel != null)
        {
            PetSprite.gameObject.SetActive(true);
            PetName.gameObject.SetActive(true);
            PetLevel.gameObject.SetActive(true);
            Game.Singleton.SetSpriteName(PetSprite, ResourceNameUtil.BuildResourceName(GameData.Singleton.CurrentPetModel.Id, ResourceCatelog.PET, ResourceDetail.FRONT));
            mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, gang.ArmorM.Id, GameData.Singleton.CurrentPetModel.Id);

            PetName.text = GameData.Singleton.CurrentPetModel.Name;
            PetLevel.text = "等级 " + GameData.Singleton.CurrentPetModel.Level.ToString();
        }
        else
        {
            PetSprite.gameObject.SetActive(false);
            mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, gang.ArmorM.Id, 0);
            PetName.gameObject.SetActive(false);
            PetLevel.gameObject.SetActive(false);
        }
        mLobby.HideCombatPower();

        RefreshVipInfo();
        
        mLobby.RefreshPlayerProperty();
        
        // Popup 1 opens only once tutorial event 430 is done and CheckPopup1 allows it;
        // IsFirstInMain is cleared before it opens.
        if (KXTutorial.Singleton.IsEventFinished(430) && GameData.Singleton.PopContainer.CheckPopup1())
        {
            GameData.Singleton.PopContainer.IsFirstInMain = false;
            mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(1));
        }

        RefreshMode();

    }

    public void RefreshVipInfo()
    {
        if (PlayerInfo.Singleton.IsVip())
        {
            SetGOActive(VipName, false);
            SetGOActive(VipLabel.gameObject, true);
            SetGOActive(VipMarkSprite.gameObject, true);
            // Shows the days left of the VIP period, with the number highlighted.
            VipLabel.text = "剩余 [ffff00]" + PlayerInfo.Singleton.VipDueDate + " [ffffff]天";
        }
        else
        {
            SetGOActive(VipName, true);
            SetGOActive(VipLabel.gameObject, false);
        }
    }

    public override string GetBackgroundSpriteName()
    {
        return "Background4";
    }

    public void Go2StoryMode()
    {
        Game._GameMode = Game.GameMode.Story;

        // Until tutorial event 180 is finished, story mode skips stage select and starts battle
        // Ep000 with a stage built here, calling OnGameUninitialize before the async switch to the
        // Battle scene.
        if (!KXTutorial.Singleton.IsEventFinished(180))
        {
            Lobby.LocationName = string.Empty;

            StageInfo stageInfo = new StageInfo();
            stageInfo.ChapterID = 0;
            stageInfo.StageBg = "Scene_OuterSpace";
            stageInfo.StageDiffLv = 1;
            stageInfo.SuggestCf = 325f;

            Battle.SetLevelName("Ep000");
            GameData.Singleton.CurrentStage = stageInfo;

            GameScene.Singleton.OnGameUninitialize();
            Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
        }
        else
        {
            SwitchUI(Lobby.STAGE_SELECT, true);
        }
    }
    /// <summary>
    /// 进入无尽异次元
    /// </summary>
    public void Go2EndlessMode()
    {
        // When the mode is open, the game mode is set even if event 430 is not done, but the
        // screen switches only after it. When it is closed, non-VIP players get gift 10 and a
        // toast, and VIP players get no response.
        if (PlayerInfo.Singleton.EndlessModeIsOpen)
        {
            Game._GameMode = Game.GameMode.Endless;
            //已完成第二次新手教程事件了，才能进入选择无尽异次元模式
            if (KXTutorial.Singleton.IsEventFinished(430))
            {
                SwitchUI(Lobby.ENDLESS_MODE);
            }
        }
        else
        {
            if (!PlayerInfo.Singleton.IsVip())
            {
                mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(10)); mLobby.ShowToast("开心战机4级或拥有其他战机就可以进入啦！");
            }
        }
    }

    /// <summary>
    /// 进入攻boss模式
    /// </summary>
    public void Go2BossMode()
    {
        // Same gating as Go2EndlessMode, using the boss mode flag and its own toast.
        if (PlayerInfo.Singleton.BossModeIsOpen)
        {
            Game._GameMode = Game.GameMode.BossMode;
            if (KXTutorial.Singleton.IsEventFinished(430))//已完成第二次新手教程事件了，才能进入攻boss模式
            {
                SwitchUI(Lobby.BOSS_MODE);
            }
        }
        else
        {
            if (!PlayerInfo.Singleton.IsVip())
            {
                mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(10)); mLobby.ShowToast("通关故事模式第一章节就可以进入啦！");
            }
        }
    }

    public void Go2GifiPackage()
    {
        SwitchUI(Lobby.GIFI_PACKAGE);
    }

    public void Go2LuckyDraw()
    {
        SwitchUI(Lobby.LUCKY_DRAW);
    }

    public void Go2UpgradeArmor()
    {
        SwitchUI(Lobby.ARMOR_UPGRADE);
    }

    public void Go2UpgradePet()
    {
        SwitchUI(Lobby.PET_UPGRADE);
    }

    public void ShowTestUpgrade()
    {
        SwitchUI(Lobby.TEST_UPGRADE);
    }

    /// <summary>
    /// Three cases: already VIP gives a toast; no enabled main VIP config gives a toast pointing to
    /// the shop; otherwise the VIP gift opens.
    /// </summary>
    public void ShowVip()
    {
        if (PlayerInfo.Singleton.IsVip())
        {
            ShowToast("[ffff00]你已经是月卡用户了");
        }
        else if (GameData.Singleton.PopContainer.MainVipConfig == null || !GameData.Singleton.PopContainer.MainVipConfig.Enabled)
        {
            ShowToast("你还不是月卡用户，请去商店购买月卡礼包。");
        }
        else
        {
            mLobby.ShowGift(GameData.Singleton.PopContainer.MainVipConfig);
        }

    }

    public void Option()
    {
        // The first call opens the tray: optionState becomes true and the tween runs from y 360 to
        // 0; the next call reverses it.
        optionState = !optionState;
        if (optionState)
        {
            OptionTp.from = vOFF;
            OptionTp.to = vON;
        }
        else 
        {
            OptionTp.from = vON;
            OptionTp.to = vOFF;
        }
        ResetTweenAnimAndPlay(OptionTp);
    }

    public void RefreshMode()
    {
    }
}
