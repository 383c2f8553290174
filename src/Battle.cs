using UnityEngine;

/// <summary>
/// The state of the "Battle" scene: sets GameScene up, starts it once the preloads are done, runs
/// it every frame, owns the battle HUD and goes back to the lobby with the result.
/// </summary>
public class Battle : GameState
{
    /// <summary>The scene that holds the Lobby state.</summary>
    public const string LobbySceneName = "Logo";

    public ContinuousKill ContinuousKill;
    public BattlePurchasePanel BattlePurchase;
    public BattlePurchasePanel BattlePurchaseCoin;
    public KXGiftPackagePanel GiftPackagePanel;
    public GameObject Shade;
    public EndlessSettlementUI Settlement;
    public EndlessBuyBuff BuyBuff;
    public SkillUseUi SkillUse;
    public GameObject ToastGo;
    public GameObject ReadyGo;
    public UILabel LevelInfo;
    public UILabel BuffInfo;
    public UILabel GlobalBuffInfo;

    private bool mLeaving;

    static string msLevelName;
    public static string LevelName { get { return msLevelName; } }

    public static void SetLevelName(string name)
    {
        msLevelName = name;
    }

    /// <summary>
    /// Battle data lives under StreamingAssets; the name is relative to it, as BinaryReadNWrite
    /// reads it, e.g. ("Scenes/Ep001", "a") → Scenes/Ep001.a.
    /// </summary>
    public static string MakeFileName(string name, string ext)
    {
        return name + "." + ext;
    }

    public override GameState.States GetStateEnum()
    {
        return GameState.States.Battle;
    }

    public override void Initialize()
    {
        GameScene.Singleton.mBattle = this;
        if (BGScroller.Singleton != null)
        {
            BGScroller.Singleton.Initialize();
        }
        GameScene.Singleton.OnGameInitialize();
        SetActive(Shade, false);
        SetActive(ReadyGo, false);
        if (BattlePurchase != null) SetActive(BattlePurchase.gameObject, false);
        if (BattlePurchaseCoin != null) SetActive(BattlePurchaseCoin.gameObject, false);
        if (Settlement != null) SetActive(Settlement.gameObject, false);
        if (BuyBuff != null) SetActive(BuyBuff.gameObject, false);
        if (SkillUse != null)
        {
            SetActive(SkillUse.SkillUseUI, false);
            SkillUse.OnClickSprint += UseStartSprint;
            SkillUse.OnExitSprint += OfferRelay;
            SkillUse.OnClickRelay += UseRelay;
            SkillUse.OnExitRelay += CloseSkillUse;
        }
    }

    /// <summary>Runs once GameScene.SignalCheck passed: the hero is created and the entrance starts.</summary>
    public override void PostInitialize()
    {
        GameScene.Singleton.OnGameStart();
    }

    public override bool DoGameUpdate()
    {
        AssetsManager.Singleton.UpdateTasks();
        GameScene.Singleton.OnGameUpdate();
        return true;
    }

    public override void Uninitialize()
    {
    }

    public override void PostUninitialize()
    {
    }

    public void ShowToast(string text)
    {
        GameObject go = Instantiate(ToastGo);
        if (go != null)
        {
            go.transform.parent = Game.NGUIRoot.transform;
            go.transform.localPosition = Vector3.zero;
            go.transform.localScale = Vector3.one;
            UIPanel up = go.GetComponent<UIPanel>();
            if (up != null)
            {
                up.depth = 99 + GameScene.Singleton.SceneToastNum;
            }
            Toast toast = go.GetComponent<Toast>();
            if (toast != null)
            {
                toast.ShowText(text);
            }
            go.SetActive(true);
            GameScene.Singleton.SceneToastNum++;
        }
    }

    /// <summary>
    /// A gift pack offered in battle, as the lobby offers one (Lobby.ShowGift): the battle pauses
    /// until the pack closes (KXGiftPackagePanel.GiftClose resumes it).
    /// </summary>
    public bool ShowGift(PopupConfig p)
    {
        if (p == null || KXTutorial.Singleton.HasEvent)
        {
            return false;
        }
        p.Filter();
        if (!p.Enabled)
        {
            return false;
        }
        GameScene.Singleton.SetGameTimeScale(0f);
        GiftPackagePanel.SetParams(p);
        GiftPackagePanel.GiftShow();
        return true;
    }

    public void ClearEnemyAllBullet()
    {
        GameScene.Singleton.ClearEnemyProjectiles();
    }

    /// <summary>Endless round summary; the battle pauses until it is tapped away.</summary>
    public void ShowGameSettlement()
    {
        BattleResultModel brm = GameData.Singleton.BattleResultModel;
        SetActive(Shade, true);
        GameScene.Singleton.SetGameTimeScale(0f);
        Settlement.gameObject.SetActive(true);
        Settlement.AddLine("回合", GameScene.Singleton.CurrentRound)
            .AddLine("得分", (int)(brm.RoundAircraftScore + brm.RoundBossScore + brm.RoundGemScore))
            .AddLine("击杀", brm.RoundKill)
            .AddLine("最大连击", brm.RoundMaxCombo);
    }

    public void ShowBuyBuffUI()
    {
        BuyBuff.gameObject.SetActive(true);
        BuyBuff.Initialize();
    }

    public void ShowLevelInfo(int level)
    {
        if (LevelInfo != null)
        {
            LevelInfo.text = "LV" + level;
        }
    }

    /// <summary>Ready-Go; in Endless the consumables are then offered.</summary>
    public void ShowReadyGo()
    {
        if (ReadyGo != null)
        {
            ReadyGo.SetActive(true);
            Invoke("HideReadyGo", 1.5f);
        }
        if (Game._GameMode == Game.GameMode.Endless && SkillUse != null)
        {
            if (GameData.Singleton.EiContainer.GameStartSprint.Num > 0)
            {
                SkillUse.SetAndShowSkillUi("开场冲锋");
            }
            else
            {
                OfferRelay();
            }
        }
    }

    void HideReadyGo()
    {
        ReadyGo.SetActive(false);
    }

    public void SetBuffInfo(string info, bool global)
    {
        UILabel label = global ? GlobalBuffInfo : BuffInfo;
        if (label != null)
        {
            label.text = info;
        }
    }

    void UseStartSprint()
    {
        EndlessItemContainer ei = GameData.Singleton.EiContainer;
        SuperMan sm = GameScene.Singleton.mSuperMan;
        if (sm != null && ei.GameStartSprint.Num > 0)
        {
            ei.GameStartSprint = new EndlessItem(ei.GameStartSprint.Num - 1, 0);
            ItemSkill_Sprint sprint = sm.GetAbility<ItemSkill_Sprint>();
            if (sprint == null)
            {
                sprint = new ItemSkill_Sprint(sm);
            }
            sprint.Cast();
        }
        OfferRelay();
    }

    void OfferRelay()
    {
        if (GameData.Singleton.EiContainer.AircraftRelay.Num > 0)
        {
            SkillUse.SetAndShowSkillUi("战机接力");
        }
        else
        {
            CloseSkillUse();
        }
    }

    void UseRelay()
    {
        EndlessItemContainer ei = GameData.Singleton.EiContainer;
        SuperMan sm = GameScene.Singleton.mSuperMan;
        if (sm != null && ei.AircraftRelay.Num > 0)
        {
            ei.AircraftRelay = new EndlessItem(ei.AircraftRelay.Num - 1, 0);
            new ItemSkill_DeathRelay(sm);
        }
        CloseSkillUse();
    }

    void CloseSkillUse()
    {
        SkillUse.SkillUseUI.SetActive(false);
    }

    /// <summary>
    /// Back to the lobby, which opens the panel of Lobby.UIID: the card flip after a story win, the
    /// chests after an endless run (both go back to the result), otherwise the result panel
    /// (GameData.BattleResultModel).
    /// </summary>
    public void ShowResult()
    {
        if (mLeaving)
        {
            return;
        }
        mLeaving = true;
        if (Game._GameMode == Game.GameMode.Endless)
        {
            Lobby.UIID = Lobby.ChEST_REWARD;
        }
        else if (Game._GameMode == Game.GameMode.Story
            && GameData.Singleton.BattleResultModel.BattleStatus == BattleResultModel.Status.Success)
        {
            Lobby.UIID = Lobby.ROUND_REWARD;
        }
        else
        {
            Lobby.UIID = Lobby.BATTLE_RESULT;
        }
        GameScene.Singleton.OnGameUninitialize();
        Game.Singleton.SwitchScene(LobbySceneName);
    }

    static void SetActive(GameObject go, bool on)
    {
        if (go != null)
        {
            go.SetActive(on);
        }
    }
}
