using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Base of everything in a battle that lives and dies: aircraft, the hero and pets, items.
/// Holds life, faction, target, the behaviour FSM, the path motor, abilities and buffs.
/// </summary>
public class Actor : MonoBehaviour
{
    public enum ActorType
    {
        Aircraft,
        SuperMan,
        Item,
        Pilot,
    }

    /// <summary>
    /// Life value; Reset replaces it.
    /// </summary>
    protected class LifeValue
    {
        public float Value;

        public void Reset(float v)
        {
            Value = v;
        }
    }

    /// <summary>
    /// Free slots shared by skills ("OwnerTarget", "PopLocking"); an absent key reads as null.
    /// </summary>
    public Hashtable value = new Hashtable();

    protected LifeValue             mHP = new LifeValue();
    protected float                 mMaxHP;
    protected float                 mBaseHP;
    protected bool                  mIsDead;
    protected bool                  mDestroyed;
    protected int                   mFactionId;
    protected Actor                 mActorTarget;
    protected float                 mSelfTimeScale = 1.0f;
    protected ActorAnimator         mAnimator;
    protected ActorBehaviorFSM      mBehaviorFSM;
    protected ActorBehaivorProvider mBehaviorProvider;
    protected ActorPathMotor        mLocomotion;
    protected Dictionary<Type, BasicAbility> mAbilityMap = new Dictionary<Type, BasicAbility>();
    protected Dictionary<Type, Buff>         mBuffMap    = new Dictionary<Type, Buff>();

    public virtual ActorType GetActorType()
    {
        return ActorType.Aircraft;
    }

    #region life
    public float HP { get { return mHP.Value; } }
    public float MaxHP { get { return mMaxHP; } }
    public float BaseHP { get { return mBaseHP; } }
    public bool IsDead { get { return mIsDead; } }
    public bool IsAlive { get { return !mIsDead; } }

    /// <summary>
    /// Kept within 0..MaxHP; reaching 0 kills the actor, once it has a maximum (a boss fills its
    /// bars from its entrance on, before the spawner gives it its life).
    /// </summary>
    public virtual void SetHP(float hp)
    {
        mHP.Reset(Mathf.Clamp(hp, 0f, mMaxHP));
        if (mHP.Value <= 0f && !mIsDead && mMaxHP > 0f)
        {
            Die();
        }
    }

    /// <summary>
    /// A new maximum also fills the life.
    /// </summary>
    public void SetMaxHP(float maxHP)
    {
        mMaxHP = maxHP;
        mHP.Reset(maxHP);
    }

    public void SetBaseHP(float baseHP)
    {
        mBaseHP = baseHP;
        SetMaxHP(baseHP);
    }

    /// <summary>
    /// A buff changes the maximum and keeps the share of life left, e.g. 50 of 100 becomes 60 of 120.
    /// </summary>
    public void SetMaxHPForBuff(float maxHP)
    {
        float ratio = mMaxHP > 0 ? mHP.Value / mMaxHP : 1f;
        mMaxHP = maxHP;
        SetHP(maxHP * ratio);
    }

    /// <summary>
    /// Marks the actor dead, ends the buffs it carries and tells the scene (score, drops, fail).
    /// The object stays until Destroy.
    /// </summary>
    public virtual void Die()
    {
        if (mIsDead)
        {
            return;
        }
        mIsDead = true;
        List<Buff> buffs = new List<Buff>(mBuffMap.Values);
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].TargetDie();
        }
        ActorDieEvent e = new ActorDieEvent();
        e.mActor = this;
        SendEvent(e);
    }

    /// <summary>
    /// Removes the actor from play without a death (path end, self destruction, clean up).
    /// </summary>
    public void Destroy()
    {
        if (mDestroyed)
        {
            return;
        }
        mDestroyed = true;
        ActorDieEvent e = new ActorDieEvent();
        e.mActor = this;
        e.Destroy = true;
        SendEvent(e);
        Aircraft ac = this as Aircraft;
        if (ac != null)
        {
            ac.DestroyLifebar();
        }
        gameObject.SetActive(false);
        GameObject.Destroy(gameObject);
    }

    protected void SendEvent(GameEvent e)
    {
        if (Game.Singleton != null && Game.Singleton.CurrentState != null)
        {
            Game.Singleton.CurrentState.EventProc.SendEvent(e, null, 0.0f);
        }
    }
    #endregion

    #region faction & target
    public int FactionId { get { return mFactionId; } }

    public void SetFaction(int id)
    {
        mFactionId = id;
    }

    public Actor ActorTarget { get { return mActorTarget; } }

    public void SetActorTarget(Actor target)
    {
        mActorTarget = target;
    }

    /// <summary>
    /// Homing shots fly at the actor's own target.
    /// </summary>
    public virtual void DetermineTarget(Projectile p)
    {
        p.Target = mActorTarget != null ? mActorTarget.gameObject : null;
    }
    #endregion

    public float SelfTimeScale { get { return mSelfTimeScale; } }
    public ActorAnimator ActorAnimator_ { get { return mAnimator; } }
    public ActorBehaviorFSM BehaviorFSM { get { return mBehaviorFSM; } }

    #region lifecycle
    /// <summary>
    /// A pooled actor taken out again comes back alive.
    /// </summary>
    void OnEnable()
    {
        mIsDead = false;
        mDestroyed = false;
    }

    public virtual void OnGameInitialize()
    {
    }

    public virtual void OnGameStart()
    {
    }

    public virtual void OnGameUpdate(float dt)
    {
    }
    #endregion

    #region path
    public ActorPathMotor Locomotion { get { return mLocomotion; } }

    /// <summary>
    /// The path runs relative to the pose the actor has now; null removes the motor.
    /// </summary>
    public void SetPath(ActorPath path)
    {
        mLocomotion = path != null ? new ActorPathMotor(this, path) : null;
    }

    public virtual void OnNodeNotify(NPPath.Pt pt)
    {
    }

    public virtual void OnPathUpdate(ActorPath.QuatT qt)
    {
    }

    public virtual void OnPathEnd(GameObject g)
    {
    }
    #endregion

    #region abilities
    /// <summary>
    /// Called by BasicAbility's constructor: one ability of each type per actor.
    /// </summary>
    public void AddAbility(BasicAbility ability)
    {
        mAbilityMap[ability.GetType()] = ability;
    }

    public T GetAbility<T>() where T : BasicAbility
    {
        BasicAbility a;
        if (mAbilityMap.TryGetValue(typeof(T), out a))
        {
            return a as T;
        }
        return null;
    }

    public void RemoveAbility(BasicAbility ability)
    {
        if (ability != null)
        {
            mAbilityMap.Remove(ability.GetType());
        }
    }

    public void ClearAbility()
    {
        mAbilityMap.Clear();
    }
    #endregion

    #region buffs
    /// <summary>
    /// Buffs are kept one per type, so a second buff of a type already held counts as held.
    /// </summary>
    public bool ContainsBuff(Buff buff)
    {
        return mBuffMap.ContainsKey(buff.GetType());
    }

    public bool ContainsBuff<T>() where T : Buff
    {
        return mBuffMap.ContainsKey(typeof(T));
    }

    public void AddBuff(Buff buff)
    {
        mBuffMap[buff.GetType()] = buff;
    }

    public bool RemoveBuff(Buff buff)
    {
        Buff held;
        if (mBuffMap.TryGetValue(buff.GetType(), out held) && held == buff)
        {
            return mBuffMap.Remove(buff.GetType());
        }
        return false;
    }

    public T GetBuff<T>() where T : Buff
    {
        Buff b;
        if (mBuffMap.TryGetValue(typeof(T), out b))
        {
            return b as T;
        }
        return null;
    }

    /// <summary>
    /// Each buff is removed through its own Remove, so its effect is undone.
    /// </summary>
    public void ClearBuff()
    {
        List<Buff> buffs = new List<Buff>(mBuffMap.Values);
        for (int i = 0; i < buffs.Count; i++)
        {
            buffs[i].Remove();
        }
        mBuffMap.Clear();
    }
    #endregion

    /// <summary>
    /// Contact between actors. Only the player's side reports, so a crash is reported once: the
    /// hero touching an item, or a player-side actor touching an enemy. Projectiles report their own hits.
    /// </summary>
    void OnTriggerEnter(Collider other)
    {
        if (mIsDead || mFactionId != 0)
        {
            return;
        }
        Actor ac = other.GetComponent<Actor>();
        if (ac == null || ac.IsDead)
        {
            return;
        }
        SuperMan sm = this as SuperMan;
        Item item = ac as Item;
        if (item != null)
        {
            if (sm != null)
            {
                SuperManCollideWithItem e = new SuperManCollideWithItem();
                e.mSuperMan = sm;
                e.mItem = item;
                SendEvent(e);
            }
        }
        else if (ac.FactionId != mFactionId && !(this is Item))
        {
            ActorCollideWithActor e = new ActorCollideWithActor();
            e.mActor = this;
            e.mOther = ac;
            SendEvent(e);
        }
    }
}
