/*
 * Exposes the Mode02-ShoppingList.csv rows as a list. Load caches the shared CSV dictionary and
 * that table in static fields once, and GetShopList returns null until some instance has loaded.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
using System.Collections.Generic;

public class EndlessShopListContainer : DataLoder {
	private static Dictionary<string, object> endlessShopDict;
	private static ArrayList EndlessShopList;

	public EndlessShopListContainer()
	{
	}

    public void Load()
	{
		if(endlessShopDict == null){
			endlessShopDict = CsvMgr.GetInstance().CsvParserCollection;
			if(endlessShopDict != null){
				EndlessShopList = endlessShopDict["Mode02-ShoppingList.csv"] as ArrayList;
			}
		}
	}
	
	public ArrayList GetShopList(){
		return EndlessShopList;
	}
}
