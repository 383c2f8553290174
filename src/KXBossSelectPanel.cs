/*
 * Lets the player page through the configured bosses, shows each boss's difficulty entries, and
 * turns a click on an entry into a fight, an upgrade or gift prompt, or an offer to buy another
 * attempt with diamonds. CurrentIndex drives the display: the arrow handlers wrap it, copy it into
 * Game.Singleton.CurrentBossIndex and call RefreshBossInfo, which fills the items and switches the
 * lobby demo. Each item's click comes back to ChallengeOnClick, which stores the chosen config in
 * mBc so that the gift and upgrade fallbacks can reuse it later. Remaining attempts live in
 * GameData.Singleton.BossChallengeCount; a paid fight lowers it and a diamond purchase raises it.
 */
using System;
using System.Linq;
using UnityEngine;

public class KXBossSelectPanel : KXPanel
{
    /// <summary>
    /// Diamond price of one extra challenge attempt, checked and deducted in PayDiamondListener.
    /// </summary>
    private const int NeddDiamond = 10;
    public UILabel ChallengeCountLabel;
    public UISprite BossNameSprite;
    public KXBossChallengeItem[] ChallengeItems;
    /// <summary>
    /// Shown only while GameData.Singleton.STime is null; SetDiffChallenge passes the opposite of
    /// this test to each item.
    /// </summary>
    public GameObject NetStatusGo;

    /// <summary>
    /// Index into BcContainer.ConfigList that the arrow handlers keep in the range 0..BossCount-1.
    /// </summary>
    private int CurrentIndex = 0;
    /// <summary>
    /// Read once in UIAwake, so the wrap logic in the arrow handlers uses the list size from that
    /// moment.
    /// </summary>
    private int BossCount;

    private BossConfig mBc;

    protected override void UIAwake()
    {
        base.UIAwake();
        BossCount = GameData.Singleton.BcContainer.ConfigList.Count;
        SetGOActive(NetStatusGo, GameData.Singleton.STime == null);

    }

    /// <summary>
    /// 刷新BOSS信息
    /// </summary>
    private void RefreshBossInfo()
    {
        // Looks up the boss at CurrentIndex, rebuilds its difficulty items, and then switches the
        // lobby's armor demo to that boss's sprite suffix.
        var bc = GameData.Singleton.BcContainer.ConfigList[CurrentIndex];
        SetDiffChallenge(bc);
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.Boss, bc.SpriteNameEnd, 0);
    }

    /// <summary>
    /// 向左的箭头按钮事件
    /// </summary>
    public void LeftArrow()
    {
        // Wraps backwards: with 4 bosses, stepping left from 0 gives -1, which resets to 3.
        --CurrentIndex;
        if (CurrentIndex < 0)
        {
            CurrentIndex = BossCount - 1;
        }
        // Copies the selection into the shared Game state before refreshing.
        Game.Singleton.CurrentBossIndex = CurrentIndex;
        RefreshBossInfo();
    }

    /// <summary>
    /// 向右的箭头按钮事件
    /// </summary>
    public void RightArrow()
    {
        // Wraps forward: with 4 bosses, stepping right from 3 gives 4, which exceeds 3 and resets
        // to 0.
        ++CurrentIndex;
        if (CurrentIndex > BossCount - 1)
        {
            CurrentIndex = 0;
        }
        Game.Singleton.CurrentBossIndex = CurrentIndex;
        RefreshBossInfo();
    }

    protected override void PanelShow()
    {
        mLobby.RefreshPlayerProperty();

        mLobby.HideCombatPower();
        RefreshBossInfo();
        // The back action from this panel leads to the main lobby screen.
        mLobby.BackId = Lobby.MAIN;
        ShowUI(Lobby.PLAYER_PROPERTY, null);
        HideUI(Lobby.MAIN_MENU, null);
        ShowUI(Lobby.TITLE, new Title(true, KXDialog.TITLE_BOSS_INFO,false));
        // Shows the remaining count against a fixed 3; PayDiamondListener rebuilds the same text
        // after a purchase.
        ChallengeCountLabel.text = "今日剩余挑战次数：[ffff00]" + GameData.Singleton.BossChallengeCount + "/3";
        // The first-entry gift appears only after tutorial event 460 is finished, and only for
        // non-VIP players. IsFirstInBoss is cleared before the gift is shown, so the popup appears
        // once.
        if (KXTutorial.Singleton.IsEventFinished(460, true))
        {
            if (GameData.Singleton.PopContainer.IsFirstInBoss && !PlayerInfo.Singleton.IsVip())
            {
                GameData.Singleton.PopContainer.IsFirstInBoss = false;
                mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(11));
            }
        }
    }

    /// <summary>
    /// Combat power of the current gang, which is compared with each difficulty's SuggestCF and
    /// shown in the dialogs.
    /// </summary>
    public float GetCombatPower()
    {
        return GameData.Singleton.CurrentGang.CombatPower;
    }

    /// <summary>
    /// 为各个boss难度设置需要的配置信息
    /// </summary>
    /// <param name="b"></param>
    private void SetDiffChallenge(BossConfig b)
    {
        // Items are filled only when the array length matches the boss's difficulty count; on a
        // mismatch nothing is updated and an error is logged.
        if (ChallengeItems != null)
        {
            if (ChallengeItems.Length == b.DiffList.Count)
            {
                for (int i = 0; i < b.DiffList.Count; i++)
                {
                    ChallengeItems[i].KXUIdelegate = ChallengeOnClick;
                    // Only strictly greater power unlocks an entry. With SuggestCF 5000, a power
                    // of 5000 gives false and 5001 gives true.
                    if (b.DiffList[i].SuggestCF < GetCombatPower())
                    {
                        // The state is stored on the difficulty object itself, which
                        // ChallengeOnClick reads back through mBc.ChallengeState.
                        b.DiffList[i].ChallengeState = true;
                    }
                    else
                    {
                        b.DiffList[i].ChallengeState = false;
                    }
                    // The second argument is true when server time is available.
                    ChallengeItems[i].SetContent(b.DiffList[i], GameData.Singleton.STime != null);
                }
                Game.Singleton.SetSpriteName(BossNameSprite, "BossName_" + b.SpriteNameEnd);
            }
            else
            {
                Game.Singleton.LogError("boss界面三个难度挑战个数跟数据不匹配 : " + ChallengeItems.Length + "-" + b.DiffList.Count, null);
            }
        }
    }

    /// <summary>
    /// Attempts are checked before the unlock state, so with zero attempts the buy dialog opens
    /// even for an unlocked entry.
    /// </summary>
    private void ChallengeOnClick(object o)
    {
        mBc = o as BossConfig;
        if (GameData.Singleton.BossChallengeCount > 0)
        {
            if (mBc.ChallengeState)
            {
                DCEvent.onEvent("点击挑战BOSS: " + mBc.BossId + "按钮");
                ShowBossInfo(mBc);
            }
            else
            {
                //弹内推包
                GiftShow();
            }
        }
        else
        {
            ShowPayDiamond();
        }
    }
    /// <summary>
    /// Removes itself from the gift panel first, so later purchases do not trigger it again; it
    /// opens the upgrade dialog whatever the bool result is.
    /// </summary>
    private void GiftPurchaseCallback(bool f)
    {
        mLobby.GiftPackagePanel.PurchaseStateCallback = null;
        ShowUpgrade(mBc);
    }
    private void GiftShow()
    {
        // When offline, or when ShowGift returns false, the callback is cleared and the upgrade
        // dialog opens directly.
        if (GameData.Singleton.IsNetWork)
        {
            // Set before ShowGift, so a purchase completed from that popup reaches
            // GiftPurchaseCallback.
            mLobby.GiftPackagePanel.PurchaseStateCallback = GiftPurchaseCallback;//购买完的回调
            if (!mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(16)))
            {
                mLobby.GiftPackagePanel.PurchaseStateCallback = null;
                ShowUpgrade(mBc);
            }
        }
        else
        {
            mLobby.GiftPackagePanel.PurchaseStateCallback = null;
            ShowUpgrade(mBc);
        }
    }

    /// <summary>
    /// 显示boss挑战信息界面
    /// </summary>
    /// <param name="bc"></param>
    private void ShowBossInfo(BossConfig bc)
    {
        // The callback reads the config back from dialog.Params instead of capturing bc.
        // REFRESH_UI fills the child, CLOSE clears the battle level name, and CLICK_BTN starts the
        // fight.
        mLobby.ShowDialog(KXDialog.Style.BOSS_INFO, bc, (KXDialog.State s, object d) =>
        {
            var dialog = d as KXDialog;
            var bossConfig = dialog.Params as BossConfig;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemBossInfo kx = dialog.CurrentChild.GetComponent<KXDialogItemBossInfo>();
                if (kx != null)
                {
                    kx.SetBossInfo(bossConfig, GameData.Singleton.CurrentGang.ArmorM.Name, ((int)GetCombatPower()).ToString());
                }
            }
            else if (s == KXDialog.State.CLOSE)
            {
                Battle.SetLevelName(null);
            }
            else if (s == KXDialog.State.CLICK_BTN)
            {
                BossFight(bossConfig);
            }
        });
    }

    /// <summary>
    /// Boss开始战斗
    /// </summary>
    /// <param name="bc"></param>
    private void BossFight(BossConfig bc)
    {
        if (bc != null)
        {
            // Purchase decides whether the boss's cost can be paid. Only then is an attempt used
            // and the battle loaded; otherwise the stamina purchase dialog opens.
            if (mLobby.Purchase(bc.ExpenseType, bc.ExpenseCost, "打boss消耗 : " + bc.BossId))
            {
                --GameData.Singleton.BossChallengeCount;
                Game.Singleton.CurrentStageName = bc.BossId.ToString();
                Game.Singleton.CurrentStageType = 1;
                // Stage type 1 and the boss id as stage name are set on Game.Singleton right
                // before toLevel, which receives them.
                Game.Singleton.toLevel(Game.Singleton.CurrentStageType, Game.Singleton.CurrentStageName);
                GameData.Singleton.CurrentBC = bc;
                Game._GameMode = Game.GameMode.BossMode;
                // The current scene is uninitialized before the asynchronous switch to Battle,
                // which waits on GameScene's reset signal and check.
                GameScene.Singleton.OnGameUninitialize();
                Game.Singleton.SwitchSceneAsyncWaitSignal(
                    "Battle",
                    GameScene.Singleton.ResetSignal,
                    GameScene.Singleton.SignalCheck, true);
            }
            else
            {
                AddStamina();
            }
        }
        else
        {
            Game.Singleton.LogError("boss挑战数据异常", null);
        }
    }

    /// <summary>
    /// 显示装备升级对话框
    /// </summary>
    /// <param name="bc"></param>
    private void ShowUpgrade(BossConfig bc)
    {
        mLobby.ShowDialog(KXDialog.Style.UPGRADE_BOSSMODE_ARMOR, bc, (KXDialog.State s, object d) =>
        {
            var dialog = d as KXDialog;

            var bossConfig = dialog.Params as BossConfig;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemBossModeUpgradeArmor kx = dialog.CurrentChild.GetComponent<KXDialogItemBossModeUpgradeArmor>();
                if (kx != null)
                {
                    // Shows current power and the suggested power as whole-number text, and routes
                    // the item's button to UpgradeListener.
                    kx.SetValue(((int)GetCombatPower()).ToString(), bossConfig.SuggestCF.ToString());
                    kx.KXUIdelegate = UpgradeListener;
                }
            }
        });
    }

    /// <summary>
    /// 升级按钮的回调函数
    /// </summary>
    /// <param name="o"></param>
    private void UpgradeListener(object o)
    {
        // Switches to the armor upgrade screen, then dismisses the dialog.
        SwitchUI(Lobby.ARMOR_UPGRADE, null);
        mLobby.DismissDialog();
    }

    /// <summary>
    /// 显示购买挑战资格对话框
    /// </summary>
    private void ShowPayDiamond()
    {
        // No params are passed here; the callback only wires the item's button to
        // PayDiamondListener.
        mLobby.ShowDialog(KXDialog.Style.PAYDIAMOND_CHALLENGE, (KXDialog.State s, object d) =>
        {
            var dialog = d as KXDialog;

            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemPayDiamondChallengeCount kx = dialog.CurrentChild.GetComponent<KXDialogItemPayDiamondChallengeCount>();
                if (kx != null)
                {
                    kx.KXUIdelegate = PayDiamondListener;
                }
            }
        });
    }

    /// <summary>
    /// 钻石购买挑战机会的回调
    /// </summary>
    /// <param name="o"></param>
    private void PayDiamondListener(object o)
    {
        // With 25 diamonds, 15 remain and attempts go up by one; with 9, the diamond purchase
        // dialog opens and the count stays the same.
        if (PlayerInfo.Singleton.TotalDiamond >= NeddDiamond)
        {
            PlayerInfo.Singleton.TotalDiamond -= NeddDiamond;
            mLobby.RefreshPlayerProperty();
            ++GameData.Singleton.BossChallengeCount;
            ChallengeCountLabel.text = "今日剩余挑战次数：[ffff00]" + GameData.Singleton.BossChallengeCount + "/3";
            mLobby.DismissDialog();
        }
        else
        {
            AddDiamond();
        }
    }

    /// <summary>
    /// 增加钻石
    /// </summary>
    private void AddDiamond()
    {
        if (mLobby != null)
        {
            mLobby.ShowMainPurchaseDiamondDialog();
        }
    }

    /// <summary>
    /// 增加体力
    /// </summary>
    private void AddStamina()
    {
        if (mLobby != null)
        {
            mLobby.ShowMainPurchaseStaminaDialog();
        }
    }

    public override string GetBackgroundSpriteName()
    {
        // Background sprite name this panel returns from the override.
        return "Background4";
    }
}
