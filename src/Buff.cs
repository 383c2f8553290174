/*
 * Models an effect that an owner actor places on a target actor. AttachTarget registers the buff
 * with the target unless the target already holds it. OnGameUpdate counts time and calls Remove
 * once the duration passes or the owner dies, and TargetDie also calls Remove. Remove unregisters
 * the buff from the target and returns whether the target dropped it.
 */
using UnityEngine;

/*
 * 到时间然后删掉
 * -----------------
 * 死亡的时候收到消息，然后删掉
 */

public class Buff
{

    Actor mOwner;
    Actor mTarget;
    BuffSlot mBuffSlot;
    FloatingText mFloatingText;
    float mTime;

    /// <summary>
    /// A value of -1 means no time limit: OnGameUpdate then never advances mTime and never removes
    /// the buff by itself.
    /// </summary>
    float mDuration = -1f;
    int mLevel = 1;
    int mMaxLevel = 1;
    public Buff(Actor owner)
    {
        mOwner = owner;
        CreateFloatingLabel(mOwner, Color.yellow);
    }
    public string name { get; set; }
    public Actor Owner
    {
        get { return mOwner; }
    }
    public Actor Target
    {
        get { return mTarget; }
    }

    public BuffSlot Slot
    {
        get { return mBuffSlot; }
    }
    public int Level
    {
        get { return mLevel; }
    }

    public int MaxLevel
    {
        get { return mMaxLevel; }
    }

    public float Duration
    {
        get { return mDuration; }
    }
    public void SetDuration(float time)
    {
        mDuration = time;
    }
    public void SetLevel(int level)
    {
        // Level is kept within 1..MaxLevel, so set MaxLevel first: with MaxLevel still 1,
        // SetLevel(3) stores 1.
        mLevel = Mathf.Clamp(level, 1, mMaxLevel);
    }
    public void SetMaxLevel(int maxLevel)
    {
        // This only raises values below 1 to 1: 0 becomes 1 and 5 stays 5.
        mMaxLevel = Mathf.Clamp(maxLevel, 1, maxLevel);
    }
    public bool isAttach()
    {
        return true;
    }
    public virtual void AttachTarget(Actor target)
    {
        // The timer and target are reset before the duplicate check, so even a rejected attach
        // leaves Target pointing at the new actor.
        mTime = 0;
        mTarget = target;
        //相同的Buff只能用一次
        if (mTarget.ContainsBuff(this))
        {
            return;
        }
        mTarget.AddBuff(this);
        CreateEffect(mTarget);
        CreateFloatingLabel(mTarget, Color.white);
    }

    public virtual void Initializing()
    {
    }

    /// <summary>
    /// 设置卡槽
    /// </summary>
    /// <param name="buffSlot">Buff slot.</param>
    public void AdapterSlot(BuffSlot buffSlot)
    {
        mBuffSlot = buffSlot;
    }
    public void OnGameUpdate(float dt)
    {
        if (mDuration != -1)
        {
            mTime += dt;
            // With duration 2 and dt 0.5, the fourth update reaches 2 and removes the buff. An
            // owner death removes it sooner, but only for timed buffs.
            if (mTime >= mDuration || Owner.IsDead)
            {
                Remove();
            }
        }
    }

    public virtual void TargetDie()
    {
        Remove();
    }

    private void CreateEffect(Actor target)
    {
    }

    private void CreateFloatingLabel(Actor target, Color color)
    {
    }

    public virtual bool Remove()
    {
        mTime = 0;
        if (mFloatingText != null)
        {
            AssetsManager.Singleton.DestroyGameObject(mFloatingText.gameObject, AssetsManager.ResType.UIObject, "FloatingText", 0, 0);
        }
        // Returns false when the buff was never attached; otherwise it returns whatever the
        // target's RemoveBuff reports.
        if (mTarget == null) return false;
        return mTarget.RemoveBuff(this);
    }
}
