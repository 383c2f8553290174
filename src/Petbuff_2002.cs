/*
 * Creates, on cast, a buff at the skill's level and attaches it to the pet. The buff multiplies
 * the pet owner's ForceIncrease by 1 + value, where value is 0.05 at level 1 plus 0.005 for each
 * further level. Removing the buff divides by the same factor.
 */
using UnityEngine;

/// <summary>
/// 宠物技能7200.2 攻击力加成
/// </summary>
public class PetSkill_72002 : Ability
{
    public PetSkill_72002(Pet actor) : base(actor)
    {

    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Pet pet = (Pet)Owner;
        Petbuff_72002 petbuff = new Petbuff_72002(pet);
        petbuff.SetMaxLevel(Level);
        petbuff.SetLevel(Level);
        petbuff.AttachTarget(pet);
        petbuff.Initializing();
    }
}

public class Petbuff_72002 : Buff
{
    private float value;

    public Petbuff_72002(Actor owner)
        : base(owner)
    {

    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = ((Pet)target).Owner;
        // Level 3 example: 0.05 + 2 × 0.005 = 0.06, so ForceIncrease is multiplied by 1.06.
        value = 0.05f + (Level - 1) * 0.005f;
        name = "攻击力加成" + value * 100 + "%";
        superman.ForceIncrease *= (1 + value);
    }

    public override bool Remove()
    {
        SuperMan superman = ((Pet)Target).Owner;
        // Dividing by the stored factor undoes only this buff's share and leaves other multipliers
        // in place.
        superman.ForceIncrease /= (1 + value);
        return base.Remove();
    }
}
