/*
 * Represents one armor row: onLoadCsvToObject turns a csv row into a new ArmorModel whose
 * Attribute holds base, growth and multiplier stats. CountArmorValue later turns those stats, plus
 * the inherited Level and MaxLevel, into final attack, defense and hp. The current, next-level and
 * max-level values all come from FormulaUtil.FinalValueFormula and differ only in the level
 * passed. A pet buff is then applied to the current and next values only.
 */
using System.Globalization;
using UnityEngine;


public class ArmorModel : CombatantUnit, IResolver
{
    public ArmorModel()
    {
        this.CombatantUnitType = global::CombatantUnitType.ARMOR;
        // onLoadCsvToObject fills Attribute through a nested initializer, which sets members on
        // this existing instance instead of creating one, so without this line the csv load would
        // throw on a null Attribute.
        this.Attribute = new Attribute();
    }

    /// <summary>
    /// Builds and returns a fresh instance and leaves the receiver unchanged. A short row throws
    /// IndexOutOfRangeException, and a non-numeric cell throws FormatException from int.Parse or
    /// float.Parse.
    /// </summary>
    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        // Twenty-three columns in fixed order: id, name, twenty stat fields, availability flag.
        // The csv writes decimals with a dot, so float.Parse reads them in the invariant culture.
        return new ArmorModel
        {
            Id = int.Parse(values[index++]),
            Name = values[index++],
            Attribute =
            {
                IntAtt = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttUp = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttTimes = float.Parse(values[index++], CultureInfo.InvariantCulture),
                IntDef = float.Parse(values[index++], CultureInfo.InvariantCulture),
                DefUp = float.Parse(values[index++], CultureInfo.InvariantCulture),
                DefTimes = float.Parse(values[index++], CultureInfo.InvariantCulture),
                IntHp = float.Parse(values[index++], CultureInfo.InvariantCulture),
                HpUp = float.Parse(values[index++], CultureInfo.InvariantCulture),
                HpTimes = float.Parse(values[index++], CultureInfo.InvariantCulture),
                CrazyTime = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttSpeed = float.Parse(values[index++], CultureInfo.InvariantCulture),
                MoveSpeed = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttRange = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttType = int.Parse(values[index++]),
                BombType = int.Parse(values[index++]),
                BombAtt = float.Parse(values[index++], CultureInfo.InvariantCulture),
                AttMult = float.Parse(values[index++], CultureInfo.InvariantCulture),
                DefMult = float.Parse(values[index++], CultureInfo.InvariantCulture),
                HpMult = float.Parse(values[index++], CultureInfo.InvariantCulture),
                BombUp = float.Parse(values[index++], CultureInfo.InvariantCulture)
            },
            IsAvailability = int.Parse(values[index++]) == 0 ? false : true,
        };

    }


    /// <summary>
    /// 最终值 = 基础值+成长值*等级*时间系数
    /// </summary>
    public void CountArmorValue(PetModel pet)
    {
        this.FinalAtk = FormulaUtil.FinalValueFormula(this.Attribute.IntAtt, this.Attribute.AttUp, this.Level, this.Attribute.AttTimes);
        this.FinalDef = FormulaUtil.FinalValueFormula(this.Attribute.IntDef, this.Attribute.DefUp, this.Level, this.Attribute.DefTimes);
        this.FinalHp = FormulaUtil.FinalValueFormula(this.Attribute.IntHp, this.Attribute.HpUp, this.Level, this.Attribute.HpTimes);

        // The same formula one level up gives the values shown for the next upgrade.
        this.NextFinalAtk = FormulaUtil.FinalValueFormula(this.Attribute.IntAtt, this.Attribute.AttUp, this.Level + 1, this.Attribute.AttTimes);
        this.NextFinalDef = FormulaUtil.FinalValueFormula(this.Attribute.IntDef, this.Attribute.DefUp, this.Level + 1, this.Attribute.DefTimes);
        this.NextFinalHp = FormulaUtil.FinalValueFormula(this.Attribute.IntHp, this.Attribute.HpUp, this.Level + 1, this.Attribute.HpTimes);

        this.MaxFinalAtk = FormulaUtil.FinalValueFormula(this.Attribute.IntAtt, this.Attribute.AttUp, this.MaxLevel, this.Attribute.AttTimes);
        this.MaxFinalDef = FormulaUtil.FinalValueFormula(this.Attribute.IntDef, this.Attribute.DefUp, this.MaxLevel, this.Attribute.DefTimes);
        this.MaxFinalHp = FormulaUtil.FinalValueFormula(this.Attribute.IntHp, this.Attribute.HpUp, this.MaxLevel, this.Attribute.HpTimes);


        // Only attack or defense is boosted, and only the current and next values, so the MaxFinal
        // values stay unbuffed. For example, a buff value of 0.1 turns a FinalAtk of 200 into 220.
        // A null pet or any other pet id leaves every value as computed.
        if (pet != null)
        {
            if (pet.Id == PetModel.ZHIMAHU)
            {
                FinalAtk *= (1 + pet.GetSkillBuffValue());
                NextFinalAtk *= (1 + pet.GetSkillBuffValue());
            }
            else if (pet.Id == PetModel.LELE)
            {
                FinalDef *= (1 + pet.GetSkillBuffValue());
                NextFinalDef *= (1 + pet.GetSkillBuffValue());
            }
        }
    }


}
