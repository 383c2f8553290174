/*
 * Starts the game through Program.Start in several setups and checks what the start loads. The
 * setups are: every CSV table parsed with game data in the lobby, decimals read the same under a
 * comma-decimal culture, popups off for a review build, tables taken from the save folder on a
 * second start, and the older start quitting when a table's hash or the version file is wrong.
 * Every start first goes through TestGame.Reset, so each test begins from fresh static state.
 */
using System.Collections;
using System.Globalization;
using System.IO;
using System.Threading;
using CsvHelper;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void OfflineStartParsesEveryTableLoadsGameDataAndOpensTheLobby()
    {
        Lobby lobby = TestGame.StartToLobby();

        Assert.True(GameData.Singleton.IsLoad);
        // Parsers are keyed by file name, and each name is passed as the assertion message so a
        // failure names the missing table.
        foreach (string name in Csv.csvList)
        {
            Assert.True(CsvMgr.GetInstance().CsvParserCollection.ContainsKey(name), name);
        }
        Assert.NotNull(lobby);
        Assert.True(Game.Singleton.IsInCurrentState(GameState.States.Lobby));
    }

    [Fact]
    public void StartOnAMachineWithCommaDecimalsReadsTheTablesDotDecimals()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        // Under German culture 2.5 is written "2,5", so the checks below pass only if the tables
        // are parsed independently of the thread's culture.
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            Assert.NotNull(TestGame.StartToLobby());
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }

        ArmorModel armor = GameData.Singleton.GangContainer.GetArmorById(50002);
        Assert.Equal(2.5f, armor.Attribute.DefUp);
        Assert.Equal(0.02f, armor.Attribute.AttMult);
        Assert.Equal(1.5f, GameData.Singleton.GangContainer.GetPetById(71001).Attribute.AttUp);
    }

    [Fact]
    public void ReviewBuildStartsWithThePopupsOff()
    {
        // The flag is static, so the finally block returns it to false even when the start fails.
        Device.IsReviewBuild = true;
        try
        {
            Assert.NotNull(TestGame.StartToLobby());
        }
        finally
        {
            Device.IsReviewBuild = false;
        }

        Assert.False(GameData.Singleton.PopContainer.MainVipConfig.Enabled);
        Assert.False(GameData.Singleton.PopContainer.LuckyConfig.Enabled);
    }

    [Fact]
    public void SecondStartTakesTheTablesFromTheCache()
    {
        string assets = TestGame.CopyOfAssets();
        string save = TestGame.NewFolder();
        TestGame.StartToLobby(save, assets);
        // With both files gone from the assets copy, the second start can only get them from what
        // the first start stored in the save folder.
        File.Delete(CsvFile(assets, "Base-SignReward.csv"));
        File.Delete(CsvFile(assets, "Config.csv"));

        Lobby lobby = TestGame.StartToLobby(save, assets);

        Assert.Equal(7, ((ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-SignReward.csv"]).Count);
        Assert.Equal(1000, ((SignModel)GameData.Singleton.SignContainer.SignList[0]).qty);
        Assert.NotNull(lobby);
    }

    [Fact]
    public void OlderStartLoadsATableWhoseMd5MatchesAndNotOneWhoseMd5DoesNot()
    {
        string assets = TestGame.CopyOfAssets();
        string version = CsvFile(assets, "Version.csv");
        // Swaps one hash in the copied version table for a different value, so one table no longer
        // matches its record.
        File.WriteAllText(version, File.ReadAllText(version).Replace("7fb95be3e06a7e198fbac2326151fe53", "0123456789abcdef0123456789abcdef"));
        string save = TestGame.NewFolder();
        TestGame.Reset(save, assets);

        // The table that fails is asked of the server three more times; offline that fails and the game quits.
        Assert.Equal(1, Program.Start(true, 3000));

        Assert.True(CsvMgr.GetInstance().CsvParserCollection.ContainsKey("Base-ArmorAttribute.csv"));
        // A matching table is both parsed and written into the save folder, while the mismatching
        // one is neither.
        Assert.True(File.Exists(Path.Combine(save, "Base-ArmorAttribute.csv")));
        Assert.False(CsvMgr.GetInstance().CsvParserCollection.ContainsKey("Base-SignReward.csv"));
        Assert.False(File.Exists(Path.Combine(save, "Base-SignReward.csv")));
        Assert.False(GameData.Singleton.IsLoad);
        Assert.True(EngineHost.QuitRequested);
    }

    [Fact]
    public void OlderStartWithADamagedVersionFileAndNoServerQuits()
    {
        string save = TestGame.NewFolder();
        File.WriteAllText(Path.Combine(save, "Version.csv"), "damaged");
        // Offline, then online with the server out of reach.
        foreach (string proxy in new[] { null, "http://127.0.0.1:1" })
        {
            TestGame.Reset(save, null, proxy);
            // Both runs must give exit code 1 with a quit request.
            Assert.Equal(1, Program.Start(true, 600));
            Assert.True(EngineHost.QuitRequested);
        }
    }

    static string CsvFile(string assets, string name)
    {
        return Path.Combine(assets, "StreamingAssets", "CSV", name);
    }
}
