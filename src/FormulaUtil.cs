/// <summary>
/// The stat and damage formulas shared by fighters, pilots and pets.
/// </summary>
public class FormulaUtil
{
    /// <summary>基础值 = 初始值+成长值*等级</summary>
    public static float BaseValueFormula(float init, float up, int level)
    {
        return init + up * level;
    }

    /// <summary>最终值 = 基础值+成长值*等级*时间系数</summary>
    public static float FinalValueFormula(float init, float up, int level, float times)
    {
        return init + up * level * times;
    }

    /// <summary>必杀技伤害 = 攻击力*(必杀技系数+必杀技成长*技能等级)</summary>
    public static float BombDamageFormula(float atk, float bombAtt, float bombUp, int skillLevel)
    {
        return atk * (bombAtt + bombUp * skillLevel);
    }

    /// <summary>战力 = 攻击*2+防御*1.5+生命*0.2+必杀技伤害*0.1</summary>
    public static float GangsterCombatPowerFormula(float atk, float def, float hp, float bomb)
    {
        return atk * 2f + def * 1.5f + hp * 0.2f + bomb * 0.1f;
    }

    /// <summary>
    /// Damage an enemy hit does to the fighter: the enemy's attack scaled by how far the fighter's
    /// combat power is below (or above) the recommended one, then reduced by defence.
    /// </summary>
    public static float GangsterDamagedFormula(float enemyAtk, float recommendCombatPower, float combatPower, int level, float def)
    {
        float ratio = combatPower > 0 ? recommendCombatPower / combatPower : 1f;
        return enemyAtk * ratio * 100f / (100f + def);
    }

    /// <summary>
    /// Damage the fighter does to an enemy: dps reduced by the enemy's defence and scaled by the
    /// fighter's combat power against the recommended one.
    /// </summary>
    public static float DamageFormula(float dps, float enemyDef, int level, float recommendCombatPower, float combatPower)
    {
        float ratio = recommendCombatPower > 0 ? combatPower / recommendCombatPower : 1f;
        return dps * ratio * 100f / (100f + enemyDef);
    }

    /// <summary>攻击力BUFF = 攻击力*5%*等级</summary>
    public static float AtkBuff(float atk, int level)
    {
        return atk * 0.05f * level;
    }
}
