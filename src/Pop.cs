/*
 * A bubble projectile that sticks to a target aircraft, holds it in another behaviour state, and
 * then releases it with damage and a scaled burst effect. SetTarget binds the target and grows the
 * bubble to the target's size. OnGameUpdate keeps the bubble on the target, and Explode restores
 * the target's previous state and applies Damage.
 */
using UnityEngine;

/// <summary>
/// 泡泡
/// </summary>
public class Pop : Projectile {
    private SkeletonAnimation anim;
    private TweenScale mTweenScale;
    private Aircraft mTarget;
    private float mTargetLength;
    /// <summary>
    /// Stays -1 until a target is locked; afterwards it holds the behaviour the target had before
    /// the lock.
    /// </summary>
    private int mPrevBehavior = -1;

    void Start() 
    {
        anim = transform.Find("body").GetComponent<SkeletonAnimation>();
    }
    public override void OnGameUpdate(float dt)
    {
        if (mTarget == null)
        {
            // Losing the target after a lock with a recorded behaviour above 0 bursts the bubble.
            if (mPrevBehavior > 0)
            {
                Explode();
            }
            return;
        }
        else
        {
            // Locks only once, and only when the target is vulnerable with a current behaviour
            // above 0. Bosses are switched to behaviour 0 and other aircraft to behaviour 1.
            if (!mTarget.Invincible && mPrevBehavior < 0 && mTarget.BehaviorFSM.CurrentBehavior > 0)
            {
                Boss boss = (mTarget as Boss);
                mPrevBehavior = mTarget.BehaviorFSM.CurrentBehavior;
                mTarget.SwitchBehaviorFSM(boss != null ? 0 : 1);
            }
            transform.position = mTarget.transform.position + Vector3.up * 0.5f;
            if (anim != null)
            {
                anim.timeScale = GameScene.Singleton.GameTimeScale;
            }
        }
    }
    public override void Explode()
    {
        // Calls the base Die because this class overrides Die to do nothing.
        base.Die();
        if (mTarget != null && mTarget.value.ContainsKey("PopLocking"))
        {
            mTarget.value.Remove("PopLocking");
            CreateBombEffect(mTarget);
        }
        if (mTarget == null)
            return;
        // A recorded behaviour is restored unless the target is in the boss die state. Boss-tier
        // targets are switched to stun instead, and only while alive.
        if (mPrevBehavior >= 0 && mTarget.BehaviorFSM.CurrentBehavior != (int)BaseBoss.StateName.StateName_Die)
        {
            if (mTarget.Tier != Aircraft.Tiers.Boss)
            {
                mTarget.SwitchBehaviorFSM(mPrevBehavior);
            }
            else
            {
                if (mTarget.IsAlive)
                    mTarget.SwitchBehaviorFSM((int)BaseBoss.StateName.StateName_Stun);
            }
        }
        // Damage comes from the gang's formula using Force, the target's Def and ParameterId, and
        // the mode's recommended combat power. A zero result skips OnHit.
        double hurt = GameScene.Singleton.Gang.Damage(Force, mTarget.Def, mTarget.ParameterId, GameScene.Singleton.GameMode.GetRecommendCombatPower());
        if (hurt != 0)
            mTarget.OnHit(hurt);
    }
    /// <summary>
    /// 创建浮动文字
    /// </summary>
    /// <param name="position"></param>
    /// <param name="text"></param>
    private void CreateFloatingLabel(Vector3 position, string text)
    {
        GameObject obj = AssetsManager.Singleton.LoadGameObjectByResType("FloatingText", AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject), AssetsManager.ResType.UIObject);
        FloatingText floatingText = obj.GetComponent<FloatingText>();
        if (floatingText != null)
        {
            floatingText.DisplayTextTagWorldPoint(position, text, Vector3.up, 1.0f, 0.5f);
        }
    }
    public virtual void CreateBombEffect(Aircraft otherAc)
    {
        GameObject obj = AssetsManager.Singleton.LoadGameObjectByResType(DieEffect, AssetsManager.RestType2PathName(
            AssetsManager.ResType.Effect), AssetsManager.ResType.Effect);
        if (obj != null)
        {
            obj.transform.position = otherAc.transform.position;
            obj.transform.rotation = transform.rotation;
            // The effect is destroyed after one second. Its particle sizes and speeds are
            // multiplied by the target length, so a bigger target gets a bigger burst.
            UnityEngine.Object.Destroy(obj, 1);
            obj.particleSystem.startSize *= mTargetLength;
            obj.particleSystem.startSpeed *= mTargetLength;
            foreach (Transform item in obj.transform)
            {
                ParticleSystem pcs = item.particleSystem;
                if (pcs != null)
                {
                    pcs.startSize *= mTargetLength;
                    pcs.startSpeed *= mTargetLength;
                    pcs.Play();
                }
            }
        }
    }

    public void SetTarget(Aircraft target)
    {
        mTarget = target;
        Vector3 vec = mTarget.collider.bounds.size;
        // The target length is the larger of the collider's x and z extents. For a size of (2, 1,
        // 3) it is 3, so the bubble tweens up to scale (3, 3, 3).
        mTargetLength = (vec.x > vec.z ? vec.x : vec.z);
        mTweenScale = GetComponent<TweenScale>();
        mTweenScale.enabled = true;
        mTweenScale.to = Vector3.one * mTargetLength;
        mTweenScale.PlayForward();

    }

    public override void Die()
    {
    }
}
