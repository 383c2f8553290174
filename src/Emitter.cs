/*
 * Runs a tree of emitters whose per-frame behaviour is the delegate in mCurAction, which
 * OnGameUpdate calls with the frame's dt. Initialize loads the Emitter components on direct
 * children as sub-emitters, resets timers and angles across the whole tree, and picks ApplyDelay
 * or Emit as the first step. Until Initialize runs, mCurAction is null and OnGameUpdate only ticks
 * children. Children are ticked before the parent's own step: all together, or one at a time when
 * SequentialInterval is positive, with OnSubEmitterCooldown moving to the next child. SetOwner and
 * SetForce push the owner and damage down the tree, and DisableEmitter tears it down.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public partial class Emitter : MonoBehaviour
{
	public const bool KeepTimeResidue = false;
	
	public enum EmitterType
	{
		None,
		Bullet,
		Laser,
	}

	[Tooltip("子弹prefab")]
	public Projectile BulletPrefab;
	
	[Tooltip("每个运行周期之间的冷却间隔，大于0时有效，否则将只有一个运行周期")]
	public float Cooldown = -1;
	
	[Tooltip("更新序列间隔，如果大于0则按顺序更新子发射器，否则则为同步")]
	public float SequentialInterval;
	
	[Tooltip("每次发射的间隔")]
	public float EmitInterval;
	
	[Tooltip("每个运行周期的延迟时间")]
	public float Delay;

	[Tooltip("发射器自身的旋转速度（角度）")]
	public float RotatingSpeed;
	
	[Tooltip("逆向阀值（角度）")]
	public float RevertAngle;
	
	[Tooltip("是否使用恒定速度旋转")]
	public bool LinearRotating = false;
	
	[Tooltip("是否使用机体设置的朝向发射")]
	public bool OrientateByParent = false;
	
	[Tooltip("是否穿透敌机")]
	public bool Penetrate;
	
	[Tooltip("权重为子发射器分配攻击力，只对子发射器有用，只对超人和宠物有用")]
	public float Weight;

	public float AlertTime;
	
	[Tooltip("警告效果")]
	public string AlertEffect;

	[Tooltip("射击特效")]
	public string ShotEffect;
	
	[Tooltip("射击音效")]
	public AudioSource ShootSound;
	
	[Range(0, 5)]
	public float PositionRandomness = 0.0f;

	/// <summary>
	/// Written by SetForce and read through Force.
	/// </summary>
	public float mForce;
	
	[HideInInspector]
	public bool AutoDestructWhenDetach = false;

	protected Actor mOwner;
	
	protected Emitter mParentEmitter = null;
	
	protected Emitter mCurEmitterInSeq = null;
	
	protected float mParentAlertTime = 0.0f;
	
	/// <summary>
	/// Yaw in degrees set by SetOrientation. A parent writes it straight into each child, and in
	/// sequential mode OnGameUpdate reapplies the parent's value to the running child every frame.
	/// </summary>
	protected float mExternalOriY = 0;
	
	protected List<Emitter> mSubEmiters = new List<Emitter>();

	/// <summary>
	/// Holds the current step, such as ApplyDelay, Emit or Dummy. It is null before Initialize and
	/// after DisableEmitter, and OnGameUpdate skips it while null.
	/// </summary>
	protected Action<float> mCurAction;

	protected float mCurrentAngle = 0;
	
	protected float mInitialAngle = 0;
	
	protected float mTimer = 0;
	
	protected bool mRevertRotating = false;
	
	protected float mSequentialTimer = 0;
	
	protected bool mSequentialCooling = false;

	/// <summary>
	/// Time into one full back-and-forth swing of the smooth rotation in ApplyEmitInterval.
	/// Initialize starts it at a quarter of the swing period.
	/// </summary>
	protected float mRotateElapsed = 0.0f;
	
	protected bool mEnable = true;

	public Actor Owner
	{
		get { return mOwner; }
	}
	
	public float Force
	{
		get { return mForce; }
	}

	/// <summary>
	/// Defers to the root of the tree, so the whole tree is sequential exactly when the topmost
	/// emitter has a positive SequentialInterval, whatever the children's own values are.
	/// </summary>
	public bool SequentialGroup
	{
		get
		{
			if (mParentEmitter != null)
				return mParentEmitter.SequentialGroup;
			
			return SequentialInterval > 0;
		}
	}
	
	/// <summary>
	/// True only for a child whose root is sequential. A root emitter always gets false here.
	/// </summary>
	public bool InSequentialGroup
	{
		get { return mParentEmitter != null && mParentEmitter.SequentialGroup; }
	}
	
	public float ParentAlertTime
	{
		get { return mParentAlertTime; }
		set { mParentAlertTime = value; }
	}
	
	public List<Emitter> SubEmiters
	{
		get { return mSubEmiters; }
	}
	
	public virtual void SetOwner(Actor o)
	{
		mOwner = o;
		for (int i = 0; i < mSubEmiters.Count; i++)
		{
			mSubEmiters[i].SetOwner(o);
		}
	}

	/// <summary>
	/// Stores force and, when there are sub-emitters and force is non-zero, splits it among them.
	/// For faction 0, avgForce = force / totalBps * count. A child with Weight 0 gets avgForce /
	/// count, and any other child gets avgForce * Weight / 100. Example: force 100, two children
	/// with CalcBPS 5 and Weight 0 give totalBps 10, avgForce 20, and 10 for each child. Other
	/// factions pass the full force to every child.
	/// </summary>
	public virtual void SetForce(float force)
	{
		mForce = force;
		if (mSubEmiters.Count <= 0 || force == 0)
		{
			return;
		}
		// mOwner is dereferenced here, so SetOwner must already have run.
		if (mOwner.FactionId == 0)
		{
			float totalBps = 0;
			float totalWeight = 0;
			for (int i = 0; i < mSubEmiters.Count; i++)
			{
				totalBps += mSubEmiters[i].CalcBPS();
			}
			float avgForce = force / totalBps * mSubEmiters.Count;
			// With totalBps at 0 the share is set to 0 and the emitter's name is logged.
			if (totalBps == 0)
			{
				avgForce = 0;
				KXDebug.Log ("Emiter:" + name + ", bps=0,请检查攻击力");
			}
			for (int i = 0; i < mSubEmiters.Count; i++)
			{
				totalWeight += mSubEmiters[i].Weight;

				if (mSubEmiters[i].Weight == 0)
				{
					mSubEmiters[i].SetForce(avgForce / mSubEmiters.Count);
				}
				else
				{
					mSubEmiters[i].SetForce(avgForce * mSubEmiters[i].Weight * 0.01f);
				}
				// Checked once, after the last child. A non-zero weight total other than 100 is
				// logged as an error, but the shares already assigned are kept.
				if (i == mSubEmiters.Count -1 && totalWeight != 100 && totalWeight != 0)
				{
					KXDebug.LogError("Weight分配出错，共分配： " + totalWeight);
				}
			}
		}
		else
		{
			for (int i = 0; i < mSubEmiters.Count; i++)
			{
				mSubEmiters[i].SetForce(mForce);
			}
		}
	}
	
	/// <summary>
	/// Does nothing. A sequential child parks here until its parent calls Initialize on it again.
	/// </summary>
	private void Dummy(float dt)
	{
	}

	/// <summary>
	/// Counts up to Delay, then zeroes the timer and calls Emit(0). Any time past Delay is dropped.
	/// </summary>
	protected virtual void ApplyDelay(float dt)
	{
		mTimer += dt;
		
		if (mTimer >= Delay)
		{
			mTimer = 0;
			Emit(0);
		}
	}

	protected virtual void ApplyEmitInterval(float dt)
	{
		mTimer += dt;
		mRotateElapsed += dt;
		
		float dir = mRevertRotating ? -1 : 1;
		mCurrentAngle += RotatingSpeed * dt * dir;
		if (RevertAngle > 0)
		{
			if (LinearRotating)
			{
				// Reflects the angle back off +RevertAngle and flips the direction. Example:
				// RevertAngle 30 and angle 33 give nn 1 and n 3, so the angle becomes 27.
				if (mCurrentAngle >= RevertAngle)
				{
					mRevertRotating = !mRevertRotating;
					float nn = Mathf.Floor(mCurrentAngle / RevertAngle);
					float n = mCurrentAngle - nn * RevertAngle;
					mCurrentAngle -= 2 * n;
				} else if (mCurrentAngle <= -RevertAngle)
				{
					// Mirror case for the negative side. An angle of -33 gives nn 1 and n -3, so
					// the angle becomes -27.
					mRevertRotating = !mRevertRotating;
					float nn = Mathf.Floor(-mCurrentAngle / RevertAngle);
					float n = mCurrentAngle + nn * RevertAngle;
					mCurrentAngle -= 2 * n;
				}
			}
			else
			{
				// Smooth mode ignores the accumulated angle and sets it to RevertAngle times the
				// cosine of the swing phase. One cycle takes 4·|RevertAngle|/|RotatingSpeed|.
				// Example: RevertAngle 30 and speed 60 give 2 s; at 0.5 s the angle is 0, and at 1
				// s it is -30.
				float absSpd = Mathf.Abs(RotatingSpeed);
				if (absSpd > 0)
				{
					float duration = Mathf.Abs(RevertAngle) * 4 / Mathf.Abs(RotatingSpeed);
					float sign = Mathf.Sign(RotatingSpeed);
					// The phase is capped at one full cycle and then wraps to 0, so any overshoot
					// is dropped.
					mRotateElapsed = Mathf.Clamp(mRotateElapsed, 0, duration);
					float r = mRotateElapsed / duration * Mathf.PI * 2;
					mCurrentAngle = RevertAngle * Mathf.Cos(r) * sign; 
					if (mRotateElapsed >= duration)
					{
						mRotateElapsed = 0;
					}
				}
			}
		}
		
		// Resetting to 0 instead of subtracting drops leftover time, so at most one Emit happens
		// per call even with a large dt.
		if (mTimer >= EmitInterval)
		{
			mTimer = 0;
			Emit(0);
		}
	}

	/// <summary>
	/// A child in a sequential group parks in Dummy and lets the parent start the next child. A
	/// Cooldown of 0 or less ends the emitter after one cycle, and otherwise it restarts after
	/// Cooldown seconds.
	/// </summary>
	protected virtual void ApplyCooldown(float dt)
	{
		if (InSequentialGroup)
		{
			mTimer = 0;
			mCurAction = Dummy;
		}
		else
		{
			if (Cooldown <= 0)
			{
				DisableEmitter();
			}
			else
			{
				mTimer += dt;
				if (mTimer >= Cooldown)
				{
					mTimer = 0;
					// Restarts the cycle and re-initializes every sub-emitter.
					Initialize();
				}
			}
		}
	}

	/// <summary>
	/// Resets this emitter and, recursively, every sub-emitter. Passing resetTimer false keeps
	/// mTimer, so time already counted carries into the new cycle.
	/// </summary>
	public virtual void Initialize(bool resetTimer = true)
	{
		if (resetTimer)
		{
			mTimer = 0;
		}
		mCurAction = ApplyDelay;
		mInitialAngle = transform.rotation.eulerAngles.y;
		
		float absSpd = Mathf.Abs(RotatingSpeed);
		float duration = absSpd > 0 ? Mathf.Abs(RevertAngle) * 4 / absSpd : 0.001f;
		// A quarter of the way into the swing, the phase is π/2 and the cosine in
		// ApplyEmitInterval gives angle 0, so the smooth rotation starts centred.
		mRotateElapsed = duration * 0.25f;
		mCurrentAngle = 0;
		mRevertRotating = false;
		mEnable = true;
		// Loading here lets the loop below reach the children on the first call. Later calls reuse
		// the list unless DisableEmitter has cleared it.
		LoadSubEmiter();
		for (int i = 0; i < mSubEmiters.Count; i++)
		{
			mSubEmiters[i].Initialize(resetTimer);
		}
		if (mSubEmiters.Count > 0)
		{
			mCurEmitterInSeq = mSubEmiters[0];
			mSequentialTimer = 0;
			mSequentialCooling = false;
		}
		// With no delay, the next OnGameUpdate calls Emit directly instead of going through
		// ApplyDelay.
		if (Delay <= 0 && mEnable)
		{
			mCurAction = Emit;
		}
	}

	public virtual void OnGameUpdate(float dt)
	{
		// In sequential mode only mCurEmitterInSeq runs, and nothing runs while the pause after a
		// finished child is counting up to SequentialInterval.
		if (SequentialInterval > 0)
		{
			if (mSequentialCooling)
			{
				mSequentialTimer += dt;
				if (mSequentialTimer >= SequentialInterval)
				{
					mSequentialCooling = false;
				}
			}
			else
			{
				if (mCurEmitterInSeq != null)
				{
					mCurEmitterInSeq.SetOrientation(mCurEmitterInSeq.mParentEmitter.mExternalOriY);
					mCurEmitterInSeq.OnGameUpdate(dt);
				}
			}
		}
		else
		{
			for (int i = 0; i < mSubEmiters.Count; i++)
			{
				mSubEmiters[i].OnGameUpdate(dt);
			}
		}
		
		if (mEnable && mCurAction != null)
		{
			mCurAction(dt);
		}
	}
	
	/// <summary>
	/// Moves a sequential group to the child after be, wrapping from the last to the first. It
	/// starts the pause and re-initializes that child so it leaves Dummy. The call is ignored when
	/// be is not a sub-emitter or SequentialInterval is 0 or less.
	/// </summary>
	public virtual void OnSubEmitterCooldown(Emitter be)
	{
		if (SequentialInterval > 0)
		{
			for (int i = 0; i < mSubEmiters.Count; i++)
			{
				if (be == mSubEmiters[i])
				{
					mCurEmitterInSeq = (i < mSubEmiters.Count - 1) ? mSubEmiters[i + 1] : mSubEmiters[0];
					mSequentialCooling = true;
					mSequentialTimer = 0;
					
					mCurEmitterInSeq.Initialize();
					break;
				}
			}
		}
	}
	
	/// <summary>
	/// Collects Emitter components on direct children only, and only while the list is empty. Each
	/// child gets this Owner and this emitter as its parent, which SequentialGroup and OnGameUpdate
	/// rely on.
	/// </summary>
	public virtual void LoadSubEmiter()
	{
		if (mSubEmiters.Count == 0)
		{
			foreach (Transform child in transform)
			{
				Emitter e = child.GetComponent<Emitter>();
				if (e != null)
				{
					mSubEmiters.Add(e);
					e.SetOwner(Owner);
					e.mParentEmitter = this;
				}
			}
		}
	}
	
	/// <summary>
	/// Disables the subtree recursively and clears the list and step, so OnGameUpdate does nothing
	/// until Initialize reloads children. The GameObject is destroyed only when Destroy and
	/// AutoDestructWhenDetach are both true and it has no parent transform.
	/// </summary>
	public virtual void DisableEmitter(bool Destroy = true)
	{
		mSequentialTimer = 0;
		mSequentialCooling = false;
		for (int i = 0; i < mSubEmiters.Count; i++)
		{
			mSubEmiters[i].DisableEmitter(true);
		}
		mSubEmiters.Clear();
		mCurEmitterInSeq = null;
		mCurAction = null;
		mEnable = false;
		
		if (Destroy && AutoDestructWhenDetach && transform.parent == null)
		{
			GameObject.Destroy(gameObject);
		}
	}
	
	/// <summary>
	/// Reaches one level deep only, setting this emitter and its direct children.
	/// </summary>
	public virtual void SetOrientation(float eulerY)
	{
		mExternalOriY = eulerY;		
		for (int i = 0; i < mSubEmiters.Count; i++)
		{
			mSubEmiters[i].mExternalOriY = eulerY;		
		}
	}
	
	/// <summary>
	/// Points at the owner's target using the yaw of the direction from this emitter to the target,
	/// with Game.Up as up. Does nothing without an owner or a target.
	/// </summary>
	public virtual void SyncOriByOwnerTarget()
	{
		if (Owner != null &&
		    Owner.ActorTarget != null)
		{
			Vector3 dirToTarget = Owner.ActorTarget.transform.position - transform.position;
			Quaternion look = Quaternion.LookRotation(dirToTarget.normalized, Game.Up);
			SetOrientation(look.eulerAngles.y);
		}
	}
	
	public virtual SpecialEffect CreateAlertEffect() 
	{
		// An empty name returns null. Null also comes back when no preloaded object is fetched or
		// it lacks a SpecialEffect.
		if (AlertEffect == string.Empty) return null;
		
		SpecialEffect effect = null;
		GameObject effectObj = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(AlertEffect, AssetsManager.ResType.Effect, true);
		if (effectObj != null)
		{
			effectObj.SetActive(true);
			effectObj.transform.position = transform.position;
			effectObj.transform.rotation = transform.rotation;
			effect = effectObj.GetComponent<SpecialEffect>();
			if (effect != null)
			{
				effect.PrefabName = AlertEffect;
				effect.Initialize();
				effect.SetTarget(gameObject);
			}
		}
		return effect;
	}
}
