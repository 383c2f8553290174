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
    static GameServer msServer;

    // ---------------------------------------------------------------- navigation

    [Fact]
    public void FirstScreenIsTheSignInThenPanelsSwitchInOneFrameAndGoBackByTitleAndEscape()
    {
        Lobby lobby = TestGame.StartToLobby();
        KXSignPanel sign = (KXSignPanel)lobby.SignPanel;
        KXTitlePanel title = (KXTitlePanel)lobby.TitlePanel;
        Assert.True(Shown(sign));
        Assert.False(Shown(lobby.MainPanel));
        Assert.True(Shown(title));
        Assert.False(title.BackBtnGo.activeSelf);

        UITap.Tap(sign.TakenRewardGo);
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        Assert.Equal("1", Lobby.LocationName);
        Assert.Equal("1000", Num(((KXPlayerPropertyPanel)lobby.PlayerProperty).Coin));

        // Spent stamina comes back on a countdown that Game feeds to the property bar.
        KXPlayerPropertyPanel property = (KXPlayerPropertyPanel)lobby.PlayerProperty;
        GameData.Singleton.ConsumeStamina(5);
        TestGame.Run(31);
        Assert.Equal("95", Num(property.Stamina));
        Assert.True(property.TimeUILabel.gameObject.activeSelf);
        Assert.Matches(@"^\(00:0[45]:\d\d\)$", property.TimeUILabel.text);

        // A switch shows the new panel and hides the old one on the next frame.
        KXMainMenuPanel menu = (KXMainMenuPanel)lobby.MainMenuPanel;
        UITap.Tap(Button(menu, "GO2Mission"));
        Assert.False(Shown(lobby.MissionPanel));
        TestGame.Run(1);
        Assert.True(Shown(lobby.MissionPanel));
        Assert.False(Shown(lobby.MainPanel));
        // The panel's own show puts up the title bar with a back button, a frame later.
        TestGame.Run(1);
        Assert.True(title.BackBtnGo.activeSelf);
        Assert.Equal("title_TaskList", title.TextUISprite.spriteName);

        PressEscape();
        Assert.True(Shown(lobby.MainPanel));
        Assert.False(Shown(lobby.MissionPanel));

        // The shop is left by the title bar's back button.
        UITap.Tap(Button(menu, "Go2Shop"));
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
        Assert.Equal(((int)GameData.Singleton.CurrentGang.CombatPower).ToString(), lobby.CombatPowerNumLabel.text);
        lobby.ShowLoading();
        Assert.Equal(KXUI.ShowV3X, lobby.KXLoadingGo.transform.localPosition.x);
        lobby.HideLoading();
        Assert.Equal(KXUI.HideV3X, lobby.KXLoadingGo.transform.localPosition.x);
        lobby.ShowLevelUp();
        lobby.ShowToast("one");
        lobby.ShowToast("two");
        Assert.Equal(new[] { "one", "two" }, Toasts());
        Assert.Single(Named("LevelUp(Clone)"));
        TestGame.Run(40);
        Assert.Empty(Toasts());
        Assert.Empty(Named("LevelUp(Clone)"));
        lobby.ShowToast("again");
        Assert.Equal(new[] { "again" }, Toasts());

        // Back on the main panel exits the game through the device's exit dialog.
        PressEscape();
        Assert.True(EngineHost.QuitRequested);
    }

    // ---------------------------------------------------------------- main panel

    [Fact]
    public void MainPanelShowsFighterPetVipAndTheGiftCountdownAndOpensEachModeByItsRule()
    {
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
        main.Go2EndlessMode();
        Assert.Contains("开心战机4级或拥有其他战机就可以进入啦！", Toasts());
        main.Go2BossMode();
        Assert.Contains("通关故事模式第一章节就可以进入啦！", Toasts());
        Assert.Equal("1", Lobby.LocationName);

        // A second fighter opens the endless mode (its dialog ends the second tutorial); a pet,
        // experience and a monthly card show when the main panel comes back.
        GangContainer gangs = GameData.Singleton.GangContainer;
        gangs.PurchaseGang((Gang)gangs.GangList[1]);
        PetModel pet = (PetModel)gangs.PetList[0];
        gangs.PurchasePet(pet);
        gangs.SelectPet(pet);
        gang.UpdateExpLeft(30);
        PlayerInfo.Singleton.PurchaseVipSuc();
        UITap.Tap(main.SuperManSprite.gameObject);
        TestGame.Run(2);
        Assert.Equal("20", Lobby.LocationName);
        PressEscape();
        Assert.True(Shown(main));
        Assert.True(main.PetSprite.gameObject.activeSelf);
        Assert.Equal(pet.Name, main.PetName.text);
        ArmorUpgRequirement need = (ArmorUpgRequirement)((System.Collections.ArrayList)CsvHelper.CsvMgr.GetInstance()
            .CsvParserCollection["Base-ArmorUp.csv"])[gang.ArmorM.Level];
        Assert.Equal(30f / need.ExpRequired, main.ExpProgressBar.value, 3);
        Assert.True(main.VipLabel.gameObject.activeSelf);
        Assert.Equal("剩余 [ffff00]30 [ffffff]天", main.VipLabel.text);
        Assert.True(main.ExtremeGo.activeSelf);
        TestGame.Run(31);
        Assert.Matches(@"^(01:59:\d\d|02:00:00)$", main.ExtremeTime.text);

        Assert.Equal("13", LocationAfter(main.Go2EndlessMode));
        PressEscape();
        Assert.Equal("16", LocationAfter(() => UITap.Tap(Button(main, "Go2LuckyDraw"))));
        PressEscape();
        Assert.Equal("21", LocationAfter(() => UITap.Tap(main.PetSprite.gameObject)));
        PressEscape();
        // The boss mode stays shut (a VIP gets no offer), and before its first stage the story
        // starts at once.
        Assert.Equal("1", LocationAfter(main.Go2BossMode));
        main.Go2StoryMode();
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Battle));
        Assert.Equal(Game.GameMode.Story, Game._GameMode);
        Assert.Equal("Scene_OuterSpace", GameData.Singleton.CurrentStage.StageBg);
    }

    // ---------------------------------------------------------------- helpers

    static Lobby StartSigned(string saveFolder = null, string proxy = null)
    {
        Lobby lobby = TestGame.StartToLobby(saveFolder, proxy: proxy);
        UITap.Tap(((KXSignPanel)lobby.SignPanel).TakenRewardGo);
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        return lobby;
    }

    /// <summary>The stand-in for the game's servers (config files, server time), started once.</summary>
    static string Online()
    {
        if (msServer == null)
        {
            msServer = new GameServer();
            msServer.Start(Path.Combine(TestGame.AssetsFolder, "StreamingAssets/CSV"), 0);
        }
        return "http://127.0.0.1:" + msServer.Port;
    }

    /// <summary>A panel on screen: active and moved in.</summary>
    static bool Shown(Component panel)
    {
        return panel && panel.gameObject.activeInHierarchy && panel.transform.localPosition.x == KXUI.ShowV3X;
    }

    /// <summary>A button below the script's object, by its path.</summary>
    static GameObject Button(Component script, string path)
    {
        return script.transform.Find(path).gameObject;
    }

    static string Num(GameObject propertyGo)
    {
        return propertyGo.transform.Find("Num").GetComponent<UILabel>().text;
    }

    static GameObject[] Named(string name)
    {
        return EngineHost.AllObjects.Where(go => go.name == name).ToArray();
    }

    static string[] Toasts()
    {
        return Named("Toast(Clone)").Select(go => go.GetComponent<Toast>().u.text).ToArray();
    }

    static string LocationAfter(Action tap)
    {
        tap();
        TestGame.Run(2);
        return Lobby.LocationName;
    }

    static void PressEscape()
    {
        EngineHost.SetKey(KeyCode.Escape, true);
        TestGame.Run(1);
        EngineHost.SetKey(KeyCode.Escape, false);
        TestGame.Run(1);
    }
}
