using UnityEngine;

/// <summary>
/// Anything fired: bullets, bombs, lasers, bubbles. The scene updates it (OnGameUpdate) and clips
/// it. One that moves under its own locomotion hits on contact: an actor of another faction
/// takes damage (Gang's formulas, as lasers do) and the projectile explodes unless it
/// penetrates; a projectile of another faction is shot when both collide.
/// </summary>
public class Projectile : MonoBehaviour
{
    [HideInInspector]
    public string PrefabName;
    public string DieEffect = string.Empty;
    [Tooltip("自动爆炸时间，小于等于0不爆炸")]
    public float ExplodeDelay = -1;
    [Tooltip("追踪转向速度（角度/秒），0为不追踪")]
    public float TrackingSpeed = 0;
    [HideInInspector]
    public bool Penetrate;

    protected float mLife;
    protected float mForce;
    protected bool mIsCollide;
    protected bool mIsDead;
    protected Emitter mEmitter;
    protected Actor mOwner;

    private int mFactionId = 1;
    private GameObject mTarget;
    private bool mMoving;
    private float mVeloc;
    private float mAcc;
    private float mSpeedMul = 1;

    public int FactionId { get { return mFactionId; } set { mFactionId = value; } }
    public float Force { get { return mForce; } }
    public bool IsCollide { get { return mIsCollide; } }
    public bool IsDead { get { return mIsDead; } }
    public GameObject Target { get { return mTarget; } set { mTarget = value; } }

    public void setForce(float force)
    {
        mForce = force;
    }

    public void SetCollide(bool collide)
    {
        mIsCollide = collide;
    }

    /// <summary>
    /// Flies forward from initVeloc, speeding up by acc per second, all scaled by speedMul.
    /// </summary>
    public void SetLocomotion(float initVeloc, float acc, float speedMul)
    {
        mVeloc = initVeloc;
        mAcc = acc;
        mSpeedMul = speedMul;
        mMoving = true;
    }

    /// <summary>
    /// Takes the emitter's owner, faction, force and penetration; a homing shot asks the owner
    /// for its target.
    /// </summary>
    public virtual void OnSpawn(Emitter em)
    {
        mEmitter = em;
        mOwner = em.Owner;
        mFactionId = mOwner != null ? mOwner.FactionId : 1;
        mForce = em.Force;
        Penetrate = em.Penetrate;
        mLife = 0;
        mIsDead = false;
        mTarget = null;
        if (TrackingSpeed > 0 && mOwner != null)
        {
            mOwner.DetermineTarget(this);
        }
    }

    public virtual void OnGameUpdate(float dt)
    {
        if (mIsDead)
        {
            return;
        }
        mLife += dt;
        if (mMoving)
        {
            if (TrackingSpeed > 0 && mTarget != null && mTarget.activeInHierarchy)
            {
                Vector3 dir = mTarget.transform.position - transform.position;
                dir.y = 0;
                if (dir.sqrMagnitude > 0)
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(dir.normalized, Vector3.up), TrackingSpeed * dt);
                }
            }
            mVeloc += mAcc * dt;
            transform.position += transform.forward * mVeloc * mSpeedMul * dt;
        }
        if (ExplodeDelay > 0 && mLife > ExplodeDelay)
        {
            Explode();
        }
    }

    /// <summary>
    /// Hit by another projectile or a beam: a collidable projectile is shot down.
    /// </summary>
    public virtual void OnHit(float damage)
    {
        if (damage > 0)
        {
            Explode();
        }
    }

    public virtual void Explode()
    {
        Die();
    }

    public virtual void Die()
    {
        Destroy();
    }

    /// <summary>
    /// Back to the pool at once; the scene drops dead projectiles from its list.
    /// </summary>
    public virtual void Destroy()
    {
        if (mIsDead)
        {
            return;
        }
        mIsDead = true;
        mMoving = false;
        AssetsManager.Singleton.DestroyGameObject(gameObject, AssetsManager.ResType.Projectile, PrefabName);
    }

    /// <summary>
    /// A pooled projectile taken out again starts a new life.
    /// </summary>
    void OnEnable()
    {
        mIsDead = false;
        mLife = 0;
    }

    void OnTriggerEnter(Collider other)
    {
        if (mIsDead || !mMoving)
        {
            return;
        }
        if (other.tag == "Enemy" || other.tag == "Summoned" || other.tag == "Player" || other.tag == "Obstacle")
        {
            Aircraft ac = other.GetComponent<Aircraft>();
            if (ac != null && ac.FactionId != mFactionId && ac.IsAlive)
            {
                OnCollideWithAircraft(ac);
            }
        }
        else if (other.tag == "Projectile")
        {
            Projectile proj = other.GetComponent<Projectile>();
            if (proj != null && proj.FactionId != mFactionId && mIsCollide && proj.IsCollide)
            {
                proj.OnHit(mForce);
            }
        }
    }

    /// <summary>
    /// Player shots use Gang.Damage against the aircraft's defence, enemy shots Gang.ArmorDamaged
    /// against the hero.
    /// </summary>
    protected virtual void OnCollideWithAircraft(Aircraft ac)
    {
        if (mForce > 0)
        {
            Gang gang = GameScene.Singleton.Gang;
            float cp = GameScene.Singleton.GameMode.GetRecommendCombatPower();
            float dmg = mFactionId == 0 ? gang.Damage(mForce, ac.Def, ac.ParameterId, cp) : gang.ArmorDamaged(mForce, cp);
            ac.OnHit(dmg);
        }
        if (!Penetrate)
        {
            Explode();
        }
    }
}
