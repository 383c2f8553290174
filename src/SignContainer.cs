/*
 * Fetches the parsed sign-reward rows from CsvMgr on the first Load and keeps that list
 * afterwards; SignList stays null until Load runs.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
public class SignContainer : DataLoder
{
    ArrayList signList ;

    public SignContainer()
    {
    }

    public ArrayList SignList
    {
        get
        {
            return signList;
        }
    }

    public void Load()
    {
        if(signList == null)
        {
            signList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-SignReward.csv"];
        }
    }
}
