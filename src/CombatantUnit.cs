/*
 * Base for combat units whose attack, defence and HP come from an Attribute and the current level.
 * Call CountBaseValue after setting Attribute and Level, and again after either changes, since
 * nothing else recomputes the base and multiplier fields. GetValueFromType and
 * GetMultValueFromType pick one of those fields using the ATK, DEF and HP constants. Clone builds
 * a new unit of the subclass matching CombatantUnitType.
 */
using UnityEngine;
using System;

public abstract class CombatantUnit{
	/// <summary>
	/// Stat selectors for the two GetXFromType methods; any value other than 0 or 1 selects HP.
	/// </summary>
	public const int ATK = 0;
	public const int DEF = 1;
	public const int HP = 2;
	
	private int id;
	private string name;
	/// <summary>
	/// Starts at 1. The Level setter does not clamp to MaxLevel.
	/// </summary>
	private int level=1;
	public int MaxLevel=45;

	private Attribute attribute;
    private CombatantUnitType combatantUnitType;

	private float finalAtk;
	private float finalDef;
	private float finalHp;
	private float nextFinalAtk;
	private float nextFinalDef;
	private float nextFinalHp;

    public float MaxFinalAtk { get; set; }
    public float MaxFinalDef { get; set; }
    public float MaxFinalHp { get; set; }

	private float finalAtkMult;
	private float finalDefMult;
	private float finalHpMult;

	private float baseAtk;
	private float baseDef;
	private float baseHp;

	private bool isAvailability;
	
	public int Id{
		get{return id;}
		set{id = value;}
	}
	
	public string Name{
		get{return name;}
		set{name = value;}
	}
	
	public int Level{
		get{return level;}
		set{level = value;}
	}
	
	public Attribute Attribute{
		get{return attribute;}
		set{attribute = value;}
	}

    public CombatantUnitType CombatantUnitType
    {
		get{return combatantUnitType;}
		set{combatantUnitType = value;}
	}
	
	public float FinalAtk{
		get{return finalAtk;}
		set{finalAtk = value;}
	}
	
	public float FinalDef{
		get{return finalDef;}
		set{finalDef = value;}
	}
	
	public float FinalHp{
		get{return finalHp;}
		set{finalHp = value;}
	}
	
	public float NextFinalAtk{
		get{return nextFinalAtk;}
		set{nextFinalAtk = value;}
	}
	
	public float NextFinalDef{
		get{return nextFinalDef;}
		set{nextFinalDef = value;}
	}
	
	public float NextFinalHp{
		get{return nextFinalHp;}
		set{nextFinalHp = value;}
	}

	/// <summary>
	/// Read-only: only CountBaseValue sets these, so they stay 0 until it runs.
	/// </summary>
	public float FinalAtkMult{
		get{return finalAtkMult;}
	}
	
	public float FinalDefMult{
		get{return finalDefMult;}
	}
	
	public float FinalHpMult{
		get{return finalHpMult;}
	}

	public float BaseAtk{
		get{return baseAtk;}
		set{baseAtk = value;}
	}
	
	public float BaseDef{
		get{return baseDef;}
		set{baseDef = value;}
	}
	
	public float BaseHp{
		get{return baseHp;}
		set{baseHp = value;}
	}
	
	public bool IsAvailability{
		get{return isAvailability;}
		set{isAvailability = value;}
	}
    public float GetValueFromType(int type)
    {
        if (type == ATK)
        {
            return baseAtk;
        }
        else if (type == DEF)
        {
            return baseDef;
        }
        else
        {
            return baseHp;
        }
    }

    public float GetMultValueFromType(int type)
    {
        if (type == ATK)
        {
            return finalAtkMult;
        }
        else if (type == DEF)
        {
            return finalDefMult;
        }
        else
        {
            return finalHpMult;
        }
    }

    public void CountBaseValue()
    {
        // Attribute must be non-null, or this throws on its first read.
        baseAtk=FormulaUtil.BaseValueFormula(attribute.IntAtt, attribute.AttUp, level);
        baseDef=FormulaUtil.BaseValueFormula(attribute.IntDef, attribute.DefUp, level);
        baseHp=FormulaUtil.BaseValueFormula(attribute.IntHp, attribute.HpUp, level);

        // The multipliers grow linearly with level. Example: AttMult 0.02 at level 10 gives
        // finalAtkMult 0.2.
        finalAtkMult=attribute.AttMult*level;
        finalDefMult=attribute.DefMult*level;
        finalHpMult=attribute.HpMult*level;
    }

    public static float CountValue(CombatantUnit am,CombatantUnit smm,CombatantUnit leftPm,CombatantUnit rightPm,int type)
    {
        return 0;
    }



    /// <summary> 克隆实例 </summary>
    public CombatantUnit Clone()
    {
        CombatantUnit newUnit = null;
        // Only SUPERMAN, ARMOR and PET map to a subclass; any other type returns null.
        if (this.combatantUnitType == CombatantUnitType.SUPERMAN)
        {
            newUnit = new SuperManModel();
        }
        else if (this.combatantUnitType == CombatantUnitType.ARMOR)
        {
            newUnit = new ArmorModel();
        }
        else if (this.combatantUnitType == CombatantUnitType.PET)
        {
            newUnit = new PetModel();
        }
        // Only identity, level, Attribute and availability are copied. Base, multiplier, final,
        // next and max stats stay at their defaults, so call CountBaseValue on the clone before
        // reading them.
        if (newUnit != null)
        {
            newUnit.CombatantUnitType = this.CombatantUnitType;
            newUnit.Id = this.Id;
            newUnit.Name = this.Name;
            newUnit.Level = this.Level;
            newUnit.Attribute = this.Attribute;
            newUnit.IsAvailability = this.IsAvailability;
        }
        return newUnit;
    }
}
