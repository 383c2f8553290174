/*
 * Bomb variant that keeps the inherited cut-in and also traps enemy aircraft in pops for four
 * seconds after cast. SpellCast resets the run time and installs TrapTargets. Each frame, every
 * enemy aircraft with a collider and no "PopLocking" key gets a "Bomb_TXSM" pop aimed at it, and
 * the key is then added. After four seconds every pop still alive explodes and the routine stops.
 */
using System.Collections.Generic;
using UnityEngine;

public class TXSM_Boom_Pop : SuperMan_Boom
{
    [Tooltip("炸弹")]
    private string Bomb = "Bomb_TXSM";
    List<Pop> mPops = new List<Pop>();
    float mRunTime;
    public TXSM_Boom_Pop(Actor actor) : base(actor)
    {


    }
    void TrapTargets(float dt)
    {
        mRunTime += dt;
        // Once mRunTime passes 4, for example after 200 frames at 0.02, all live pops explode
        // together.
        if (mRunTime > 4)
        {
            foreach (var pop in mPops)
            {
                if (!pop.IsDead)
                {
                    pop.Explode();
                }
            }
            mCurAction = null;
            return;
        }

        GameScene.Singleton.IterateActors(actor =>
        {
            var ac = actor as Aircraft;
            // The ContainsKey check keeps the Add below from meeting a duplicate key and keeps an
            // aircraft from getting a second pop.
            if (ac != null && ac.collider != null && ac.FactionId != Owner.FactionId && !ac.value.ContainsKey("PopLocking"))
            {
                Spawn(ac);
                // The key is added even when Spawn found no Pop component.
                actor.value.Add("PopLocking", true);
                return true;
            }
            else
            {
                return false;
            }
        });
    }
    void Spawn(Aircraft ac)
    {
        GameObject projectile = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Armor/" + this.Bomb, AssetsManager.ResType.Projectile, true);
        Pop pop = projectile.GetComponent<Pop>();
        // A fetched object without a Pop component is logged and not added to mPops.
        if (pop != null)
        {
            pop.gameObject.SetActive(true);
            GameScene.Singleton.OnSpawnProjectile(pop);
            pop.PrefabName = this.Bomb;
            pop.FactionId = Owner.FactionId;
            pop.transform.localScale = Vector3.one;
            pop.setForce(this.Force);
            pop.SetTarget(ac);
            mPops.Add(pop);
        }
        else
        {
            KXDebug.LogError("GameObject" + this.Bomb + "没有Projectile组件");
        }
    }
    //技能公有接口
    protected override void SpellCast()
    {
        base.SpellCast();
        mRunTime = 0;
        mCurAction = TrapTargets;
    }
}
