/*
 * Drives the lobby's upgrade, stage, boss and endless screens by tapping the buttons a player
 * would. It then checks coins, diamonds, stamina, levels, tries and the panel or dialog that
 * Lobby.LocationName names. Each test starts through Start, which resets the game and routes every
 * logged "[Exception]" line into mExceptions, so NoExceptions can fail the test, and Dispose puts
 * console logging back. Tap runs frames after each tap so panels can show or hide before the next
 * check. Reusing a save folder in a second Start checks what was persisted, and WithServer runs a
 * test against a local GameServer reached through the proxy variable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby's fighter and pet upgrades, stage select, boss select and endless panel, each started
/// as the player starts it: the buttons the scene wires, tapped on the panels run/ builds.
/// </summary>
public class UpgradeAndModeSelectTests : IDisposable
{
    /// <summary>
    /// Filled by the hook Start installs and emptied at each Start, so only exceptions logged after
    /// the lobby is up are counted.
    /// </summary>
    private readonly List<string> mExceptions = new List<string>();

    /// <summary>
    /// EngineHost.Log is static and otherwise keeps pointing at this instance's list, so it is set
    /// back to console output when the test object is disposed.
    /// </summary>
    public void Dispose()
    {
        EngineHost.Log = Console.WriteLine;
    }

    [Fact]
    public void FighterIsBoughtUpgradedWithAnExpCardAndItsBombAndTheChoiceIsSaved()
    {
        string save = TestGame.NewFolder();
        Lobby lobby = Start(save);
        // Coins cover the 20000-coin fighter with 5000 left, diamonds cover the 5-diamond skill
        // upgrade, and the two CheckGoods calls give two small exp cards and one large one.
        PlayerInfo.Singleton.TotalCoin = 25000;
        PlayerInfo.Singleton.TotalDiamond = 10;
        GameData.Singleton.MaterialPackage.CheckGoods(KXMaterial.EXP_SMALL_ID, 2, "test");
        GameData.Singleton.MaterialPackage.CheckGoods(KXMaterial.EXP_LARGE_ID, 1, "test");
        KXArmorUpgradePanel panel = (KXArmorUpgradePanel)lobby.ArmorUpgradePanel;
        // Tapping the fighter sprite on the main panel is how the armor upgrade panel is reached.
        Tap(((KXMainPanel)lobby.MainPanel).SuperManSprite.gameObject);

        // The third fighter (1003, 20000 coins) is previewed, bought and sent to fight.
        Tap(panel.ItemParent.transform.Find("2").gameObject);
        Assert.True(panel.Purchase.activeSelf);
        Tap(panel.Purchase);
        Gang gang = GameData.Singleton.GangContainer.GetGangById(1003);
        Assert.True(gang.IsBuy);
        Assert.Same(gang, GameData.Singleton.CurrentGang);
        // 25000 minus the fighter's price of 20000.
        Assert.Equal(5000, PlayerInfo.Singleton.TotalCoin);
        Assert.True(panel.UpgradePanel.activeSelf);

        // The large card (500 exp) is chosen in the dialog: levels 1-3 need 100 + 150 + 200.
        Tap(panel.ExpCard1);
        Tap(Dialog<KXDialogItemExpCardSelect>(lobby, KXDialog.Style.CHOICE_EXP).ExpCards[2].gameObject);
        Tap(panel.UpgradePanel.transform.Find("Upgrade").gameObject);
        // The trace for 500 exp: 100 takes level 1 to 2, 150 takes 2 to 3 and 200 takes 3 to 4,
        // which uses 450 and leaves 50 toward level 5.
        Assert.Equal(4, gang.ArmorM.Level);
        Assert.Equal(50f, gang.ExpLeft);
        // Only the chosen card is consumed, so the large count falls to 0 and the two small cards
        // remain.
        Assert.Equal(0, Exp.Build(Exp.Type.LARGE).Qty);
        Assert.Equal(2, Exp.Build(Exp.Type.SMALL).Qty);
        Assert.Equal("4", panel.SmLevel.text);
        // The HP label shows FinalHp truncated by the int cast.
        Assert.Equal(((int)gang.FinalHp).ToString(), panel.SmHp.text);

        Tap(panel.SkillGo);
        Tap(Dialog<KXDialogItemUpgradeSkill>(lobby, KXDialog.Style.UPGRADE_SKILL).UpgradeGo);
        // The skill upgrade raises the level to 2 and takes 5 of the 10 diamonds.
        Assert.Equal(2, gang.SkillM.Level);
        Assert.Equal(5, PlayerInfo.Singleton.TotalDiamond);

        // Back to the first fighter: owned, so it fights again and the stats shown are its own.
        Tap(panel.ItemParent.transform.Find("0").gameObject);
        Assert.Equal(1001, GameData.Singleton.CurrentGang.Id);
        Assert.Equal("1", panel.SmLevel.text);
        // Checked before the restart, because Start clears the list.
        NoExceptions();

        // A second start on the same save folder reloads from disk, so the checks below see only
        // what was saved: ownership, both levels and the chosen fighter.
        Start(save);
        gang = GameData.Singleton.GangContainer.GetGangById(1003);
        Assert.True(gang.IsBuy);
        Assert.Equal(new[] { 4, 2 }, new[] { gang.ArmorM.Level, gang.SkillM.Level });
        Assert.Equal(1001, GameData.Singleton.CurrentGang.Id);
    }

    [Fact]
    public void FighterBoughtWithTooFewCoinsOrUpgradedWithoutCardsIsLeftAsItWas()
    {
        Lobby lobby = Start();
        // One coin short of the 20000-coin fighter at index 2.
        PlayerInfo.Singleton.TotalCoin = 19999;
        KXArmorUpgradePanel panel = (KXArmorUpgradePanel)lobby.ArmorUpgradePanel;
        Tap(((KXMainPanel)lobby.MainPanel).SuperManSprite.gameObject);

        Tap(panel.ItemParent.transform.Find("2").gameObject);
        Tap(panel.Purchase);
        // The refused purchase leaves the fighter unowned and the coins untouched, and opens the
        // coin exchange dialog instead.
        Assert.False(GameData.Singleton.GangContainer.IsByGangById(1003));
        Assert.Equal(19999, PlayerInfo.Singleton.TotalCoin);
        // Only the location check inside Dialog matters here, so the returned content is not used.
        Dialog<KXDialogItemPurchase>(lobby, KXDialog.Style.EXCHANGE_COIN);
        Tap(lobby.LobbyDialog.CloseCloneGo);

        // No exp card: the tips dialog leads to the lucky draw.
        Tap(panel.ItemParent.transform.Find("0").gameObject);
        Tap(panel.UpgradePanel.transform.Find("Upgrade").gameObject);
        Assert.Equal(1, GameData.Singleton.CurrentGang.ArmorM.Level);
        KXDialogItemButtonTips tips = Dialog<KXDialogItemButtonTips>(lobby, KXDialog.Style.BUTTON_TIPS);
        // With no exp card the tips dialog shows no left button, and the middle button leads to
        // the lucky draw.
        Assert.False(tips.LeftButtonGo.activeSelf);
        Tap(tips.MiddleButtonGo);
        Assert.Equal(Lobby.LUCKY_DRAW.ToString(), Lobby.LocationName);
        NoExceptions();
    }

    [Fact]
    public void FighterSoldForRealMoneyStaysUnboughtWhileBillingAnswersUnpaid()
    {
        Lobby lobby = Start();
        KXArmorUpgradePanel panel = (KXArmorUpgradePanel)lobby.ArmorUpgradePanel;
        Tap(((KXMainPanel)lobby.MainPanel).SuperManSprite.gameObject);
        Tap(panel.ItemParent.transform.Find("1").gameObject);
        // This fighter's price is shown as the money amount in the label text, not as coins.
        Assert.Equal("¥10.00", panel.Purchase.transform.Find("PriceText").GetComponent<UILabel>().text);

        // Without a paid answer from Billing, the tap leaves the fighter unowned and the current
        // fighter at 1001.
        Tap(panel.Purchase);
        Assert.False(GameData.Singleton.GangContainer.IsByGangById(1002));
        Assert.Equal(1001, GameData.Singleton.CurrentGang.Id);

        // Paid once the purchase cooldown is over: the team pack gives the fighter, which fights.
        TestGame.Run((int)(Game.PURCHASE_CD / TestGame.Frame) + 1);
        Billing.AnswerPaidOnce();
        Tap(panel.Purchase);
        // Once paid, the fighter is owned and also becomes the current one.
        Assert.True(GameData.Singleton.GangContainer.IsByGangById(1002));
        Assert.Equal(1002, GameData.Singleton.CurrentGang.Id);
        NoExceptions();
    }

    [Fact]
    public void FighterScreenAfterItsTutorialOffersTheTeamPackThatTheLobbySells()
    {
        // Runs with the game started against the local GameServer through the proxy WithServer
        // supplies.
        WithServer(proxy =>
        {
            Lobby lobby = Start(proxy: proxy);
            // With this tutorial flag set, tapping the fighter sprite is checked to open the gift
            // package at location GIFI_PACKAGE_6 with the team pack's product.
            PlayerPrefs.SetInt("tutorial_event_480", 1);
            Tap(((KXMainPanel)lobby.MainPanel).SuperManSprite.gameObject);
            KXGiftPackagePanel gift = lobby.GiftPackagePanel;
            Assert.Equal(Lobby.GIFI_PACKAGE + "_6", Lobby.LocationName);
            Assert.Equal(BigGiftBag.TEAM_GIFT, gift.gItem.GiftData.ProductId);

            Billing.AnswerPaidOnce();
            Tap(gift.getItSprite.gameObject);
            Assert.True(GameData.Singleton.GangContainer.IsByGangById(1002));
            NoExceptions();
        });
    }

    [Fact]
    public void PetIsBoughtSetToFightUpgradedByCoinsAndToTheMaximumByDiamonds()
    {
        Lobby lobby = Start();
        // 6500 coins cover the 5000-coin pet, leaving 1500 for one 1000-coin upgrade with 500
        // over; the maximum upgrade later takes 50 of the 60 diamonds.
        PlayerInfo.Singleton.TotalCoin = 6500;
        PlayerInfo.Singleton.TotalDiamond = 60;
        KXPetUpgradePanel panel = (KXPetUpgradePanel)lobby.PetUpgradePanel;
        Tap(((KXMainPanel)lobby.MainPanel).PetSprite.gameObject);

        GameObject first = panel.ItemParent.transform.Find("0").gameObject;
        // The tap on the item previews it, and Purchase then buys the pet and sets it fighting.
        Tap(first);
        Tap(panel.Purchase);
        PetModel pet = GameData.Singleton.GangContainer.GetPetById(70001);
        Assert.True(pet.IsBuy);
        Assert.Same(pet, GameData.Singleton.CurrentPetModel);
        Assert.Equal(1500, PlayerInfo.Singleton.TotalCoin);

        // Grade D: 1000 coins at level 1, then 1150, which 500 coins do not pay.
        GameObject upgrade = panel.UpgradePanel.transform.Find("Upgrade").gameObject;
        Tap(upgrade);
        Assert.Equal(2, pet.Level);
        Assert.Equal("2", panel.PetLevel.text);
        // The second upgrade needs 1150 while only 500 are held, so the level and coins stay and
        // the coin exchange dialog opens.
        Tap(upgrade);
        Assert.Equal(2, pet.Level);
        Assert.Equal(500, PlayerInfo.Singleton.TotalCoin);
        Dialog<KXDialogItemPurchase>(lobby, KXDialog.Style.EXCHANGE_COIN);
        Tap(lobby.LobbyDialog.CloseCloneGo);

        // UpgradeMax takes the pet from level 2 to 30 for 50 diamonds and hides the upgrade event
        // marker.
        Tap(panel.UpgradePanel.transform.Find("UpgradeMax").gameObject);
        Assert.Equal(30, pet.Level);
        Assert.Equal(10, PlayerInfo.Singleton.TotalDiamond);
        Assert.False(panel.UpgradeEventGo.activeSelf);

        // The second pet is only previewed; tapping the fighting pet again sends it home.
        Tap(panel.ItemParent.transform.Find("1").gameObject);
        Assert.True(panel.Purchase.activeSelf);
        Assert.Same(pet, GameData.Singleton.CurrentPetModel);
        // Two taps: after the preview of the second pet, the first tap returns to the fighting pet
        // and the second sends it home, clearing CurrentPetModel and setting CurPetId to 0.
        Tap(first);
        Tap(first);
        Assert.Null(GameData.Singleton.CurrentPetModel);
        Assert.Equal(0, PlayerInfo.Singleton.CurPetId);
        NoExceptions();
    }

    [Fact]
    public void StageMapShowsStarsAndLocksAndTheSecondStageStartsItsBattle()
    {
        // The lobby shows passed stages only from its next load, so the stages are passed between
        // two starts on the same save folder.
        string save = TestGame.NewFolder();
        Start(save);
        PassStages(GameData.Singleton.EastStageContainer, 1, 2);
        Lobby lobby = Start(save);
        KXStageSelectPanel panel = OpenStages(lobby);

        KXStageItem first = StageItem(panel, 0, 1);
        // Stage 1 was passed with two stars, so its third star is empty and its second uses the
        // filled sprite.
        Assert.Equal("result_star_empty", first.mStar3.spriteName);
        Assert.Equal("result_star_", first.mStar2.spriteName);
        // Stage 2 is the next one to play and shows its animation, stage 3 is locked, and with
        // only two stages passed the second difficulty tab stays hidden.
        Assert.True(StageItem(panel, 0, 2).mAnimationGo.activeSelf);
        Assert.Equal("LevelMark_locked", StageItem(panel, 0, 3).mStageStatus.spriteName);
        Assert.False(panel.StageSprites[1].gameObject.activeSelf);

        // The first stage's details are closed, the second one is fought.
        Tap(first.kxButton.gameObject);
        // Opening a stage's details sets Battle.LevelName, and closing them sets it back to null.
        Assert.Equal("Ep001", Battle.LevelName);
        Dialog<KXDialogItemLevelDetail>(lobby, KXDialog.Style.LEVEL_DETAIL);
        Tap(lobby.LobbyDialog.CloseCloneGo);
        Assert.Null(Battle.LevelName);

        Tap(StageItem(panel, 0, 2).kxButton.gameObject);
        // Stage 2's details ask for 5 stamina, the same amount that is missing once the battle
        // starts.
        Assert.Equal("5", Dialog<KXDialogItemLevelDetail>(lobby, KXDialog.Style.LEVEL_DETAIL).StaminaLabel.text);
        // Tapped with no frames run, so NoExceptions checks the tap itself before RunToBattle
        // drives the scene load.
        Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject, 0);
        NoExceptions();
        RunToBattle();
        Assert.Equal(2, GameData.Singleton.CurrentStage.StageID);
        Assert.Equal(StageDifficulty.EASY, GameData.Singleton.CurrentStage.SDifficulty);
        Assert.Equal("Ep002", Battle.LevelName);
        Assert.Equal(Game.GameMode.Story, Game._GameMode);
        Assert.Equal(Game.MAX_STAMINA - 5, PlayerInfo.Singleton.CurStamina);
    }

    [Fact]
    public void NormalAndHardTabsOpenAfterEightStagesAndTwentyTwoStars()
    {
        string save = TestGame.NewFolder();
        Start(save);
        // Eight stages at three stars on easy and on normal give 24 stars on each, above the
        // twenty-two in the test's name.
        PassStages(GameData.Singleton.EastStageContainer, 8, 3);
        PassStages(GameData.Singleton.NormalStageContainer, 8, 3);
        Lobby lobby = Start(save);
        KXStageSelectPanel panel = OpenStages(lobby);

        Assert.True(panel.StageSprites[1].gameObject.activeSelf);
        Assert.True(panel.StageSprites[2].gameObject.activeSelf);
        Assert.True(PlayerInfo.Singleton.NormalModeIsOpen);
        Assert.True(PlayerInfo.Singleton.HardModeIsOpen);

        // Choosing the hard tab moves its page to x 0 and parks the easy page at KXUI.HideV3X.
        Tap(panel.StageSprites[2].gameObject);
        Assert.Equal(KXStageSelectPanel.HARD, GameData.Singleton.StageIndex);
        Assert.Equal("Diff_Master_selected", panel.StageSprites[2].spriteName);
        Assert.Equal(0f, panel.StageGos[2].transform.localPosition.x);
        Assert.Equal(KXUI.HideV3X, panel.StageGos[0].transform.localPosition.x);
        Assert.Equal("LevelMark_Master_active", StageItem(panel, 2, 1).mStageStatus.spriteName);
        NoExceptions();
    }

    [Fact]
    public void StageFightShortOfStaminaOrPowerAsksFirst()
    {
        string save = TestGame.NewFolder();
        Start(save);
        PassStages(GameData.Singleton.EastStageContainer, 3, 3);
        Lobby lobby = Start(save);
        // Leaves 4 stamina, too little for the fight, so the fight button opens the stamina
        // dialog.
        GameData.Singleton.ConsumeStamina(Game.MAX_STAMINA - 4);
        KXStageSelectPanel panel = OpenStages(lobby);

        Tap(StageItem(panel, 0, 1).kxButton.gameObject);
        Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject);
        Dialog<KXDialogItemFast>(lobby, KXDialog.Style.PURCHASE_STAMINA);
        Assert.Equal(4, PlayerInfo.Singleton.CurStamina);
        Tap(lobby.LobbyDialog.CloseCloneGo);

        // Stage 4 suggests 280 against the first fighter's 270: the gift offer, then the tips.
        GameData.Singleton.ResumeStamina(10);
        Tap(StageItem(panel, 0, 4).kxButton.gameObject);
        Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject);
        Assert.StartsWith(Lobby.GIFI_PACKAGE + "_", Lobby.LocationName);
        CloseGift(lobby);
        Tap(Dialog<KXDialogItemButtonTips>(lobby, KXDialog.Style.BUTTON_TIPS).RightButtonGo);
        Assert.Equal(Lobby.ARMOR_UPGRADE.ToString(), Lobby.LocationName);
        // Stamina is still 14 and the level is still Logo, so no fight began.
        Assert.Equal(14, PlayerInfo.Singleton.CurStamina);
        Assert.Equal("Logo", Application.loadedLevelName);
        NoExceptions();
    }

    [Fact]
    public void BossesCycleAndTheEasyOneIsFoughtForItsStaminaAndATry()
    {
        WithServer(proxy =>
        {
            Lobby lobby = Start(proxy: proxy);
            // At level 5 the fighter's power is at least 300 and below 450, as the label colours
            // below show.
            KXBossSelectPanel panel = OpenBosses(lobby, 5);

            // Right, then two lefts, then right moves past the starting boss both ways and ends
            // back on it, and that boss's challenges are the ones checked.
            Tap(panel.transform.Find("RightArrow").gameObject);
            Assert.Equal("BossName_90020", panel.BossNameSprite.spriteName);
            Tap(panel.transform.Find("LeftArrow").gameObject);
            Tap(panel.transform.Find("LeftArrow").gameObject);
            Assert.Equal("BossName_90030", panel.BossNameSprite.spriteName);
            Tap(panel.transform.Find("RightArrow").gameObject);
            // The three difficulties: only the first is below the fighter's power.
            Assert.Equal(new[] { "[ffffff]300", "[ff0000]450", "[ff0000]600" },
                Array.ConvertAll(panel.ChallengeItems, item => item.SuggestCFLabel.text));

            Tap(panel.ChallengeItems[0].ChallengeBtn.gameObject);
            KXDialogItemBossInfo info = Dialog<KXDialogItemBossInfo>(lobby, KXDialog.Style.BOSS_INFO);
            Assert.Equal("300", info.SuggestCFLabel.text);
            Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject, 0);
            NoExceptions();
            RunToBattle();
            // Starting the easy challenge costs 10 stamina and one of the day's three tries,
            // leaving 2.
            Assert.Equal(90011, GameData.Singleton.CurrentBC.BossId);
            Assert.Equal(Game.GameMode.BossMode, Game._GameMode);
            Assert.Equal(2, GameData.Singleton.BossChallengeCount);
            Assert.Equal(Game.MAX_STAMINA - 10, PlayerInfo.Singleton.CurStamina);
        });
    }

    [Fact]
    public void BossWithNoTryLeftSellsOneAndShortOfStaminaOrPowerIsNotFought()
    {
        WithServer(proxy =>
        {
            Lobby lobby = Start(proxy: proxy);
            // No tries left and 15 diamonds, enough to buy one try for 10.
            GameData.Singleton.BossChallengeCount = 0;
            PlayerInfo.Singleton.TotalDiamond = 15;
            KXBossSelectPanel panel = OpenBosses(lobby, 5);

            Tap(panel.ChallengeItems[0].ChallengeBtn.gameObject);
            Tap(Dialog<KXDialogItemPayDiamondChallengeCount>(lobby, KXDialog.Style.PAYDIAMOND_CHALLENGE).transform.Find("Pay").gameObject);
            Assert.Equal(1, GameData.Singleton.BossChallengeCount);
            Assert.Equal(5, PlayerInfo.Singleton.TotalDiamond);
            // The remaining-tries label now shows 1 of 3.
            Assert.Equal("今日剩余挑战次数：[ffff00]1/3", panel.ChallengeCountLabel.text);

            // Short of the 10 stamina the fight costs: the stamina dialog, and the try is kept.
            GameData.Singleton.ConsumeStamina(Game.MAX_STAMINA - 5);
            Tap(panel.ChallengeItems[0].ChallengeBtn.gameObject);
            Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject);
            Dialog<KXDialogItemFast>(lobby, KXDialog.Style.MAIN_PURCHASE_STAMINA);
            // The refused fight spends no stamina.
            Assert.Equal(5, PlayerInfo.Singleton.CurStamina);
            Tap(lobby.LobbyDialog.CloseCloneGo);

            // The hard boss suggests 600: the gift offer, and once it closes, the upgrade dialog.
            Tap(panel.ChallengeItems[2].ChallengeBtn.gameObject);
            Assert.Equal(Lobby.GIFI_PACKAGE + "_16", Lobby.LocationName);
            CloseGift(lobby);
            Tap(Dialog<KXDialogItemBossModeUpgradeArmor>(lobby, KXDialog.Style.UPGRADE_BOSSMODE_ARMOR).transform.Find("Upgrade").gameObject);
            Assert.Equal(Lobby.ARMOR_UPGRADE.ToString(), Lobby.LocationName);
            // Neither refused fight used the bought try.
            Assert.Equal(1, GameData.Singleton.BossChallengeCount);
            NoExceptions();
        });
    }

    [Fact]
    public void EndlessShopSellsBoostsAndAGainAndTheRunSpendsStaminaAndATry()
    {
        string save = TestGame.NewFolder();
        Lobby lobby = Start(save);
        // 3000 coins buy exactly the 2000-coin gain and one 1000-coin sprint, ending at 0.
        PlayerInfo.Singleton.TotalCoin = 3000;
        KXEndlessPanel panel = OpenEndless(lobby);

        // Rows by priority: the gain (2000 coins, no count), then the start sprint (1000 coins).
        Transform rows = panel.mUIDragScrollView.transform.Find("Scroll View");
        KXEndlessItem gain = rows.GetChild(0).GetComponent<KXEndlessItem>();
        KXEndlessItem sprint = rows.GetChild(1).GetComponent<KXEndlessItem>();
        Assert.Equal(new[] { "全程增益", "2000", "icon_Coin" }, new[] { gain.Name.text, gain.Price.text, gain.diaIcon.spriteName });
        // The gain row keeps no owned count, so its count box is hidden.
        Assert.False(gain.OwnNum.transform.parent.gameObject.activeSelf);
        Tap(gain.transform.Find("Purchase").gameObject);
        // The bought gain is shown on the panel, and the test accepts any of the three gains.
        Assert.Equal(GameData.Singleton.EiContainer.currentRadGain.gainList, panel.RadGain.text);
        Assert.Contains(panel.RadGain.text, new[] { "结算金币+10%", "结算经验+10%", "结算得分+10%" });
        Tap(sprint.transform.Find("Purchase").gameObject);
        Assert.Equal(0, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(1, GameData.Singleton.EiContainer.GameStartSprint.Num);
        Assert.Equal("1", sprint.OwnNum.text);

        // Tapped with no frames run, as in the stage test, so exceptions are checked before the
        // battle loads.
        Tap(panel.transform.Find("StratBattle").gameObject, 0);
        NoExceptions();
        RunToBattle();
        // The endless run's current stage has chapter 0.
        Assert.Equal(0, GameData.Singleton.CurrentStage.ChapterID);
        Assert.Equal(Game.GameMode.Endless, Game._GameMode);
        // The run spends one of three tries and 10 stamina.
        Assert.Equal(2, GameData.Singleton.EndlessChallengeCount);
        Assert.Equal(Game.MAX_STAMINA - 10, PlayerInfo.Singleton.CurStamina);

        // After a restart on the same save the sprint row still shows 1, so the bought boost was
        // saved.
        lobby = Start(save);
        Assert.Equal("1", ((KXEndlessPanel)lobby.EndlessPanel).mUIDragScrollView.transform.Find("Scroll View").GetChild(1)
            .GetComponent<KXEndlessItem>().OwnNum.text);
    }

    [Fact]
    public void EndlessShortOfCoinsStaminaOrTriesStartsNothingAndSellsATry()
    {
        Lobby lobby = Start();
        // 999 coins are one short of the 1000-coin sprint, and 9 stamina is short of the 10 a run
        // costs.
        PlayerInfo.Singleton.TotalCoin = 999;
        GameData.Singleton.ConsumeStamina(Game.MAX_STAMINA - 9);
        KXEndlessPanel panel = OpenEndless(lobby);
        Transform rows = panel.mUIDragScrollView.transform.Find("Scroll View");

        // Row 1 is the sprint, so this buy fails on coins and opens the coin exchange dialog.
        Tap(rows.GetChild(1).Find("Purchase").gameObject);
        Assert.Equal(0, GameData.Singleton.EiContainer.GameStartSprint.Num);
        Assert.Equal(999, PlayerInfo.Singleton.TotalCoin);
        Dialog<KXDialogItemPurchase>(lobby, KXDialog.Style.EXCHANGE_COIN);
        Tap(lobby.LobbyDialog.CloseCloneGo);

        GameObject start = panel.transform.Find("StratBattle").gameObject;
        // Starting with 9 stamina opens the stamina dialog and keeps all three tries.
        Tap(start);
        Dialog<KXDialogItemFast>(lobby, KXDialog.Style.MAIN_PURCHASE_STAMINA);
        Tap(lobby.LobbyDialog.CloseCloneGo);
        Assert.Equal(3, GameData.Singleton.EndlessChallengeCount);

        // No try left: one more is bought for 10 diamonds, and the run is not started.
        GameData.Singleton.EndlessChallengeCount = 0;
        // Stamina goes from 9 to 19, so only the missing try stops the run.
        GameData.Singleton.ResumeStamina(10);
        PlayerInfo.Singleton.TotalDiamond = 15;
        Tap(start);
        Tap(Dialog<KXDialogItemPayDiamondChallengeCount>(lobby, KXDialog.Style.PAYDIAMOND_CHALLENGE).transform.Find("Pay").gameObject);
        Assert.Equal(1, GameData.Singleton.EndlessChallengeCount);
        Assert.Equal(5, PlayerInfo.Singleton.TotalDiamond);
        Assert.Equal("今日剩余挑战次数：[ffff00]1/3", panel.ChallengeCountLabel.text);
        // Stamina is still 19 and the level is still Logo, so buying the try did not also start
        // the run.
        Assert.Equal(19, PlayerInfo.Singleton.CurStamina);
        Assert.Equal("Logo", Application.loadedLevelName);
        NoExceptions();
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>Starts the game into the lobby and from then on keeps the exceptions it logs.</summary>
    private Lobby Start(string save = null, string proxy = null)
    {
        // Only the save folder and proxy are passed, so the data always comes from the
        // repository's Assets.
        Lobby lobby = TestGame.StartToLobby(save, proxy: proxy);
        // Emptied after the start, so exceptions logged during startup are not counted.
        mExceptions.Clear();
        // Replaces console output with a hook that keeps only exception lines, until Dispose puts
        // console output back.
        EngineHost.Log = line =>
        {
            if (line.StartsWith("[Exception]"))
            {
                mExceptions.Add(line);
            }
        };
        return lobby;
    }

    private void NoExceptions()
    {
        // The collected lines, one per line, form the failure message.
        Assert.True(mExceptions.Count == 0, string.Join("\n", mExceptions));
    }

    /// <summary>The game's server stand-in, as the proxy the game is pointed at.</summary>
    private static void WithServer(Action<string> test)
    {
        GameServer server = new GameServer();
        // The server is given port 0, and the proxy address is built from the port it reports back
        // in server.Port.
        server.Start(Path.Combine(TestGame.AssetsFolder, "StreamingAssets/CSV"), 0);
        try
        {
            test("http://127.0.0.1:" + server.Port);
        }
        finally
        {
            // Stopped in finally, so a failing test does not leave the server running into the
            // next one.
            server.Stop();
        }
    }

    /// <summary>Taps and lets the frames run in which the panels show and hide.</summary>
    private static void Tap(GameObject go, int frames = 2)
    {
        // The tap must succeed, and the object's name identifies which tap failed.
        Assert.True(UITap.Tap(go), go.name);
        TestGame.Run(frames);
    }

    /// <summary>Closes the gift offer once its close button shows.</summary>
    private static void CloseGift(Lobby lobby)
    {
        KXGiftPackagePanel gift = lobby.GiftPackagePanel;
        // Waits up to 150 frames for either of the gift offer's two close buttons to show, then
        // taps whichever is visible.
        TestGame.RunUntil(() => gift.closeGo.activeSelf || gift.closeButtonGo.activeSelf, 150);
        Tap(gift.closeGo.activeSelf ? gift.closeGo : gift.closeButtonGo);
    }

    /// <summary>The dialog's content, once the dialog is up with the given style.</summary>
    private static T Dialog<T>(Lobby lobby, KXDialog.Style style) where T : Component
    {
        // A wrong dialog fails here on the location check, before a missing component could
        // surface as a null.
        Assert.Equal(Lobby.DIALOG + style.ToString(), Lobby.LocationName);
        return lobby.LobbyDialog.CurrentChild.GetComponent<T>();
    }

    private static void RunToBattle()
    {
        // Gives the Battle level up to 300 frames to load.
        TestGame.RunUntil(() => Application.loadedLevelName == "Battle", 300);
    }

    /// <summary>
    /// Clears the first stages of a difficulty as the battle result saves them (the lobby shows
    /// them from its next load).
    /// </summary>
    private static void PassStages(StageContainer stages, int count, int stars)
    {
        for (int i = 0; i < count; i++)
        {
            // Stages are taken in list order, so count must not exceed the list. Each stage gets a
            // result with the given best stars before PassStage records it.
            StageInfo stage = (StageInfo)stages.StageList[i];
            stage.Result = new StageResult { StageID = stage.StageID, StageBestStars = stars };
            stages.PassStage(stage);
        }
    }

    private static KXStageSelectPanel OpenStages(Lobby lobby)
    {
        // Set before the tap, as OpenBosses and OpenEndless do with their own flags.
        PlayerPrefs.SetInt("tutorial_event_180", 1);
        Tap(((KXMainPanel)lobby.MainPanel).transform.Find("Go2StoryMode").gameObject);
        return (KXStageSelectPanel)lobby.StagePanel;
    }

    private static KXStageItem StageItem(KXStageSelectPanel panel, int tab, int stageId)
    {
        // Finds the item by StageID in the given tab's scroll view, and throws when no item has
        // that id.
        foreach (KXStageItem item in panel.mScrollViews[tab].GetComponentsInChildren<KXStageItem>())
        {
            if (item.StageInfo.StageID == stageId)
            {
                return item;
            }
        }
        throw new ArgumentException("no stage " + stageId);
    }

    /// <summary>Opens boss select with the first fighter raised to the given level.</summary>
    private static KXBossSelectPanel OpenBosses(Lobby lobby, int level)
    {
        // Fails early when STime is null, before any setup.
        Assert.NotNull(GameData.Singleton.STime);
        // Count is called after the level change, before the panel reads the fighter's numbers.
        GameData.Singleton.CurrentGang.SetArmorLevel(level);
        GameData.Singleton.CurrentGang.Count();
        // The mode is opened and its tutorial flag set before the main panel's boss sprite is
        // tapped.
        PlayerInfo.Singleton.BossModeIsOpen = true;
        PlayerPrefs.SetInt("tutorial_event_430", 1);
        // The main screen shows the fighter behind it before its boss button is tapped.
        lobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, GameData.Singleton.CurrentGang.ArmorM.Id, 0);
        Tap(((KXMainPanel)lobby.MainPanel).BossSprite.gameObject);
        return (KXBossSelectPanel)lobby.BossSelectPanel;
    }

    private static KXEndlessPanel OpenEndless(Lobby lobby)
    {
        // The mode is opened and its tutorial flag set before the endless sprite is tapped.
        PlayerInfo.Singleton.EndlessModeIsOpen = true;
        PlayerPrefs.SetInt("tutorial_event_430", 1);
        Tap(((KXMainPanel)lobby.MainPanel).EndlessSprite.gameObject);
        return (KXEndlessPanel)lobby.EndlessPanel;
    }
}
