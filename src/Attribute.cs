/*
 * A serializable bag of stat values. Every property is a plain get/set over its own field, with no
 * validation and no derived values, so callers can overwrite any stat on its own.
 */
using System;

/// <summary>
/// The properties add no logic, so the private fields are the object's whole state.
/// </summary>
[Serializable]
public class Attribute
{
    /// <summary>
    /// The parameterless constructor leaves every numeric field at 0 and SkillDesc at null until
    /// callers assign them.
    /// </summary>
    public Attribute()
    { }

    /// <summary>
    /// Attack, defense and HP each get parallel Int, Up, Times and Mult values. This class only
    /// stores them and applies no formula that combines them.
    /// </summary>
    private float intAtt;
    public float IntAtt
    {
        get { return intAtt; }
        set { intAtt = value; }
    }

    private float attUp;
    public float AttUp
    {
        get { return attUp; }
        set { attUp = value; }
    }

    private float attTimes;
    public float AttTimes
    {
        get { return attTimes; }
        set { attTimes = value; }
    }

    private float intDef;
    public float IntDef
    {
        get { return intDef; }
        set { intDef = value; }
    }

    private float defUp;
    public float DefUp
    {
        get { return defUp; }
        set { defUp = value; }
    }

    private float defTimes;
    public float DefTimes
    {
        get { return defTimes; }
        set { defTimes = value; }
    }

    private float intHp;
    public float IntHp
    {
        get { return intHp; }
        set { intHp = value; }
    }

    private float hpUp;
    public float HpUp
    {
        get { return hpUp; }
        set { hpUp = value; }
    }

    private float hpTimes;
    public float HpTimes
    {
        get { return hpTimes; }
        set { hpTimes = value; }
    }

    private float crazyTime;
    public float CrazyTime
    {
        get { return crazyTime; }
        set { crazyTime = value; }
    }

    private float attSpeed;
    public float AttSpeed
    {
        get { return attSpeed; }
        set { attSpeed = value; }
    }

    private float moveSpeed;
    public float MoveSpeed
    {
        get { return moveSpeed; }
        set { moveSpeed = value; }
    }

    private float attRange;
    public float AttRange
    {
        get { return attRange; }
        set { attRange = value; }
    }

    /// <summary>
    /// AttType, BombType and Skill are the only int-typed values here. BombId is stored as a float
    /// like most other stats.
    /// </summary>
    private int attType;
    public int AttType
    {
        get { return attType; }
        set { attType = value; }
    }

    private int bombType;
    public int BombType
    {
        get { return bombType; }
        set { bombType = value; }
    }

    private float bombAtt;
    public float BombAtt
    {
        get { return bombAtt; }
        set { bombAtt = value; }
    }

    private float bombId;
    public float BombId
    {
        get { return bombId; }
        set { bombId = value; }
    }

    private float attMult;
    public float AttMult
    {
        get { return attMult; }
        set { attMult = value; }
    }

    private float defMult;
    public float DefMult
    {
        get { return defMult; }
        set { defMult = value; }
    }

    private float hpMult;
    public float HpMult
    {
        get { return hpMult; }
        set { hpMult = value; }
    }

    private float bombUp;
    public float BombUp
    {
        get { return bombUp; }
        set { bombUp = value; }
    }

    private int skill;
    public int Skill
    {
        get { return skill; }
        set { skill = value; }
    }

    /// <summary>
    /// SkillDesc is the only reference-typed field, so it reads null until assigned.
    /// </summary>
    private string skillDesc;
    public string SkillDesc
    {
        get { return skillDesc; }
        set { skillDesc = value; }
    }

    private float skillParam;
    public float SkillParam
    {
        get { return skillParam; }
        set { skillParam = value; }
    }

    private float skillUpgPercent;
    public float SkillUpgPercent
    {
        get { return skillUpgPercent; }
        set { skillUpgPercent = value; }
    }
}
