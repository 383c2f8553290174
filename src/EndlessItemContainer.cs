/*
 * Keeps the player's counts of five endless-mode items and mirrors each count into ES2 storage.
 * Each property setter writes the item's Num under a key made of the endless-item table name hash
 * plus a column tag. Assigning through a property therefore updates memory and persists in one
 * step. Load resets the five fields, then reads the stored counts back through those setters,
 * which writes each value out again.
 */
using UnityEngine;
using System;



public class EndlessItemContainer : DataLoder
{
    public EndlessGlobalGainList currentRadGain;
    private EndlessItem ranItem;//随机奖励
    private EndlessItem gameStartSprint;//游戏开始的冲刺道具
    private EndlessItem dieSprint;//死亡时复活的冲刺道具
    private EndlessItem aircraftRelay;//阻挡一次飞不动的道具
    private EndlessItem gameStartGod;//游戏开始的战神道具
	/// <summary>
	/// The setters use indexes 1 to 5 of these tags. GetPlayerInfoFromDb reads them in that same
	/// order, starting from 1, so the two must stay aligned.
	/// </summary>
	public static string[] Columns =
			                    new string[] { "ID", "RanItem", "GameStartSprint", "DieSprint", "AircraftRelay", "GameStartGod" };
	
    public EndlessItem RanItem
    {
        get { return ranItem; }
        set { ranItem = value; UpdateEndlessItem(Columns[1], value.Num.ToString()); }
    }

    public EndlessItem GameStartSprint
    {
        get { return gameStartSprint; }
        set { gameStartSprint = value; UpdateEndlessItem(Columns[2], value.Num.ToString()); }
    }

    public EndlessItem DieSprint
    {
        get { return dieSprint; }
        set { dieSprint = value; UpdateEndlessItem(Columns[3], value.Num.ToString()); }
    }

    public EndlessItem AircraftRelay
    {
        get { return aircraftRelay; }
        set { aircraftRelay = value; UpdateEndlessItem(Columns[4], value.Num.ToString()); }
    }

    public EndlessItem GameStartGod
    {
        get { return gameStartGod; }
        set { gameStartGod = value; UpdateEndlessItem(Columns[5], value.Num.ToString()); }
    }

    //初始化
    public void Load()
    {
        ranItem = new EndlessItem(0, 0);
        gameStartSprint = new EndlessItem(0, 0);
        dieSprint = new EndlessItem(0, 0);
        aircraftRelay = new EndlessItem(0, 0);
        gameStartGod = new EndlessItem(0, 0);
        GetPlayerInfoFromDb();
    }
    
    public void UpdateEndlessItem(string col, string colvalue)
    {
        string key = ES2Manager.FileNameHashCode(ES2Manager.TABLE_ENDLESSITEM) + "?tag=" + col;
        ES2.Save<string>(colvalue, key, ES2Manager.OPEN_SETTING);
    }
    
    
    /// <summary>
    /// Returns the stored string for tag, or defaultValue when the key is absent or the load
    /// throws. A thrown exception is logged and not rethrown.
    /// </summary>
    private string GetDataFromES2(string tag, string defaultValue="0")
    {
        string key = ES2Manager.FileNameHashCode(ES2Manager.TABLE_ENDLESSITEM) + "?tag=" + tag;
        if (ES2.Exists(key, ES2Manager.OPEN_SETTING))
        {
            try
            {
                return ES2.Load<string>(key, ES2Manager.OPEN_SETTING);
            }
            catch (Exception e)
            {
                Game.Singleton.LogError("PlayerInfo->GetDataFromES2", e);
                return defaultValue;
            }
        }
        else
        {
            return defaultValue;
        }
    }
    
    private void GetPlayerInfoFromDb(){
		int i = 1;
        // i starts at 1 and advances after each read, so the five reads use Columns[1] through
        // Columns[5]. A stored value that is not an integer makes int.Parse throw here.
        RanItem = new EndlessItem(int.Parse(GetDataFromES2(Columns[i++])),0);
        GameStartSprint = new EndlessItem(int.Parse(GetDataFromES2(Columns[i++])),0);
        DieSprint = new EndlessItem(int.Parse(GetDataFromES2(Columns[i++])),0);
        AircraftRelay = new EndlessItem(int.Parse(GetDataFromES2(Columns[i++])),0);
        GameStartGod = new EndlessItem(int.Parse(GetDataFromES2(Columns[i++])),0);
    }
    
}
