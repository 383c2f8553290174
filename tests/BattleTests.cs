using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Xunit.Abstractions;

public class BattleTests
{
    readonly ITestOutputHelper mOut;
    public BattleTests(ITestOutputHelper o) { mOut = o; }

    static BattleResultModel Result { get { return GameData.Singleton.BattleResultModel; } }

    /// <summary>The lobby's story button; on a new save it starts the tutorial stage Ep000.</summary>
    static void StartStory(string assets = null)
    {
        TestGame.StartToLobby(dataFolder: assets);
        UnityEngine.Object.FindObjectOfType<KXMainPanel>().Go2StoryMode();
        TestGame.RunUntil(() => GameScene.Singleton.mSuperMan != null, 300);
    }

    static void RunUntilLobby(int maxFrames = 3000)
    {
        TestGame.RunUntil(() => Game.Singleton.IsInCurrentState(GameState.States.Lobby), maxFrames);
    }

    [Fact]
    public void TutorialStageOfTwoWavesAndTwoKindsIsWonAndTheLobbyShowsTheResult()
    {
        var log = new System.Text.StringBuilder();
        EngineHost.Log = s => log.AppendLine(s);
        StartStory();
        var seen = new HashSet<string>();
        int ev = 0;
        Game.Singleton.RegisterEventHandler((int)GameEvent.EventType.SuperManCollideWithItem, e => ev++);
        TestGame.RunUntil(() =>
        {
            foreach (Aircraft a in UnityEngine.Object.FindObjectsOfType<Aircraft>().Where(a => a.FactionId == 1))
            {
                seen.Add(a.name + a.WaveIndex);
            }
            if (Time.frameCount % 5 == 0) foreach (Item it in UnityEngine.Object.FindObjectsOfType<Item>()) mOut.WriteLine(Time.frameCount + " " + it.name + it.transform.position + it.IsDead + it.GetComponent<Collider>().isTrigger + " " + it.GetComponent<Collider>().bounds.size + GameScene.Singleton.mSuperMan.GetComponent<Collider>().bounds.size + " hero " + (GameScene.Singleton.mSuperMan ? GameScene.Singleton.mSuperMan.transform.position.ToString() : ""));
            return Game.Singleton.IsInCurrentState(GameState.States.Lobby);
        });
        mOut.WriteLine("events " + ev); mOut.WriteLine(string.Join(",", seen) + " kills " + Result.RoundKill + " gems " + Result.RoundGemScore + " score " + Result.RoundScore + " stars " + Result.RoundStars + " time " + Result.RoundTime);
        mOut.WriteLine(log.ToString());

        Assert.Equal(BattleResultModel.Status.Success, Result.BattleStatus);
        Assert.Equal(Lobby.BATTLE_RESULT, Lobby.UIID);
        Assert.Equal(4, Result.RoundKill);
        Assert.True(KXTutorial.Singleton.IsEventFinished(180));
    }
}
