/*
 * Fires fans of pooled bullets. Emit spawns BulletNum bullets spread evenly across
 * DistributionAngle around the base heading, plays the shot effect and sound, then counts the
 * shot. After EmitTimes shots it switches to cooldown and tells a parent emitter; otherwise it
 * waits EmitInterval. CalcBPS gives the average rate over one cycle.
 */
using UnityEngine;

/// <summary>
/// Fires a fan of BulletNum bullets spread over DistributionAngle, every EmitInterval, EmitTimes
/// times per cycle (0 = without end), then cools down (see Emitter.ApplyCooldown).
/// </summary>
public class BulletEmitter : Emitter
{
    [Tooltip("每次发射的子弹数量")]
    public int BulletNum = 1;

    [Tooltip("子弹分布的角度")]
    public float DistributionAngle;

    [Tooltip("每个运行周期的发射次数，0为不限")]
    public int EmitTimes;

    private int mEmitCount;

    public override void Initialize(bool resetTimer = true)
    {
        // Resetting the count makes a restarted emitter begin a full cycle.
        mEmitCount = 0;
        base.Initialize(resetTimer);
    }

    /// <summary>
    /// For example 3 bullets every 0.2 s, 5 times and then 1 s of cooldown gives 15 / 1.8 ≈ 8.3.
    /// </summary>
    public override float CalcBPS()
    {
        // An interval of zero or less counts as 0.01 s, keeping the division finite.
        float interval = EmitInterval > 0 ? EmitInterval : 0.01f;
        if (EmitTimes > 0 && Cooldown > 0)
        {
            return BulletNum * EmitTimes / (interval * EmitTimes + Cooldown);
        }
        // Without a shot limit or a cooldown the rate is continuous: 2 bullets every 0.5 s give 4.
        return BulletNum / interval;
    }

    protected override void Emit(float dt)
    {
        if (BulletPrefab != null)
        {
            // With OrientateByParent the heading comes from mExternalOriY instead of the emitter's
            // own y rotation; mCurrentAngle is added in both cases.
            float baseAngle = OrientateByParent ? mExternalOriY : transform.rotation.eulerAngles.y;
            for (int i = 0; i < BulletNum; i++)
            {
                float angle = baseAngle + mCurrentAngle;
                if (BulletNum > 1)
                {
                    // Example: 3 bullets over 60 degrees get offsets of -30, 0 and 30. A single
                    // bullet flies straight along the base angle.
                    angle += -DistributionAngle * 0.5f + DistributionAngle * i / (BulletNum - 1);
                }
                Spawn(Quaternion.Euler(0, angle, 0));
            }
            CreateShotEffect();
            if (ShootSound != null)
            {
                ShootSound.Play();
            }
        }

        // The shot is counted even without a prefab, so the cycle still advances.
        mEmitCount++;
        if (EmitTimes > 0 && mEmitCount >= EmitTimes)
        {
            // The cycle is over: cool down, and let a sequential parent start the next child.
            mEmitCount = 0;
            mTimer = 0;
            mCurAction = ApplyCooldown;
            if (mParentEmitter != null)
            {
                mParentEmitter.OnSubEmitterCooldown(this);
            }
        }
        else
        {
            mCurAction = ApplyEmitInterval;
        }
    }

    private void Spawn(Quaternion rot)
    {
        // A pooled copy is reused when one is found; otherwise a new one is instantiated.
        GameObject go = AssetsManager.Singleton.FindNPopFromPool(BulletPrefab.name, AssetsManager.ResType.Projectile);
        if (go == null)
        {
            go = Instantiate(BulletPrefab.gameObject);
        }
        Vector3 pos = transform.position;
        if (PositionRandomness > 0)
        {
            // Each bullet gets its own random x and z offset within PositionRandomness.
            pos += new Vector3(Random.Range(-PositionRandomness, PositionRandomness), 0, Random.Range(-PositionRandomness, PositionRandomness));
        }
        go.transform.position = pos;
        go.transform.rotation = rot;
        go.SetActive(true);
        Projectile p = go.GetComponent<Projectile>();
        p.PrefabName = BulletPrefab.name;
        p.OnSpawn(this);
        GameScene.Singleton.OnSpawnProjectile(p);
    }

    private void CreateShotEffect()
    {
        if (string.IsNullOrEmpty(ShotEffect))
        {
            return;
        }
        GameObject go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(ShotEffect, AssetsManager.ResType.Effect, true);
        if (go != null)
        {
            go.SetActive(true);
            go.transform.position = transform.position;
            go.transform.rotation = transform.rotation;
            SpecialEffect effect = go.GetComponent<SpecialEffect>();
            if (effect != null)
            {
                effect.PrefabName = ShotEffect;
                effect.Initialize();
                effect.SetTarget(gameObject);
            }
        }
    }
}
