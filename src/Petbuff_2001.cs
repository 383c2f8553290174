/*
 * Creates, on cast, a buff at the skill's level and attaches it to the pet. The buff adds to the
 * pet owner's RegenHP and takes the same amount away when removed. Level 1 gives 0.005, and each
 * further level adds 0.001.
 */
using UnityEngine;

/// <summary>
/// 宠物技能7200.1 生命恢复
/// </summary>
public class PetSkill_72001 : Ability
{
    private SuperMan mSuperMan;

    public PetSkill_72001(Pet actor) : base(actor)
    {

    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Pet pet = (Pet)Owner;
        Petbuff_72001 petbuff = new Petbuff_72001(pet);
        petbuff.SetMaxLevel(Level);
        petbuff.SetLevel(Level);
        petbuff.AttachTarget(pet);
        petbuff.Initializing();
    }
}

public class Petbuff_72001 : Buff
{
    private float value;

    public Petbuff_72001(Actor owner)
        : base(owner)
    {

    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = ((Pet)target).Owner;
        // Level 3 example: 0.005 + 2 × 0.001 = 0.007. The name shows 0.7% and a per-second regen
        // of MaxHP × 0.007.
        value = 0.005f + (Level - 1) * 0.001f;
        name = "生命回复 : " + value * 100 + "%" + "\n每秒回复： " + superman.MaxHP * value;
        superman.RegenHP += value;
    }

    public override bool Remove()
    {
        SuperMan superman = ((Pet)Target).Owner;
        // Subtracts the stored value that AttachTarget added, which brings RegenHP back to its
        // earlier total.
        superman.RegenHP -= value;
        return base.Remove();
    }
}
