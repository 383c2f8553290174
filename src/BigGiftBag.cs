/*
 * Defines the paid and free gift packs and grants their contents when one is bought.
 * LoadAllGiftDesc clears and rebuilds the static PayParamsDict catalogue, keyed by ProductId.
 * GetGiftByProductId reads from it, except for two packs it withholds once GangContainer reports
 * id 1002 or 1005. Setting ProductId also sets SpriteName, which doubles as the PlayerPrefs key
 * for the remaining purchase count; a saved count replaces one set earlier. Buy checks and
 * decrements that count, saves it, hands materials, armors and pets to GameData.Singleton's
 * containers, then reports the sale through DCItem.buy.
 */
using UnityEngine;
using System.Collections.Generic;

public class BigGiftBag
{
	/// <summary>
	/// Pack identifiers, used both as ProductId and as dictionary keys. LoadAllGiftDesc also reuses
	/// TEAM_GIFT and COIN_GIFT as Price values (10 and 100).
	/// </summary>
	public const int FIRST_RESURRECT = 1;
	public const int DIAMOND_6 = 2;
	public const int DIAMOND_15 = 3;
	public const int DIAMOND_30 = 4;
	public const int GODLIKE_RESURRECT = 5;
	public const int BUY_ALL = 6;
	public const int LEVEL_MAX = 7;
	public const int AMRMOR_XX = 8;
	public const int NOVICE_GIFT = 9;
	public const int TEAM_GIFT = 10;
	public const int VIP_GIFT = 11;
	public const int LUCKY_GIFT = 12;
	public const int XXSuperMan_GIFT = 13;
	public const int BigGod_GIFT = 14;
	public const int COIN_GIFT = 100;
	public const int LEVEL_GIFT = 101;
	public const int BATTLE_GIFT = 102;
	public const int item_one = 103;
	public const int item_two = 104;
	public const int item_three = 105;
	public const int item_four = 106;
						
	/// <summary>
	/// A static catalogue filled only by LoadAllGiftDesc, so lookups made before that call return
	/// null.
	/// </summary>
	public static Dictionary<int, BigGiftBag> PayParamsDict = new Dictionary<int, BigGiftBag>();

	/// <summary>
	/// -1 means unlimited, 0 means none left, and a positive value is the remaining number of
	/// purchases; see Buy.
	/// </summary>
	private int canBuyCount = -1;
	private string name;
	private string spriteName;
	private int price;
	private bool isHot;
	private bool isFree;
	private string buySucString;

	private int productId;
	private string productName;
	private string productDesc;

	public object TempParams;

	private List<KXMaterial> materialList = new List<KXMaterial>();
	private List<int> armorList = new List<int>();
	private List<int> petList = new List<int>();

	public string Name
	{
		get{return name;}
		set{name = value;}
	}

	public string SpriteName
	{
		get{return spriteName;}
		// If PlayerPrefs holds an entry under the new name, it overwrites CanBuyCount, so the
		// saved count wins over any count set before this point.
		set{
			spriteName = value;
			if(PlayerPrefs.HasKey(SpriteName)){
				CanBuyCount = PlayerPrefs.GetInt(SpriteName);
			}
		}
	}

	public int Price
	{
		get{return price;}
		set{price = value;}
	}

	public bool IsHot
	{
		get{return isHot;}
		set{isHot = value;}
	}

	public bool IsFree
	{
		get{return isFree;}
		set{isFree = value;}
	}

	public int CanBuyCount
	{
		get{return canBuyCount;}
		set{canBuyCount = value;}
	}

	public string BuySucString
	{
		get{return buySucString;}
		set{buySucString=value;}
	}

	public int ProductId
	{
		get{return productId;}
		set{
			productId = value;
			// Pads single-digit ids to two digits: 9 gives banner_Package_09, while 10 gives
			// banner_Package_10 and 100 gives banner_Package_100.
			if(value.ToString().Length==1)
				SpriteName = "banner_Package_0"+value;
			else
				SpriteName = "banner_Package_"+value;
		}
	}

	public string ProductName
	{
		get{return productName;}
		set{productName = value;}
	}

	public string ProductDesc
	{
		get{return productDesc;}
		set{productDesc = value;}
	}

	public bool Buy(){
		// A count below 0 always succeeds and stays unchanged, and 0 fails. A positive count is
		// decremented, so 1 becomes 0 and the next call fails.
		bool isSuccess = false;
		if(CanBuyCount < 0){
			isSuccess = true;
		}else if(CanBuyCount == 0){
			isSuccess = false;
		}else{
			CanBuyCount--;
			isSuccess = true;
		}
		// The count is saved whether or not the purchase succeeded, so unlimited packs also store
		// -1 under their SpriteName.
		PlayerPrefs.SetInt(SpriteName, CanBuyCount);
		if(isSuccess){
			foreach(KXMaterial material in MaterialList){
				string commitString = string.Empty;
				// A material with Id 10007 is committed with the product name plus 礼包 as its
				// reason; every other material uses 购买礼包.
				if(material.Id == 10007){
					commitString = ProductName+"礼包";
				}else{
					commitString = "购买礼包";
				}
				GameData.Singleton.MaterialPackage.CheckGoods(material,commitString);
			}
            foreach (int armor in ArmorList)
            {
                GameData.Singleton.GangContainer.PurchaseGang(armor);
            }
            foreach (int pet in PetList)
            {
                GameData.Singleton.GangContainer.PurchasePet(pet);
            }
			// Price is integer-divided by 100 before reporting: 600 reports 6, 2500 reports 25,
			// and any price below 100 reports 0.
			DCItem.buy(ProductName+"礼包","道具",1,Price/100,"人民币","购买礼包");
		}
		return isSuccess;
	}

	public List<KXMaterial> MaterialList
	{
		get{return materialList;}
	}

	public List<int> ArmorList
	{
		get{return armorList;}
	}

	public List<int> PetList
	{
		get{return petList;}
	}

	/// <summary>
	/// 获取所有礼包描述
	/// </summary>
	public static void LoadAllGiftDesc(){
		// Clearing first lets this method run again without Add throwing on keys already present.
		PayParamsDict.Clear();
		BigGiftBag fr = new BigGiftBag();
		// Set ProductId before CanBuyCount whenever the code value must win, because this setter
		// may load a saved count through SpriteName.
		fr.ProductId = 1;
		fr.Price = TEAM_GIFT;
		fr.ProductName = "首次复活";
		fr.ProductDesc = "第一次在剧情模式中使用复活功能";

		BigGiftBag d6 = new BigGiftBag();
		d6.ProductId = 2;
		d6.Price = 600;
		d6.ProductName = "60钻石";
		d6.ProductDesc = "60钻石";
		d6.BuySucString = "购买成功!\n钻石[ffff00]*60";
		KXMaterial d6_kxm = new KXMaterial();
		d6_kxm.Id = 10007;
		d6_kxm.Qty = 60;
		d6.MaterialList.Add(d6_kxm);

		BigGiftBag d15 = new BigGiftBag();
		d15.ProductId = 3;
		d15.Price = 1500;
		d15.ProductName = "150钻石";
		d15.ProductDesc = "150钻,送(护盾*3,必杀技*3)";
		d15.BuySucString = "购买成功!\n钻石[ffff00]*150[ffffff],送(护盾[ffff00]*3[ffffff],必杀技[ffff00]*3[ffffff])";
		KXMaterial d15_kxm = new KXMaterial();
		d15_kxm.Id = 10007;
		d15_kxm.Qty = 150;
		KXMaterial d15_kxm2 = new KXMaterial();
		d15_kxm2.Id = 10004;
		d15_kxm2.Qty = 3;
		KXMaterial d15_kxm3 = new KXMaterial();
		d15_kxm3.Id = 10006;
		d15_kxm3.Qty = 3;
		d15.MaterialList.Add(d15_kxm);
		d15.MaterialList.Add(d15_kxm2);
		d15.MaterialList.Add(d15_kxm3);

		BigGiftBag d30 = new BigGiftBag();
		d30.ProductId = 4;
		d30.Price = 3000;
		d30.ProductName = "300钻石";
		d30.ProductDesc = "300钻,送(护盾*10,必杀技*10)";
		d30.BuySucString = "购买成功!\n钻石[ffff00]*300[ffffff],送(护盾[ffff00]*10[ffffff],必杀技[ffff00]*10[ffffff])";
		KXMaterial d30_kxm = new KXMaterial();
		d30_kxm.Id = 10007;
		d30_kxm.Qty = 300;
		KXMaterial d30_kxm2 = new KXMaterial();
		d30_kxm2.Id = 10004;
		d30_kxm2.Qty = 10;
		KXMaterial d30_kxm3 = new KXMaterial();
		d30_kxm3.Id = 10006;
		d30_kxm3.Qty = 10;
		d30.MaterialList.Add(d30_kxm);
		d30.MaterialList.Add(d30_kxm2);
		d30.MaterialList.Add(d30_kxm3);

		BigGiftBag god = new BigGiftBag();
		god.ProductId = 5;
		god.Price = COIN_GIFT;
		god.ProductName = "超神复活";
		god.ProductDesc = "战斗死亡立即复活,送(必杀技*1)";

		BigGiftBag ba = new BigGiftBag();
		ba.ProductId = 6;
		ba.Price = 600;
		ba.ProductName = "一键全得";
		ba.ProductDesc = "购买成功!\n获取全部翻牌奖励!";

		BigGiftBag level = new BigGiftBag();
		level.ProductId = 7;
		level.Price = 2500;
		level.ProductName = "一键满级";
		level.ProductDesc = "当前战机直接升级至最高级别";
		level.BuySucString = "购买成功!\n恭喜您的战机满级了!";

		BigGiftBag am = new BigGiftBag();
		am.ProductId = 8;
		am.Price = 2500;
		am.ProductName = "小心战机";
		am.ProductDesc = "小心超人驾驶的战机";
		am.ArmorList.Add(1005);
		am.BuySucString = "购买成功!\n小心战机x1!";
		
		BigGiftBag ng = new BigGiftBag();
		// CanBuyCount is set before ProductId here, so a count saved in PlayerPrefs replaces the
		// 1. With no saved count, the pack can be bought once.
		ng.CanBuyCount = 1;
		ng.ProductId = NOVICE_GIFT;
		ng.Price = COIN_GIFT;
		ng.ProductName = "新手礼包";
		ng.ProductDesc = "护盾*1,必杀技*1,中级经验卡*1";
		ng.IsHot = false;
		ng.BuySucString = "购买成功!\n护盾[ffff00]*1[ffffff],必杀技[ffff00]*1[ffffff],中级经验卡[ffff00]*1";
		KXMaterial ng_kxm3 = new KXMaterial();
		ng_kxm3.Id = 10004;
		ng_kxm3.Qty = 1;
		KXMaterial ng_kxm4 = new KXMaterial();
		ng_kxm4.Id = 10006;
		ng_kxm4.Qty = 1;
		KXMaterial ng_kxm5 = new KXMaterial();
		ng_kxm5.Id = 30302;
		ng_kxm5.Qty = 1;
		ng.MaterialList.Add(ng_kxm3);
		ng.MaterialList.Add(ng_kxm4);
		ng.MaterialList.Add(ng_kxm5);

		BigGiftBag teamGift = new BigGiftBag();
		teamGift.CanBuyCount = 1;
		teamGift.ProductId = TEAM_GIFT;
		teamGift.Price = 1000;
		teamGift.ProductName = "战队礼包";
		teamGift.ProductDesc = "Lv.1甜心战机*1,Lv.1美人鱼*1,送(护盾*3,必杀技*3)";
		teamGift.IsHot = false;
		teamGift.BuySucString = "购买成功!\n[ffff00]1级[ffffff]甜心战机,[ffff00]1级[ffffff]美人鱼,送(护盾[ffff00]*3[ffffff],必杀技[ffff00]*3[ffffff])";
		KXMaterial gd_kxm = new KXMaterial();
		gd_kxm.Id = 10004;
		gd_kxm.Qty = 3;
		KXMaterial gd_kxm2 = new KXMaterial();
		gd_kxm2.Id = 10006;
		gd_kxm2.Qty = 3;
		teamGift.MaterialList.Add(gd_kxm);
		teamGift.MaterialList.Add(gd_kxm2);
		teamGift.ArmorList.Add(1002);
		teamGift.PetList.Add(72001);

		BigGiftBag vip = new BigGiftBag();
		vip.ProductId = VIP_GIFT;
		vip.Price = 3000;
		vip.ProductName = "月卡福利";
		vip.ProductDesc = "每日登录获得钻石*80,月卡用户专属奖励";
		vip.BuySucString = "购买成功！\n在[ffff00]30[ffffff]天内每天可领[ffff00]*80[ffffff]钻石,月卡用户专属奖励,所得奖励翻倍！";
		// This count is set after ProductId, so it ignores any saved count. It is recomputed on
		// every load: 1 if IsVip() is false, 0 otherwise.
		if (!PlayerInfo.Singleton.IsVip())
		{
			vip.CanBuyCount = 1;
		}
		else
		{
			vip.CanBuyCount = 0;
		}

		BigGiftBag lg = new BigGiftBag();
		lg.CanBuyCount = 1;
		lg.ProductId = LUCKY_GIFT;
		lg.Price = TEAM_GIFT;
		lg.ProductName = "幸运礼包";
		lg.ProductDesc = "";
		lg.BuySucString = "购买成功!\n金币[ffff00]*2000[ffffff]，钻石[ffff00]*10[ffffff],初级经验卡[ffff00]*1";
		KXMaterial lg_kxm = new KXMaterial();
		lg_kxm.Id = 10003;
		lg_kxm.Qty = 2000;
		KXMaterial lg_kxm2 = new KXMaterial();
		lg_kxm2.Id = 10007;
		lg_kxm2.Qty = 10;
		KXMaterial lg_kxm3 = new KXMaterial();
		lg_kxm3.Id = 30301;
		lg_kxm3.Qty = 1;
		lg.MaterialList.Add(lg_kxm);
		lg.MaterialList.Add(lg_kxm2);
		lg.MaterialList.Add(lg_kxm3);

		BigGiftBag siXXGift = new BigGiftBag();
		siXXGift.CanBuyCount = 1;
		siXXGift.ProductId = XXSuperMan_GIFT;
		siXXGift.Price = 2000;
		siXXGift.ProductName = "小心超人礼包";
		siXXGift.ProductDesc = "1级小心战机,护盾*5,必杀技*5,高级经验卡*5";
		siXXGift.IsHot = false;
		siXXGift.BuySucString = "购买成功!\n[ffff00]1级[ffffff]小心战机,护盾[ffff00]*5[ffffff],必杀技[ffff00]*5[ffffff],高级经验卡[ffff00]*5";
		KXMaterial xxg_kxm = new KXMaterial();
		xxg_kxm.Id = 10004;
		xxg_kxm.Qty = 5;
		KXMaterial xxg_kxm2 = new KXMaterial();
		xxg_kxm2.Id = 10006;
		xxg_kxm2.Qty = 5;
		KXMaterial xxg_kxm3 = new KXMaterial();
		xxg_kxm3.Id = 30303;
		xxg_kxm3.Qty = 5;
		siXXGift.MaterialList.Add(xxg_kxm);
		siXXGift.MaterialList.Add(xxg_kxm2);
		siXXGift.MaterialList.Add(xxg_kxm3);
		siXXGift.ArmorList.Add(1005);

		BigGiftBag bgGift = new BigGiftBag();
		bgGift.ProductId = BigGod_GIFT;
		bgGift.Price = 2000;
		bgGift.ProductName = "大神礼包";
		bgGift.ProductDesc = "护盾*10,必杀技*10,金币*10000,钻石*100";
		bgGift.IsHot = true;
		bgGift.BuySucString = "购买成功!\n护盾[ffff00]*10[ffffff],必杀技[ffff00]*10[ffffff],金币[ffff00]*10000[ffffff],钻石[ffff00]*100";
		KXMaterial bgg_kxm = new KXMaterial();
		bgg_kxm.Id = 10003;
		bgg_kxm.Qty = 10000;
		KXMaterial bgg_kxm2 = new KXMaterial();
		bgg_kxm2.Id = 10007;
		bgg_kxm2.Qty = 100;
		KXMaterial bgg_kxm3 = new KXMaterial();
		bgg_kxm3.Id = 10004;
		bgg_kxm3.Qty = 10;
		KXMaterial bgg_kxm4 = new KXMaterial();
		bgg_kxm4.Id = 10006;
		bgg_kxm4.Qty = 10;
		bgGift.MaterialList.Add(bgg_kxm);
		bgGift.MaterialList.Add(bgg_kxm2);
		bgGift.MaterialList.Add(bgg_kxm3);
		bgGift.MaterialList.Add(bgg_kxm4);

		BigGiftBag Coin = new BigGiftBag();
		Coin.ProductId = COIN_GIFT;
		Coin.Price = 0;
		Coin.ProductName = "金币礼包";
		Coin.ProductDesc = "";
		// This pack and the other packs created with Price 0 below have empty material, armor and
		// pet lists, so Buy grants nothing and only saves the count and reports the sale.
		Coin.IsFree = true;

		BigGiftBag LG = new BigGiftBag();
		LG.ProductId = LEVEL_GIFT;
		LG.Price = 0;
		LG.ProductName = "升级礼包";
		LG.ProductDesc = "";
		LG.IsFree = true;
		
		BigGiftBag BG = new BigGiftBag();
		BG.ProductId = BATTLE_GIFT;
		BG.Price = 0;
		BG.ProductName = "战备礼包";
		BG.BuySucString = "购买成功,获得护盾[ffff00]+1[ffffff],必杀技[ffff00]+1[ffffff]";
		BG.ProductDesc = "";

		BigGiftBag EI= new BigGiftBag();
		EI.ProductId = item_one;
		EI.Price = 0;
		EI.ProductName = "无尽道具1";
		EI.ProductDesc = "购买成功，获得无尽道具1[ffff00]+1[ffffff]";
		EI.IsFree = true;

		BigGiftBag EM = new BigGiftBag();
		EM.ProductId = item_two;
		EM.Price = 0;
		EM.ProductName = "无尽道具2";
		EM.ProductDesc = "购买成功，获得无尽道具2[ffff00]+1[ffffff]";
		EM.IsFree = true;

		BigGiftBag EN = new BigGiftBag();
		EN.ProductId = item_three;
		EN.Price = 0;
		EN.ProductName = "无尽道具3";
		EN.ProductDesc = "购买成功，获得无尽道具3[ffff00]+1[ffffff]";
		EN.IsFree = true;

		BigGiftBag EO = new BigGiftBag();
		EO.ProductId = item_four;
		EO.Price = 0;
		EO.ProductName = "无尽道具4";
		EO.ProductDesc = "购买成功，获得无尽道具4[ffff00]+1[ffffff]";
		EO.IsFree = true;

		// Each ProductId must be distinct: a repeated id makes Add throw and leaves the catalogue
		// partly filled.
		PayParamsDict.Add(fr.ProductId,fr);
		PayParamsDict.Add(d6.ProductId,d6);
		PayParamsDict.Add(d15.ProductId,d15);
		PayParamsDict.Add(d30.ProductId,d30);
		PayParamsDict.Add(god.ProductId,god);
		PayParamsDict.Add(ba.ProductId,ba);
		PayParamsDict.Add(level.ProductId,level);
		PayParamsDict.Add(am.ProductId,am);
		PayParamsDict.Add(ng.ProductId,ng);
		PayParamsDict.Add(teamGift.ProductId,teamGift);
		PayParamsDict.Add(vip.ProductId,vip);
		PayParamsDict.Add(lg.ProductId,lg);
		PayParamsDict.Add(siXXGift.ProductId,siXXGift);
		PayParamsDict.Add(bgGift.ProductId,bgGift);
        PayParamsDict.Add(Coin.ProductId, Coin);
        PayParamsDict.Add(LG.ProductId, LG);
        PayParamsDict.Add(BG.ProductId, BG);
		PayParamsDict.Add(EI.ProductId,EI);
		PayParamsDict.Add(EM.ProductId,EM);
		PayParamsDict.Add(EN.ProductId,EN);
		PayParamsDict.Add(EO.ProductId,EO);
	}
	
	public static BigGiftBag GetGiftByProductId(int pId){
		// Returns null for TEAM_GIFT when IsByGangById(1002) is true, for XXSuperMan_GIFT when
		// IsByGangById(1005) is true, and for any id not in the catalogue.
		if((pId==TEAM_GIFT&&GameData.Singleton.GangContainer.IsByGangById(1002))||
			(pId==XXSuperMan_GIFT&&GameData.Singleton.GangContainer.IsByGangById(1005))
		){
			return null;
		}
		if(PayParamsDict.ContainsKey(pId))
		{
			return PayParamsDict[pId];
		}
		return null;
	}
}
