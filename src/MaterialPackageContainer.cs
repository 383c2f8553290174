/*
 * Keeps the player's materials as an in-memory list of KXMaterial objects, filled from an ES2 save
 * file whose tags are parsed as material ids. Load must run first, because materialList stays null
 * until GetMaterialDb builds it. The CheckGoods overloads all forward to the id-and-quantity form.
 * That form sends coins, diamonds, shield, bombs and stamina to the player singletons, low ids to
 * pet purchase, and a fixed set of item ids into this list. Consume, Resume and Set change or
 * create one list entry and then save only that entry.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// 物资容器
/// 用于专门加载和保存道具
/// </summary>
public class MaterialPackageContainer : DataLoder {

	/// <summary>
	/// The material list.
	/// 临时从数据库导入
	/// </summary>
	private ArrayList materialList;
	
	public MaterialPackageContainer ()
	{
	}
	
	/// <summary>
	/// Gets the material list.
	/// </summary>
	/// <value>
	/// The material list.
	/// </value>
	public ArrayList MaterialList
	{
		get{ return this.materialList; }
	}
		
	public void Load ()
	{
		GetMaterialDb();
	}
	

	
	/// <summary>
	/// Gets the material db.
	/// </summary>
	private void GetMaterialDb ()
	{
		materialList = new ArrayList();
		// The file key is a hash of the table name; when no such file exists the list is left
		// empty, not null.
		string key = ES2Manager.FileNameHashCode ( ES2Manager.TABLE_PLAYER_PACKAGE_3);
		
		if (ES2.Exists(key,ES2Manager.OPEN_SETTING))
		{
			string[] matList = ES2.GetTags(key,ES2Manager.OPEN_SETTING);
			if(matList!=null&&matList.Length>0)
			{ 
				foreach(string s in matList)
				{
					// Each tag must be decimal text; int.Parse throws on any other tag, which
					// stops the load and leaves the list holding only the materials read so far.
					int id = int.Parse(s);
					
					KXMaterial m = new KXMaterial ();
					m.Id = id;
					m.Load ();
					materialList.Add(m);
				}
			}
		}
	}
	
	/// <summary>
	/// Gets the qty by identifier.
	/// </summary>
	/// <param name='materialId'>
	/// Material identifier.
	/// </param>
	public int GetQtyById(int materialId)
	{
		// This is a linear scan where the first match wins, and an id that is not in the list
		// yields 0 rather than an error.
		foreach(KXMaterial ma in materialList)
		{
			if(ma.Id==materialId)
			{
				return ma.Qty;
			}
		}
		
		return 0;
	}
	
	/// <summary>
	/// Each overload pulls an id and quantity from its model and passes the reason through
	/// unchanged.
	/// </summary>
	public void CheckGoods(EndlessChestItemPool r,string reason="")
	{
		CheckGoods(r.itemID,r.qty,reason);
	}
	
	public void CheckGoods(RewardModel r,string reason="")
	{
		CheckGoods(r.ItemId,r.Qty,reason);
	}
	
	public void CheckGoods(SignModel s,string reason="")
	{
		CheckGoods(s.itemId,s.qty,reason);
	}
	
	public void CheckGoods(KXMaterial m,string reason="")
	{
		CheckGoods(m.Id,m.Qty,reason);
	}
	
	/// <summary>
	/// Branches are tested in order, so a special id that is also 10 or less is handled as its
	/// special kind, never as a pet.
	/// </summary>
	public void CheckGoods(int materialId,int qty,string reason="")
	{
		if(materialId==KXMaterial.COIN_ID)
		{
			PlayerInfo.Singleton.TotalCoin += qty;
			
			// Passing null skips analytics, while the default empty string is still reported.
			if(reason!=null)
				DCCoin.gain(reason,"金币",qty,PlayerInfo.Singleton.TotalCoin);
		}
		else if(materialId==KXMaterial.SHIELD_ID)
		{
			PlayerInfo.Singleton.TotalShield += qty;
		}
		else if(materialId==KXMaterial.STAMINA_ID)
		{
			GameData.Singleton.ResumeStamina (qty);
		}
		else if(materialId==KXMaterial.BOMB_ID)
		{
			PlayerInfo.Singleton.TotalBomb += qty;
		}
		else if(materialId==KXMaterial.DIAMOND_ID)
		{
			PlayerInfo.Singleton.TotalDiamond += qty;
			
			if(reason!=null)
				DCCoin.gain(reason,"钻石",qty,PlayerInfo.Singleton.TotalDiamond);
		}
		else if( materialId <= 10 ) // petType = materialId
		{
			// The id is used directly as an index into PetList.
			PetModel model = GameData.Singleton.GangContainer.PetList[materialId] as PetModel;
			GameData.Singleton.GangContainer.PurchasePet( model );
		}
		else if(materialId==KXMaterial.RUSH_3_WAVES_ID||materialId==KXMaterial.DEATH_RUSH_3_WAVES_ID || materialId== KXMaterial.DEATH_RALLY_ID
			||materialId==KXMaterial.EXP_SMALL_ID||materialId==KXMaterial.EXP_MEDIUM_ID||materialId==KXMaterial.EXP_LARGE_ID)
		{
			// Ids that match no branch change nothing, yet are still reported below when reason is
			// non-null.
			ResumeMaterialQty(materialId,qty);
		}

		// Coins and diamonds are already reported through DCCoin above, so they are left out here.
		if(materialId!=KXMaterial.COIN_ID&&materialId!=KXMaterial.DIAMOND_ID&&reason!=null)
			DCItem.get(KXMaterial.GetName(materialId),"道具",qty,reason);
	}
	
	/// <summary>
	/// Consumes the material qty.
	/// 消耗数量
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='consumeQty'>
	/// Consume qty.
	/// </param>
	public void ConsumeMaterialQty (int id,int consumeQty)
	{
		KXMaterial mater = null;
		foreach(KXMaterial m in materialList)
		{
			if(m.Id==id)
			{
				m.Qty -= consumeQty;
				
				mater = m;
				break;
			}
		}
		
		// If the id is absent, an entry is created with a negative count; for example, consuming 3
		// of a new id stores Qty -3.
		if(mater==null)
		{
			mater = new KXMaterial (id,-consumeQty);
			materialList.Add(mater);
		}
		
		UpdateMaterialQty(mater);
	}
	
	/// <summary>
	/// Resumes the material qty.
	/// 恢复数量
	/// </summary>
	/// <param name='id'>
	/// Identifier.
	/// </param>
	/// <param name='resumeQty'>
	/// Resume qty.
	/// </param>
	public void ResumeMaterialQty (int id,int resumeQty)
	{
		KXMaterial mater = null;
		foreach(KXMaterial m in materialList)
		{
			if(m.Id==id)
			{
				m.Qty += resumeQty;
				
				mater = m;
				break;
			}
		}
		
		// If the id is absent, an entry is added holding just resumeQty.
		if(mater==null)
		{
			mater = new KXMaterial (id,resumeQty);
			materialList.Add(mater);
		}
		
		UpdateMaterialQty(mater);
	}
	
	public void SetMaterialQty(int id,int qty)
	{
		KXMaterial mater = null;
		foreach(KXMaterial m in materialList)
		{
			if(m.Id==id)
			{
				m.Qty = qty;
				
				mater = m;
				break;
			}
		}
		
		if(mater==null)
		{
			// If the id is absent, a new entry holding qty is added.
			mater = new KXMaterial (id,qty);
			materialList.Add(mater);
		}
		
		UpdateMaterialQty(mater);
	}
	
		
	/// <summary>
	/// Updates the material qty.
	/// </summary>
	/// <param name='m'>
	/// M.
	/// </param>
	private void UpdateMaterialQty (KXMaterial m)
	{
		// Only the changed material is written; other entries keep whatever they last saved.
		m.Save();
	}
}
