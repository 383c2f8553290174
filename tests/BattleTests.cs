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

    [Fact]
    public void ScratchLost()
    {
        var log = new System.Text.StringBuilder();
        EngineHost.Log = s => log.AppendLine(s);
        string assets = TestGame.CopyOfAssets();
        foreach (string t in new[] { "Atk", "HP" })
        {
        string atk = Path.Combine(assets, "StreamingAssets/CSV/Base-Enemy" + t + ".csv");
        string[] rows = File.ReadAllText(atk).Split(new[] { "\r\n" }, System.StringSplitOptions.None);
        rows[1] = string.Join(",", rows[1].Split(',').Select(c => "5000.0"));
        File.WriteAllText(atk, string.Join("\r\n", rows));
        }
        StartStory(assets);
        int shields = PlayerInfo.Singleton.TotalShield;
        TestGame.RunUntil(() =>
        {
            if (Time.frameCount % 10 == 0 && GameScene.Singleton.mSuperMan) mOut.WriteLine(Time.frameCount + " hp " + GameScene.Singleton.mSuperMan.HP + " " + GameScene.Singleton.mSuperMan.IsDead + " shield " + GameScene.Singleton.mSuperMan.ShieldNum);
            return Game.Singleton.IsInCurrentState(GameState.States.Lobby);
        });
        mOut.WriteLine("shields " + shields + " -> " + PlayerInfo.Singleton.TotalShield + " status " + Result.BattleStatus + " death " + Result.RoundDeath + " UIID " + Lobby.UIID);
        mOut.WriteLine(log.ToString());
    }

    [Fact]
    public void ScratchBoss()
    {
        var log = new System.Text.StringBuilder();
        EngineHost.Log = s => log.AppendLine(s);
        string assets = TestGame.CopyOfAssets();
        string cfg = Path.Combine(assets, "StreamingAssets/CSV/Mode01-BaseConfig.csv");
        string hpf = Path.Combine(assets, "StreamingAssets/CSV/Base-EnemyHP.csv");
        File.WriteAllText(hpf, File.ReadAllText(hpf).Replace("11400.0", "600.0"));
        TestGame.StartToLobby(dataFolder: assets);
        try {
        GameData.Singleton.CurrentBC = GameData.Singleton.BcContainer.ConfigList[0].DiffList[0];
        Game._GameMode = Game.GameMode.BossMode;
        GameScene.Singleton.OnGameUninitialize();
        Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
        TestGame.Run(3);
        mOut.WriteLine("mode " + Game._GameMode + " bc " + (GameData.Singleton.CurrentBC != null ? GameData.Singleton.CurrentBC.BossId : 0) + " stamina " + PlayerInfo.Singleton.CurStamina);
        TestGame.RunUntil(() =>
        {
            var gs = GameScene.Singleton;
            if (Time.frameCount % 30 == 0) mOut.WriteLine(Time.frameCount + " sm=" + (gs.mSuperMan != null ? gs.mSuperMan.transform.position + " hp" + gs.mSuperMan.HP + " beh" + gs.mSuperMan.BehaviorFSM.CurrentBehavior : "null")
                    + " enemies=" + string.Join(";", UnityEngine.Object.FindObjectsOfType<Aircraft>().Where(a => a.FactionId == 1).Select(a => a.name + a.transform.position + "hp" + a.HP + "/" + a.MaxHP + " beh" + (a.BehaviorFSM != null ? a.BehaviorFSM.CurrentBehavior : -1))) + " proj=" + UnityEngine.Object.FindObjectsOfType<Projectile>().Length);
            return Game.Singleton.IsInCurrentState(GameState.States.Lobby);
        }, 2400);
        mOut.WriteLine("status " + Result.BattleStatus + " boss " + Result.RoundBossDeath + " UIID " + Lobby.UIID);
        } finally {
        mOut.WriteLine(log.ToString());
        }
    }
}
