/*
 * Draws a single global reward by weight from Mode02-GainListGlobal.csv. Load prepares the
 * instance lists and, on the first load by any instance, caches the CSV table in static fields.
 * GetGain fills parallel reward and weight lists from that table and returns a one-element list
 * holding the drawn row.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;
using LitJson;

public class EndlessGlobalGainListContainer : DataLoder {
	
	private static System.Random mRandom =new System.Random();
	
	private static Dictionary<string, object> endlessGlobalGainListDict;
	private static ArrayList GainList;

	private ArrayList lowGain;
	private ArrayList lowWeight;

	public EndlessGlobalGainListContainer()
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
		if(endlessGlobalGainListDict == null){
			endlessGlobalGainListDict = CsvMgr.GetInstance().CsvParserCollection;
			if(endlessGlobalGainListDict != null){
				GainList = endlessGlobalGainListDict["Mode02-GainListGlobal.csv"] as ArrayList;
			}
		}
	}
	
	
	private void SetGain(){
		for(int i=0; i<GainList.Count; i++){
			EndlessGlobalGainList es = GainList[i] as EndlessGlobalGainList;
			lowGain.Add(es);
			lowWeight.Add(es.weight);
		}
	}
	
	public ArrayList GetGain(){
         SetGain();
		ArrayList lists = new ArrayList();
         // The returned index is used directly on lowGain, which works because both lists are
         // filled in the same order.
         int lowIndex = LotteryUtil.lottery(lowWeight);
        lists.Add(lowGain[lowIndex]);
     
        return lists;
    }
}
