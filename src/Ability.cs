using System;

/// <summary>
/// A castable ability: Cast starts the channel (SpellChannel, then ApplyChannel each frame for
/// CastingTime), SpellCast fires it and starts the cooldown, SpellEffect shows it, and the
/// ability's own mCurAction runs until SpellFinish or Stop.
/// </summary>
public class Ability : BasicAbility
{
    protected Action<float> mCurAction;
    protected float mTimer;

    private int mLevel = 1;
    private int mMaxLevel = 1;
    private float mForce;
    private float mCooldown;
    private float mCooldownTimer;

    public float CastingTime;
    public float Duration = 3.0f;

    public event Action OnSpellStop;

    public Ability(Actor owner) : base(owner)
    {
    }

    /// <summary>
    /// The button showing this ability's cooldown, if any.
    /// </summary>
    public AbilitySlot Slot { get; set; }

    public int Level { get { return mLevel; } }

    /// <summary>
    /// The ability runs at its highest level: setting the maximum sets the level too.
    /// </summary>
    public void SetMaxLevel(int maxLevel)
    {
        mMaxLevel = maxLevel < 1 ? 1 : maxLevel;
        mLevel = mMaxLevel;
    }

    public float Force { get { return mForce; } }

    public virtual void SetForce(float force)
    {
        mForce = force;
    }

    public bool IsCD()
    {
        return mCooldownTimer > 0;
    }

    /// <summary>
    /// Puts the ability on a cooldown of time seconds now; later casts use the same cooldown.
    /// </summary>
    public void SetCooldown(float time)
    {
        mCooldown = time;
        mCooldownTimer = time;
        if (Slot != null)
        {
            Slot.SetCooldown(time);
            Slot.spellCast = time > 0;
            Slot.Shade.fillAmount = time > 0 ? 1 : 0;
        }
    }

    public virtual void ReplaceOwner(Actor owner)
    {
        mOwner.RemoveAbility(this);
        mOwner = owner;
        owner.AddAbility(this);
    }

    public void Cast()
    {
        SpellChannel();
    }

    protected virtual void SpellChannel()
    {
        mTimer = 0;
        mCurAction = ApplyChannel;
    }

    protected virtual void ApplyChannel(float dt)
    {
        mTimer += dt;
        if (mTimer >= CastingTime)
        {
            SpellCast();
        }
    }

    /// <summary>
    /// Subclasses call this first and then set their own mCurAction.
    /// </summary>
    protected virtual void SpellCast()
    {
        mCurAction = null;
        if (mCooldown > 0)
        {
            SetCooldown(mCooldown);
        }
        SpellEffect();
    }

    protected virtual void SpellEffect()
    {
    }

    protected void SpellFinish()
    {
        Stop();
    }

    public virtual void Stop()
    {
        mCurAction = null;
        if (OnSpellStop != null)
        {
            OnSpellStop();
        }
    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        if (mCooldownTimer > 0)
        {
            mCooldownTimer -= dt;
            if (Slot != null)
            {
                Slot.Shade.fillAmount = mCooldownTimer > 0 ? mCooldownTimer / mCooldown : 0;
                if (mCooldownTimer <= 0)
                {
                    Slot.spellCast = false;
                }
            }
        }
        if (mCurAction != null)
        {
            mCurAction(dt);
        }
    }
}
