/*
 * Models one purchasable mech combination that ties an ArmorModel, a bomb SkillModel, two pets and
 * a SuperManModel together and derives its combat stats. onLoadCsvToObject creates each entry from
 * the purchase table with ids and a SkillModel only. ArmorM must be assigned afterwards, because
 * Load, Count and Save all dereference armorM and skillM. Load restores the bomb level, armor
 * level and leftover experience from ES2 storage keyed by the entry id, then Count recomputes
 * attack, defense, hp, bomb damage and combat power. Level changes go through the Set and Upgrade
 * methods, which write back through Save.
 */
using System.Collections.Generic;

/**
 * 机甲 
 * */
public class Gang : IResolver
{

    public const int KX = 1001;
    public const int TX = 1002;
    public const int CX = 1003;//细心
    public const int HX = 1004;//花心
    public const int XX = 1005;//小心


    bool isBuy;
    bool isAvailability = false;
    int rmbPurchaseId;

    float finalAtk;
    float finalDef;
    float finalHp;
    float bombDamage;
    float nextBombDamage;
    float combatPower;

    int superManId;
    int armorId;
    int skillId;
    int leftPetId;
    int rightPetId;

    SuperManModel superManM;
    ArmorModel armorM;
    SkillModel skillM;
    PetModel leftPetM;
    PetModel rightPetM;



    float expLeft;

    int id;//购买表里的ID，对应炸弹0，
    int purchaseUnitId;//购买表货币Id
    float price;//价格
    bool vipOnly;//是否vip解锁

    /// <summary>
    /// Reused between Save calls and replaced by Load; it holds the string form of bombLevel,
    /// armorLevel and expLeft.
    /// </summary>
    Dictionary<string, string> es2Dict;


    /// <summary>
    /// The order matches the values from GetColumnsValues; the Set, Upgrade and UpdateExpLeft
    /// methods pass entries 1, 2 and 5 to UpgradeDbValue.
    /// </summary>
    public static string[] Columns = { 
                                   "gangId",
                                   "bombLevel",
                                   "ArmorLevel",
                                   "LeftPetLevel",
                                    "RightPetLevel",
                                     "ExpLeft"};


    public bool IsBuy
    {
        get { return isBuy; }
        set
        {
            // Each assignment of true adds one to the container's HaveArmorCount, even when isBuy
            // is already true; false changes no count. onLoadCsvToObject assigns false, and a Load
            // that finds a saved record assigns true.
            if (value)
            {
                GameData.Singleton.GangContainer.HaveArmorCount++;
            }
            isBuy = value;
        }
    }

    public bool IsAvailability
    {
        get { return isAvailability; }
        set { isAvailability = value; }
    }

    public int RmbPurchaseId
    {
        get { return rmbPurchaseId; }
        set { rmbPurchaseId = value; }
    }


    /// <summary>
    /// These getters return what the last Count, CountTemp or CountGangValue stored; nothing is
    /// recomputed on read.
    /// </summary>
    public float FinalAtk
    {
        get { return finalAtk; }

    }

    public float FinalDef
    {
        get { return finalDef; }
    }

    public float FinalHp
    {
        get { return finalHp; }
    }

    public float BombDamage
    {
        get { return bombDamage; }
    }

    public float NextBombDamage
    {
        get { return nextBombDamage; }
        set { nextBombDamage = value; }
    }

    public float CombatPower
    {
        get { return combatPower; }
    }

    public int SuperManId
    {
        get { return superManId; }
        set { superManId = value; }
    }

    public int ArmorId
    {
        get { return armorId; }
        set { armorId = value; }
    }

    public int SkillId
    {
        get { return skillId; }
        set { skillId = value; }
    }

    public int LeftPetId
    {
        get { return leftPetId; }
        set { leftPetId = value; }
    }

    public int RightPetId
    {
        get { return rightPetId; }
        set { rightPetId = value; }
    }


    public SuperManModel SuperManM
    {
        get { return superManM; }
        set { superManM = value; }
    }


    public ArmorModel ArmorM
    {
        get { return armorM; }
        set { armorM = value; }
    }

    public SkillModel SkillM
    {
        get { return skillM; }
        set { skillM = value; }
    }

    public PetModel LeftPetM
    {
        get { return leftPetM; }
        set { leftPetM = value; }
    }
    public PetModel RightPetM
    {
        get { return rightPetM; }
        set { rightPetM = value; }
    }

    public float ExpLeft
    {
        get { return expLeft; }
        set { expLeft = value; }
    }



    public int Id
    {

        get { return id; }
        set { id = value; }

    }

    public int PurchaseUnitId
    {
        get { return purchaseUnitId; }
        set { purchaseUnitId = value; }
    }

    public float Price
    {
        get { return price; }
        set { price = value; }
    }

    public bool VipOnly
    {
        get { return vipOnly; }
        set { vipOnly = value; }
    }



    public int UpgradeSkillUnit
    {
        get { return 10007; }
    }

    public float UpgradeSkillPrice
    {
        get
        {
            return GetPrice();
        }
    }



    /// <summary>
    /// The bomb upgrade cost steps with the current skill level: below 10 costs 5, 10 to 19 costs
    /// 8, 20 to 29 costs 12, 30 to 39 costs 15, and 40 or more costs 20. For example, level 25
    /// passes the first two checks and returns 12.
    /// </summary>
    private float GetPrice()
    {

        if (skillM.Level < 10)
        {
            return 5;
        }
        else if (skillM.Level < 20)
        {
            return 8;
        }
        else if (skillM.Level < 30)
        {
            return 12;
        }
        else if (skillM.Level < 40)
        {
            return 15;
        }
        return 20;
    }


    public string GetValue()
    {
        // Reads armorM and the cached combat power, truncated to an int, so Count has to run first
        // for a current figure.
        return "机甲 : " + armorM.Level + "\n" + "名字 : " + armorM.Name + "\n" + "战力 : " + (int)CombatPower;
    }

    //觉醒等级
    public void SetSuperManLevel(int level)
    {
        if (superManM != null)
        {
        }
    }

    //炸弹等级
    public void SetSkillLevel(int level)
    {
        if (skillM != null)
        {
            // The model level is set before UpgradeDbValue because Save reads it from skillM, not
            // from the value passed in.
            skillM.Level = level;
            UpgradeDbValue(Columns[1], level + "");
        }

    }

    //机甲等级
    public void SetArmorLevel(int level)
    {

        if (armorM != null)
        {
            armorM.Level = level;
            UpgradeDbValue(Columns[2], level + "");
        }

    }

    //左宠物
    public void SetLeftPetLevel(int level)
    {
    }

    //右宠
    public void SetRightPetLevel(int level)
    {
    }

    //觉醒
    public void UpgradeSuperManLevel()
    {
        if (superManM != null)
        {
        }
    }
    //技能炸弹
    public void UpgradeSkillLevel()
    {
        if (SkillM != null)
        {
            // Stats are not recomputed here, so Count must run afterwards for BombDamage and
            // CombatPower to reflect the new level.
            SkillM.Level += 1;
            UpgradeDbValue(Columns[1], SkillM.Level + "");
        }
    }

    //战机
    public void UpgradeArmorLevel()
    {

        if (armorM != null)
        {
            armorM.Level += 1;
            UpgradeDbValue(Columns[2], armorM.Level + "");
        }
    }

    //左宠
    public void UpgradeLeftPetLevel()
    {
    }

    //右宠
    public void UpgradeRightPetLevel()
    {
    }

    public void UpdateExpLeft(float left)
    {
        // The property is set first because Save reads the expLeft field.
        this.ExpLeft = left;

        UpgradeDbValue(Columns[5], ExpLeft.ToString());
    }


    /// <summary>
    /// Persists by calling Save, which rewrites the whole stored dictionary from the current skill
    /// level, armor level and expLeft, so those fields must already hold the new values.
    /// </summary>
    public void UpgradeDbValue(string col, string colvalue)
    {
        Save();
    }


    public void Count()
    {
        // The currently selected pet feeds its skill buff into the armor values, and
        // CountArmorValue must run before its results are copied.
        PetModel pet = GameData.Singleton.CurrentPetModel;

        this.armorM.CountArmorValue(pet);

        this.finalAtk = this.armorM.FinalAtk;
        this.finalDef = this.armorM.FinalDef;
        this.finalHp = this.armorM.FinalHp;
        // Bomb damage scales from the pet-buffed finalAtk, so Count must follow any armor level or
        // pet change before bomb damage is read. nextBombDamage repeats the formula at skill level
        // plus one for upgrade previews.
        this.bombDamage = FormulaUtil.BombDamageFormula(finalAtk, this.armorM.Attribute.BombAtt, this.armorM.Attribute.BombUp, this.SkillM.Level);
        this.nextBombDamage = FormulaUtil.BombDamageFormula(finalAtk, this.armorM.Attribute.BombAtt, this.armorM.Attribute.BombUp, this.SkillM.Level + 1);

        this.combatPower = FormulaUtil.GangsterCombatPowerFormula(this.finalAtk, this.finalDef, this.finalHp, this.bombDamage);

        //检测当前机甲等级
        GameData.Singleton.GangContainer.UpdateGangMaxLevel(armorM.Level);
    }

    public void CountTemp()
    {
        // Same derivation as Count, but it also pushes base attack, defense and hp into the
        // scene's SuperMan, which must exist. Unlike Count, it does not report the armor level to
        // the container.
        SuperMan sm = GameScene.Singleton.mSuperMan;
        PetModel pet = GameData.Singleton.CurrentPetModel;

        this.armorM.CountArmorValue(pet);

        this.finalAtk = this.armorM.FinalAtk;
        this.finalDef = this.armorM.FinalDef;
        this.finalHp = this.armorM.FinalHp;

        sm.BaseForce = this.finalAtk;
        sm.BaseDef = this.finalDef;
        sm.SetBaseHP(this.finalHp);

        this.bombDamage = FormulaUtil.BombDamageFormula(finalAtk, this.armorM.Attribute.BombAtt, this.armorM.Attribute.BombUp, this.SkillM.Level);
        this.nextBombDamage = FormulaUtil.BombDamageFormula(finalAtk, this.armorM.Attribute.BombAtt, this.armorM.Attribute.BombUp, this.SkillM.Level + 1);

        this.combatPower = FormulaUtil.GangsterCombatPowerFormula(this.finalAtk, this.finalDef, this.finalHp, this.bombDamage);


    }

    /// <summary>
    /// 被攻击得值
    /// </summary>
    /// <param name="enemyAtk">怪攻击力</param>
    /// <param name="recommendCombatPower">怪物推荐战力</param>
    /// <returns></returns>
    public float ArmorDamaged(float enemyAtk, float recommendCombatPower)
    {
        // Uses the cached CombatPower and FinalDef, so the result reflects the last Count or
        // CountTemp.
        return FormulaUtil.GangsterDamagedFormula(enemyAtk, recommendCombatPower, this.CombatPower, this.armorM.Level, this.FinalDef);
    }

    /// <summary>
    /// 可以造成的伤害
    /// </summary>
    /// <param name="dps"></param>
    /// <param name="enemyDef"></param>
    /// <param name="level"></param>
    /// <param name="recommendCombatPower"></param>
    /// <returns></returns>
    public float Damage(float dps, float enemyDef, int level, float recommendCombatPower)
    {
        return FormulaUtil.DamageFormula(dps, enemyDef, level, recommendCombatPower, this.CombatPower);
    }

    /// <summary>
    /// 攻击力的BUFF值
    /// </summary>
    /// <param name="level"></param>
    /// <returns></returns>
    public float AtkBuff(int level)
    {
        // Reads armorM.FinalAtk, which already includes any pet attack buff from CountArmorValue.
        return FormulaUtil.AtkBuff(armorM.FinalAtk, level);
    }



    /// <summary>
    /// 转化为数据库里的字段值
    /// </summary>
    /// <returns></returns>
    public string[] GetColumnsValues()
    {
        // A null armor or pet writes level 1, while SkillM must be non-null.
        string[] cols = new string[]{	
									Id+"", 
                                       this.SkillM.Level+"", 
                                     this.armorM==null? "1" : this.armorM.Level+"", 
                                      this.leftPetM ==null? "1" : this.leftPetM.Level+"", 
                                       this.rightPetM==null? "1" : this.rightPetM.Level+"",
                                       this.ExpLeft+""
									};

        // Every value is wrapped in single quotes, so an Id of 3 with no armor gives '3' as the
        // first entry and '1' as the third.
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i] = "'" + cols[i] + "'";

        }

        return cols;

    }





    /**计算机甲的组合总战力 : 没用到*/
    public static Gang CountGangValue(ArmorModel am, SuperManModel smm, PetModel leftPm, PetModel rightPm, SkillModel sm)
    {

        if (am != null)
        {
            // Pets get base values recomputed, but smm is only passed through to CountValue. A null
            // am adds no BombAtt below.
            am.CountBaseValue();
        }

        if (leftPm != null)
        {
            leftPm.CountBaseValue();
        }

        if (rightPm != null)
        {
            rightPm.CountBaseValue();
        }

        float finalAtkTemp = CombatantUnit.CountValue(am, smm, leftPm, rightPm, CombatantUnit.ATK);
        float finalDefTemp = CombatantUnit.CountValue(am, smm, leftPm, rightPm, CombatantUnit.DEF);
        float finalHpTemp = CombatantUnit.CountValue(am, smm, leftPm, rightPm, CombatantUnit.HP);

        float tmpBombUp = 0;

        if (smm != null)
        {
        }

        // Bomb growth sums each present pet's BombUp times its level; a left pet with BombUp 0.5
        // at level 4 and no right pet give 2.
        if (leftPm != null)
        {
            tmpBombUp += leftPm.Attribute.BombUp * leftPm.Level;
        }

        if (rightPm != null)
        {
            tmpBombUp += rightPm.Attribute.BombUp * rightPm.Level;
        }


        // A null skill counts as level 1.
        float finalBombAtk = FormulaUtil.BombDamageFormula(finalAtkTemp, am == null ? 0 : am.Attribute.BombAtt, tmpBombUp, sm == null ? 1 : sm.Level);

        float finalCombatPowerTemp = FormulaUtil.GangsterCombatPowerFormula(finalAtkTemp, finalDefTemp, finalHpTemp, finalBombAtk);



        // The returned Gang carries only these five computed values; its ids, models and purchase
        // fields keep their defaults.
        return new Gang
        {
            finalAtk = finalAtkTemp,
            finalDef = finalDefTemp,
            finalHp = finalHpTemp,
            bombDamage = finalBombAtk,
            combatPower = finalCombatPowerTemp
        };

    }


    /// <summary>
    /// The columns in order are id, superManId, skillId, armorId, purchase currency id, price, vip
    /// flag, left and right pet ids, availability flag and rmb purchase id. A nonzero flag means
    /// true, and price is parsed in the invariant culture. Only a SkillModel is built; armor and
    /// pets are known by id alone.
    /// </summary>
    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        Gang g = new Gang();
        g.Id = int.Parse(values[index++]);
        g.SuperManId = int.Parse(values[index++]);

        g.SkillId = int.Parse(values[index++]);
        // The name comes from GetSkillName on the receiver, which reads no instance state.
        SkillModel sm = new SkillModel();
        sm.Id = g.SkillId;
        sm.Name = this.GetSkillName(sm.Id);
        g.SkillM = sm;

        g.ArmorId = int.Parse(values[index++]);
        g.PurchaseUnitId = int.Parse(values[index++]);
        g.Price = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
        g.VipOnly = int.Parse(values[index++]) == 0 ? false : true;
        g.leftPetId = int.Parse(values[index++]);
        g.rightPetId = int.Parse(values[index++]);
        g.IsAvailability = int.Parse(values[index++]) == 0 ? false : true;
        g.RmbPurchaseId = int.Parse(values[index++]);
        g.IsBuy = false;
        return g;
    }

    /**增加技能Id就增加*/
    public string GetSkillName(int id)
    {
        // Any id outside the listed cases returns UNKNOW, so each new skill id needs its own case.
        switch (id)
        {
            case 40001:
                {
                    return "开心铁拳";
                }
            case 40002:
                {
                    return "甜心泡泡";
                }
            case 40003:
                {
                    return "粗心飞弹";
                }
            case 40004:
                {
                    return "花心磁力";
                }
            case 40005:
                {
                    return "小心分身";
                }
            case 40006:
                {
                    return "伽罗之刃";
                }
            default:
                {
                    return "UNKNOW";
                }
        }
    }

    //保存 : 新建或更新 参数
    public void Save()
    {
        // Each entry has its own record in the package file, told apart by the tag built from id,
        // so id must be set before the first Save.
        string table = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_1) + "?tag=" + this.id;

        if (es2Dict == null)
        {
            es2Dict = new Dictionary<string, string>();
        }


        // skillM and armorM must be set; numbers are written with ToString in the current culture
        // and parsed back the same way by Load.
        es2Dict["bombLevel"] = this.skillM.Level.ToString();
        es2Dict["armorLevel"] = this.armorM.Level.ToString();
        es2Dict["expLeft"] = this.expLeft.ToString();

        ES2.Save(es2Dict, table, ES2Manager.OPEN_SETTING);
    }

    //载入
    public void Load()
    {
        string table = ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER_PACKAGE_1) + "?tag=" + this.id;
        // When no record exists, the models keep their current levels and the gang stays unbought.
        // Otherwise it is marked available and bought, which also counts it in HaveArmorCount.
        if (ES2.Exists(table, ES2Manager.OPEN_SETTING))
        {
            es2Dict = ES2.LoadDictionary<string, string>(table, ES2Manager.OPEN_SETTING);
            int bombLevel = int.Parse(es2Dict["bombLevel"]);
            int armorLevel = int.Parse(es2Dict["armorLevel"]);
            float expLeft = float.Parse(es2Dict["expLeft"]);

            this.skillM.Level = bombLevel;
            this.armorM.Level = armorLevel;
            this.expLeft = expLeft;

            this.IsAvailability = true;
            this.IsBuy = true;

        }
        else
        {
            es2Dict = new Dictionary<string, string>();
        }
        // Count runs in both branches, so armorM, skillM and the current pet must be ready before
        // Load.
        this.Count();
    }


}
