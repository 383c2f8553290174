/*
 * Drives one pooled Laser beam. Initialize can first wait out an alert effect; Spawn then fetches
 * or reuses the Laser, and Reset arms it. Each OnGameUpdate advances the laser, swings or orients
 * the emitter and runs the current shoot action. LineShoot grows a straight beam along the
 * emitter's forward axis, while LockShoot picks and follows the nearest valid target. Both pass
 * hits to OnTriggerEnter, which filters by tag and faction and deals damage on a shared tick
 * timer. When Duration runs out the beam is switched off and control passes to inherited interval
 * or cooldown actions, and Emit re-arms it through Reset.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class LaserEmitter : Emitter
{
    [Tooltip("持续时间，小于等于0为一直存在")]
    public float Duration = -1;
    [Tooltip("激光速度,>0有速度")]
    public float Velocity = -1;
    /// <summary>
    /// Amount of accumulated GameScene.TimeDelta between damage ticks; CalcBPS treats 0 or below as
    /// 0.01.
    /// </summary>
    [Tooltip("攻击频率")]
    public float HitFrequency = 0.01f;
    [Tooltip("激光蓄电时间")]
    public float BatteryTime = 0;
    [Tooltip("蓄电伤害百分比加成,取值范围0~1")]
    public float BatteryDamage = 0;
    [Tooltip("激光宽度")]
    public float LaserWidth = 0.25f;
    /// <summary>
    /// Bounds in degrees for AngleBetweenVector3, where 0 points along world +z and positive angles
    /// turn toward +x; FindTarget and LockShoot reject targets outside them.
    /// </summary>
    [Tooltip("激光锁定最小范围")]
    public float MinRange = -180;
    [Tooltip("激光锁定最大范围")]
    public float MaxRange = 180;
    [Tooltip("是否瞄准敌人")]
    public bool IsAim = false;
    [Tooltip("激光寻找目标所需时间")]
    public float LockTime = 0f;
    [Tooltip("激光类型")]
    public Laser.Type LaserType = Laser.Type.normal;
    [Tooltip("激光顶点数量")]
    private int VertexCount = 15;
    [Tooltip("锁定效果")]
    public string LockEffect;
    [Tooltip("击中效果")]
    public string HitEffect;

    /// <summary>
    /// The single beam owned by this emitter: created once in Spawn, and later Spawn calls reuse it
    /// through Reset.
    /// </summary>
    private Laser mLaser;
    /// <summary>
    /// Per-frame aiming routine chosen by SetAim; null after Duration expires or the emitter is
    /// disabled, which stops OnGameUpdate from shooting.
    /// </summary>
    private Action<float> mShootAction;
    /// <summary>
    /// Offset from the emitter to the beam end as computed by Spawn or LockShoot; Reset sets it to
    /// the emitter's world position instead.
    /// </summary>
    private Vector3 mHitPoint;
    private Vector3 mVertexPosition;
    /// <summary>
    /// Firing time in the current cycle, compared against Duration.
    /// </summary>
    private float mDurationDt = 0;
    /// <summary>
    /// Damage tick timer shared by every collider the beam touches; the OnCollideWith methods add
    /// to it and zero it once it reaches HitFrequency.
    /// </summary>
    private float mHitFrequencyDT = 0;
    private float mVertexDT = 0;
    //锁定时间DT
    private float mLockTimeDT = 0;

    /// <summary>
    /// Target held by LockShoot; each time it is set, it is also written to the owner's OwnerTarget
    /// entry, and CleanValue clears both together.
    /// </summary>
    private Collider mLockTarget = null;

    #region Virtual Function
    public override EmitterType GetEmitterType()
    {
        return EmitterType.Laser;
    }
    #endregion

    #region External Function
    public Laser Laser { get { return mLaser; } }
    /// <summary>
    /// Also rebinds the shoot action, so calling it while the beam is off after expiry resumes
    /// shooting on the next update.
    /// </summary>
    public void SetAim(bool b)
    {
        IsAim = b;
        if (IsAim)
            mShootAction = LockShoot;
        else
            mShootAction = LineShoot;  
    }

    /// <summary>
    /// Estimates hits per second. A permanent beam ticks once per interval, so HitFrequency 0.1
    /// gives 10. A timed beam fires for Duration out of every Duration + EmitInterval seconds:
    /// Duration 2, HitFrequency 0.1 and EmitInterval 1 give 2 / (0.1 * 3), about 6.67.
    /// </summary>
    public override float CalcBPS()
    {
        float bps = 1.0f;
        float interval = HitFrequency > 0 ? HitFrequency : 0.01f;
        if (Duration > 0)
        {
            bps = Duration / (interval * (Duration + EmitInterval));
        }
        else
        {
            bps = 1.0f / interval;
        }
        return bps;
    }

    /// <summary>
    /// With an alert effect, base initialization and Spawn wait for the effect's Duration plus
    /// AlertTime; that total is stored as ParentAlertTime on the parent emitter if there is one,
    /// otherwise on this emitter.
    /// </summary>
    public override void Initialize(bool resetTimer = true)
    {
        var effect = CreateAlertEffect();
        if (effect != null)
        {
            var alertTime = effect.Duration + AlertTime;
            if (mParentEmitter != null)
                mParentEmitter.ParentAlertTime = alertTime;
            else
                ParentAlertTime = alertTime;
            Timer.Singleton.SetSchedule(alertTime, a =>
            {
                // Unity's overloaded equality makes a destroyed component compare equal to null,
                // so a callback that fires after destruction does nothing.
                if (this == null)
                    return;
                base.Initialize(resetTimer);
                Spawn(transform.rotation);
                Owner.value["OwnerTarget"] = null;
            });
        }
        else
        {
            base.Initialize(resetTimer);
            Spawn(transform.rotation);
            Owner.value["OwnerTarget"] = null;
        }
    }

    override public void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        // A zero step skips laser updates, swinging and shooting, though base.OnGameUpdate has
        // already run.
        if (dt == 0)
        {
            return;
        }

        // 如果激光存在 并且是激活状态
        if (mLaser != null && mLaser.Activate)
        {
            //播放激光音效
            if (ShootSound != null && !ShootSound.isPlaying)
            {
                ShootSound.Stop();
                ShootSound.Play();
            }
            // 将射击的Update交给Laser，改为由Laser执行更新
            mLaser.OnGameUpdate(dt);
        }

        //发射器来回转动
        if (RevertAngle > 0)
        {
            // The angle moves by RotatingSpeed per unit of dt, reversing direction at each end of
            // the range.
            float direction = mRevertRotating ? -1f : 1f;
            mCurrentAngle = mCurrentAngle + RotatingSpeed * dt * direction;
            //控制旋转角度在 -RevertAngle ~ RevertAngle之间
            if (mCurrentAngle >= RevertAngle)
            {
                mRevertRotating = true;
                // Overshoot is reflected back inside: with RevertAngle 30 and an angle of 34, q is
                // 1 and s is 4, so the angle becomes 26.
                float q = Mathf.Floor(mCurrentAngle / RevertAngle);
                float s = mCurrentAngle - q * RevertAngle;
                mCurrentAngle = mCurrentAngle - 2 * s;
            }
            else if (mCurrentAngle <= -RevertAngle)
            {
                // Flips the direction flag; with RevertAngle 30, an angle of -34 gives q 1 and s
                // -4, so the new angle is -26.
                mRevertRotating = !mRevertRotating;
                float q = Mathf.Floor(-mCurrentAngle / RevertAngle);
                float s = mCurrentAngle + q * RevertAngle;
                mCurrentAngle = mCurrentAngle - 2 * s;
            }
        }

        if (OrientateByParent)
        {
            float parentAngle = OrientateByParent ? mExternalOriY : mInitialAngle;
            float localAngle = parentAngle + mCurrentAngle;
            Quaternion quat = Quaternion.identity;
            // Angles within 0.005 degrees of zero use the identity rotation directly.
            if (Mathf.Abs(localAngle) > 0.005f)
            {
                quat = Quaternion.Euler(0, localAngle, 0);
            }
            // Lerping by dt covers a dt fraction of the remaining turn each frame, easing toward
            // the target instead of snapping.
            transform.rotation = Quaternion.Lerp(transform.rotation, quat, dt);
        }

        if (mShootAction != null)
        {
            mShootAction(dt);
            //激光存在时间
            mDurationDt += dt;
            // Only a positive Duration ends the beam; otherwise the timer grows with no effect.
            if (mDurationDt >= Duration && Duration > 0)
            {
                // With EmitInterval negative and no Cooldown above 0 there is no next cycle, so the
                // emitter shuts down instead of waiting.
                if (EmitInterval < 0 && Cooldown <= 0)
                {
                    DisableEmitter();
                }
                else
                {
                    // Restarts the base timer and hands the next cycle to the inherited interval
                    // action.
                    mTimer = 0;
                    mCurAction = ApplyEmitInterval;
                }
                if (mParentEmitter != null)
                {
                    mParentEmitter.OnSubEmitterCooldown(this);
                }
                mDurationDt = 0;
                // 关闭激光
                mLaser.SetActivate(false);
                // With the shoot action gone, no damage is dealt until Emit calls Reset;
                // CleanValue releases any lock.
                mShootAction = null;
                CleanValue();
            }

        }
    }

    /// <summary>
    /// Re-arms the beam through Reset, then selects the cooldown action when Cooldown is 0 or more;
    /// a negative Cooldown leaves no follow-up action.
    /// </summary>
    protected override void Emit(float dt)
    {
        Reset();
        if (Cooldown >= 0)
        {
            mCurAction = ApplyCooldown;
        }
        else
        {
            mCurAction = null;
        }
    }

    /// <summary>
    /// Turns the beam on with every vertex and its end at the origin, so it grows again from the
    /// emitter. It restores the shoot action for the current IsAim and zeros every timer except the
    /// hit tick timer, then drops any lock.
    /// </summary>
    public void Reset()
    {
        if (mLaser != null)
        {
            //开启激光
            mLaser.SetActivate(true);
            //清除激光顶点数据
            for (int i = 0; i < mLaser.VertexCount; i++)
            {
                mLaser.SetVertexPosition(i, Vector3.zero);
            }
            mLaser.SetEndPosition(Vector3.zero);
        }

        SetAim(IsAim);
        mHitPoint = transform.position;
        mVertexPosition = Vector3.zero;
        mVertexDT = 0;
        mLockTimeDT = 0;
        mDurationDt = 0;
        mTimer = 0;
        CleanValue();
    }

    /// <summary>
    /// Clears the owner's OwnerTarget entry only while this emitter holds a lock, leaving a value
    /// set elsewhere untouched.
    /// </summary>
    public void CleanValue()
    {
        if (mLockTarget != null)
        {
            Owner.value["OwnerTarget"] = null;
            mLockTarget = null;
        }
    }

    public override void DisableEmitter(bool Destroy = true)
    {
        base.DisableEmitter(Destroy);
        // Reset clears timers and locks; the shoot action it restores is dropped again on the next
        // line, so the disabled emitter stops shooting.
        Reset();
        mShootAction = null;
    }
    #endregion

    #region Internal Function
    /// <summary>
    /// 线性瞄准
    /// </summary>
    /// <param name="dt"></param>
    private void LineShoot(float dt)
    {
        Vector3 direction = Vector3.forward;
        // World-space tip of the current beam, used only to test whether it still lies between
        // Game.SceneZero.y and Game.SceneHeight on z.
        Vector3 endPoint = transform.position + transform.forward * mLaser.EndPosition.z;
        //激光速度; with no speed (Velocity <= 0) the beam reaches across the whole scene at once
        float moveDistance = Velocity > 0 ? Velocity * dt : Game.SceneHeight - Game.SceneZero.y;
        if (endPoint.z >= Game.SceneZero.y && endPoint.z <= Game.SceneHeight)
        {
            // Inside that span the local end point grows along +z by moveDistance; once the tip
            // leaves it, the length is held.
            endPoint = mLaser.EndPosition + direction * moveDistance;
        }
        else
        {
            endPoint = mLaser.EndPosition;
        }

        // An end point still at the origin means the beam has no length, so casting and drawing
        // are skipped.
        if (endPoint == Vector3.zero) return;

        if (Penetrate)
        {
            // The ray length is the beam's local z length, so only LaserActive colliders the beam
            // currently reaches are hit.
            RaycastHit[] hitInfoA = Physics.RaycastAll(transform.position, transform.forward, endPoint.z, 1 << LayerMask.NameToLayer("LaserActive"));
            // Each collider starts from the frame's hit timer, so a hit that lands lands on all of
            // them; the timer then keeps what the hits made of it.
            float hitFrequencyDT = mHitFrequencyDT;
            float sweepHitFrequencyDT = hitFrequencyDT;
            for (int i = 0; i < hitInfoA.Length; i++)
            {
                mHitFrequencyDT = hitFrequencyDT;
                OnTriggerEnter(hitInfoA[i].collider);
                if (mHitFrequencyDT != hitFrequencyDT)
                    sweepHitFrequencyDT = mHitFrequencyDT;
            }
            mHitFrequencyDT = sweepHitFrequencyDT;
        }
        else
        {
            RaycastHit hitInfoF;
            // Without Penetrate, only the nearest collider within the beam length is hit.
            if (Physics.Raycast(transform.position, transform.forward, out hitInfoF, endPoint.z, 1 << LayerMask.NameToLayer("LaserActive")))
            {
                OnTriggerEnter(hitInfoF.collider);
            }
        }

        mLaser.SetEndPosition(endPoint);
        Debug.DrawLine(transform.position, transform.position + transform.forward * endPoint.z, Color.red);
    }

    /// <summary>
    /// 锁定瞄准
    /// </summary>
    /// <param name="dt"></param>
    private void LockShoot(float dt)
    {
        Collider newTarget = null;
        // Each frame starts with the beam switched off; only a path that keeps a target reaches
        // the reactivation below.
        mLaser.SetActivate(false);
        // Candidates are LaserActive colliders within twice Game.SceneHeight of the emitter.
        Collider[] cols = Physics.OverlapSphere(transform.position, Game.SceneHeight * 2, 1 << LayerMask.NameToLayer("LaserActive"));
        if (cols.Length > 0)
        {
            //排序
            cols = BubbleSort(cols);
            newTarget = FindTarget(cols);
            // On the first lock the target is published to the owner and given a LaserHitBuff of
            // duration 0.5, which makes FindTarget pass over that aircraft while the buff lasts.
            if (mLockTarget == null && newTarget != null)
            {
                mLockTarget = newTarget;
                Owner.value["OwnerTarget"] = mLockTarget;
                LaserHitBuff buff = new LaserHitBuff(Owner);
                buff.SetDuration(0.5f);
                Actor actor = mLockTarget.GetComponent<Actor>();
                if (actor != null)
                {
                    buff.AttachTarget(actor);
                }
            }
        }
        // Here mLockTarget is already set. A different candidate replaces it only when strictly
        // closer; Reset clears the old lock and the owner's entry before the new target is
        // published and buffed.
        if (mLockTarget != newTarget && newTarget != null)
        {
            float dis1 = Vector3.Distance(transform.position, mLockTarget.transform.position);
            float dis2 = Vector3.Distance(transform.position, newTarget.transform.position);
            if (dis2 < dis1)
            {
                Reset();
                mLockTarget = newTarget;
                Owner.value["OwnerTarget"] = mLockTarget;
                LaserHitBuff buff = new LaserHitBuff(Owner);
                buff.SetDuration(0.5f);
                Actor actor = mLockTarget.GetComponent<Actor>();
                if (actor != null)
                {
                    buff.AttachTarget(actor);
                }
            }
        }

        //如果锁定的目标被销毁了
        if (mLockTarget != null && !mLockTarget.gameObject.activeSelf)
            Reset();

        if (mLockTarget == null) return;

        //播放激光音效
        if (ShootSound != null && !ShootSound.isPlaying)
        {
            ShootSound.Stop();
            ShootSound.Play();
        }

        if (!mLaser.gameObject.activeSelf)
            mLaser.SetActivate(true);
        Vector3 direction = (mLockTarget.transform.position - transform.position).normalized;
        float endPointZ = (transform.position - mLockTarget.transform.position).magnitude;
        // The vector from the emitter to the target becomes the beam's end position.
        mHitPoint = direction * endPointZ;
        Debug.DrawLine(transform.position, transform.position + direction * mLaser.EndPosition.z, Color.red);
        mLaser.SetEndPosition(mHitPoint);
        // Example: a target 1 unit along +x and 1 along +z gives 45; leaving MinRange..MaxRange
        // drops the lock.
        float angle = AngleBetweenVector3(transform.position, mLockTarget.transform.position);

        if (angle < MinRange || angle > MaxRange)
        {
            Reset();
            return;
        }

        // Damage uses the same tag and faction filter as LineShoot, applied to the locked target
        // only.
        OnTriggerEnter(mLockTarget.collider);
    }

    //冒泡排序
    private Collider[] BubbleSort(Collider[] cols)
    {
        List<Collider> tempList = new List<Collider>(cols);
        int i = 0;
        while (i < tempList.Count)
        {
            Collider col = tempList[i];
            if (col.tag == "Enemy" || col.tag == "Summoned" || col.tag == "Player" || col.tag == "Obstacle")
            {
                Actor actor = col.GetComponent<Actor>();
                if (actor != null)
                {
                    float inY = Mathf.Abs(actor.transform.position.y - Owner.transform.position.y);
                    if (mLaser.FactionId == actor.FactionId || inY > 0.1f)
                    {
                        tempList.RemoveAt(i);
                        // No ++i here, since RemoveAt shifts the next element into index i.
                        continue;
                    }
                }
            }

            else if (col.tag == "Projectile")
            {
                Projectile proj = col.GetComponent<Projectile>();
                if (proj != null)
                {
                    if (mLaser.FactionId == proj.FactionId || !proj.IsCollide)
                    {
                        tempList.RemoveAt(i);
                        continue;
                    }
                }
            }

            else
            {
                tempList.RemoveAt(i);
                continue;
            }
            ++i;
        }
        cols = tempList.ToArray();

        // Each pass moves the farthest remaining collider to the end, so cols[0] ends up nearest
        // the emitter.
        for (int j = 0; j < cols.Length - 1; j++)
        {
            for (int k = 0; k < cols.Length - 1 - j; k++)
            {
                if ((cols[k].transform.position - transform.position).magnitude >
                    (cols[k + 1].transform.position - transform.position).magnitude)
                {
                    Collider temp = cols[k + 1];
                    cols[k + 1] = cols[k];
                    cols[k] = temp;
                }
            }
        }

        return cols;
    }

    /// <summary>
    /// Returns the first, and so nearest, in-range collider that is either an Aircraft without
    /// LaserHitBuff or tagged Projectile; &amp;&amp; binds tighter than ||, so projectiles skip the
    /// buff check. Otherwise returns the owner's OwnerTarget if it is in range, else null.
    /// </summary>
    private Collider FindTarget(Collider[] cols)
    {
        Collider col;
        Collider ownerTarget = (Collider)Owner.value["OwnerTarget"];
        for (int i = 0; i < cols.Length; i++)
        {
            col = cols[i];
            Aircraft target = cols[i].GetComponent<Aircraft>();
            if (target != null && !target.ContainsBuff<LaserHitBuff>() || col.tag == "Projectile")
            {
                float angle = AngleBetweenVector3(transform.position, col.transform.position);
                if (angle >= MinRange && angle <= MaxRange)
                {
                    return col;
                }
            }
        }

        col = null;
        if (ownerTarget != null)
        {
            float angle = AngleBetweenVector3(transform.position, ownerTarget.transform.position);
            if (angle >= MinRange && angle <= MaxRange)
            {
                col = ownerTarget;
            }
        }
        return col;
    }

    /// <summary>
    /// Heading in degrees from a to b in the xz plane, ignoring y: 0 along +z, 90 along +x, -90
    /// along -x, within -180..180.
    /// </summary>
    public float AngleBetweenVector3(Vector3 a, Vector3 b)
    {
        return Mathf.Atan2(b.x - a.x, b.z - a.z) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Nothing happens without a prefab, and an existing Laser is reused via Reset. Otherwise a
    /// pooled instance is taken, or the prefab is instantiated; it is then parented at the
    /// emitter's origin with rotation rot and given this emitter's type, effects, faction, vertex
    /// count and width.
    /// </summary>
    private void Spawn(Quaternion rot)
    {
        if (BulletPrefab == null)
            return;

        if (mLaser != null)
        {
            Reset();
            return;
        }
        var target = AssetsManager.Singleton.FindNPopFromPool(BulletPrefab.name, AssetsManager.ResType.Projectile);
        if (target == null)
            target = Instantiate(BulletPrefab.gameObject);
        mLaser = target.GetComponent<Laser>();
        if (mLaser == null)
        {
            KXDebug.LogError("找不到Laser脚本");
            return;
        }
        Owner.value["OwnerTarget"] = null;
        mLaser.transform.parent = transform;
        mLaser.transform.localPosition = Vector3.zero;
        mLaser.transform.rotation = rot;
        mLaser.LaserType = LaserType;
        mLaser.HitEffect = HitEffect;
        mLaser.ShotEffect = ShotEffect;
        mLaser.OnSpawn(this);

        // Falls back to faction 1 when there is no owner.
        mLaser.FactionId = mOwner != null ? mOwner.FactionId : 1;
        mLaser.SetVertexCount(VertexCount);
        mLaser.SetWidth(LaserWidth, LaserWidth);
        SetAim(IsAim);
        // Adds the absolute scene bounds: SceneZero.y -10 and SceneHeight 20 give 30, and the hit
        // point lies that far, minus the emitter's z, along forward.
        float laserDistance = Mathf.Abs(Game.SceneZero.y) + Mathf.Abs(Game.SceneHeight);
        mHitPoint = transform.forward * (laserDistance - transform.position.z);
    }

    /// <summary>
    /// Called by both shoot methods. Routes a collider by tag to the aircraft or projectile
    /// handler, skipping same-faction targets and projectiles that cannot collide, and logs an
    /// error when the expected component is missing.
    /// </summary>
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag == "Enemy" || other.tag == "Summoned" || other.tag == "Player" || other.tag == "Obstacle")
        {
            Actor ac = other.GetComponent<Actor>();
            if (ac != null)
            {
                if (mLaser.FactionId != ac.FactionId)
                {
                    OnCollideWithAircraft(ac);
                }
            }
            else
            {
                KXDebug.LogError("错误的角色物体" + other.name + "缺少角色组件");
            }
        }
        else if (other.tag == "Projectile")
        {
            Projectile proj = other.GetComponent<Projectile>();
            if (proj != null)
            {
                if (mLaser.FactionId != proj.FactionId && proj.IsCollide)
                {
                    OnCollideWithProjectile(proj);
                }
            }
            else
            {
                KXDebug.LogError("错误的子弹物体" + other.name + "缺少子弹组件");
            }
        }
    }

    /// <summary>
    /// Only Aircraft take damage. Each call adds GameScene.TimeDelta to the shared timer, so
    /// HitFrequency 0.1 with TimeDelta 0.02 deals damage on every fifth call. Gang.Damage converts
    /// Force using target.Def, ParameterId and the mode's recommended combat power.
    /// </summary>
    virtual protected void OnCollideWithAircraft(Actor ac)
    {
        Aircraft target = ac as Aircraft;
        if (target != null)
        {
            mHitFrequencyDT += GameScene.Singleton.TimeDelta;
            if (mHitFrequencyDT >= HitFrequency)
            {
                mHitFrequencyDT = 0;
                if (Force > 0)
                {
                    Gang gang = GameScene.Singleton.Gang;
                    float dmg = gang.Damage(Force, target.Def, target.ParameterId, GameScene.Singleton.GameMode.GetRecommendCombatPower());
                    target.OnHit(dmg);
                }
            }
        }
    }

    /// <summary>
    /// Shares the same tick timer as aircraft hits, but a projectile receives raw Force with no
    /// conversion.
    /// </summary>
    virtual protected void OnCollideWithProjectile(Projectile proj)
    {
        Projectile target = proj;
        if (target != null)
        {
            mHitFrequencyDT += GameScene.Singleton.TimeDelta;
            if (mHitFrequencyDT >= HitFrequency)
            {
                mHitFrequencyDT = 0;
                if (Force > 0)
                {
                    target.OnHit(Force);
                }
            }
        }
    }
    #endregion
}
