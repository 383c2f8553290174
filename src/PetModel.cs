/*
 * Models one pet as a combat unit: its stats, purchase state, tier-based upgrade costs, skill
 * bonus and its saved level. A pet is built from one CSV row by onLoadCsvToObject, which sets the
 * tier and max level from the id and then computes attack and combat power. Load and Save keep the
 * level in a per-pet ES2 entry keyed by Id, and Load recomputes attack afterwards. Level changes
 * through SetPetLevel or UpgradeLevel are written straight away through UpgradeDbValue, which
 * calls Save.
 */
using System.Collections.Generic;
using UnityEngine;
using LitJson;
/// <summary>
/// 宠物资料
/// </summary>
public class PetModel : CombatantUnit, IResolver {

	public PetModel()
	    : base() {
		// Creates a new Attribute for each pet, so CSV loading can set attack and skill fields on
		// a new model straight away.
		CombatantUnitType = CombatantUnitType.PET;
		Attribute = new Attribute ();
	}
	
	#region static
	
	public const int MEIRENYU = 72001;
	public const int ZHIMAHU = 72002;
	public const int LELE = 72003;
	
	public const int HUANGJINFEINIAO = 73001;
	public const int LVQIUQIU = 73003;
	
	#endregion
	
	/// <summary>
	/// Index 1, "petLevel", is the column passed by SetPetLevel and UpgradeLevel. It matches the
	/// key that Save writes.
	/// </summary>
	public static string[] Columns = new string[]{"petId","petLevel"};
	
	#region field
	
	/// <summary>
	/// 英雄类别
	/// </summary>
	private PetType type;
	
	/// <summary>
	/// 速度
	/// </summary>
	private float intSpeed;
	
	/// <summary>
	/// 购买情况
	/// </summary>
	private bool isBuy;
	
	/// <summary>
	/// 花goldId购买
	/// </summary>
	private int purchaseUnitId;
	
	/// <summary>
	/// 价格
	/// </summary>
	private float price;
	
	/// <summary>
	/// 花RMB 购買 RmbPurchaseId 的数量
	/// </summary>
	private int rmbPurchaseId;

	/// <summary>
	/// VIP才有
	/// </summary>
	private bool vipOnly;	
	#endregion
	
	
	
	#region property
	
	/// <summary>
	/// 类别
	/// </summary>
	public PetType Type {
		set {
			this.type = value;
		}
		get {
			return this.type;
		}
	}
		
	/// <summary>
	/// 速度
	/// </summary>
	public float IntSpeed {
		set {
			this.intSpeed = value;
		}
		get {
			return this.intSpeed;
		}
	}
	
	/// <summary>
	/// 购买情况
	/// </summary>
	public bool IsBuy {
		set {
			if(value){
				// Each assignment of true adds one to the gang's pet count, even if the pet was
				// already bought. Load sets this to true for every saved pet.
				GameData.Singleton.GangContainer.HavePetCount++;
			}
			this.isBuy = value;
			
		}
		get {
			return this.isBuy;
		}
	}
	
	/// <summary>
	/// 花goldId购买
	/// </summary>
	public int PurchaseUnitId {
		set {
			this.purchaseUnitId = value;
		}
		get {
			return this.purchaseUnitId;
		}
	}
	
	/// <summary>
	/// 价格
	/// </summary>
	public float Price {
		set {
			this.price = value;
		}
		get {
			return this.price;
		}
	}
	
	/// <summary>
	/// 花RMB 购買 RmbPurchaseId 的数量
	/// </summary>
	public int RmbPurchaseId{
		set{
			rmbPurchaseId = value;
		}
		get{
			return rmbPurchaseId;
		}
	}

	/// <summary>
	/// VIP才有
	/// </summary>
	public bool VipOnly{
		set{
			vipOnly = value;
		}
		get{
			return vipOnly;
		}
	}
	
	//升级
	public int UpgradeMaxUnitId {
		get {
				return 10007;	
		}
	}
	
	public int UpgradeMaxPrice {
		get {
			int temp = 0;
			// Types not listed here give 0.
			if (this.type == PetType.D) {
				temp = 50;	
			} else if(this.type == PetType.C) {
				temp = 70;	
			} else if(this.type == PetType.B) {
				temp = 120;	
			} else if(this.type == PetType.A) {
				temp = 290;	
			} else if(this.type == PetType.S) {
				temp = 600;	
			}
			return temp;
		}
	}
	
	public int UpgradeUnitId {
		get {
				// Types not listed here keep the default, 10003.
				int temp = 10003;	
			if (this.type == PetType.D) {
				temp = 10003;	
			} else if(this.type == PetType.C) {
				temp = 10003;	
			} else if(this.type == PetType.B) {
				temp = 10007;	
			} else if(this.type == PetType.A) {
				temp = 10007;	
			} else if(this.type == PetType.S) {
				temp = 10007;	
			}
			return temp;
		}
	}
	
	public int UpgradePrice {
		get {
			int temp = 0;
			if (this.type == PetType.D) {
				// For example, a D pet at level 4 costs 1000 + 3 * 150 = 1450.
				temp = 1000 + (this.Level-1) * 150;
			} else if(this.type == PetType.C) {
				temp = 2000 + (this.Level-1) * 150;
			} else if(this.type == PetType.B) {
				temp = (this.Level<15)?5:10;
			} else if(this.type == PetType.A) {
				// (Level-1)/10 is integer division before the cast, so CeilToInt adds nothing. For
				// example, an A pet at level 15 gives (1 + 1) * 5 = 10, and at level 11 it also
				// gives 10.
				temp = (Mathf.CeilToInt((float)((this.Level-1)/10))+1) * 5;
			} else if(this.type == PetType.S) {
				// The price steps every 5 levels: an S pet at level 1–5 costs 5, and at level 6–10
				// it costs 10.
				temp = (Mathf.CeilToInt((float)((this.Level-1)/5))+1) * 5;
			}
			return temp;
		}
	}
	#endregion
	
	
	private int GetUpgradeId(int l){
		if(Level<=l){
			return 10003;
		}else{
			return 10007;	
		}
	}
	/// <summary>
	/// With l = 15, level 10 gives 10000 and level 20 gives 10 * 5 = 50.
	/// </summary>
	private int GetUpgradePrice(int l){
		if(Level<=l){
			return 1000 * Level;
		}else{
			return 10 * (Level-l);
		}
	}
	
	//战斗力
	public float CombatPower{
		get{
			return combatPower;
		}	
	}
	
	private float combatPower = 0;
	
	/// <summary>
	/// Needs MaxLevel and the Attribute fields to be set first. onLoadCsvToObject calls
	/// FilterPetTypeById before this for that reason. Combat power comes from the current-level
	/// attack alone.
	/// </summary>
	public void CountPetValue(){
		FinalAtk = FormulaUtil.FinalValueFormula(Attribute.IntAtt,Attribute.AttUp,Level,Attribute.AttTimes);
		NextFinalAtk = FormulaUtil.FinalValueFormula(Attribute.IntAtt,Attribute.AttUp,Level+1,Attribute.AttTimes);
		//30级
		MaxFinalAtk = FormulaUtil.FinalValueFormula(Attribute.IntAtt,Attribute.AttUp,MaxLevel,Attribute.AttTimes);
		combatPower = FormulaUtil.GangsterCombatPowerFormula(FinalAtk,0,0,0);
	}
	
	/// <summary>
	/// load英雄资料
	/// </summary>
	/// <param name="values">读档资料	</param>
	public IResolver onLoadCsvToObject(string[] values) {
		//<physis>Pet-id	名称	攻击力	攻击提升比例	攻击力比例	技能id	技能	技能参数	技能每级增加%	所需物品ID	所需金数量	所需RMB数量</physis> 
		//<bunsetsu>petId,name,intAtt,attUp,attTimes,skill,skillDesc,skillParam,skillUpgPercent,purchaseUnitId,price,rmbPurchaseId</bunsetsu>
		//<kasokudo>Integer,String,Float,Float,Float,Integer,String,Double,Float,Integer,Integer,Integer</kasokudo>
		//<remarks>宠物id,宠物名称,提升后成长数值,每级提升%,提升后成长次数,技能id,技能名称,技能辅助ID,每级增加额外技能（技能参数*（百分比/100）*（技能等级-1）,购买花费的道具ID,购买花费的道具金币的数量,购买花费的道具钻石的数量</remarks>
		int index = 0;
		// Builds and returns a new model from the row and leaves this instance unchanged. The
		// values are read in the column order listed above, so a short or reordered row throws a
		// parse or index error.
		PetModel m = new PetModel ();
		m.Id = int.Parse(values [index++]);//id
		m.Name = values [index++];//名称
		
		// Must run before CountPetValue, because MaxFinalAtk uses the MaxLevel set here.
		m.FilterPetTypeById(m.Id);
		
		//攻击
		m.Attribute.IntAtt = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		m.Attribute.AttUp = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		m.Attribute.AttTimes = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		
		//技能
		m.Attribute.Skill = int.Parse(values [index++]);
		m.Attribute.SkillDesc = values [index++];
		m.Attribute.SkillParam = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		m.Attribute.SkillUpgPercent = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		
		m.PurchaseUnitId = int.Parse(values [index++]);
		m.Price = float.Parse(values [index++], System.Globalization.CultureInfo.InvariantCulture);
		m.RmbPurchaseId = int.Parse(values [index++]);
		
		m.IsBuy = false;
		m.IsAvailability = true;
		
		m.CountPetValue();
		return m;
	}
	
	/// <summary>
	/// 通過id 分析英雄資料
	/// </summary>
	/// <param name="id">Identifier.</param>
	public void FilterPetTypeById(int id) {
		
		// Uses the second decimal digit of the id, so 72001 gives "2" (B) and 73001 gives "3" (A).
		// An id under 10 makes Substring throw.
		string idTemp = id.ToString().Substring(1,1);//取第二位
		if (idTemp.Equals("0")) {
			this.type = PetType.D;	
			MaxLevel = 30;
		} else if (idTemp.Equals("1")) {
			this.type = PetType.C;	
			MaxLevel = 30;
		} else if (idTemp.Equals("2")) {
			this.type = PetType.B;	
			MaxLevel = 30;
		} else if (idTemp.Equals("3")) {
			this.type = PetType.A;	
			MaxLevel = 30;
		} else if (idTemp.Equals("4")) {
			this.type = PetType.S;	
			MaxLevel = 30;
		} else {
			this.type = PetType.D;	
			MaxLevel = 30;
		}
		

	}
	
	/// <summary>
	/// 设置Pet等级
	/// </summary>
	/// <param name="level">Level.</param>
	public void SetPetLevel(int level) {
		this.Level = level;

		// Persists through Save, which writes the current Level.
		UpgradeDbValue (Columns [1], this.Level+"" );
	}

	/// <summary>
	/// 升级后等级加1
	/// </summary>
	public void UpgradeLevel() {			
		
		// Counts towards the player's daily upgrade total before the level rises.
		PlayerInfo.Singleton.DailyUpgradePet++;
		this.Level ++;
		UpgradeDbValue (Columns [1], this.Level+"");
	}

	#region override

	
	/// <summary>
	/// 更新数据
	/// </summary>
	/// <param name="col">Col.</param>
	public void UpgradeDbValue(string col, string colvalue) {
		Save ();
	}
	
	/// <summary>
	/// 添加数据
	/// </summary>
	/// <returns>The to db.</returns>
	public string[] GetColumnsValues() {
		// The order matches Columns. For Id 72001 at level 3 this gives ' 72001' and '3' with
		// surrounding quotes, as "'72001'" and "'3'".
		string[] result = new string[]{Id+"",Level+""};
		for (int i=0;i<result.Length;i++) {
			result[i] = "'" +result[i] + "'";
		}
		return result;
	}

	#endregion
	

	
	/// <summary>
	/// 獲取技能加成效果
	/// </summary>
	/// <returns>The skill buff value.</returns>
	public float GetSkillBuffValue() {
		if (Attribute.SkillParam != 0) {

			// For example, SkillParam 20, SkillUpgPercent 2 and level 3 give 0.2 + 2 * 0.02 =
			// 0.24.
			return Attribute.SkillParam/100.0f +(Level-1)*(Attribute.SkillUpgPercent/100.0f);
		} else {
			return 0;
		}	
	}
	
	public string GetSkillDesc(){
		// The literal "无" marks a pet with no skill. Otherwise the text is shown in white,
		// followed by the bonus in green as a percentage, such as 24%.
		if(Attribute.SkillDesc != "无"){
			if(GetSkillBuffValue()==0){
				return "[ffffff]"+Attribute.SkillDesc;
			}
			return "[ffffff]"+Attribute.SkillDesc+"[00ff00]"+GetSkillBuffValue()*100+"%";
		}else
			return "无";
	}

	public float Get72001SkillBuffValue() {
		// Rises 0.1 per level from 0.5 at level 1, so level 5 gives 0.9.
		return (Level-1)*0.1f + 0.5f;
	}
	
	public float Get72002SkillBuffValue() {
		return (Level-1)*0.5f + 5;
	}
	
	public float Get72003SkillBuffValue() {
		return (Level-1)*0.5f + 5;
	}

	public float Get73001SkillBuffValue() {
		return (Level-1)*0.5f + 10;
	}
	
	public float Get73003SkillBuffValue() {
		return (Level-1)*0.5f + 10;
	}
	
	
	private Dictionary<string, string> es2Dict;
	
	public void Save() {
		// Each pet has its own tag on the same hashed file, so pets are stored and found by Id.
		string path = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_2)+"?tag="+Id;
	
		// Reuses the dictionary created by Load. Only petLevel is written into it.
		if (es2Dict == null) {
				es2Dict = new Dictionary<string, string>();
		}
		es2Dict["petLevel"] 		 = Level.ToString ();
		ES2.Save(es2Dict,path,ES2Manager.OPEN_SETTING);
	}
	
	public void Load() {
		string path = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_2)+"?tag="+Id;
		if (ES2.Exists(path,ES2Manager.OPEN_SETTING)) {
			es2Dict = ES2.LoadDictionary<string, string>(path, ES2Manager.OPEN_SETTING);
			// A saved entry means the pet is owned, so it is marked bought and available.
			// CountPetValue then runs in both branches with the loaded or current level.
			Level = int.Parse(es2Dict["petLevel"]);
			IsBuy = true;
			IsAvailability = true;
		}else{
			es2Dict = new Dictionary<string, string>();
		}
		CountPetValue();
	}
	

}
