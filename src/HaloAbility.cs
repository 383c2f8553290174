/*
 * Every second, sorts living aircraft into the owner's faction and all others, and passes each to
 * a hook that subclasses fill in.
 */
using UnityEngine;

public class HaloAbility : BasicAbility
{
    float mAttachTime = 1;

    public HaloAbility(Actor actor) : base(actor) { }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        // Counts down from 1; once it drops below zero it resets to 1, so the groups refresh about
        // once per second.
        mAttachTime -= dt;
        if (mAttachTime < 0)
        {
            mAttachTime = 1;
            AttachGroup();
        }
    }

    private void AttachGroup()
    {
        GameScene.Singleton.IterateActors(actor =>
        {
            Aircraft oac = actor as Aircraft;
            if (oac!=null && oac.IsAlive)
            {
                if (oac.FactionId == Owner.FactionId)
                {
                    AttachGroupForOwned(oac);
                }
                else
                {
                    AttachGroupForEnemy(oac);
                }
            }
            return false;
        });
    }

    protected virtual void AttachGroupForOwned(Aircraft ac)
    {
    }

    protected virtual void AttachGroupForEnemy(Aircraft ac)
    {
    }
}

public class HpHalo : HaloAbility
{
    public HpHalo(Actor actor) : base(actor) { }

    /// <summary>
    /// HpHalo acts only on other factions: on each refresh, every buff effect is attached to each
    /// enemy craft.
    /// </summary>
    protected override void AttachGroupForEnemy(Aircraft ac)
    {
        for (int i = 0; i < mBuffEffects.Count; i++)
        {
            mBuffEffects[i].AttachTarget(ac);
        }
    }
}
