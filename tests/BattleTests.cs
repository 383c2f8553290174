using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles started as the lobby starts them: the story button (the tutorial stage on a new save),
/// a stage of the story map or a boss of the boss panel and the fight button of their details;
/// then frames driven until the game is back in the lobby.
/// </summary>
public class BattleTests
{
    static BattleResultModel Result { get { return GameData.Singleton.BattleResultModel; } }

    static GameScene Scene { get { return GameScene.Singleton; } }

    /// <summary>A copy of Assets with each (file from the CSV folder, old text, new text) replaced.</summary>
    static string AssetsWith(params string[] edits)
    {
        string assets = TestGame.CopyOfAssets();
        for (int i = 0; i < edits.Length; i += 3)
        {
            string file = Path.Combine(assets, "StreamingAssets/CSV/" + edits[i]);
            File.WriteAllText(file, File.ReadAllText(file).Replace(edits[i + 1], edits[i + 2]));
        }
        return assets;
    }

    /// <summary>Enemies of the first difficulty level hit as hard as they can and live long.</summary>
    static string StrongEnemies()
    {
        return AssetsWith("Base-EnemyAtk.csv", "\r\n10.0,12.0,", "\r\n5000.0,5000.0,", "Base-EnemyHP.csv", "\r\n50.0,80.0,", "\r\n5000.0,5000.0,");
    }

    /// <summary>Until the hero has control after its entrance (or has fallen before).</summary>
    static void WaitForHeroInControl()
    {
        TestGame.RunUntil(() => Scene.mSuperMan != null
            && (Scene.mSuperMan.BehaviorFSM.CurrentBehavior == BasicSuperManBehaviors.MOVE_ATTACK || Scene.mSuperMan.IsDead), 600);
    }

    /// <summary>The story button of the lobby's main panel: the tutorial stage, or else the story map.</summary>
    static void TapStory(Lobby lobby)
    {
        UITap.Tap(lobby.MainPanel.transform.Find("Go2StoryMode").gameObject);
        TestGame.Run(2);
    }

    /// <summary>An easy stage fought from the story map: the stage, then the fight button of its details.</summary>
    static void FightEasyStage(Lobby lobby, int stageId)
    {
        TapStory(lobby);
        KXStageSelectPanel map = (KXStageSelectPanel)lobby.StagePanel;
        UITap.Tap(map.mScrollViews[0].GetComponentsInChildren<KXStageItem>().First(s => s.StageInfo.StageID == stageId).kxButton.gameObject);
        TestGame.Run(2);
        UITap.Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject);
        WaitForHeroInControl();
    }

    /// <summary>A player past the tutorial battle fights an easy stage.</summary>
    static void FightEasyStage(int stageId, string assets = null, string proxy = null)
    {
        Lobby lobby = TestGame.StartToLobby(dataFolder: assets, proxy: proxy);
        PlayerPrefs.SetInt("tutorial_event_180", 1);
        FightEasyStage(lobby, stageId);
    }

    /// <summary>The game's servers serving the tables of the given Assets, as the proxy the game is pointed at.</summary>
    static void Online(string assets, Action<string> test)
    {
        GameServer server = new GameServer();
        server.Start(Path.Combine(assets ?? TestGame.AssetsFolder, "StreamingAssets/CSV"), 0);
        try
        {
            test("http://127.0.0.1:" + server.Port);
        }
        finally
        {
            server.Stop();
        }
    }

    /// <summary>Until the lobby is back with the screen it opens after the battle.</summary>
    static void RunUntilLobby(int screen = Lobby.BATTLE_RESULT)
    {
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby), 2400);
        Assert.Equal(screen, Lobby.UIID);
    }

    [Fact]
    public void TutorialStageOfTwoWavesAndTwoKindsIsWonThenTheMapOpensAndTheNextBattleStartsAfresh()
    {
        Lobby lobby = TestGame.StartToLobby();
        TapStory(lobby);
        WaitForHeroInControl();
        Assert.Equal("Ep000", Battle.LevelName);

        // A story win opens the card flip first.
        RunUntilLobby(Lobby.ROUND_REWARD);

        Assert.Equal(BattleResultModel.Status.Success, Result.BattleStatus);
        Assert.Equal(4, Result.RoundKill);
        // Two of each kind: 100 and 150 points a kill (Mode00-EnemySettingEasy.csv).
        Assert.Equal(500f, Result.RoundAircraftScore);
        Assert.Equal(3, Result.RoundStars);
        Assert.True(KXTutorial.Singleton.IsEventFinished(180));

        // The story button now opens the stage map; a stage fought from it starts from nothing.
        FightEasyStage(UnityEngine.Object.FindObjectOfType<Lobby>(), 1);
        Assert.Equal("Ep001", Battle.LevelName);
        Assert.Equal(BattleResultModel.Status.Normal, Result.BattleStatus);
        Assert.Equal(0, Result.RoundKill);
        Assert.Equal(0f, Result.RoundAircraftScore + Result.RoundGemScore);
    }

    [Fact]
    public void StoryStageIsLostWhenTheHeroDiesAndOffersTheFailPacks()
    {
        FightEasyStage(1, StrongEnemies());
        int stamina = PlayerInfo.Singleton.CurStamina;

        // The fail packs pause the battle: the free coins of an easy stage first (the popup's
        // sequence shows one pack), taken, and the battle goes on to the lobby.
        KXGiftPackagePanel gift = Scene.mBattle.GiftPackagePanel;
        TestGame.RunUntil(() => Scene.GameTimeScale == 0f, 2400);
        Assert.Equal(BigGiftBag.COIN_GIFT, gift.gItem.GiftData.ProductId);
        int coins = PlayerInfo.Singleton.TotalCoin;
        TestGame.Run(30);
        Assert.False(Game.Singleton.IsInCurrentState(GameState.States.Lobby));
        UITap.Tap(gift.getItSprite.gameObject);
        Assert.Equal(coins + 100, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(1f, Scene.GameTimeScale);

        RunUntilLobby();

        Assert.Equal(BattleResultModel.Status.Fail, Result.BattleStatus);
        Assert.Equal(1, Result.RoundDeath);
        Assert.Equal(0, Result.RoundStars);
        Assert.Equal(100 - 5, stamina);
    }

    [Fact]
    public void BossChallengeIsWonThroughItsLifeBarsAndPhases()
    {
        // A boss of difficulty level 2 with 1800 life: three bars of 600; its bullet rain falls
        // from the top.
        string assets = AssetsWith("Base-EnemyHP.csv", "11400.0", "1800.0", "../EnemySkillSet/90011_Skill.json", "\"Position\":\"4\"", "\"Position\":\"0\"");
        Online(assets, proxy =>
        {
            Lobby lobby = TestGame.StartToLobby(dataFolder: assets, proxy: proxy);
            // The TV build (the start scene's Game set so): the play area is a strip in the middle.
            Game.Singleton.GameVersion = Game._GameVersion.TV;
            // A player with the boss mode open and a fighter of level 5, on the main screen.
            PlayerInfo.Singleton.BossModeIsOpen = true;
            PlayerPrefs.SetInt("tutorial_event_430", 1);
            GameData.Singleton.CurrentGang.SetArmorLevel(5);
            GameData.Singleton.CurrentGang.Count();
            lobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, GameData.Singleton.CurrentGang.ArmorM.Id, 0);
            UITap.Tap(((KXMainPanel)lobby.MainPanel).BossSprite.gameObject);
            TestGame.Run(2);
            UITap.Tap(((KXBossSelectPanel)lobby.BossSelectPanel).ChallengeItems[0].ChallengeBtn.gameObject);
            TestGame.Run(2);
            UITap.Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject);
            BossConfig bc = GameData.Singleton.CurrentBC;
            TestGame.RunUntil(() => UnityEngine.Object.FindObjectOfType<BossWarning>() != null, 600);

            Boss boss = null;
            TestGame.RunUntil(() => (boss = UnityEngine.Object.FindObjectOfType<Boss>()) != null, 300);
            Assert.Equal("Boss_Prefab_" + bc.BossId, boss.name);
            Boss.AttackState last = boss.attackState;
            // The boss's bullet rain, seen where each drop appears: inside the TV build's play area.
            float margin = (Screen.width - Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH) / 2;
            float left = Camera.main.ScreenToWorldPoint(Vector3.right * margin).x - 0.5f;
            float right = Camera.main.ScreenToWorldPoint(Vector3.right * (Screen.width - margin)).x + 0.5f;
            Projectile[] seen = new Projectile[0];
            int drops = 0;
            TestGame.RunUntil(() =>
            {
                Projectile[] rain = UnityEngine.Object.FindObjectsOfType<Projectile>().Where(p => p.name == "Boss/Bullet_Rain").ToArray();
                foreach (Projectile p in rain.Except(seen))
                {
                    drops++;
                    Assert.InRange(p.transform.position.x, left, right);
                }
                seen = rain;
                return boss.IsDead || (last = boss.attackState) < 0;
            }, 1200);
            Assert.True(drops > 0);
            Assert.Equal(Boss.AttackState.attack3, last);
            Assert.Equal(0, boss.lifebar.Index);

            RunUntilLobby();

            Assert.Equal(BattleResultModel.Status.Success, Result.BattleStatus);
            Assert.Equal(1, Result.RoundBossDeath);
            Assert.Equal(5000f, Result.RoundBossScore);
            // The double badge is for the monthly card only.
            Assert.False(((KXBattleResultPanel)UnityEngine.Object.FindObjectOfType<Lobby>().BattleResultPanel).mBossWinCount.transform.Find("Double").gameObject.activeSelf);
        });
    }

    [Fact]
    public void BombIsCastOnADoubleTapOnceAndPickUpsCount()
    {
        Lobby lobby = TestGame.StartToLobby();
        // One bomb in the player's stock, as a reward grants it.
        GameData.Singleton.MaterialPackage.CheckGoods(10006, 1, "test");
        TapStory(lobby);
        WaitForHeroInControl();
        SuperMan hero = Scene.mSuperMan;
        Assert.Equal(1, hero.BombNum);
        GameObject screen = UnityEngine.Object.FindObjectOfType<DoubleClick>().gameObject;

        UITap.Tap(screen);
        UITap.Tap(screen);
        TestGame.Run(5);

        Assert.Equal(0, hero.BombNum);
        Assert.Equal(0, PlayerInfo.Singleton.TotalBomb);
        Assert.Equal(1, Result.RoundBombConsumed);
        Assert.True(Scene.Bombing);
        Assert.NotNull(UnityEngine.Object.FindObjectsOfType<Projectile>().FirstOrDefault(p => p.name == "Armor/Bomb_KXSM"));

        // None left: a second double tap does nothing.
        TestGame.Run(90);
        UITap.Tap(screen);
        UITap.Tap(screen);
        TestGame.Run(5);
        Assert.False(Scene.Bombing);
        Assert.Equal(1, Result.RoundBombConsumed);
        Assert.Equal(0, PlayerInfo.Singleton.TotalBomb);

        // The stones the enemies drop fall to the hero.
        TestGame.RunUntil(() => Result.RoundGemScore > 0, 900);

        // The fourth fighter, bought on the fighter screen, casts its black hole mid-screen.
        lobby = TestGame.StartToLobby();
        PlayerInfo.Singleton.TotalDiamond = 200;
        GameData.Singleton.MaterialPackage.CheckGoods(10006, 1, "test");
        UITap.Tap(((KXMainPanel)lobby.MainPanel).SuperManSprite.gameObject);
        TestGame.Run(2);
        UITap.Tap(((KXArmorUpgradePanel)lobby.ArmorUpgradePanel).ItemParent.transform.Find("3").gameObject);
        TestGame.Run(2);
        UITap.Tap(((KXArmorUpgradePanel)lobby.ArmorUpgradePanel).Purchase);
        TestGame.Run(2);
        Assert.Equal(1004, GameData.Singleton.CurrentGang.Id);
        TapStory(lobby);
        WaitForHeroInControl();
        screen = UnityEngine.Object.FindObjectOfType<DoubleClick>().gameObject;
        UITap.Tap(screen);
        UITap.Tap(screen);
        TestGame.Run(5);
        float middle = (Game.SceneZero.y + Game.SceneHeight) / 2;
        Assert.InRange(UnityEngine.Object.FindObjectOfType<BlackHole>().transform.position.z, middle - 1f, middle + 1f);
    }

    [Fact]
    public void ShieldSavesTheHeroFromEachFatalHitAndTheWonStageSavesTheCount()
    {
        // Enemies that hit as hard as they can, and a shield for every hit.
        Lobby lobby = TestGame.StartToLobby(dataFolder: AssetsWith("Base-EnemyAtk.csv", "\r\n10.0,12.0,", "\r\n5000.0,5000.0,"));
        PlayerPrefs.SetInt("tutorial_event_180", 1);
        GameData.Singleton.MaterialPackage.CheckGoods(10004, 50, "test");
        FightEasyStage(lobby, 1);
        RunUntilLobby(Lobby.ROUND_REWARD);
        Assert.Equal(BattleResultModel.Status.Success, Result.BattleStatus);
        Assert.True(Result.RoundShieldConsumed > 0);

        // The result, after the card flip, saves the stage's record.
        UITap.Tap(((KXTitlePanel)UnityEngine.Object.FindObjectOfType<Lobby>().TitlePanel).CloaseBtnGo);
        TestGame.Run(2);
        Assert.Equal(Result.RoundShieldConsumed, GameData.Singleton.CurrentStage.Result.StageTotalShieldConsumed);
    }

    [Fact]
    public void GiftPackPausesTheBattleAndGrantsOnlyWhenPaid()
    {
        // Easy stage 1 drops a gift in each wave (the second added here); online, each offers popup 7,
        // here with the monthly card last.
        string assets = AssetsWith("Mode00-ItemDropEasy.csv", "\r\n1,2,10003,3,0,0,", "\r\n1,2,10003,3,20003,1,",
            "KXCR_0_1.0.0_0.csv", "\r\n7,1,0,1,1,0,0,0,2|3|4", "\r\n7,1,0,1,1,0,0,0,2|3|4|11");
        Online(assets, proxy =>
        {
            FightEasyStage(1, assets, proxy);
            KXGiftPackagePanel gift = Scene.mBattle.GiftPackagePanel;
            TestGame.RunUntil(() => gift.transform.localPosition.x == KXUI.ShowV3X, 900);
            Assert.Equal(0f, Scene.GameTimeScale);
            int diamonds = PlayerInfo.Singleton.TotalDiamond;
            Vector3 hero = Scene.mSuperMan.transform.position;
            TestGame.Run(30);
            Assert.Equal(hero, Scene.mSuperMan.transform.position);

            // Unpaid, the buy button grants nothing; each pack's close, shown after 3 s, goes on to
            // the next pack; the monthly card, paid, is granted with no lobby and resumes the battle.
            Assert.True(UITap.Tap(gift.getItSprite.gameObject));
            Assert.Equal(diamonds, PlayerInfo.Singleton.TotalDiamond);
            while (gift.gItem.GiftData.ProductId != BigGiftBag.VIP_GIFT)
            {
                TestGame.Run(95);
                Assert.True(UITap.Tap(gift.closeButtonGo));
            }
            TestGame.Run(95);
            Billing.AnswerPaidOnce();
            Assert.True(UITap.Tap(gift.getItSprite.gameObject));
            Assert.True(PlayerInfo.Singleton.IsVip());
            Assert.NotEqual(KXUI.ShowV3X, gift.transform.localPosition.x);
            Assert.Equal(1f, Scene.GameTimeScale);

            // The second gift, paid once the card's order has settled: its 60 diamonds are granted
            // and the battle resumes.
            TestGame.RunUntil(() => gift.transform.localPosition.x == KXUI.ShowV3X, 900);
            TestGame.Run((int)(Game.PURCHASE_CD / TestGame.Frame) + 1);
            Billing.AnswerPaidOnce();
            UITap.Tap(gift.getItSprite.gameObject);
            Assert.Equal(diamonds + 60, PlayerInfo.Singleton.TotalDiamond);
            Assert.Equal(1f, Scene.GameTimeScale);
        });
    }

    [Fact]
    public void LobbyPreviewShowsTheHeroPetsAndBossOverAScrollingBackground()
    {
        Lobby lobby = TestGame.StartToLobby();
        Transform background = BGScroller.Singleton.Background.transform;
        float z = background.localPosition.z;
        TestGame.Run(100);
        Assert.True(background.localPosition.z < z);
        // A drifting layer comes every 3 s, tinted plain white with an alpha of its own.
        Assert.True(UnityEngine.Object.FindObjectsOfType<BGLayer>().Length > 1);
        Assert.All(UnityEngine.Object.FindObjectsOfType<BGLayer>().Where(l => l != BGScroller.Singleton.Background),
            l => Assert.Equal(1f, l.Quads[0].GetComponent<Renderer>().material.color.g));

        // The armor panel's preview: the hero with its two wingmen.
        lobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, 50001, PetModel.MEIRENYU);
        TestGame.Run(10);
        SuperMan hero = UnityEngine.Object.FindObjectOfType<SuperMan>();
        Assert.Equal(2, hero.Pet.Count);
        Assert.True(hero.Pet.All(p => p.gameObject.activeInHierarchy));

        // The boss panel's preview: the boss of the first sprite, firing its first order.
        lobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.Boss, 90010, 0);
        TestGame.Run(30);
        Assert.False(hero.gameObject.activeSelf);
        Assert.StartsWith("Boss_Prefab_90010", UnityEngine.Object.FindObjectOfType<Boss>().name);
        Assert.Contains(UnityEngine.Object.FindObjectsOfType<Projectile>(), p => p.FactionId == 1);
    }
}
