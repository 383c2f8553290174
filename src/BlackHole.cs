/*
 * Nothing happens until Initialize arms it. Each frame it then sweeps the colliders on the
 * "LaserActive" layer inside HitRange, skipping its own faction and dead or invincible aircraft,
 * and on hit frames damages each with the value the scene's Gang derives from Force.
 */
using UnityEngine;

/// <summary>
/// The black-hole bomb: for Duration seconds it pulls enemy aircraft within HitRange toward its
/// centre (bosses hold) and hits each of them with Force every HitInterval seconds. It runs on its
/// own, on the scene's time.
/// </summary>
public class BlackHole : Projectile
{
    public const float HitInterval = 0.5f;
    public const float PullSpeed = 2.0f;

    [HideInInspector]
    public float Duration;
    [HideInInspector]
    public float HitRange;

    private bool mActive;
    private float mHitDt;

    public void SetFactionId(int id)
    {
        FactionId = id;
    }

    public void SetForce(float force)
    {
        setForce(force);
    }

    public void Initialize()
    {
        mLife = 0;
        mHitDt = 0;
        mActive = true;
    }

    void Update()
    {
        if (!mActive)
        {
            return;
        }
        float dt = GameScene.Singleton.TimeDelta;
        mLife += dt;
        mHitDt += dt;
        // The timer resets to zero rather than subtracting HitInterval, so leftover time is
        // dropped: with dt 0.3 the sums are 0.3 and 0.6, which hits, then it starts again from 0.
        bool hit = mHitDt >= HitInterval;
        if (hit)
        {
            mHitDt = 0;
        }
        Collider[] cols = Physics.OverlapSphere(transform.position, HitRange, 1 << LayerMask.NameToLayer("LaserActive"));
        for (int i = 0; i < cols.Length; i++)
        {
            Aircraft ac = cols[i].GetComponent<Aircraft>();
            if (ac == null || ac.FactionId == FactionId || ac.IsDead || ac.Invincible)
            {
                continue;
            }
            if (ac.Tier != Aircraft.Tiers.Boss)
            {
                // The target keeps the aircraft's own height, so the pull moves it only in x and
                // z.
                Vector3 centre = new Vector3(transform.position.x, ac.transform.position.y, transform.position.z);
                ac.transform.position = Vector3.MoveTowards(ac.transform.position, centre, PullSpeed * dt);
            }
            // With Force at zero the hole only pulls.
            if (hit && Force > 0)
            {
                float dmg = GameScene.Singleton.Gang.Damage(Force, ac.Def, ac.ParameterId, GameScene.Singleton.GameMode.GetRecommendCombatPower());
                ac.OnHit(dmg);
            }
        }
        // This check comes after the sweep, so the last frame still pulls and hits before Die.
        if (mLife >= Duration)
        {
            mActive = false;
            Die();
        }
    }
}
