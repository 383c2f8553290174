/*
 * Creates, on cast, a buff at the skill's level and attaches it to the pet. The buff multiplies
 * the pet owner's DefIncrease by 1 + value, where value is 0.05 at level 1 plus 0.005 for each
 * further level. Removing the buff divides by the same factor.
 */
using UnityEngine;

/// <summary>
/// 宠物技能7200.3 防御力加成
/// </summary>
public class PetSkill_72003 : Ability
{
    public PetSkill_72003(Pet actor) : base(actor)
    {
    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Pet pet = (Pet)Owner;
        Petbuff_72003 petbuff = new Petbuff_72003(pet);
        petbuff.SetMaxLevel(Level);
        petbuff.SetLevel(Level);
        petbuff.AttachTarget(pet);
        petbuff.Initializing();
    }
}

public class Petbuff_72003 : Buff
{
    private float value;

    public Petbuff_72003(Actor owner)
        : base(owner)
    {

    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = ((Pet)target).Owner;
        // Level 5 example: 0.05 + 4 × 0.005 = 0.07, so DefIncrease is multiplied by 1.07.
        value = 0.05f + (Level - 1) * 0.005f;
        name = "防御力加成" + value * 100 + "%";
        superman.DefIncrease *= (1 + value);
    }

    public override bool Remove()
    {
        SuperMan superman = ((Pet)Target).Owner;
        // Dividing by the stored factor undoes only this buff's share and leaves other multipliers
        // in place.
        superman.DefIncrease /= (1 + value);
        return base.Remove();
    }
}
