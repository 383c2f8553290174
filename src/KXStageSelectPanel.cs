/// <summary>
/// @Description: 选择关卡面板
/// </summary>

using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Stage map with three difficulty tabs. Each tab has its own scroll view. Normal opens only once
/// Easy passes ReachedOpenStageAndStars, and Hard only once Normal does.
/// </summary>
public class KXStageSelectPanel : KXPanel
{
    public GameObject[] StageGos;
    public GameObject SelectEasyGo;
    public GameObject SelectNormalGo;
    public GameObject SelectHardGo;

    /// <summary>
    /// Filled in UIStart in EASY, NORAML, HARD order, so those constants index it. Every
    /// per-difficulty array (StageGos, mScrollViews, StageSprites and both sprite-name arrays) must
    /// follow the same order.
    /// </summary>
    List<GameObject> SelectGoList = new List<GameObject>();

    public const int EASY = 0;
    public const int NORAML = 1;
    public const int HARD = 2;

    public GameObject LuckyGiftGo;

    public UIScrollView[] mScrollViews;
    public UISprite[] StageSprites;

    KXStageItem mKXStageItem;

    /// <summary>
    /// Per difficulty index, an unselected tab gets the plain name and the selected tab gets the
    /// "_selected" name.
    /// </summary>
    string[] normalSpriteNames = new string[] { "Diff_Normal_", "Diff_Elite_", "Diff_Master_" };
    string[] selectSpriteNames = new string[] { "Diff_Normal_selected", "Diff_Elite_selected", "Diff_Master_selected" };

    /// <summary>
    /// Each tab click stores the difficulty in GameData, which UIStart reads the next time the
    /// panel is built. It then refreshes the tab highlight and which stage map is on screen.
    /// </summary>
    public void EasyClick()
    {
        GameData.Singleton.StageIndex = EASY;
        SetStageBtnState();
        SetStageSpriteState();
    }

    public void NormalClick()
    {
        GameData.Singleton.StageIndex = NORAML;
        SetStageBtnState();
        SetStageSpriteState();
    }

    public void HardClick()
    {
        GameData.Singleton.StageIndex = HARD;
        SetStageBtnState();
        SetStageSpriteState();
    }

    void SetStageBtnState()
    {
        // Deactivates all three markers, then reactivates only the one for the current StageIndex.
        // SelectGoList must already be filled when this runs.
        for (int i = 0; i < SelectGoList.Count; i++)
        {
            SelectGoList[i].SetActive(false);
        }
        SelectGoList[GameData.Singleton.StageIndex].SetActive(true);
    }

    void SetStageSpriteState()
    {
        for (int i = 0, iMax = StageSprites.Length; i < iMax; i++)
        {
            if (i == GameData.Singleton.StageIndex)
            {
                Game.Singleton.SetSpriteName(StageSprites[i], selectSpriteNames[i]);
                // Maps are not deactivated but moved on or off screen by ShowGameObject and
                // HideGameObject, so their built stages stay active.
                ShowGameObject(StageGos[i]);
            }
            else
            {
                Game.Singleton.SetSpriteName(StageSprites[i], normalSpriteNames[i]);
                HideGameObject(StageGos[i]);
            }
        }
    }

    protected override void UIStart()
    {
        SelectGoList.Add(SelectEasyGo);
        SelectGoList.Add(SelectNormalGo);
        SelectGoList.Add(SelectHardGo);
        SetStageBtnState();
        SetStageSpriteState();
        BuildStages();
        // show or hide normalMode and hardmode according to the progress of the previous mode
        StageSprites[NORAML].gameObject.SetActive(GameData.Singleton.EastStageContainer.ReachedOpenStageAndStars());
        StageSprites[HARD].gameObject.SetActive(GameData.Singleton.NormalStageContainer.ReachedOpenStageAndStars());
    }

    protected override void PanelShow()
    {
        //检查体力精力
        mLobby.RefreshPlayerProperty();
        mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel);
        mLobby.BackId = Lobby.MAIN;
        ShowUI((int)KXUIStruct.BOTTOM, null);
        HideUI((int)KXUIStruct.TOP, null);
        ShowUI((int)KXUIStruct.MIDDLE, new Title(true, Title.STAGE_SELECT, false));

        // The lucky gift button shows only after tutorial event 430 is finished and while goods_12
        // can still be bought.
        bool luckyGoodsShow = false;

        if (KXTutorial.Singleton.IsEventFinished(430))
        {
            if (PanelParams != null)
            {
                // PanelParams, when given, must be a bool. True allows the popup-5 offer if its
                // own check also passes.
                bool allowPopup = (bool)PanelParams;
                if (GameData.Singleton.PopContainer.CheckPopup5() && allowPopup)
                {
                    mLobby.GiftPackagePanel.PurchaseStateCallback = LuckyConfigCallback;
                    mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(5));
                }
            }
            BigGiftBag luckyGift = BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_12);
            if (luckyGift != null && luckyGift.CanBuyCount != 0)
            {
                luckyGoodsShow = true;
            }
        }

        SetGOActive(LuckyGiftGo, luckyGoodsShow);

        // Runs on every show, so once a mode is unlocked its mission open action is called each
        // time the panel appears.
        JudgeNormalAndHardMode();
    }

    public void RefreshLuckGift()
    {
        BigGiftBag luckyGift = BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_12);
        if (luckyGift != null && luckyGift.CanBuyCount != 0)
        {
            SetGOActive(LuckyGiftGo, true);
        }
        else
        {
            SetGOActive(LuckyGiftGo, false);
        }
    }

    public void PurchaseLuckyGift()
    {
        mLobby.GiftPackagePanel.PurchaseStateCallback = LuckyConfigCallback;
        mLobby.ShowGift(GameData.Singleton.PopContainer.LuckyConfig);
    }

    /// <summary>
    /// The gift panel's result is ignored. The button is refreshed from goods_12's buy count either
    /// way, then the shared callback is cleared.
    /// </summary>
    void LuckyConfigCallback(bool f)
    {
        RefreshLuckGift();
        mLobby.GiftPackagePanel.PurchaseStateCallback = null;
    }

    public override string GetBackgroundSpriteName()
    {
        return "BG_LevelScreen";
    }

    private void BuildStages()
    {
        // Nothing is built until GameData has loaded. The Normal and Hard maps are filled only
        // once the previous difficulty is passed, matching the tab visibility set in UIStart.
        if (GameData.Singleton.IsLoad)
        {
            StartCoroutine(CreateStageByCsvData(GameData.Singleton.EastStageContainer, mScrollViews[EASY]));
            if (GameData.Singleton.EastStageContainer.ReachedOpenStageAndStars())
            {
                StartCoroutine(CreateStageByCsvData(GameData.Singleton.NormalStageContainer, mScrollViews[NORAML]));
            }
            if (GameData.Singleton.NormalStageContainer.ReachedOpenStageAndStars())
            {
                StartCoroutine(CreateStageByCsvData(GameData.Singleton.HardStageContainer, mScrollViews[HARD]));
            }
        }
    }

    private void JudgeNormalAndHardMode()
    {
        if (GameData.Singleton.EastStageContainer.ReachedOpenStageAndStars())
        {
            GameData.Singleton.MissionContainer.NormalModeOpenAction();
        }
        if (GameData.Singleton.NormalStageContainer.ReachedOpenStageAndStars())
        {
            GameData.Singleton.MissionContainer.HardModeOpenAction();
        }
    }

    private IEnumerator CreateStageByCsvData(StageContainer stageContainer, UIScrollView ScrollView)
    {
        // Places one stage prefab for each StageInfo inside the scroll view and links each to the
        // previous stage with dots. The whole body runs during StartCoroutine up to the final
        // yield, so everything is built in the calling frame.
        int count = stageContainer.StageList.Count;
        Vector3 lastIndexV3 = Vector3.one;
        for (int i = 0; i < count; i++)
        {
            StageInfo stageInfo = stageContainer.StageList[i] as StageInfo;
            GameObject stageGo = BuildUIPrefab(KXItemUIStruct.PREFAB_UI_ITEM_STAGE);
            // The position comes from the stage data, not from the loop index.
            Vector3 stagePosition = new Vector3(stageInfo.PosX, stageInfo.PosY);
            KXUI.AddChild(ScrollView.gameObject, stageGo);
            stageGo.transform.localPosition = stagePosition;
            KXStageItem stageItem = stageGo.GetComponent<KXStageItem>();
            //关卡点击事件
            stageItem.SetStageInfo(stageInfo, stageContainer.MaxStage);
            stageItem.setOnClickListener(Fight);
            Vector3 itemPosition = stageGo.transform.localPosition;
            if (i > 0)
            {
                // The gap is measured from the previous stage's position, so the dots go on the
                // segment leading to this stage.
                BuildYellowPoint(itemPosition - lastIndexV3, lastIndexV3, ScrollView);
            }
            lastIndexV3 = itemPosition;
        }
        // The map scrolls to the current stage when one is set, otherwise to the container's
        // MaxStage. An index of 5 or less leaves the scroll position untouched.
        int locationStageIndex = stageContainer.MaxStage;
        float offsetY = 0;
        if (GameData.Singleton.CurrentStage != null)
        {
            locationStageIndex = GameData.Singleton.CurrentStage.StageID;
        }

        StageInfo lastStage = stageContainer.StageList[count - 1] as StageInfo;

        if (locationStageIndex > 5)
        {
            StageInfo lastActiveStage = null;
            // Within 3 of the last StageID, the last stage is used as the target instead.
            if (locationStageIndex < lastStage.StageID - 3)
            {
                lastActiveStage = stageContainer.StageList[locationStageIndex] as StageInfo;
            }
            else
            {
                lastActiveStage = lastStage;
            }
            StageInfo firstStage = stageContainer.StageList[0] as StageInfo;
            float y = lastActiveStage.PosY - firstStage.PosY;
            // Example: first PosY 0, last PosY 2000 and target PosY 500 give 1 - 500/2000 = 0.75
            // as the vertical drag amount. The clamp keeps the value between 0 and 1.
            offsetY = Mathf.Clamp(1.0f - y / (lastStage.PosY - firstStage.PosY), 0, 1);
            ScrollView.SetDragAmount(0, offsetY, false);
        }

        yield return 0;
    }

    private void BuildYellowPoint(Vector3 gapV3, Vector3 baseV3, UIScrollView ScrollView)
    {
        // Three dots go on each segment, at 3/8, 4/8 and 5/8 of the way. From (0,0) to (80,160)
        // they land at (30,60), (40,80) and (50,100).
        for (int j = 3; j <= 5; j++)
        {
            GameObject obj = KXUI.BuildAndAddChild(ScrollView.gameObject, KXItemUIStruct.PREFAB_UI_ITEM_STAGE_POINT);
            obj.transform.localPosition = baseV3 + new Vector3(gapV3.x * j / 8, gapV3.y * j / 8);
        }
    }

    private void Fight(KXStageItem si)
    {
        // The level name is set when the detail dialog opens and cleared again on DISMISS.
        Battle.SetLevelName("Ep" + si.stageString);
        mLobby.ShowDialog(KXDialog.Style.LEVEL_DETAIL, si, delegate(KXDialog.State s, object d)
        {
            KXDialog kxdialog = (KXDialog)d;
            KXStageItem ksi = (KXStageItem)kxdialog.Params;
            // Kept in a field so GiftPurchaseCallback can open the suggestion dialog for this
            // stage after the gift panel reports back.
            mKXStageItem = ksi;
            if (s == KXDialog.State.REFRESH_UI)
            {
                // REFRESH_UI fills the detail view with the stage, the current combat power and
                // the equipped pet's skill text. A fixed message is used when there is no pet or
                // the pet has no skill.
                KXDialogItemLevelDetail kxdldi = kxdialog.CurrentChild.GetComponent<KXDialogItemLevelDetail>();
                if (kxdldi != null)
                {
                    string activeSkill = null;
                    if (GameData.Singleton.CurrentPetModel == null)
                    {
                        activeSkill = "未装备宠物";
                    }
                    else
                    {
                        activeSkill = GameData.Singleton.CurrentPetModel.GetSkillDesc();
                        if (string.IsNullOrEmpty(activeSkill))
                        {
                            activeSkill = "当前宠物没有技能";
                        }
                    }
                    kxdldi.SetStage(ksi.StageInfo, GetCombatPower(), activeSkill);
                }
            }
            else if (s == KXDialog.State.DISMISS)
            {
                Battle.SetLevelName(null);
                mKXStageItem = null;
            }
            else if (s == KXDialog.State.CLICK_BTN)
            {
                // Stage type 0, with the StageID as its name, is passed to toLevel before any
                // stamina or power check.
                Game.Singleton.CurrentStageName = ksi.StageInfo.StageID.ToString();
                Game.Singleton.CurrentStageType = 0;
                Game.Singleton.toLevel(Game.Singleton.CurrentStageType, Game.Singleton.CurrentStageName);
                // Too little stamina opens the stamina purchase dialog instead of starting the
                // fight.
                if (PlayerInfo.Singleton.CurStamina < ksi.StageInfo.RequiredStamina)
                {
                    mLobby.ShowPurchaseStaminaDialog();
                }
                else
                {
                    mLobby.RefreshPlayerProperty();
                    // When combat power is below the stage's suggestion, an offer may be shown
                    // first: popup 16 when online, otherwise the ExtremeConfig offer unless the
                    // GangMuscle gang is owned. If ShowGift shows nothing, the callback is cleared
                    // and the suggestion dialog opens at once; otherwise GiftPurchaseCallback
                    // opens it afterwards.
                    if (GetCombatPower() < ksi.StageInfo.SuggestCf)
                    {
                        if (GameData.Singleton.IsNetWork)
                        {
                            mLobby.DismissDialog();
                            mLobby.GiftPackagePanel.PurchaseStateCallback = GiftPurchaseCallback;
                            if (!mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(16)))
                            {
                                mLobby.GiftPackagePanel.PurchaseStateCallback = null;
                                SuggestCFDialog(ksi);
                            }
                        }
                        else
                        {
                            if (!GameData.Singleton.GangContainer.IsByGangById((int)SpecialReward.GangMuscle))
                            {
                                mLobby.DismissDialog();
                                mLobby.GiftPackagePanel.PurchaseStateCallback = GiftPurchaseCallback;
                                if (!mLobby.ShowGift(GameData.Singleton.PopContainer.ExtremeConfig))
                                {
                                    mLobby.GiftPackagePanel.PurchaseStateCallback = null;
                                    SuggestCFDialog(ksi);
                                }
                            }
                            else
                            {
                                SuggestCFDialog(ksi);
                            }
                        }
                    }
                    else
                    {
                        FightAnimation(ksi);
                    }
                }
            }
        });
    }

    /// <summary>
    /// Opens the suggestion dialog whatever the purchase result was, using the stage that Fight
    /// stored.
    /// </summary>
    void GiftPurchaseCallback(bool f)
    {
        mLobby.GiftPackagePanel.PurchaseStateCallback = null;
        SuggestCFDialog(mKXStageItem);
    }

    private void SuggestCFDialog(KXStageItem stageItem)
    {
        mLobby.ShowDialog(KXDialog.Style.BUTTON_TIPS, delegate(KXDialog.State s, object d)
        {
            KXDialog kxdialog = (KXDialog)d;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemButtonTips kxdibt = kxdialog.CurrentChild.GetComponent<KXDialogItemButtonTips>();
                if (kxdibt != null)
                {
                    kxdibt.SetStyle(KXDialogItemButtonTips.Style.SUGGEST_CF);
                    kxdibt.KXUIdelegate = delegate(object o)
                    {
                        mLobby.DismissDialog();
                        // Option 0 enters the battle anyway and option 2 switches to the BT_RIGHT
                        // UI. Any other value is logged as an error and shown as a toast.
                        int option = (int)o;
                        if (option == 0)
                        {
                            //进入战斗*************************************************************
                            GameData.Singleton.CurrentStage = stageItem.StageInfo;
                            // Order matters here. CurrentStage, set just above, must be in place
                            // before stamina is taken because the cost is read from it, and the
                            // scene switch comes last.
                            GameScene.Singleton.OnGameUninitialize();
                            GameData.Singleton.ConsumeStamina(GameData.Singleton.CurrentStage.RequiredStamina);
                            //消耗体力 —— 事件
                            DCItem.consume("体力", "道具", GameData.Singleton.CurrentStage.RequiredStamina, "故事模式消耗体力");
                            Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
                        }
                        else if (option == 2)
                        {
                            SwitchUI((int)KXUIStruct.BT_RIGHT, null);
                        }
                        else
                        {
                            Game.Singleton.LogError("战机升级界面去寻宝弹出框,逻辑错误 : " + option);
                            mLobby.ShowToast("出错啦~");
                        }
                    };
                }
            }
        });
    }

    private void FightAnimation(KXStageItem stageItem)
    {
        // Back is locked for the animation, and nothing in this panel unlocks it again.
        mLobby.BackId = Lobby.BACK_LOCKED;
        mLobby.mStaminaEneryCost.StartAniamtion(delegate(string state)
        {
            // A null state marks the end of the animation and starts the battle the same way as
            // option 0 of the suggestion dialog. "energy_state3" only plays the dialog's button
            // animation.
            if (state == null)
            {

                mLobby.DismissDialog();
                //进入战斗*************************************************************
                GameData.Singleton.CurrentStage = stageItem.StageInfo;
                GameScene.Singleton.OnGameUninitialize();
                GameData.Singleton.ConsumeStamina(GameData.Singleton.CurrentStage.RequiredStamina);
                Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
            }
            else if (state == "energy_state3")
            {
                mLobby.LobbyDialog.PlayButtonAnimation();

            }
        });
    }

    private float GetCombatPower()
    {
        float petPower = 0;
        if (GameData.Singleton.CurrentPetModel != null)
        {
            petPower = GameData.Singleton.CurrentPetModel.CombatPower;
        }
        // Example: gang power 1200 with a pet of 300 gives 1500; without a pet only the gang power
        // counts.
        return GameData.Singleton.CurrentGang.CombatPower + petPower;
    }
}
