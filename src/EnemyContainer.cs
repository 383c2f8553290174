/*
 * Builds enemy stats from three per-level CSV tables for attack, defense and HP. The tables are
 * cached in static fields on the first Load, and every lookup calls Load again, which does nothing
 * once they are cached. The one-argument overload takes the level from the current stage or the
 * current boss config, depending on the game mode.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;

public class EnemyContainer : DataLoder {
	private static Dictionary<string, object> enemyDict;
	private static ArrayList atks;
	private static ArrayList defs;
	private static ArrayList hps;

	public EnemyContainer()
	{
	}

    public void Load()
	{
		if(enemyDict == null){
			enemyDict = CsvMgr.GetInstance().CsvParserCollection;
			if(enemyDict != null){
				atks = enemyDict["Base-EnemyAtk.csv"] as ArrayList;
				defs = enemyDict["Base-EnemyDef.csv"] as ArrayList;
				hps = enemyDict["Base-EnemyHP.csv"] as ArrayList;
			}
		}
	}
	
	public EnemyModel getEnemyValueFromIndex(int type, int level){
		this.Load();
		if(atks!=null && defs!=null && hps!=null)
		{

			EnemyModel enemyModel = new EnemyModel();
			// level is 1-based, so level 3 reads row index 2 of each table. type picks the column
			// within that row's Values.
			enemyModel.FinalAtk = ((EnemyModel) atks[level-1]).Values[type];
			enemyModel.FinalDef = ((EnemyModel) defs[level-1]).Values[type];
			enemyModel.FinalHp = ((EnemyModel) hps[level-1]).Values[type];
			return enemyModel;
		}
		return null;
	}
	
	//根据关卡特性使用不同系数得到敌人属性
	public EnemyModel getEnemyValueFromIndex(int type){
		// Normal and Endless mode use the current stage's difficulty level and BossMode uses the
		// boss config's. Any other mode returns null.
		if(Game._GameMode == Game.GameMode.Normal||Game._GameMode == Game.GameMode.Endless)
		{
			return getEnemyValueFromIndex(type, GameData.Singleton.CurrentStage.StageDiffLv);
		}
		else if(Game._GameMode == Game.GameMode.BossMode)
		{
			return getEnemyValueFromIndex(type, GameData.Singleton.CurrentBC.StageDiffLv);
		}
		return null;
	}
}
