/*
 * Runs the game's online startup against a local GameServer that serves a per-test copy of the CSV
 * folder, and checks which tables are downloaded, taken from the ES2 cache or read from the game's
 * own data. Each test changes the server's files through Edit or ServeVersion and then starts
 * again through Start or StartOlder, so every change must come before the start that should see
 * it. Startup log lines are captured for counting. Dispose puts back the log sink and the IMSI and
 * stops the server.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using CsvHelper;
using UnityEngine;
using Xunit;

/// <summary>
/// The game against the stand-in for its servers, started on a free port with a copy of the
/// config folder and reached through the http_proxy setting.
/// </summary>
public class OnlineTests : IDisposable
{
    /// <summary>
    /// Each instance has its own copy of the assets, so the edits made by one test never reach
    /// another.
    /// </summary>
    readonly string mServerFolder = Path.Combine(TestGame.CopyOfAssets(), "StreamingAssets", "CSV");
    readonly GameServer mServer = new GameServer();
    readonly string mSave = TestGame.NewFolder();
    readonly List<string> mLog = new List<string>();
    /// <summary>
    /// Read before any test changes Device.Imsi, so Dispose can put the real value back.
    /// </summary>
    readonly string mImsi = Device.Imsi;

    public OnlineTests()
    {
        // With port 0 the server picks its own port, so the helpers build the URL from
        // mServer.Port rather than a fixed number.
        mServer.Start(mServerFolder, 0);
        // Lines are kept as well as printed, so a test can count repeated messages such as the MD5
        // mismatch.
        EngineHost.Log = line => { mLog.Add(line); Console.WriteLine(line); };
    }

    public void Dispose()
    {
        EngineHost.Log = Console.WriteLine;
        Device.Imsi = mImsi;
        mServer.Stop();
    }

    [Fact]
    public void OnlineStartDownloadsTheTablesWhoseNumberChangedReadsTheOthersFromTheCacheAndPicksTheProvincePopups()
    {
        // A unicom IMSI: the province-level service answers 2.
        Device.Imsi = "460011234567890";
        // A second popup table is served under the name ending in 2, so the Assert.Same below
        // shows the popup container took that parsed list.
        File.Copy(ServerFile("KXCR_0_1.0.0_0.csv"), ServerFile("KXCR_0_1.0.0_2.csv"));
        Start();

        Assert.Equal(2, Game.Singleton.ProvinceLevel);
        Assert.Same(Parsed("KXCR_0_1.0.0_2.csv"), GameData.Singleton.PopContainer.configList);
        Assert.Equal(File.ReadAllText(ServerFile("Base-SignReward.csv")), Cached("Base-SignReward.csv"));

        // The sign table changes and its number in Config.csv goes up, while the gift card text
        // changes with its number unchanged; only the first should be fetched again.
        Edit("Base-SignReward.csv", "1,10003,金币,1000", "1,10003,金币,1234");
        Edit("Config.csv", "Base-SignReward.csv,1", "Base-SignReward.csv,2");
        Edit("Base-GiftCardList.csv", "新手礼包", "老玩家礼包");
        Lobby lobby = Start();

        Assert.Contains("1234", Cached("Base-SignReward.csv"));
        KXSignItem today = lobby.SignPanel.GetComponentsInChildren<KXSignItem>().First(i => i.SignModel.day == 1);
        Assert.Equal("[ffff00]1234", today.KXRewardItemUI.RewardInfo.text);
        // Its number unchanged, the gift card table comes from the cache.
        Assert.Equal("新手礼包", ((GiftCard)Parsed("Base-GiftCardList.csv")[0]).Comment);

        // A new number whose download fails: the cached table is read, and the next start fetches it.
        Edit("Base-SignReward.csv", "1,10003,金币,1234", "1,10003,金币,4321");
        // The number goes up but the file is moved away, so the download fails and the cached 1234
        // is still read; moving it back lets the next start fetch 4321.
        Edit("Config.csv", "Base-SignReward.csv,2", "Base-SignReward.csv,3");
        File.Move(ServerFile("Base-SignReward.csv"), ServerFile("SignReward.bak"));
        Start();
        Assert.Equal(1234, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
        File.Move(ServerFile("SignReward.bak"), ServerFile("Base-SignReward.csv"));
        Start();
        Assert.Equal(4321, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
    }

    [Fact]
    public void OnlineStartWithTheServerDownTakesTheLocalTables()
    {
        // No server at all, so the sign table comes from StreamingAssets with its original 1000.
        mServer.Stop();
        Lobby lobby = Start();

        Assert.NotNull(lobby);
        Assert.Equal(1000, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
        // Only what was downloaded is cached.
        Assert.False(ES2.Exists(ES2Manager.FileNameHashCode("Base-SignReward.csv"), ES2Manager.OPEN_SETTING));

        // A table that the game's data lacks too: the error dialog is shown, and the game quits.
        string assets = TestGame.CopyOfAssets();
        // The table is deleted from a fresh asset copy, and the stopped server cannot supply it
        // either, so startup has no source and returns 1.
        File.Delete(Path.Combine(assets, "StreamingAssets", "CSV", "Base-SignReward.csv"));
        TestGame.Reset(mSave, assets, "http://127.0.0.1:" + mServer.Port);
        Assert.Equal(1, Program.Start(false, 600));
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void OlderOnlineStartDownloadsTheTablesOfANewerVersionAndChecksTheirMd5()
    {
        // The first older start copies the server's Version.csv and each table into the save
        // folder.
        Assert.Equal(0, StartOlder());
        Assert.Equal(File.ReadAllText(ServerFile("Version.csv")), File.ReadAllText(Path.Combine(mSave, "Version.csv")));
        Assert.Equal(File.ReadAllText(ServerFile("Base-SignReward.csv")), File.ReadAllText(Path.Combine(mSave, "Base-SignReward.csv")));

        Edit("Base-SignReward.csv", "1,10003,金币,1000", "1,10003,金币,1234");
        // ServeVersion hashes the edited file, so the marked table downloads with a matching MD5.
        ServeVersion(2, "Base-SignReward.csv");
        Assert.Equal(0, StartOlder());

        Assert.Equal(1234, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
        Assert.Contains("1234", File.ReadAllText(Path.Combine(mSave, "Base-SignReward.csv")));
    }

    [Fact]
    public void OlderOnlineStartComparesTheVersionsAndRetriesABadDownloadThreeTimes()
    {
        Assert.Equal(0, StartOlder());
        string local = Path.Combine(mSave, "Version.csv");

        // The same version: the changed table on the server is not fetched.
        Edit("Base-SignReward.csv", "1,10003,金币,1000", "1,10003,金币,1234");
        // The served version equals the local one, so the edited table is not fetched and 1000
        // remains.
        Assert.Equal(0, StartOlder());
        Assert.Equal(1000, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);

        // An older version on the server resets the tables it marks.
        ServeVersion(0, "Base-SignReward.csv");
        Assert.Equal(0, StartOlder());
        Assert.Equal(1234, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
        Assert.StartsWith("versionCode,versionName,fileName,md5,needUpdate\r\n0,", File.ReadAllText(local));

        // A damaged copy on the server: the local one is kept and its tables are read.
        File.WriteAllText(ServerFile("Version.csv"), "damaged");
        Assert.Equal(0, StartOlder());
        Assert.StartsWith("versionCode,versionName,fileName,md5,needUpdate\r\n0,", File.ReadAllText(local));

        // A damaged local copy: the server's is taken.
        ServeVersion(1, null);
        File.WriteAllText(local, "damaged");
        Assert.Equal(0, StartOlder());
        Assert.Equal(File.ReadAllText(ServerFile("Version.csv")), File.ReadAllText(local));

        // A download that does not match its MD5 (of the table as it was) is fetched three more times,
        // then the game quits.
        ServeVersion(3, "Base-SignReward.csv");
        File.WriteAllText(ServerFile("Base-SignReward.csv"), "day,itemId,name,qty\r\n1,10003,金币,99\r\n");
        Assert.Equal(1, StartOlder());
        Assert.Equal(4, mLog.Count(line => line == "md5不匹配 : Base-SignReward.csv"));
        Assert.False(GameData.Singleton.IsLoad);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void GiftCodesGrantTheirGiftsOnceShowThemAndAreSaved()
    {
        // The sign reward is taken first so that the lobby reaches the main screen.
        Lobby lobby = ToMainScreen(Start());
        KXMainMenuPanel menu = (KXMainMenuPanel)lobby.MainMenuPanel;
        Assert.True(UITap.Tap(menu.SettingGO));
        Assert.True(UITap.Tap(menu.SettingGO.transform.Find("ShowRedeemCode").gameObject));
        int coins = PlayerInfo.Singleton.TotalCoin;
        int shields = PlayerInfo.Singleton.TotalShield;

        Assert.Equal("[ffff00]兑换成功!\n[ffffff]金币[ffff00] x5000,[ffffff]钻石[ffff00] x50", Redeem(menu, "NEWPILOT"));
        Assert.Equal("[ffff00]兑换成功!\n[ffffff]甜心战机[ffff00] x1,[ffffff]护盾[ffff00] x5", Redeem(menu, "STARFLEET"));
        Assert.Equal("[ff0000]该兑换码不可重复使用！", Redeem(menu, "NEWPILOT"));
        Assert.Equal("[ff0000]该兑换码错误！", Redeem(menu, "NOSUCHCODE"));

        // Started again offline from the save.
        TestGame.StartToLobby(mSave);
        Assert.Equal(coins + 5000, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(50, PlayerInfo.Singleton.TotalDiamond);
        Assert.Equal(shields + 5, PlayerInfo.Singleton.TotalShield);
        Assert.True(GameData.Singleton.GangContainer.IsByGangById(1002));
    }

    [Fact]
    public void LuckyDrawCountsTheFreeDrawDownFromTheServerTime()
    {
        // The last free draw two hours ago; the next is free six hours after it.
        TestGame.Reset(mSave);
        PlayerPrefs.SetInt("lucky_draw_one", 1);
        // Stored as Unix milliseconds. With a six-hour wait, 6 h − 2 h leaves 04:00:00, which
        // shows as 03:59 once a few seconds have passed.
        PlayerPrefs.SetString("lucky_draw_one_freetime", (Now() - 2 * 3600 * 1000L).ToString());
        Lobby lobby = ToMainScreen(Start());

        Assert.True(UITap.Tap(lobby.MainPanel.transform.Find("Go2LuckyDraw").gameObject));
        TestGame.Run(10);

        KXLuckyDrawPanel draw = (KXLuckyDrawPanel)lobby.LuckyDrawPanel;
        Assert.StartsWith("03:59:", draw.mFreeTime.text);
        Assert.True(draw.mHintText.gameObject.activeSelf);
        Assert.Equal("btn_DT1more_normal", draw.mBtnOne.spriteName);
        Assert.Equal(10, KXPrice.LUCKY_DRAW_ONE);
    }

    [Fact]
    public void ServerTimeUnlocksTheBossChallenges()
    {
        TestGame.Reset(mSave);
        // Set before Start, so the startup reads it from PlayerPrefs.
        PlayerPrefs.SetInt("tutorial_event_430", 1);
        Lobby lobby = ToMainScreen(Start());
        PlayerInfo.Singleton.BossModeIsOpen = true;

        Assert.True(UITap.Tap(lobby.MainPanel.transform.Find("BossSprite").gameObject));
        TestGame.Run(10);

        Assert.NotNull(GameData.Singleton.STime);
        // The server time must lie in the last 60000 ms, which is one minute before this check.
        Assert.InRange(GameData.Singleton.STime.time, Now() - 60000, Now());
        foreach (KXBossChallengeItem item in ((KXBossSelectPanel)lobby.BossSelectPanel).ChallengeItems)
        {
            Assert.Equal("btn_ChallengeBoss_", item.ChallengeBtn.spriteName);
        }
    }

    static Lobby ToMainScreen(Lobby lobby)
    {
        // The lobby opens on the sign panel. Taking its reward leads to MAIN, and the wait gives
        // up after 300.
        Assert.True(UITap.Tap(((KXSignPanel)lobby.SignPanel).TakenRewardGo));
        TestGame.RunUntil(() => Lobby.LocationName == Lobby.MAIN.ToString(), 300);
        return lobby;
    }

    /// <summary>Types the code, taps the exchange button and returns the toast that answers.</summary>
    static string Redeem(KXMainMenuPanel menu, string code)
    {
        menu.RedeemCodeLabel.text = code;
        // Toasts that already exist are noted first, so only the one raised by this tap is
        // returned.
        Toast[] before = UnityEngine.Object.FindObjectsOfType<Toast>();
        Assert.True(UITap.Tap(menu.RedeemCodeGO.transform.Find("doExchangeGift").gameObject));
        Toast shown = null;
        // The lambda stores the match in shown, so the value that ended the wait is the one read
        // below.
        TestGame.RunUntil(() => (shown = UnityEngine.Object.FindObjectsOfType<Toast>().FirstOrDefault(t => !before.Contains(t))) != null, 300);
        return shown.u.text;
    }

    static long Now()
    {
        // Milliseconds since the Unix epoch, the same unit as the free-draw time and STime.time.
        return (long)(DateTime.UtcNow - new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
    }

    int StartOlder()
    {
        TestGame.Reset(mSave, null, "http://127.0.0.1:" + mServer.Port);
        // StartOlder returns the exit code of Program.Start: 0 when the tables load, 1 when the
        // game quits.
        return Program.Start(true, 3000);
    }

    /// <summary>The server's Version.csv at the given version code, the file marked to update with its MD5.</summary>
    void ServeVersion(int code, string update)
    {
        // The header row is the one the tests expect at the start of the local Version.csv after a
        // download.
        StringBuilder sb = new StringBuilder("versionCode,versionName,fileName,md5,needUpdate\r\n");
        // Names come from the first column of Config.csv, skipping its header, so every table the
        // server lists gets a row.
        foreach (string name in File.ReadAllLines(ServerFile("Config.csv")).Skip(1).Select(row => row.Split(',')[0]))
        {
            // The MD5 is written as lowercase hex without dashes and is taken from the file as it
            // is now, so a later write makes it stale.
            string md5 = BitConverter.ToString(MD5.Create().ComputeHash(File.ReadAllBytes(ServerFile(name)))).Replace("-", "").ToLower();
            // For example, ServeVersion(2, "Base-SignReward.csv") gives the row
            // "2,1.0.0,Base-SignReward.csv,<md5>,1", while every other table gets 0. Passing null
            // marks no table.
            sb.Append(code + ",1.0.0," + name + "," + md5 + "," + (name == update ? 1 : 0) + "\r\n");
        }
        File.WriteAllText(ServerFile("Version.csv"), sb.ToString());
    }

    Lobby Start()
    {
        return TestGame.StartToLobby(mSave, null, "http://127.0.0.1:" + mServer.Port);
    }

    string ServerFile(string name)
    {
        return Path.Combine(mServerFolder, name);
    }

    void Edit(string name, string from, string to)
    {
        string text = File.ReadAllText(ServerFile(name));
        // A stale from string fails here instead of writing the file back unchanged.
        Assert.Contains(from, text);
        File.WriteAllText(ServerFile(name), text.Replace(from, to));
    }

    static ArrayList Parsed(string name)
    {
        // Returns the list the parser holds rather than a new one, so Assert.Same can compare
        // identity.
        return (ArrayList)CsvMgr.GetInstance().CsvParserCollection[name];
    }

    static string Cached(string name)
    {
        // Uses the same hashed key and settings as the ES2.Exists check, so both look at one cache
        // entry.
        return ES2.Load<string>(ES2Manager.FileNameHashCode(name), ES2Manager.OPEN_SETTING);
    }
}
