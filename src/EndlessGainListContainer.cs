/*
 * Picks one round reward from each of three weight tiers in Mode02-GainListRound.csv. Load sets up
 * six parallel lists and caches the CSV table in static fields the first time any instance loads.
 * GetGain sorts the rows into tiers by groupID, rewriting each description as it goes, then draws
 * one low, one mid and one high row, in that order.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;
using LitJson;

public class EndlessGainListContainer : DataLoder {
	
	private static System.Random mRandom =new System.Random();
	
	private static Dictionary<string, object> endlessGainListDict;
	private static ArrayList GainList;
	
	private ArrayList lowGain;
	private ArrayList lowWeight;
	private ArrayList midGain;
	private ArrayList midWeight;
	private ArrayList highGain;
	private ArrayList highWeight;
	public EndlessGainListContainer()
	{
	}
   
    public void Load()
	{
		if(lowGain == null){
			lowGain = new ArrayList();
		}
		if(lowWeight == null){
			lowWeight = new ArrayList();
		}
		if(midGain == null){
			midGain = new ArrayList();
		}
		if(midWeight == null){
			midWeight = new ArrayList();
		}
		if(highGain == null){
			highGain = new ArrayList();
		}
		if(highWeight == null){
			highWeight = new ArrayList();
		}
		if(endlessGainListDict == null){
			endlessGainListDict = CsvMgr.GetInstance().CsvParserCollection;
			if(endlessGainListDict != null){
				GainList = endlessGainListDict["Mode02-GainListRound.csv"] as ArrayList;
			}
		}
	}
	
	
	private void SetGain(){
		for(int i=0; i<GainList.Count; i++){
			EndlessGainList es = GainList[i] as EndlessGainList;
			ReplaceDes(es);
			// Rows whose groupID is not 1001, 2001 or 3001 never reach any draw. Each gain list
			// grows together with its weight list, so a drawn index matches in both.
			if(es.groupID == 1001){
				lowGain.Add(es);
				lowWeight.Add(es.weight);
			}else if(es.groupID == 2001){
				midGain.Add(es);
				midWeight.Add(es.weight);
			}else if(es.groupID == 3001){
				highGain.Add(es);
				highWeight.Add(es.weight);
			}
		}
	}
	
	public ArrayList GetGain(){
         SetGain();
		ArrayList lists = new ArrayList();
         	int lowIndex = LotteryUtil.lottery(lowWeight);
        	
        	lists.Add(lowGain[lowIndex]);
         
        	int midIndex = LotteryUtil.lottery(midWeight);
        	
        	lists.Add(midGain[midIndex]);
        	
        	int highIndex = LotteryUtil.lottery(highWeight);
        	lists.Add(highGain[highIndex]);
        return lists;
    }
    
    /// <summary>
    /// Fills the Z placeholder in gainList according to percent. For values up to 100 the number
    /// itself is written, so a percent of 25 turns Z into 25.
    /// </summary>
    private void ReplaceDes(EndlessGainList es){
    	if(es.percent <= 100){
			es.gainList = es.gainList.Replace("Z", es.percent.ToString());
		}else if(es.percent > 50000 && es.percent < 60000){
			ArmorModel armorModel = GameData.Singleton.GangContainer.GetArmorById(es.percent);
			if(armorModel != null){
				es.gainList = es.gainList.Replace("Z", "[ffff00]" + armorModel.Name+"[ffffff]");
			}else{
				Game.Singleton.LogError("战机csv表里面没有该战机 :" + es.percent, null);
			}
		}else if(es.percent > 70000 && es.percent < 80000){
			PetModel petModel = GameData.Singleton.GangContainer.GetPetById(es.percent);
			if(petModel != null){
				es.gainList = es.gainList.Replace("Z", "[ffff00]" + petModel.Name+"[ffffff]");
			}else{
				Game.Singleton.LogError("战机csv表里面没有该宠物 :" + es.percent, null);
			}
		}
    }
}
