/*
 * Creates, on cast, a buff at the skill's level and attaches it to the pet. The buff passes 1 +
 * value to the pet owner's AddMultipleScore, where value is 0.1 at level 1 plus 0.005 for each
 * further level. On removal the same factor goes to SubDivisionScore.
 */
using UnityEngine;

/// <summary>
/// 宠物技能7301.1 得分加成
/// </summary>
public class PetSkill_73001 : Ability
{
    public PetSkill_73001(Pet actor) : base(actor)
    {

    }

    protected override void SpellCast()
    {
        base.SpellCast();
        Pet pet = (Pet)Owner;
        Petbuff_73001 petbuff = new Petbuff_73001(pet);
        petbuff.SetMaxLevel(Level);
        petbuff.SetLevel(Level);
        petbuff.AttachTarget(pet);
        petbuff.Initializing();
    }
}

public class Petbuff_73001 : Buff
{
    private float value;

    public Petbuff_73001(Actor owner)
        : base(owner)
    {

    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        SuperMan superman = ((Pet)target).Owner;
        // Level 5 example: 0.1 + 4 × 0.005 = 0.12, so the score factor is 1.12.
        value = 0.1f + (Level - 1) * 0.005f;
        name = "得分加成" + value * 100 + "%";
        superman.AddMultipleScore(1 + value);
    }

    public override bool Remove()
    {
        SuperMan superman = ((Pet)Target).Owner;
        // The factor given here matches the one added in AttachTarget because value is stored on
        // the buff.
        superman.SubDivisionScore(1 + value);
        return base.Remove();
    }
}
