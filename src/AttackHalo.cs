/*
 * Halo ability that, for an enemy aircraft, attaches every buff in mBuffEffects to that aircraft.
 */
using UnityEngine;
using LitJson;

public class AttackHalo : HaloAbility
{
    public AttackHalo(Actor actor)
        : base(actor)
    { }
    protected override void AttachGroupForEnemy(Aircraft ac)
    {
        for (int i = 0; i < mBuffEffects.Count; ++i)
        {
            mBuffEffects[i].AttachTarget(ac);
        }
    }

}
