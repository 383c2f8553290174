using System.Collections.Generic;

/// <summary>
/// Something an actor can do. Creating one registers it on its owner (one per type), and the
/// owner updates it every frame.
/// </summary>
public class BasicAbility
{
    protected Actor mOwner;
    protected List<Buff> mBuffEffects = new List<Buff>();

    public BasicAbility(Actor owner)
    {
        mOwner = owner;
        owner.AddAbility(this);
    }

    public Actor Owner { get { return mOwner; } }

    public virtual void OnGameUpdate(float dt)
    {
    }

    /// <summary>
    /// A buff this ability hands out (halos attach them to the actors around).
    /// </summary>
    public void AddBuffEffect(Buff buff)
    {
        mBuffEffects.Add(buff);
    }
}
