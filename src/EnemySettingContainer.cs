/*
 * Holds the easy, normal and hard enemy setting tables from the three Mode00 CSV files. Load
 * fetches all three from the shared CSV dictionary only the first time any instance loads and
 * keeps them in static fields. The getters return the tables as they are, or null before that
 * first load.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;

public class EnemySettingContainer : DataLoder {
	private static Dictionary<string, object> enemyDict;
	private static ArrayList Easy;
	private static ArrayList Normal;
	private static ArrayList Hard;

	public EnemySettingContainer()
	{
	}
    public void Load()
	{
		if(enemyDict == null){
			enemyDict = CsvMgr.GetInstance().CsvParserCollection;
			if(enemyDict != null){
				Easy = enemyDict["Mode00-EnemySettingEasy.csv"] as ArrayList;
				Normal = enemyDict["Mode00-EnemySettingNorm.csv"] as ArrayList;
				Hard = enemyDict["Mode00-EnemySettingHard.csv"] as ArrayList;
			}
		}
	}
	
	public ArrayList GetEasySetting(){
		return Easy;
	}
	public ArrayList GetNormalSetting(){
		return Normal;
	}
	public ArrayList GetHardSetting(){
		return Hard;
	}
}
