using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Battles started as the lobby starts them: the story button (KXMainPanel.Go2StoryMode, the
/// tutorial stage on a new save), the stage and boss panels' fight (their steps up to
/// Game.SwitchSceneAsyncWaitSignal), then frames driven until the game is back in the lobby.
/// </summary>
public class BattleTests
{
    static BattleResultModel Result { get { return GameData.Singleton.BattleResultModel; } }

    static GameScene Scene { get { return GameScene.Singleton; } }

    /// <summary>A copy of Assets with each (table, old text, new text) replaced.</summary>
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

    static void WaitForHeroInControl()
    {
        TestGame.RunUntil(() => Scene.mSuperMan != null && Scene.mSuperMan.BehaviorFSM.CurrentBehavior == BasicSuperManBehaviors.MOVE_ATTACK, 600);
    }

    /// <summary>The story button of the lobby's main panel.</summary>
    static void StartStory(string assets = null)
    {
        TestGame.StartToLobby(dataFolder: assets);
        UnityEngine.Object.FindObjectOfType<KXMainPanel>().Go2StoryMode();
        WaitForHeroInControl();
    }

    /// <summary>What the stage panel's fight does for an easy stage (KXStageSelectPanel.Fight, FightAnimation).</summary>
    static void FightEasyStage(int stageId, string assets = null, string proxy = null)
    {
        TestGame.StartToLobby(dataFolder: assets, proxy: proxy);
        StageInfo stage = (StageInfo)GameData.Singleton.EastStageContainer.StageList[stageId - 1];
        Battle.SetLevelName("Ep" + stageId.ToString("000"));
        GameData.Singleton.CurrentStage = stage;
        GameScene.Singleton.OnGameUninitialize();
        GameData.Singleton.ConsumeStamina(stage.RequiredStamina);
        Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
        WaitForHeroInControl();
    }

    static void RunUntilLobby()
    {
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby), 2400);
        Assert.Equal(Lobby.BATTLE_RESULT, Lobby.UIID);
    }

    [Fact]
    public void TutorialStageOfTwoWavesAndTwoKindsIsWonAndTheStoryMapOpensNext()
    {
        StartStory();
        Assert.Equal("Ep000", Battle.LevelName);

        RunUntilLobby();

        Assert.Equal(BattleResultModel.Status.Success, Result.BattleStatus);
        Assert.Equal(4, Result.RoundKill);
        // Two of each kind: 100 and 150 points a kill (Mode00-EnemySettingEasy.csv).
        Assert.Equal(500f, Result.RoundAircraftScore);
        Assert.Equal(3, Result.RoundStars);
        Assert.True(KXTutorial.Singleton.IsEventFinished(180));
    }

    [Fact]
    public void StoryStageIsLostWhenTheHeroDies()
    {
        FightEasyStage(1, StrongEnemies());
        int stamina = PlayerInfo.Singleton.CurStamina;

        RunUntilLobby();

        Assert.Equal(BattleResultModel.Status.Fail, Result.BattleStatus);
        Assert.Equal(1, Result.RoundDeath);
        Assert.Equal(0, Result.RoundStars);
        Assert.Equal(100 - 5, stamina);
    }
}
