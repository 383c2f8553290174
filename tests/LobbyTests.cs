/*
 * Drives the game from its start up to the lobby through TestGame, taps UI objects with UITap and
 * then checks what the panels, PlayerInfo, GameData and the saved progress show. Each test starts
 * with TestGame.StartToLobby, most of them through StartSigned, which takes the day's sign-in
 * reward so that the main panel is on screen. Tests that pass one save folder to two starts check
 * what the second start reads back. Frames advance only through TestGame.Run and RunUntil, so
 * panel switches, animations and toasts are checked after a counted number of frames. msServer is
 * shared by every test that goes online.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The lobby as the player meets it: the first screen and the moves between panels, the main
/// panel, the main menu, the daily sign-in, the missions, and the progress kept from one start
/// (and one day) to the next.
/// </summary>
public class LobbyTests
{
    /// <summary>
    /// Null until Online is first called; after that it is reused, so every online test in the run
    /// talks to the same server on the same port.
    /// </summary>
    static GameServer msServer;

    // ---------------------------------------------------------------- navigation

    [Fact]
    public void FirstScreenIsTheSignInThenPanelsSwitchInOneFrameAndGoBackByTitleAndEscape()
    {
        // On a fresh start the sign-in panel is shown before the main panel, and the title bar is
        // up without its back button.
        Lobby lobby = TestGame.StartToLobby();
        KXSignPanel sign = (KXSignPanel)lobby.SignPanel;
        KXTitlePanel title = (KXTitlePanel)lobby.TitlePanel;
        Assert.True(Shown(sign));
        Assert.False(Shown(lobby.MainPanel));
        Assert.True(Shown(title));
        Assert.False(title.BackBtnGo.activeSelf);
        // The sign-in panel locks the back key.
        PressEscape();
        // Holding Escape for a frame leaves the sign-in panel where it is.
        Assert.True(Shown(sign));

        // Taking the reward is the way off the sign-in panel; RunUntil keeps stepping frames until
        // the main panel is on screen, which then reports location "1" and the day-one coins.
        UITap.Tap(sign.TakenRewardGo);
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        Assert.Equal("1", Lobby.LocationName);
        Assert.Equal("1000", Num(((KXPlayerPropertyPanel)lobby.PlayerProperty).Coin));

        // Spent stamina comes back on a countdown that Game feeds to the property bar.
        KXPlayerPropertyPanel property = (KXPlayerPropertyPanel)lobby.PlayerProperty;
        // After 5 are spent the bar reads 95, and the timer label is matched loosely: its minutes
        // may read 04 or 05 depending on how far the countdown has ticked in those frames.
        GameData.Singleton.ConsumeStamina(5);
        TestGame.Run(31);
        Assert.Equal("95", Num(property.Stamina));
        Assert.True(property.TimeUILabel.gameObject.activeSelf);
        Assert.Matches(@"^\(00:0[45]:\d\d\)$", property.TimeUILabel.text);

        // A switch shows the new panel and hides the old one on the next frame.
        KXMainMenuPanel menu = (KXMainMenuPanel)lobby.MainMenuPanel;
        UITap.Tap(Button(menu, "GO2Mission"));
        // Checked straight after the tap, before any frame runs, which shows that the switch waits
        // for the next frame.
        Assert.False(Shown(lobby.MissionPanel));
        TestGame.Run(1);
        Assert.True(Shown(lobby.MissionPanel));
        Assert.False(Shown(lobby.MainPanel));
        // The panel's own show puts up the title bar with a back button, a frame later.
        TestGame.Run(1);
        Assert.True(title.BackBtnGo.activeSelf);
        // The title sprite depends on the panel that was switched to.
        Assert.Equal("title_TaskList", title.TextUISprite.spriteName);

        // Escape from a sub-panel goes back to the main panel rather than locking as it does on
        // sign-in.
        PressEscape();
        Assert.True(Shown(lobby.MainPanel));
        Assert.False(Shown(lobby.MissionPanel));

        // The shop is left by the title bar's back button.
        UITap.Tap(Button(menu, "Go2Shop"));
        // Two frames cover the switch plus the panel's own show; CurrentPanelID follows the shop
        // and, after the back button, the lobby again.
        TestGame.Run(2);
        Assert.Equal(KXPanel.PanelID.Shop, Game.Singleton.CurrentPanelID);
        UITap.Tap(title.BackBtnGo);
        TestGame.Run(2);
        Assert.True(Shown(lobby.MainPanel));
        Assert.Equal(KXPanel.PanelID.Lobby, Game.Singleton.CurrentPanelID);

        // The lobby's overlays: combat power, the loading cover, the level-up effect and toasts,
        // which go away once their animation ends.
        lobby.ShowCombatPower();
        Assert.True(lobby.CombatPowerGo.activeSelf);
        // The label shows the combat power cast to int, so a fraction is cut off: 123.9 would read
        // "123".
        Assert.Equal(((int)GameData.Singleton.CurrentGang.CombatPower).ToString(), lobby.CombatPowerNumLabel.text);
        lobby.ShowLoading();
        // The loading cover is moved in and out by its x position, using the same ShowV3X and
        // HideV3X values that Shown tests.
        Assert.Equal(KXUI.ShowV3X, lobby.KXLoadingGo.transform.localPosition.x);
        lobby.HideLoading();
        Assert.Equal(KXUI.HideV3X, lobby.KXLoadingGo.transform.localPosition.x);
        lobby.ShowLevelUp();
        lobby.ShowToast("one");
        lobby.ShowToast("two");
        // Both toasts are on screen at once, in the order they were shown, so a new toast does not
        // replace the one already up.
        Assert.Equal(new[] { "one", "two" }, Toasts());
        Assert.Single(Named("LevelUp(Clone)"));
        // Forty frames outlast the toast and level-up animations, after which their clones are
        // gone; a later toast starts a fresh list.
        TestGame.Run(40);
        Assert.Empty(Toasts());
        Assert.Empty(Named("LevelUp(Clone)"));
        lobby.ShowToast("again");
        Assert.Equal(new[] { "again" }, Toasts());

        // Back on the main panel exits the game through the device's exit dialog.
        PressEscape();
        // On the main panel, unlike on sub-panels, Escape reaches the quit request.
        Assert.True(EngineHost.QuitRequested);
    }

    // ---------------------------------------------------------------- main panel

    [Fact]
    public void MainPanelShowsFighterPetVipAndTheGiftCountdownAndOpensEachModeByItsRule()
    {
        // A fresh fighter shows level 1 and its FinalHp cut to an int, with no pet and no extreme
        // offer.
        Lobby lobby = StartSigned();
        KXMainPanel main = (KXMainPanel)lobby.MainPanel;
        Gang gang = GameData.Singleton.CurrentGang;
        Assert.Equal("1", main.SmLevel.text);
        Assert.Equal(((int)gang.FinalHp).ToString(), main.SmHp.text);
        Assert.Equal("charname_" + gang.SuperManId, main.SmNameSprite.spriteName);
        Assert.False(main.PetSprite.gameObject.activeSelf);
        Assert.True(main.VipName.activeSelf);
        Assert.False(main.ExtremeGo.activeSelf);

        // Locked endless and boss modes tell how to open them.
        UITap.Tap(main.EndlessSprite.gameObject);
        Assert.Contains("开心战机4级或拥有其他战机就可以进入啦！", Toasts());
        UITap.Tap(main.BossSprite.gameObject);
        Assert.Contains("通关故事模式第一章节就可以进入啦！", Toasts());
        // Locked modes only toast; the location stays "1".
        Assert.Equal("1", Lobby.LocationName);

        // A second fighter opens the endless mode (its dialog ends the second tutorial); a pet,
        // experience and a monthly card show when the main panel comes back.
        GangContainer gangs = GameData.Singleton.GangContainer;
        // GangList[1] is bought as the second fighter; the pet is bought and then selected so that
        // the main panel has one to show.
        gangs.PurchaseGang((Gang)gangs.GangList[1]);
        PetModel pet = (PetModel)gangs.PetList[0];
        gangs.PurchasePet(pet);
        gangs.SelectPet(pet);
        gang.UpdateExpLeft(30);
        PlayerInfo.Singleton.PurchaseVipSuc();
        // Tapping the fighter opens location "20"; on Escape the main panel shows again and picks
        // up the pet, experience and monthly card.
        UITap.Tap(main.SuperManSprite.gameObject);
        TestGame.Run(2);
        Assert.Equal("20", Lobby.LocationName);
        PressEscape();
        Assert.True(Shown(main));
        Assert.True(main.PetSprite.gameObject.activeSelf);
        Assert.Equal(pet.Name, main.PetName.text);
        // The row of Base-ArmorUp.csv at the armor level gives the experience needed; with 30
        // gained and, for example, 100 required, the bar must read 0.3, compared to three decimal
        // places.
        ArmorUpgRequirement need = (ArmorUpgRequirement)((System.Collections.ArrayList)CsvHelper.CsvMgr.GetInstance()
            .CsvParserCollection["Base-ArmorUp.csv"])[gang.ArmorM.Level];
        Assert.Equal(30f / need.ExpRequired, main.ExpProgressBar.value, 3);
        Assert.True(main.VipLabel.gameObject.activeSelf);
        Assert.Equal("剩余 [ffff00]30 [ffffff]天", main.VipLabel.text);
        // After the monthly card is bought, the extreme offer and its countdown appear.
        Assert.True(main.ExtremeGo.activeSelf);
        TestGame.Run(31);
        // After 31 frames the countdown reads two hours or just under, so both 02:00:00 and
        // 01:59:ss are accepted.
        Assert.Matches(@"^(01:59:\d\d|02:00:00)$", main.ExtremeTime.text);

        // Each tap must be handled and lands on its own location; Escape returns to the main panel
        // before the next tap.
        Assert.Equal("13", LocationAfter(() => UITap.Tap(main.EndlessSprite.gameObject)));
        PressEscape();
        Assert.Equal("16", LocationAfter(() => UITap.Tap(Button(main, "Go2LuckyDraw"))));
        PressEscape();
        Assert.Equal("21", LocationAfter(() => UITap.Tap(main.PetSprite.gameObject)));
        PressEscape();
        // The boss mode stays shut (a VIP gets no offer), and before its first stage the story
        // starts at once.
        Assert.Equal("1", LocationAfter(() => UITap.Tap(main.BossSprite.gameObject)));
        UITap.Tap(Button(main, "Go2StoryMode"));
        // The story tap leads straight into battle, so the test waits on the Battle state and then
        // checks the mode and the stage background.
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Battle));
        Assert.Equal(Game.GameMode.Story, Game._GameMode);
        Assert.Equal("Scene_OuterSpace", GameData.Singleton.CurrentStage.StageBg);
    }

    // ---------------------------------------------------------------- main menu

    [Fact]
    public void MainMenuSlidesSettingsTogglesSoundAsksTheDeviceSendsFeedbackAndShowsTheMissionDot()
    {
        // About and more games are in the telecom build only.
        Device.IsTelecomBuild = true;
        // IsTelecomBuild is static, so the finally block sets it back for every test that runs
        // after this one.
        try
        {
            Lobby lobby = StartSigned();
            KXMainMenuPanel menu = (KXMainMenuPanel)lobby.MainMenuPanel;
            Assert.False(menu.MissionNotification.activeSelf);

            // The settings slide runs for ten frames and ends with the panel at y = 50.
            UITap.Tap(menu.SettingGO);
            TestGame.Run(10);
            Assert.True(menu.SettingGO.activeSelf);
            Assert.Equal(50f, menu.SettingTrf.localPosition.y);
            // The sound button pauses the global AudioListener and swaps its sprite; a second tap
            // undoes both.
            UITap.Tap(menu.SoundSprite.gameObject);
            Assert.True(AudioListener.pause);
            Assert.Equal("Subtn_Sound_Off", menu.SoundSprite.spriteName);
            UITap.Tap(menu.SoundSprite.gameObject);
            Assert.False(AudioListener.pause);
            Assert.Equal("Subtn_Sound_On", menu.SoundSprite.spriteName);
            // Hiding takes twelve frames, after which the settings object is inactive.
            UITap.Tap(Button(menu, "SettingGO/HideSetting"));
            TestGame.Run(12);
            Assert.False(menu.SettingGO.activeSelf);

            // About opens the lobby dialog under location "0ABOUT", and Escape closes it and sets
            // location "1" again.
            UITap.Tap(menu.AboutSprite.gameObject);
            TestGame.Run(1);
            Assert.True(Shown(lobby.LobbyDialog));
            Assert.Equal("0ABOUT", Lobby.LocationName);
            PressEscape();
            Assert.False(Shown(lobby.LobbyDialog));
            Assert.Equal("1", Lobby.LocationName);

            // Logged captures the lines written while both taps run, so the device calls can be
            // checked by their logged text with the URL and the phone number.
            string[] device = Logged(() =>
            {
                UITap.Tap(menu.MoreSprite.gameObject);
                UITap.Tap(Button(menu, "ComplainGo/StartComplain"));
            });
            Assert.Contains("device: more games " + Device.MoreGamesUrl, device);
            Assert.Contains("device: dial " + Device.ComplaintTel, device);

            // The feedback form takes neither an empty text nor a forbidden word.
            SendEmailMessage feedback = menu.FeedBackGo.GetComponent<SendEmailMessage>();
            // Four inputs in turn: one made only of a space, two that are refused for their
            // content, and one that is accepted; the toasts come in the same order.
            foreach (string text in new[] { " ", "你是傻逼", "傻了吗你个傻逼", "很好玩" })
            {
                feedback.ContentLabel.text = text;
                UITap.Tap(Button(feedback, "Send"));
            }
            Assert.Equal(new[] { ToastTextUtil.TOAST_SENDEMAIL_CANT_NULL, ToastTextUtil.TOAST_SENDEMAIL_CONTENT_ERROR,
                ToastTextUtil.TOAST_SENDEMAIL_CONTENT_ERROR, ToastTextUtil.TOAST_SENDEMAIL_SUCESS }, Toasts());
            // The accepted text is sent as a DCAgent event carrying it, and the field is then
            // cleared.
            Assert.Equal("event(反馈意见:很好玩)", DCAgent.Events.Last());
            Assert.Equal("", feedback.ContentLabel.text);

            // A mission done while away shows the red dot when the menu comes back with the main panel.
            GangContainer gangs = GameData.Singleton.GangContainer;
            // The same two pet purchases complete achievement 2500001 in the claim test below.
            gangs.PurchasePet((PetModel)gangs.PetList[0]);
            gangs.PurchasePet((PetModel)gangs.PetList[1]);
            // The shop runs at location "17" and logs store_enter on entry.
            UITap.Tap(Button(menu, "Go2Shop"));
            TestGame.Run(2);
            Assert.Equal("17", Lobby.LocationName);
            Assert.True(Shown(lobby.ShopPanel));
            Assert.Equal("event(store_enter)", DCAgent.Events.Last());
            PressEscape();
            // The extra frame lets the menu show again with the main panel, and that show turns
            // the dot on.
            TestGame.Run(1);
            Assert.True(menu.MissionNotification.activeSelf);

            // The menu's exit button asks to quit directly, with no Escape needed.
            UITap.Tap(menu.ExitSprite.gameObject);
            Assert.True(EngineHost.QuitRequested);
        }
        finally
        {
            Device.IsTelecomBuild = false;
        }
    }

    // ---------------------------------------------------------------- daily sign-in

    [Fact]
    public void TakingTodaysSignInRewardGrantsItAndTheVipDiamondsMarksTheDayAndMovesToTheMainPanel()
    {
        // The monthly card is bought before the reward is taken, so the day's VIP diamonds come
        // with it.
        Lobby lobby = TestGame.StartToLobby();
        PlayerInfo.Singleton.PurchaseVipSuc();
        KXSignPanel sign = (KXSignPanel)lobby.SignPanel;
        KXSignItem[] days = SignDays(sign);
        Assert.Equal(new[] { 1, 2, 3, 4, 5, 6, 7 }, days.Select(d => d.SignModel.day));
        // Yellow marks the day to take today and white marks a later day; in the new-day test day
        // 2 turns yellow.
        Assert.Equal("[ffff00]1000", days[0].KXRewardItemUI.RewardInfo.text);
        Assert.Equal("[ffffff]2", days[1].KXRewardItemUI.RewardInfo.text);
        Assert.DoesNotContain(days, d => d.MarkReward.activeSelf);

        UITap.Tap(sign.TakenRewardGo);
        // The button hides as soon as it is tapped, so the reward cannot be asked for twice.
        Assert.False(sign.TakenRewardGo.activeSelf);
        KXRewardShowPanel reward = (KXRewardShowPanel)lobby.RewardShowPanel;
        Assert.True(Shown(reward));
        Assert.Equal("[ffffff]金币[ffff00]+1000", reward.RewardInfo.text);

        // 35 frames close the reward panel, after which day 1 is marked, isSign is saved as 1, and
        // 1000 coins plus the card's 80 diamonds are granted.
        TestGame.Run(35);
        Assert.False(Shown(reward));
        Assert.True(days[0].MarkReward.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt("isSign"));
        Assert.Equal(1000, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(80, PlayerInfo.Singleton.TotalDiamond);
        Assert.Contains("你已经获得今天的月卡福利：钻石[ffff00]x80\n[ffffff]还可以领取：[ffff00]30[ffffff]天", Toasts());

        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        // Unity's bool operator on a destroyed object is false, so this checks that the sign panel
        // was destroyed and not only hidden.
        Assert.False(sign);
        // One more frame lets the property bar show the new coin and diamond counts.
        TestGame.Run(1);
        Assert.Equal("1000", Num(((KXPlayerPropertyPanel)lobby.PlayerProperty).Coin));
        Assert.Equal("80", Num(((KXPlayerPropertyPanel)lobby.PlayerProperty).Diamond));
    }

    [Fact]
    public void SigningInTwiceOnOneDayGrantsTheRewardOnceAndTheNextStartThatDayOpensTheMainPanel()
    {
        // Both starts use this folder, so the second start reads what the first one saved.
        string save = TestGame.NewFolder();
        Lobby lobby = TestGame.StartToLobby(save);
        GameObject taken = ((KXSignPanel)lobby.SignPanel).TakenRewardGo;
        Assert.True(UITap.Tap(taken));
        // Tap returns whether the tap was handled; with the button already hidden, the second tap
        // does nothing.
        Assert.False(UITap.Tap(taken));
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        // Sixty more frames let any late grant land; the coins still read 1000, which shows the
        // reward came only once.
        TestGame.Run(60);
        Assert.Equal(1000, PlayerInfo.Singleton.TotalCoin);

        // A second start on the same day skips the sign-in and keeps the sign count at 1 and the
        // coins unchanged.
        lobby = TestGame.StartToLobby(save);
        Assert.True(Shown(lobby.MainPanel));
        Assert.False(Shown(lobby.SignPanel));
        Assert.Equal(1, PlayerInfo.Singleton.ContinuousSign);
        Assert.Equal(1000, PlayerInfo.Singleton.TotalCoin);
    }

    // ---------------------------------------------------------------- missions

    [Fact]
    public void MissionsProgressFromBattleResultsAndSpendingAreClaimedWithTheirDotsAndTheBossModeOpens()
    {
        // Online gives the game the server time that the event missions need.
        Lobby lobby = StartSigned(proxy: Online());
        KXMissionPanel missions = (KXMissionPanel)lobby.MissionPanel;
        KXMainMenuPanel menu = (KXMainMenuPanel)lobby.MainMenuPanel;
        MissionContainer mc = GameData.Singleton.MissionContainer;
        UITap.Tap(Button(menu, "GO2Mission"));
        TestGame.Run(2);
        Assert.Equal(6, Rows(missions.MainMC).Length);
        Assert.Equal(6, Rows(missions.DailyMC).Length);
        Assert.Equal(8, Rows(missions.AchieveMC).Length);
        // Mission 1100001 starts at 0/1 with no claim button showing.
        KXMissionItem chapter = Row(missions.MainMC, 1100001);
        Assert.Equal("0/1", chapter.MissionProgress.text);
        Assert.False(chapter.TakenGameObject.activeSelf);

        // The result screen of the first chapter's last stage completes the chapter mission and
        // opens the boss mode with its dialog.
        mc.CheckBattleResultMission(GameData.Singleton.EastStageContainer.GetStageInfoByIndex(3));
        Assert.True(PlayerInfo.Singleton.BossModeIsOpen);
        Assert.Equal("[ffff00]任务[ffffff]简单难度通关第 1章[ffff00]已完成！", Named("ToastForTask(Clone)").Single()
            .GetComponent<ToastForTask>().u.text);
        DialogueSecondTutorial bossDialog = Named("Dialog_SecondTutorial(Clone)").Single().GetComponent<DialogueSecondTutorial>();
        Assert.Equal("BOSS模式", bossDialog.TitleLabel.text);

        // Escape leaves the mission panel; the menu then shows the red dot for the completed
        // chapter mission.
        PressEscape();
        Assert.True(menu.MissionNotification.activeSelf);
        UITap.Tap(Button(menu, "GO2Mission"));
        TestGame.Run(2);
        Assert.True(missions.MainGO.transform.Find("Notification").gameObject.activeSelf);
        // Claiming pays the 20 diamonds and reuses the same row for mission 1100002, whose
        // progress is already 1/2; the tab dot then goes off.
        Assert.True(UITap.Tap(chapter.TakenGameObject));
        Assert.Equal(20, PlayerInfo.Singleton.TotalDiamond);
        Assert.Contains("[ffffff]钻石[ffff00]*20", Toasts());
        // The next chapter mission takes the row.
        Assert.Equal(1100002, chapter.MissionModel.MissionId);
        Assert.Equal("1/2", chapter.MissionProgress.text);
        Assert.False(missions.MainGO.transform.Find("Notification").gameObject.activeSelf);

        // Spending the 20 diamonds completes today's spending mission.
        Assert.True(lobby.Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG, 20, "test"));
        missions.UpdateList();
        Assert.True(missions.DailyGO.transform.Find("Notification").gameObject.activeSelf);
        KXMissionItem spend = Row(missions.DailyMC, 4900001);
        Assert.Equal("20/20", spend.MissionProgress.text);
        // One spend counts toward both the daily mission and achievement 2350001.
        Assert.Equal("20/100", Row(missions.AchieveMC, 2350001).MissionProgress.text);
        UITap.Tap(spend.TakenGameObject);
        TestGame.Run(1);
        // The claimed daily mission pays 2000 coins on top of the 1000 from sign-in, and its row
        // leaves the list, so 6 rows become 5.
        Assert.Equal(1000 + 2000, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(5, Rows(missions.DailyMC).Length);
        Assert.False(missions.DailyGO.transform.Find("Notification").gameObject.activeSelf);

        // The boss dialog raised earlier is still up; its Go button opens boss select and removes
        // the dialog.
        UITap.Tap(Button(bossDialog, "Go"));
        TestGame.Run(2);
        Assert.True(Shown(lobby.BossSelectPanel));
        Assert.Empty(Named("Dialog_SecondTutorial(Clone)"));
    }

    [Fact]
    public void AMissionNotCompleteCannotBeClaimedAndAClaimedOneGivesItsRewardOnce()
    {
        Lobby lobby = StartSigned();
        UITap.Tap(Button(lobby.MainMenuPanel, "GO2Mission"));
        TestGame.Run(2);
        KXMissionPanel missions = (KXMissionPanel)lobby.MissionPanel;
        // Offline the server time is unknown: the event tab stays locked and empty.
        Assert.False(missions.EventGO.GetComponent<UIToggle>().enabled);
        Assert.Empty(Rows(missions.EventMC));
        // While the mission is incomplete, a tap is not handled, and calling GetReward directly
        // neither marks it nor pays anything.
        KXMissionItem pets = Row(missions.AchieveMC, 2500001);
        Assert.False(UITap.Tap(pets.TakenGameObject));
        pets.MissionModel.GetReward();
        Assert.False(pets.MissionModel.IsGetReward);
        Assert.Equal(0, PlayerInfo.Singleton.TotalDiamond);

        GangContainer gangs = GameData.Singleton.GangContainer;
        // Two pets complete the mission, and UpdateList sorts it to the first row.
        gangs.PurchasePet((PetModel)gangs.PetList[0]);
        gangs.PurchasePet((PetModel)gangs.PetList[1]);
        missions.UpdateList();
        // A completed mission moves up its list, and its row with it.
        pets = Row(missions.AchieveMC, 2500001);
        Assert.Same(pets, Rows(missions.AchieveMC)[0]);
        Assert.True(UITap.Tap(pets.TakenGameObject));
        // A second GetReward after the claim changes nothing: the diamonds stay at 20.
        pets.MissionModel.GetReward();
        TestGame.Run(1);
        Assert.True(pets.MissionModel.IsGetReward);
        Assert.Equal(20, PlayerInfo.Singleton.TotalDiamond);
        // Once claimed, the achievement's row is gone after a frame.
        Assert.Null(Row(missions.AchieveMC, 2500001));
    }

    [Fact]
    public void OnlineTheStartFetchesTheServerTimeSoTheEventMissionsOpenCountAndAreClaimed()
    {
        string save = TestGame.NewFolder();
        Lobby lobby = StartSigned(save, Online());
        // An online start stores the server time in STime, which enables the event tab and its 8
        // rows.
        Assert.NotNull(GameData.Singleton.STime);
        KXMissionPanel missions = (KXMissionPanel)lobby.MissionPanel;
        UITap.Tap(Button(lobby.MainMenuPanel, "GO2Mission"));
        TestGame.Run(2);
        Assert.True(missions.EventGO.GetComponent<UIToggle>().enabled);
        Assert.Equal(8, Rows(missions.EventMC).Length);
        Assert.Equal("0/10", Row(missions.EventMC, 3610001).MissionProgress.text);

        // Ten draws in the lucky draw complete the draw-count event mission.
        PressEscape();
        // The balance is set to 200 diamonds before the ten-draw is tapped, so the draw is not
        // refused for lack of diamonds.
        PlayerInfo.Singleton.TotalDiamond = 200;
        UITap.Tap(Button(lobby.MainPanel, "Go2LuckyDraw"));
        TestGame.RunUntil(() => Shown(lobby.LuckyDrawPanel));
        UITap.Tap(Button(lobby.LuckyDrawPanel, "mStep1/TenStep2"));
        PressEscape();
        UITap.Tap(Button(lobby.MainMenuPanel, "GO2Mission"));
        TestGame.Run(2);
        KXMissionItem draws = Row(missions.EventMC, 3610001);
        Assert.Equal("10/10", draws.MissionProgress.text);
        Assert.True(missions.EventGO.transform.Find("Notification").gameObject.activeSelf);
        // The reward is checked against the balance just before the claim, since the draw itself
        // has already spent diamonds.
        int diamonds = PlayerInfo.Singleton.TotalDiamond;
        Assert.True(UITap.Tap(draws.TakenGameObject));
        TestGame.Run(1);
        Assert.True(GameData.Singleton.MissionContainer.GetMissionById(3610001).IsGetReward);
        Assert.Equal(diamonds + 30, PlayerInfo.Singleton.TotalDiamond);

        // A daily mission claimed today stays in the daily list at the next start; it gets no row,
        // and each row shows one of the others.
        Row(missions.DailyMC, 4740001).MissionModel.UpdateProgress(1);
        missions.UpdateList();
        Assert.True(UITap.Tap(Row(missions.DailyMC, 4740001).TakenGameObject));
        lobby = TestGame.StartToLobby(save, proxy: Online());
        UITap.Tap(Button(lobby.MainMenuPanel, "GO2Mission"));
        TestGame.Run(2);
        // The ids are sorted before the check, because row order follows completion state.
        Assert.Equal(new[] { 4720001, 4730001, 4800001, 4810001, 4900001 },
            Rows(((KXMissionPanel)lobby.MissionPanel).DailyMC).Select(r => r.MissionModel.MissionId).OrderBy(id => id));
    }

    // ---------------------------------------------------------------- saved progress and the new day

    [Fact]
    public void ASecondStartReadsBackCurrenciesStaminaFightersPetsMaterialsMissionsAndTheSignIn()
    {
        string save = TestGame.NewFolder();
        // Only the save folder matters here; the returned lobby is replaced by the second start.
        StartSigned(save);
        GangContainer gangs = GameData.Singleton.GangContainer;
        Gang second = (Gang)gangs.GangList[1];
        gangs.PurchaseGang(second);
        gangs.SelectGang(second);
        MaterialPackageContainer goods = GameData.Singleton.MaterialPackage;
        goods.CheckGoods(0, 1);
        goods.CheckGoods(10007, 50);
        goods.CheckGoods(30301, 3);
        GameData.Singleton.ConsumeStamina(10);

        Lobby lobby = TestGame.StartToLobby(save);
        Assert.True(Shown(lobby.MainPanel));
        KXPlayerPropertyPanel property = (KXPlayerPropertyPanel)lobby.PlayerProperty;
        // Stamina 90 after 10 were spent, 1000 coins, and 50 diamonds, all read back from the
        // save.
        Assert.Equal(new[] { "90", "1000", "50" }, new[] { Num(property.Stamina), Num(property.Coin), Num(property.Diamond) });
        Assert.Same(GameData.Singleton.GangContainer.GangList[1], GameData.Singleton.CurrentGang);
        Assert.Equal("charname_" + second.SuperManId, ((KXMainPanel)lobby.MainPanel).SmNameSprite.spriteName);
        Assert.True(((PetModel)GameData.Singleton.GangContainer.PetList[0]).IsBuy);
        Assert.Equal(3, GameData.Singleton.MaterialPackage.GetQtyById(30301));
        // The completion of mission 2450001 and the achievement dot also survive the restart.
        Assert.True(GameData.Singleton.MissionContainer.GetMissionById(2450001).IsComplete);
        Assert.True(GameData.Singleton.MissionContainer.AchieveNotification);
        Assert.Equal(1, PlayerInfo.Singleton.ContinuousSign);
    }

    [Fact]
    public void ANewDayOpensTheNextSignInDayAndResetsTheDailyMissionsAndTheBossAndEndlessTries()
    {
        string save = TestGame.NewFolder();
        Lobby lobby = StartSigned(save);
        GameData data = GameData.Singleton;
        // One boss try and one endless try are used up, and the daily spend mission is completed
        // and claimed, so the reset can be seen.
        data.BossChallengeCount--;
        data.EndlessChallengeCount--;
        data.MaterialPackage.CheckGoods(10007, 20);
        lobby.Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG, 20, "test");
        MissionModel spend = data.MissionContainer.GetMissionById(4900001);
        data.MissionContainer.GetMissionReward(spend);
        Assert.True(spend.IsGetReward);

        // Writing yesterday's date, in yyyy-MM-dd invariant format, to the player table's
        // LastLoginDate tag makes the next start on this folder count as a new day.
        ES2.Save<string>(DateTime.Now.Date.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture),
            ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER) + "?tag=LastLoginDate", ES2Manager.OPEN_SETTING);
        lobby = TestGame.StartToLobby(save);
        // The new day sets both try counts back to 3 and resets the daily mission, while
        // achievement 2350001 keeps its 20.
        Assert.Equal(3, GameData.Singleton.BossChallengeCount);
        Assert.Equal(3, GameData.Singleton.EndlessChallengeCount);
        spend = GameData.Singleton.MissionContainer.GetMissionById(4900001);
        Assert.False(spend.IsComplete || spend.IsGetReward);
        Assert.Equal(0, spend.CompleteProgress);
        Assert.Equal(20, GameData.Singleton.MissionContainer.GetMissionById(2350001).CompleteProgress);

        KXSignPanel sign = (KXSignPanel)lobby.SignPanel;
        Assert.True(Shown(sign));
        KXSignItem[] days = SignDays(sign);
        // Day 1 stays marked and day 2 is now the yellow one to take; its reward is 2 shields, and
        // the sign count goes to 2.
        Assert.True(days[0].MarkReward.activeSelf);
        Assert.Equal("[ffff00]2", days[1].KXRewardItemUI.RewardInfo.text);
        UITap.Tap(sign.TakenRewardGo);
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        Assert.Equal(2, PlayerInfo.Singleton.TotalShield);
        Assert.Equal(2, PlayerInfo.Singleton.ContinuousSign);
    }

    // ---------------------------------------------------------------- helpers

    static KXMissionItem[] Rows(KXMissionContent tab)
    {
        // GetComponentsInChildren without includeInactive skips inactive objects, so hidden rows
        // are not counted; the order follows the hierarchy.
        return tab.Grid.GetComponentsInChildren<KXMissionItem>();
    }

    static KXMissionItem Row(KXMissionContent tab, int missionId)
    {
        // Null when no shown row carries the id, which is how a claimed mission's removal is
        // checked.
        return Rows(tab).FirstOrDefault(r => r.MissionModel.MissionId == missionId);
    }

    static KXSignItem[] SignDays(KXSignPanel sign)
    {
        return sign.ItemTotal.GetComponentsInChildren<KXSignItem>();
    }

    /// <summary>The lines the game logs while the action runs.</summary>
    static string[] Logged(Action action)
    {
        // The old delegate is put back in finally, even if the action throws, so later logging is
        // not captured.
        Action<string> log = EngineHost.Log;
        System.Collections.Generic.List<string> lines = new System.Collections.Generic.List<string>();
        EngineHost.Log = lines.Add;
        try
        {
            action();
        }
        finally
        {
            EngineHost.Log = log;
        }
        return lines.ToArray();
    }

    static Lobby StartSigned(string saveFolder = null, string proxy = null)
    {
        Lobby lobby = TestGame.StartToLobby(saveFolder, proxy: proxy);
        UITap.Tap(((KXSignPanel)lobby.SignPanel).TakenRewardGo);
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        // The overlays the main panel asks for come up a frame later.
        TestGame.Run(1);
        return lobby;
    }

    /// <summary>The stand-in for the game's servers (config files, server time), started once.</summary>
    static string Online()
    {
        if (msServer == null)
        {
            msServer = new GameServer();
            // The server reads the CSV folder under StreamingAssets and is started with port 0;
            // the URL uses whatever Port it reports.
            msServer.Start(Path.Combine(TestGame.AssetsFolder, "StreamingAssets/CSV"), 0);
        }
        return "http://127.0.0.1:" + msServer.Port;
    }

    /// <summary>A panel on screen: active and moved in.</summary>
    static bool Shown(Component panel)
    {
        // Unity's bool check treats a destroyed panel as false; a panel that is active but moved
        // to HideV3X also counts as not shown.
        return panel && panel.gameObject.activeInHierarchy && panel.transform.localPosition.x == KXUI.ShowV3X;
    }

    /// <summary>A button below the script's object, by its path.</summary>
    static GameObject Button(Component script, string path)
    {
        // Transform.Find returns null for a wrong path, so a bad path fails here with a
        // NullReferenceException.
        return script.transform.Find(path).gameObject;
    }

    static string Num(GameObject propertyGo)
    {
        // Each property bar shows its value in a child label named "Num".
        return propertyGo.transform.Find("Num").GetComponent<UILabel>().text;
    }

    static GameObject[] Named(string name)
    {
        // The match is exact, so names include the "(Clone)" suffix that Unity gives to
        // instantiated objects.
        return EngineHost.AllObjects.Where(go => go.name == name).ToArray();
    }

    static string[] Toasts()
    {
        // The text of each toast on screen, in AllObjects order.
        return Named("Toast(Clone)").Select(go => go.GetComponent<Toast>().u.text).ToArray();
    }

    static string LocationAfter(Func<bool> tap)
    {
        // The tap must be handled; two frames then let the switch and the panel's own show finish
        // before the location is read.
        Assert.True(tap());
        TestGame.Run(2);
        return Lobby.LocationName;
    }

    static void PressEscape()
    {
        EngineHost.SetKey(KeyCode.Escape, true);
        // Held for one frame, then released, with one more frame so that the key is up before the
        // next step and a following PressEscape starts a new press.
        TestGame.Run(1);
        EngineHost.SetKey(KeyCode.Escape, false);
        TestGame.Run(1);
    }
}
