using System.IO;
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
        foreach (string name in Csv.csvList)
        {
            Assert.True(CsvMgr.GetInstance().CsvParserCollection.ContainsKey(name), name);
        }
        Assert.NotNull(lobby);
        Assert.True(Game.Singleton.IsInCurrentState(GameState.States.Lobby));
    }
}
