/*
 * Groups the boss rows of the Mode01-BaseConfig.csv table by their SpriteNameEnd. Each ConfigList
 * entry is a new BossConfig that holds only that sprite name, and its DiffList gathers every
 * loaded row that shares the name, in file order. ConfigList stays empty until Load runs, and
 * ChallengeBossSuccess only persists the row it is given.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CsvHelper;
public class BossConfigContainer: DataLoder
{
	private List<BossConfig> configList=new List<BossConfig>();
	
	public List<BossConfig> ConfigList
	 {
	 	get{
	 		return configList;
	 		}
	 	}
    public void Load()
	{
	 	ArrayList list=CsvMgr.GetInstance().CsvParserCollection["Mode01-BaseConfig.csv"] as ArrayList;
	 	foreach(BossConfig conf in list)
	 	{
	 		conf.Load();
	 		bool found=false;
	 		for(int i=0;i<configList.Count;i++)
	 		{
	 			BossConfig boss=configList[i];
	 			// This is a linear match on the sprite name. A row whose name is already known
	 			// joins that group's DiffList instead of starting a new group.
	 			if(boss.SpriteNameEnd.Equals(conf.SpriteNameEnd))
	 			{
	 				boss.DiffList.Add(conf);
	 				found=true;
	 				break;
	 			}
	 		}
	 		//没找到boss外形，添加一个boss外形列表
	 		if(!found)
	 		{
	 			BossConfig appearance=new BossConfig();
	 			appearance.SpriteNameEnd=conf.SpriteNameEnd;
	 			appearance.DiffList.Add(conf);
	 			configList.Add(appearance);
	 		}
	 	}
	 }
	 
	 public void ChallengeBossSuccess(BossConfig b)
	 {
	 	if(b!=null)
	 	{
	 		b.Save();
	 	}
	 }
	 private BossConfig GetBCById(int id)
	 {
	 	foreach(BossConfig b in configList)
	 	{
	 		foreach(BossConfig c in b.DiffList)
	 		{
	 			if(c.BossId==id)
	 			{
	 				return c;
	 			}
	 		}
	 	}
	 	return null;
	 	
	 }
    }
