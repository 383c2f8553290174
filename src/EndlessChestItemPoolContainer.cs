/*
 * Draws nine chest items by weight from the Mode02-ChestItemPool.csv rows. Load creates the
 * instance lists and, on the first load by any instance, caches the shared CSV dictionary and its
 * rows in static fields. GetChestItem then fills parallel item and weight lists and draws from
 * them.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;
using LitJson;

public class EndlessChestItemPoolContainer : DataLoder {
	
	private static System.Random mRandom =new System.Random();
	
	private static Dictionary<string, object> endlessChestItemPoolDict;
	private static ArrayList GainList;
	
	private ArrayList lowGain;
	private ArrayList lowWeight;

	public EndlessChestItemPoolContainer()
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
		if(endlessChestItemPoolDict == null){
			endlessChestItemPoolDict = CsvMgr.GetInstance().CsvParserCollection;
			if(endlessChestItemPoolDict != null){
				GainList = endlessChestItemPoolDict["Mode02-ChestItemPool.csv"] as ArrayList;
			}
		}
	}
	
	
	/// <summary>
	/// The item list and the weight list are appended together, so the index returned for a weight
	/// also points at its own row.
	/// </summary>
	private void SetChestItem(){
		for(int i=0; i<GainList.Count; i++){
			EndlessChestItemPool es = GainList[i] as EndlessChestItemPool;
            lowGain.Add(es);
            lowWeight.Add(es.weight);
		}
	}
	
	public ArrayList GetChestItem(){
         SetChestItem();
		ArrayList lists = new ArrayList();
         
		// These are nine independent draws, so the same row can appear more than once in the
		// result.
		for(int count=0; count<9; count++){
         	int lowIndex = LotteryUtil.lottery(lowWeight);
            
        	lists.Add(lowGain[lowIndex]);

        }
        return lists;
    }
}
