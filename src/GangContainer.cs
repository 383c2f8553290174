/*
 * Holds the armor, pilot, pet and gangster tables from the base CSV files and tracks which
 * gangster and pet the player has bought and selected. Load fetches any table not yet held, links
 * each Gang to its pilot and armor models by id, runs every gang's and pet's own Load, then
 * selects the current gang and pet. Selecting writes to both GameData.Singleton and
 * PlayerInfo.Singleton. The count and level setters notify MissionContainer, so mission checks
 * follow ownership.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CsvHelper;
public class GangContainer : DataLoder
{
    private ArrayList armorList;
    private ArrayList superManList;
    private ArrayList petList;
    private ArrayList gangList;

    private int haveArmorCount;
    private int havePetCount;
    private int gangMaxLevel;

    public ArrayList ArmorList
    {
        get { return armorList; }
    }

    public ArrayList SuperManList
    {
        get { return superManList; }
    }

    public ArrayList PetList
    {
        get { return petList; }
        set { petList = value; }
    }

    public ArrayList GangList
    {
        get { return gangList; }
        set { gangList = value; }
    }

    public int HaveArmorCount
    {
        get { return haveArmorCount; }
        // Any value of 2 or more calls EndlessModeOpenAction. The armor-count check runs whenever
        // CheckEventMissionTime is true, even when the value did not change.
        set
        {
            haveArmorCount = value;
			if(value >= 2){
				GameData.Singleton.MissionContainer.EndlessModeOpenAction();
			}
			if(GameData.Singleton.MissionContainer.CheckEventMissionTime()){
				GameData.Singleton.MissionContainer.CheckArmorCount();
			}
        }
    }

    public int HavePetCount
    {
        get { return havePetCount; }
        set { havePetCount = value; }
    }

    public int GangMaxLevel
    {
        get { return gangMaxLevel; }
        // A value of 4 or more calls EndlessModeOpenAction. CheckUpgradeArmor runs on every set,
        // and CheckUpgradeArmorEvent runs only while CheckEventMissionTime returns true.
        set { gangMaxLevel = value;
		if(value >= 4){
			GameData.Singleton.MissionContainer.EndlessModeOpenAction();
		}
		GameData.Singleton.MissionContainer.CheckUpgradeArmor();
		if(GameData.Singleton.MissionContainer.CheckEventMissionTime()){
			GameData.Singleton.MissionContainer.CheckUpgradeArmorEvent();
		}
        }
    }


    public void Load()
    {
        //取模型数据
        if (armorList == null)
        {
            armorList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-ArmorAttribute.csv"];
        }

        if (superManList == null)
        {
            superManList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PilotAttribute.csv"];
        }

        if (petList == null)
        {
            petList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PetAttribute.csv"];
        }

        if (gangList == null)
        {
            gangList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-Gangster.csv"];
        }


        // Each Gang gets its pilot and armor models linked by id, and IsBuy reset to false, before
        // its own Load runs. GiftCardContainer later reads ArmorM.Name through these links.
        foreach (Gang gang in gangList)
        {
            gang.SuperManM = GetSuperManById(gang.SuperManId);
            gang.ArmorM = GetArmorById(gang.ArmorId);
            gang.IsBuy = false;
            gang.Load();
        }

        foreach (PetModel pet in petList)
        {
            pet.Load();
        }

        GetDataFormDb();
    }

    /// <summary>
    /// Only ever raises the level. With gangMaxLevel at 3, passing 2 does nothing, while passing 5
    /// goes through the GangMaxLevel setter and its mission checks.
    /// </summary>
    public void UpdateGangMaxLevel(int level)
    {
        if (gangMaxLevel < level)
        {
            GangMaxLevel = level;
        }
    }

    public void UpdateData()
    {
        GetDataFormDb();
    }

    private void GetDataFormDb()
    {
        //初始化默认gang 以及 pet
        if (haveArmorCount == 0)
        {
            // When haveArmorCount is 0, the first gangster row is marked bought, saved and
            // selected; otherwise the stored CurGangId is selected. gangList must be loaded and
            // non-empty at this point.
            Gang defaultGang = gangList[0] as Gang;
            defaultGang.IsBuy = true;
            defaultGang.Save();
            SelectGang(defaultGang);
        }
        else
        {
            SelectGang(PlayerInfo.Singleton.CurGangId);
        }

        SelectPet(PlayerInfo.Singleton.CurPetId);
    }

    /// <summary>
    /// Null is allowed: it clears the current gang and stores id 0. A non-null gang also has Count
    /// called on it.
    /// </summary>
    public void SelectGang(Gang g)
    {
        GameData.Singleton.CurrentGang = g;
        PlayerInfo.Singleton.CurGangId = g == null ? 0 : g.Id;
        if (g != null)
        {
            g.Count();
        }
    }

    public void SelectGang(int id)
    {
        SelectGang(GetGangById(id));
    }

    public void SelectPet(PetModel p)
    {
        GameData.Singleton.CurrentPetModel = p;
        PlayerInfo.Singleton.CurPetId = p == null ? 0 : p.Id;
        if (p != null)
        {
            p.CountPetValue();
        }
    }

    public void SelectPet(int id)
    {
        SelectPet(GetPetById(id));
    }

    public void PurchaseGang(int id)
    {
        PurchaseGang(GetGangById(id));
    }

    /// <summary>
    /// A gang already bought returns early, so the mission check runs only on the first purchase. A
    /// null g, such as one from an unknown id in PurchaseGang(int), throws at g.IsBuy.
    /// </summary>
    public void PurchaseGang(Gang g)
    {
        if (g.IsBuy)
        {
            return;
        }

        g.IsBuy = true;
        g.Save();
		GameData.Singleton.MissionContainer.CheckActivateArmor();
    }

    /// <summary>
    /// Follows the same rule for pets: the first purchase marks, saves and calls CheckHavePetCount,
    /// and repeat purchases do nothing.
    /// </summary>
    public void PurchasePet(PetModel p)
    {
        if (p.IsBuy)
        {
            return;
        }

        p.IsBuy = true;
        p.Save();
		GameData.Singleton.MissionContainer.CheckHavePetCount();
    }

    public void PurchasePet(int id)
    {
        PurchasePet(GetPetById(id));
    }

    /// <summary>
    /// Scans the whole list and keeps the last bought entry in list order, not the largest id. If
    /// the gangs at positions 0 and 2 are bought, the id at position 2 is returned; if none is
    /// bought, the result is 0.
    /// </summary>
    public int GetOwnMaxArmorId()
    {
        int id = 0;
        foreach (Gang g in gangList)
        {
            if (g.IsBuy)
            {
                id = g.Id;
            }
        }
        return id;
    }

    public int GetCurrentPetIndexById()
    {
        return GetPetIndexById(PlayerInfo.Singleton.CurPetId);
    }

    public int GetCurrentGangIndexById()
    {
        return GetGangIndexById(PlayerInfo.Singleton.CurGangId);
    }

    /// <summary>
    /// Returns the position of the first gang with that id. It returns -1 when no gang matches or
    /// gangList is not loaded.
    /// </summary>
    public int GetGangIndexById(int id)
    {
        if (gangList != null)
        {
            for (int all = gangList.Count, i = 0; i < all; i++)
            {
                Gang item = gangList[i] as Gang;
                if (item.Id == id)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public int GetPetIndexById(int id)
    {
        if (petList != null)
        {
            for (int all = petList.Count, i = 0; i < all; i++)
            {
                PetModel item = petList[i] as PetModel;
                if (item.Id == id)
                {
                    return i;
                }
            }
        }
        return -1;
    }

    public bool IsByGangById(int id)
    {
        Gang gang = GetGangById(id);
        if (gang != null && gang.IsBuy)
        {
            return true;
        }
        return false;
    }

    public Gang GetGangById(int id)
    {
        if (gangList != null)
        {
            for (int all = gangList.Count, i = 0; i < all; i++)
            {
                Gang item = gangList[i] as Gang;
                if (item.Id == id)
                {
                    return item;
                }
            }
        }
        return null;
    }

	#region from List
    /// <summary>
    /// The by-index and by-id getters fetch their table on demand if Load has not run yet. An index
    /// outside the list throws, and a row of another type casts to null.
    /// </summary>
    public ArmorModel GetArmorByIndex(int i)
    {
        if (ArmorList == null)
        {
            armorList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-ArmorAttribute.csv"];
        }
        return  ArmorList[i] as ArmorModel;
    }

    public SuperManModel GetSuperManByIndex(int i)
    {
        if (SuperManList == null)
        {
            superManList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PilotAttribute.csv"];
        }
        return SuperManList[i] as SuperManModel;
    }

    public PetModel GetPetByIndex(int i)
    {
        if (PetList == null)
        {
            petList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PetAttribute.csv"];
        }
        return PetList[i] as PetModel;
    }

    public ArmorModel GetArmorById(int id)
    {
        if (ArmorList == null)
        {
            armorList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-ArmorAttribute.csv"];
        }
        return (ArmorModel)GetDataModelById(id, armorList);
    }

    public SuperManModel GetSuperManById(int id)
    {
        if (SuperManList == null)
        {
            superManList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PilotAttribute.csv"];
        }
        return (SuperManModel)GetDataModelById(id, superManList);
    }

    public PetModel GetPetById(int id)
    {
        if (PetList == null)
        {
            petList = (ArrayList)CsvMgr.GetInstance().CsvParserCollection["Base-PetAttribute.csv"];
        }
        return (PetModel)GetDataModelById(id, petList);
    }

    /// <summary>
    /// A linear search shared by the three by-id getters. Each row is read as a CombatantUnit and
    /// the caller casts the match back to its model type; the result is null for a missing id or a
    /// null list.
    /// </summary>
    private CombatantUnit GetDataModelById(int id, ArrayList list)
    {
        if (list != null)
        {
            for (int all = list.Count, i = 0; i < all; i++)
            {
                CombatantUnit item = list[i] as CombatantUnit;
                if (item.Id == id)
                {
                    return item;
                }
            }
        }
        return null;
    }

    public int GetIndexById(int id, ArrayList list)
    {
        if (list != null)
        {
            for (int all = list.Count, i = 0; i < all; i++)
            {
                CombatantUnit item = list[i] as CombatantUnit;
                if (item.Id == id)
                {
                    return i;
                }
            }
        }
        return -1;
    }
	#endregion
}
