using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using CsvHelper;
using UnityEngine;
using Xunit;

/// <summary>
/// The endless battle, and the screens the lobby opens after a battle: the card flip after a story
/// win, the chests after an endless run, and the result (story, endless, fail). Each battle is
/// started as the lobby starts it and run by frames; the buttons are tapped as the scenes wire them.
/// </summary>
public class EndlessAndResultTests : IDisposable
{
    private readonly List<string> mExceptions = new List<string>();

    public void Dispose()
    {
        EngineHost.Log = Console.WriteLine;
    }

    [Fact]
    public void EndlessRunUsesTheBoostsBuysABuffBetweenRoundsAndEndsWithItsResult()
    {
        // Round 2's waves are listed from the last to the first: its first wave number is round
        // 1's last.
        string assets = TestGame.CopyOfAssets();
        string waves = Path.Combine(assets, "StreamingAssets/RoundWave.json");
        List<string> rows = new List<string>(File.ReadAllLines(waves));
        rows.Reverse(6, 5);
        File.WriteAllLines(waves, rows);
        Lobby lobby = Start(null, assets);
        PlayerInfo.Singleton.TotalCoin = 10000;
        PlayerInfo.Singleton.TotalDiamond = 100;
        KXEndlessPanel panel = OpenEndless(lobby);
        // The global gain and the four boosts: start sprint, death sprint, relay, start shield.
        foreach (Transform row in panel.mUIDragScrollView.transform.Find("Scroll View"))
        {
            Tap(row.Find("Purchase").gameObject);
        }
        Assert.Equal(new[] { 7000, 75 }, new[] { PlayerInfo.Singleton.TotalCoin, PlayerInfo.Singleton.TotalDiamond });
        Battle battle = StartEndless(panel);

        // The shield, the death sprint and the gain act at once; the gain pays at the settlement.
        SuperMan hero = GameScene.Singleton.mSuperMan;
        EndlessItemContainer boosts = GameData.Singleton.EiContainer;
        BattleResultModel brm = GameData.Singleton.BattleResultModel;
        Assert.True(hero.Invincible);
        Assert.Equal(0, boosts.GameStartGod.Num);
        Assert.True(hero.ContainsBuff<DeathSprintBuff>());
        Assert.Equal(0.1f, brm.SettleCoinIncrease + brm.SettleExpIncrease + brm.SettleScoreIncrease, 3);
        Assert.StartsWith("结算", battle.GlobalBuffInfo.text);
        // Round 1's first wave flies the three-enemy formation EnemySetup/setup_01.es.
        Assert.Equal(3, GameScene.Singleton.GameMode.AllAircraftSpawnSchedules.FindAll(a => a.mWaveIndex == 1).Count);

        // Ready-Go offers the start sprint, then the relay: a tap uses each.
        TestGame.RunUntil(() => battle.SkillUse.gameObject.activeSelf, 300);
        Assert.Equal("点击使用[ffff00]开场冲锋", battle.SkillUse.content.text);
        Tap(battle.SkillUse.gameObject);
        Assert.Equal(0, boosts.GameStartSprint.Num);
        Assert.NotNull(hero.GetAbility<ItemSkill_Sprint>());
        Assert.Equal("点击使用[ffff00]战机接力", battle.SkillUse.content.text);
        Tap(battle.SkillUse.gameObject);
        Assert.Equal(0, boosts.AircraftRelay.Num);
        Assert.NotNull(hero.GetAbility<ItemSkill_DeathRelay>());

        // Round 1 over: a bonus gem map falls, then the settlement holds the battle until tapped.
        bool bonus = false;
        TestGame.RunUntil(() =>
        {
            bonus |= Array.Exists(UnityEngine.Object.FindObjectsOfType<Gem>(), g => g.name.StartsWith("Item_Bonus_"));
            return battle.Settlement.gameObject.activeSelf;
        });
        Assert.True(bonus);
        Assert.Equal(0f, GameScene.Singleton.GameTimeScale);
        Assert.Equal(new[] { "1", brm.RoundKill.ToString() }, new[] { SettlementRow(battle, "回合"), SettlementRow(battle, "击杀") });
        Assert.True(brm.RoundKill > 0);
        Tap(battle.Settlement.gameObject);

        // Three offers; the second tier's (an enemy debuff, 1000 coins) is bought.
        BuffItem[] offers = OpenShop(battle);
        Assert.Equal(3, offers.Length);
        Assert.Equal(new[] { "500", "1000", "10" }, Array.ConvertAll(offers, o => o.MoneyValue.text));
        Tap(offers[1].Button.gameObject);
        Assert.Equal(6000, PlayerInfo.Singleton.TotalCoin);
        Assert.False(battle.BuyBuff.gameObject.activeSelf);
        Assert.StartsWith("敌机", battle.BuffInfo.text);
        Assert.Equal(20, battle.BuyBuff.mEndlessBuff.Percent);

        // Round 2: the debuff's halo weakens its enemies (once a second); it is too hard, and the
        // run ends.
        TestGame.RunUntil(() => GameScene.Singleton.CurrentRound == 2 && Enemies().Count > 0);
        TestGame.RunUntil(() => Enemies().Exists(e => e.ForceIncrease < 1f || e.DefIncrease < 1f), 45);
        lobby = RunToLobby();
        Assert.Equal(BattleResultModel.Status.Fail, brm.BattleStatus);
        Assert.Equal(2, brm.EndlessRoundNum);
        Assert.Equal(brm.RoundTotalCoin * (1 + brm.SettleCoinIncrease), brm.FinalSettleCoin, 3);
        Assert.Equal(Lobby.ChEST_REWARD.ToString(), Lobby.LocationName);

        // Past the chests, the result lights the gain's addition row alone, with its percent.
        KXRewardChestPanel chests = (KXRewardChestPanel)lobby.ChestRewardPanel;
        TestGame.RunUntil(() => chests.BtnSprite.gameObject.activeSelf, 150);
        Tap(chests.BtnSprite.gameObject);
        Transform result = ((KXBattleResultPanel)lobby.BattleResultPanel).mEndlessWinCount.transform.Find("Result");
        List<string> lit = new List<string>();
        foreach (string row in new[] { "ScoreAddition", "CoinAddition", "ExpAddition" })
        {
            if (result.Find(row).gameObject.activeSelf)
            {
                lit.Add(Label(result, row + "/Num"));
            }
        }
        Assert.Equal(new[] { "10%" }, lit);
        NoExceptions();
    }

    [Fact]
    public void BuffBoughtWithTooFewCoinsOrDiamondsIsNotGivenAndTheTopUpIsOffered()
    {
        Lobby lobby = Start();
        Battle battle = StartEndless(OpenEndless(lobby));
        TestGame.RunUntil(() => battle.Settlement.gameObject.activeSelf);
        Tap(battle.Settlement.gameObject);
        BuffItem[] offers = OpenShop(battle);
        PlayerInfo.Singleton.TotalCoin = 499;
        PlayerInfo.Singleton.TotalDiamond = 9;

        Tap(offers[0].Button.gameObject);
        Assert.True(battle.BattlePurchaseCoin.gameObject.activeSelf);
        // The coin packs cost diamonds: too few, and the diamond top-up comes instead. Its packs
        // are paid with money, which is not paid; a second order while the first settles is
        // refused with a toast; its close closes it.
        Tap(battle.BattlePurchaseCoin.Items.CardItems[2].kxButton.gameObject);
        Assert.False(battle.BattlePurchaseCoin.gameObject.activeSelf);
        Tap(battle.BattlePurchase.Items.CardItems[0].kxButton.gameObject);
        Assert.True(battle.BattlePurchase.gameObject.activeSelf);
        Tap(battle.BattlePurchase.Items.CardItems[1].kxButton.gameObject);
        Assert.True(Array.Exists(UnityEngine.Object.FindObjectsOfType<Toast>(), t => t.u.text.StartsWith("其他订单还在结算中")));
        Tap(battle.BattlePurchase.transform.Find("CloseGo").gameObject);
        Assert.False(battle.BattlePurchase.gameObject.activeSelf);
        Tap(offers[2].Button.gameObject);
        Assert.True(battle.BattlePurchase.gameObject.activeSelf);
        Assert.Equal(new[] { 499, 9 }, new[] { PlayerInfo.Singleton.TotalCoin, PlayerInfo.Singleton.TotalDiamond });
        Assert.True(battle.BuyBuff.gameObject.activeSelf);
        Assert.Null(battle.BuyBuff.mEndlessBuff);
        Assert.Equal(0f, GameScene.Singleton.GameTimeScale);
        NoExceptions();
    }

    [Fact]
    public void StoryWinResultShowsTheRoundAndGrantsCoinsExpTheStageAndItsRecord()
    {
        string save = TestGame.NewFolder();
        Lobby lobby = Start(save);
        StageInfo stage = EasyStage1();
        int coins = PlayerInfo.Singleton.TotalCoin;
        lobby = FightEasyStage1(lobby);
        // The card flip comes first; Back leads to the result.
        Assert.Equal(Lobby.ROUND_REWARD.ToString(), Lobby.LocationName);
        lobby.Back();
        TestGame.Run(2);

        BattleResultModel brm = GameData.Singleton.BattleResultModel;
        KXBattleResultPanel result = (KXBattleResultPanel)lobby.BattleResultPanel;
        Transform win = result.mStoryWinCount.transform;
        Assert.Equal(BattleResultModel.Status.Success, brm.BattleStatus);
        Assert.Equal(3, brm.RoundStars);
        Assert.Equal(brm.RoundKill + "/" + brm.StageTotalEnemy, Label(win, "Result/KillEnemy/KillText"));
        Assert.Equal(brm.RoundTotalScore.ToString(), Label(win, "Score/Group/ScoreText"));
        Assert.Equal(brm.RoundTotalCoin.ToString(), Label(win, "Coin/Group/Text"));
        Assert.Equal(((int)brm.RoundExp).ToString(), Label(win, "Exp/Group/Text"));

        Tap(win.Find("Buttons/BackHome").gameObject);
        Assert.Equal(coins + (int)brm.RoundCoin, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(brm.RoundExp, GameData.Singleton.CurrentGang.ExpLeft);
        Assert.Equal(1, PlayerInfo.Singleton.StageClearedEasy);
        Assert.Equal(new[] { 1, 3 }, new[] { stage.Result.StageReplayed, stage.Result.StageBestStars });
        Assert.Equal(Lobby.MAIN.ToString(), Lobby.LocationName);
        NoExceptions();

        // Saved: the next start reads the cleared stage and its record back.
        Start(save);
        Assert.Equal(1, PlayerInfo.Singleton.StageClearedEasy);
        Assert.Equal(3, EasyStage1().Result.StageBestStars);
    }

    [Fact]
    public void StoryWinWithMoreExpThanTheLastLevelNeedsStopsAtTheMaxLevel()
    {
        // The first kind of enemy of Ep001 gives 5000 exp; the fighter is a level below the maximum.
        Lobby lobby = Start(null, AssetsWith("Mode00-EnemySettingEasy.csv", "\r\n80010,Emitter_80010,10,", "\r\n80010,Emitter_80010,5000,"));
        GameData.Singleton.CurrentGang.SetArmorLevel(44);
        GameData.Singleton.CurrentGang.Count();
        lobby = FightEasyStage1(lobby);
        lobby.Back();
        TestGame.Run(2);

        // Level 44 needs 2250; the rest stays at the maximum, 45.
        float exp = GameData.Singleton.BattleResultModel.RoundExp;
        Assert.True(exp >= 2250 + 2300);
        Tap(((KXBattleResultPanel)lobby.BattleResultPanel).mStoryWinCount.transform.Find("Buttons/BackHome").gameObject);
        Assert.Equal(45, GameData.Singleton.CurrentGang.ArmorM.Level);
        Assert.Equal(exp - 2250, GameData.Singleton.CurrentGang.ExpLeft);
        NoExceptions();
    }

    [Fact]
    public void CardFlipGrantsTheFlippedCardShowsTheVipCardAndTakesAllOnlyWhenPaid()
    {
        Lobby lobby = FightEasyStage1(Start());
        KXLotteryCardPanel cards = (KXLotteryCardPanel)lobby.RoundRewardPanel;
        KXLotteryCardItem[] items = cards.GoItems.GetComponentsInChildren<KXLotteryCardItem>();
        Assert.Equal(6, items.Length);

        // The VIP card is not for a player without the monthly card.
        Tap(items[5].gameObject);
        Assert.True(Toasted("你还不是月卡用户，请去商店购买月卡礼包。"));
        Assert.False(items[5].RewardItem.gameObject.activeSelf);

        // One card flipped: its reward (the first flip's is 2000 coins) is granted, then all open.
        int coins = PlayerInfo.Singleton.TotalCoin;
        Tap(items[1].gameObject, 60);
        Assert.Equal(coins + 2000, PlayerInfo.Singleton.TotalCoin);
        Assert.True(Array.TrueForAll(items, i => i.RewardItem.gameObject.activeSelf));
        Assert.True(items[1].GetTipsGo.activeSelf);
        Assert.False(items[2].GetTipsGo.activeSelf);

        // Take all is bought with real money: unpaid it grants nothing, paid it grants the others.
        int diamonds = PlayerInfo.Singleton.TotalDiamond;
        Tap(cards.BtnSprite.gameObject);
        Assert.Equal(diamonds, PlayerInfo.Singleton.TotalDiamond);
        Assert.True(cards.BtnSprite.gameObject.activeSelf);
        TestGame.Run((int)(Game.PURCHASE_CD * 30) + 1);
        Billing.AnswerPaidOnce();
        Tap(cards.BtnSprite.gameObject);
        Assert.Equal(diamonds + 5, PlayerInfo.Singleton.TotalDiamond);
        Assert.False(cards.BtnSprite.gameObject.activeSelf);
        Assert.True(items[2].GetTipsGo.activeSelf);

        Tap(((KXTitlePanel)lobby.TitlePanel).CloaseBtnGo);
        Assert.Equal(Lobby.BATTLE_RESULT.ToString(), Lobby.LocationName);
        NoExceptions();
    }

    [Fact]
    public void EndlessRunEarnsChestsFilledFromThePoolGrantedBeforeTheSettledResult()
    {
        Lobby lobby = Start();
        Battle battle = StartEndless(OpenEndless(lobby));
        TestGame.RunUntil(() => battle.Settlement.gameObject.activeSelf);
        Tap(battle.Settlement.gameObject);
        lobby = RunToLobby();
        BattleResultModel brm = GameData.Singleton.BattleResultModel;
        KXRewardChestPanel panel = (KXRewardChestPanel)lobby.ChestRewardPanel;
        TestGame.RunUntil(() => panel.BtnSprite.gameObject.activeSelf, 150);

        // One chest for each box picked up, each showing an item of Mode02-ChestItemPool.csv.
        Dictionary<string, EndlessChestItemPool> pool = new Dictionary<string, EndlessChestItemPool>();
        foreach (EndlessChestItemPool row in (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Mode02-ChestItemPool.csv"])
        {
            pool[row.name] = row;
        }
        KXRewardChestItem[] chests = panel.GoItems.GetComponentsInChildren<KXRewardChestItem>();
        Assert.True(brm.BoxCount > 1);
        Assert.Equal(brm.BoxCount, chests.Length);
        Dictionary<int, int> expected = new Dictionary<int, int> { { 10003, PlayerInfo.Singleton.TotalCoin + (int)brm.FinalSettleCoin } };
        foreach (KXRewardChestItem chest in chests)
        {
            EndlessChestItemPool item = pool[Label(chest.RewardItem.transform, "RewardName")];
            Assert.Equal("[ffff00]" + item.qty, Label(chest.RewardItem.transform, "RewardInfo"));
            expected[item.itemID] = (expected.ContainsKey(item.itemID) ? expected[item.itemID] : Owned(item.itemID)) + item.qty;
        }

        // Continue grants them and goes back to the result, which settles the run's coins.
        Tap(panel.BtnSprite.gameObject);
        foreach (KeyValuePair<int, int> owned in expected)
        {
            Assert.Equal(owned.Value, Owned(owned.Key));
        }
        Assert.Equal(Lobby.BATTLE_RESULT.ToString(), Lobby.LocationName);
        Transform endless = ((KXBattleResultPanel)lobby.BattleResultPanel).mEndlessWinCount.transform;
        Assert.True(endless.gameObject.activeSelf);
        Assert.Equal(brm.EndlessRoundNum.ToString(), Label(endless, "Result/CompleteTurn/TimeText"));
        Assert.Equal(brm.FinalSettleCoin.ToString(), Label(endless, "Coin/Group/ScoreText"));
        NoExceptions();
    }

    [Fact]
    public void BossWinResultGrantsTheRewardDoubledForVipAndSavesTheBossRecord()
    {
        // The first boss with 600 life, fought online (the boss panel reads the server time).
        string assets = AssetsWith("Base-EnemyHP.csv", "11400.0", "600.0");
        GameServer server = new GameServer();
        server.Start(Path.Combine(assets, "StreamingAssets/CSV"), 0);
        try
        {
            string save = TestGame.NewFolder();
            Lobby lobby = Start(save, assets, "http://127.0.0.1:" + server.Port);
            // A player with the monthly card, the boss mode open and a fighter of level 5.
            PlayerInfo.Singleton.PurchaseVipSuc();
            PlayerInfo.Singleton.BossModeIsOpen = true;
            PlayerPrefs.SetInt("tutorial_event_430", 1);
            GameData.Singleton.CurrentGang.SetArmorLevel(5);
            GameData.Singleton.CurrentGang.Count();
            int coins = PlayerInfo.Singleton.TotalCoin;
            // The fighter shows behind the main screen, as the lobby shows it, before the boss button.
            lobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, GameData.Singleton.CurrentGang.ArmorM.Id, 0);
            Tap(((KXMainPanel)lobby.MainPanel).BossSprite.gameObject);
            Tap(((KXBossSelectPanel)lobby.BossSelectPanel).ChallengeItems[0].ChallengeBtn.gameObject);
            Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject, 0);
            TestGame.RunUntil(() => GameScene.Singleton.mBattle != null, 300);
            lobby = RunToLobby();

            BossConfig bc = GameData.Singleton.CurrentBC;
            BattleResultModel brm = GameData.Singleton.BattleResultModel;
            Transform win = ((KXBattleResultPanel)lobby.BattleResultPanel).mBossWinCount.transform;
            Assert.Equal(Lobby.BATTLE_RESULT.ToString(), Lobby.LocationName);
            Assert.Equal(BattleResultModel.Status.Success, brm.BattleStatus);
            Assert.Equal(10003, bc.RewardItem);
            Assert.Equal(coins + bc.RewardQty * 2, PlayerInfo.Singleton.TotalCoin);
            Assert.True(win.Find("ChallengeSuccess/Vip").gameObject.activeSelf);
            TestGame.Run(45);
            Assert.True(win.Find("Double").gameObject.activeSelf);
            Assert.Equal("+" + bc.RewardQty * 2, Label(win, "Buttons/RewardIcon/RewardQty"));
            Assert.Equal(new[] { (double)(int)brm.RoundTotalScore, brm.RoundTime }, new[] { (double)bc.BestScore, (double)bc.BestTime });

            // Home: the main screen (online, a gift offer comes over it).
            Tap(win.Find("Buttons/BackHome").gameObject);
            Assert.Equal(KXUI.ShowV3X, lobby.MainPanel.transform.localPosition.x);
            Assert.Equal(1, PlayerInfo.Singleton.TotalKillBoss);
            NoExceptions();

            // The boss record is saved: the next start reads it back.
            Start(save, assets, "http://127.0.0.1:" + server.Port);
            Assert.Equal(bc.BestScore, GameData.Singleton.BcContainer.ConfigList[0].DiffList[0].BestScore);
        }
        finally
        {
            server.Stop();
        }
    }

    [Fact]
    public void LostStoryBattleOffersTheUpgradesAndContinuesToTheStagesGrantingNothing()
    {
        // Enemies of the first level hit as hard as they can: the hero falls.
        Lobby lobby = Start(null, AssetsWith("Base-EnemyAtk.csv", "\r\n10.0,12.0,", "\r\n5000.0,5000.0,"));
        int coins = PlayerInfo.Singleton.TotalCoin;
        lobby = FightEasyStage1(lobby);
        Assert.Equal(BattleResultModel.Status.Fail, GameData.Singleton.BattleResultModel.BattleStatus);
        KXDialogItemFast fail = lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemFast>();
        Assert.Equal(Lobby.DIALOG + KXDialog.Style.UPGRADE_ARMOR_PET.ToString(), Lobby.LocationName);
        Assert.True(fail.UpgradePetGo.activeSelf);

        Tap(fail.UpgradeGo.transform.Find("Left").gameObject);
        Assert.Equal(Lobby.STAGE_SELECT.ToString(), Lobby.LocationName);
        // Only the free fail pack's coins.
        Assert.Equal(coins + 100, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(0, PlayerInfo.Singleton.StageClearedEasy);
        NoExceptions();
    }

    // ---------------------------------------------------------------- helpers

    /// <summary>Starts the game into the lobby and from then on keeps the exceptions it logs.</summary>
    private Lobby Start(string save = null, string assets = null, string proxy = null)
    {
        Lobby lobby = TestGame.StartToLobby(save, assets, proxy);
        mExceptions.Clear();
        EngineHost.Log = line =>
        {
            if (line.StartsWith("[Exception]"))
            {
                mExceptions.Add(line);
            }
        };
        return lobby;
    }

    /// <summary>A copy of Assets with a table's text replaced.</summary>
    private static string AssetsWith(string table, string text, string with)
    {
        string assets = TestGame.CopyOfAssets();
        string file = Path.Combine(assets, "StreamingAssets/CSV/" + table);
        File.WriteAllText(file, File.ReadAllText(file).Replace(text, with));
        return assets;
    }

    private static StageInfo EasyStage1()
    {
        return GameData.Singleton.EastStageContainer.GetStageInfoByIndex(0);
    }

    /// <summary>
    /// No exception since the start, but the lucky draw panel's at each lobby load: offline it reads
    /// a server time that only the online start sets (left as the code has it).
    /// </summary>
    private void NoExceptions()
    {
        List<string> others = mExceptions.FindAll(e => !e.Contains("KXLuckyDrawPanel.UIStart"));
        Assert.True(others.Count == 0, string.Join("\n", others));
    }

    private static bool Toasted(string text)
    {
        return Array.Exists(UnityEngine.Object.FindObjectsOfType<Toast>(), t => t.u.text == text);
    }

    private static void Tap(GameObject go, int frames = 2)
    {
        Assert.True(UITap.Tap(go), go.name);
        TestGame.Run(frames);
    }

    private static KXEndlessPanel OpenEndless(Lobby lobby)
    {
        PlayerInfo.Singleton.EndlessModeIsOpen = true;
        PlayerPrefs.SetInt("tutorial_event_430", 1);
        Tap(((KXMainPanel)lobby.MainPanel).EndlessSprite.gameObject);
        return (KXEndlessPanel)lobby.EndlessPanel;
    }

    private static Battle StartEndless(KXEndlessPanel panel)
    {
        Tap(panel.transform.Find("StratBattle").gameObject, 0);
        TestGame.RunUntil(() => GameScene.Singleton.mBattle != null && GameScene.Singleton.mSuperMan != null, 300);
        return GameScene.Singleton.mBattle;
    }

    /// <summary>
    /// Easy stage 1 (Ep001) fought from the story map by a player past the tutorial battle: the
    /// stage, then the fight button of its details; run until the lobby is back.
    /// </summary>
    private static Lobby FightEasyStage1(Lobby lobby)
    {
        PlayerPrefs.SetInt("tutorial_event_180", 1);
        Tap(lobby.MainPanel.transform.Find("Go2StoryMode").gameObject);
        KXStageSelectPanel map = (KXStageSelectPanel)lobby.StagePanel;
        Tap(Array.Find(map.mScrollViews[0].GetComponentsInChildren<KXStageItem>(), i => i.StageInfo.StageID == 1).kxButton.gameObject);
        Tap(lobby.LobbyDialog.BottomButtonUISprite.gameObject, 0);
        TestGame.RunUntil(() => GameScene.Singleton.mBattle != null, 300);
        return RunToLobby();
    }

    private static Lobby RunToLobby()
    {
        // A lost battle offers its fail pack first: the free coins, which have no close, are taken.
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby) || GameScene.Singleton.GameTimeScale == 0f);
        if (GameScene.Singleton.mBattle != null && GameScene.Singleton.GameTimeScale == 0f)
        {
            Tap(GameScene.Singleton.mBattle.GiftPackagePanel.getItSprite.gameObject);
        }
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby));
        TestGame.Run(30);
        return UnityEngine.Object.FindObjectOfType<Lobby>();
    }

    private static BuffItem[] OpenShop(Battle battle)
    {
        TestGame.RunUntil(() => battle.BuyBuff.gameObject.activeSelf, 300);
        return battle.BuyBuff.GetComponentsInChildren<BuffItem>();
    }

    private static List<Aircraft> Enemies()
    {
        return new List<Aircraft>(Array.FindAll(UnityEngine.Object.FindObjectsOfType<Aircraft>(), a => a.FactionId != 0 && a.IsAlive));
    }

    /// <summary>The number on the settlement row of this name.</summary>
    private static string SettlementRow(Battle battle, string name)
    {
        foreach (Transform row in battle.Settlement.Line.transform.parent)
        {
            if (row.gameObject != battle.Settlement.Line && row.Find("text") != null && Label(row, "text") == name)
            {
                return Label(row, "num");
            }
        }
        return null;
    }

    private static string Label(Transform t, string path)
    {
        return t.Find(path).GetComponent<UILabel>().text;
    }

    /// <summary>How many of an item the player owns.</summary>
    private static int Owned(int id)
    {
        switch (id)
        {
            case 10003: return PlayerInfo.Singleton.TotalCoin;
            case 10004: return PlayerInfo.Singleton.TotalShield;
            case 10006: return PlayerInfo.Singleton.TotalBomb;
            case 10007: return PlayerInfo.Singleton.TotalDiamond;
            default: return GameData.Singleton.MaterialPackage.GetQtyById(id);
        }
    }
}
