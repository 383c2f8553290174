using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Runs one ActorBehavior at a time. A switch ends the current behaviour and starts the next;
/// an update returning another id switches to it, and an id with no behaviour (such as
/// AircraftBehaviorCatalog.Null) goes back to the first behaviour added.
/// </summary>
public class ActorBehaviorFSM
{
    private Actor mActor;
    private Dictionary<int, ActorBehavior> mBehaviors = new Dictionary<int, ActorBehavior>();
    private ActorBehavior mDefault;
    private ActorBehavior mCurrent;
    private int mPending = -1;

    public ActorBehaviorFSM(Actor actor)
    {
        mActor = actor;
    }

    public int CurrentBehavior
    {
        get { return mCurrent != null ? mCurrent.Behavior : -1; }
    }

    public ActorBehavior CurrentBehaviorInst
    {
        get { return mCurrent; }
    }

    public void InitialAddBehavior(ActorBehavior behavior)
    {
        mBehaviors[behavior.Behavior] = behavior;
        if (mDefault == null)
        {
            mDefault = behavior;
        }
    }

    /// <summary>
    /// Ends the current behaviour and starts the given one, even when it is the same one.
    /// </summary>
    public void Start(int behavior)
    {
        ActorBehavior next;
        if (!mBehaviors.TryGetValue(behavior, out next))
        {
            KXDebug.LogError(mActor.name + " has no behavior " + behavior);
            return;
        }
        mPending = -1;
        ActorBehavior last = mCurrent;
        if (last != null)
        {
            last.End(mActor, next);
        }
        mCurrent = next;
        next.Start(mActor, last);
    }

    public void Switch2(int behavior)
    {
        Switch2(behavior, true);
    }

    /// <summary>
    /// Switches now, or, when immediately is false, at the start of the next UpdateBehaviors (and
    /// then only if it is not already the current behaviour).
    /// </summary>
    public void Switch2(int behavior, bool immediately)
    {
        if (immediately)
        {
            Start(behavior);
        }
        else
        {
            mPending = behavior;
        }
    }

    public void UpdateBehaviors()
    {
        if (mPending >= 0)
        {
            int pending = mPending;
            mPending = -1;
            if (pending != CurrentBehavior)
            {
                Start(pending);
            }
        }
        ActorBehavior cur = mCurrent;
        if (cur == null)
        {
            return;
        }
        int next = cur.Update(mActor);
        // A behaviour that switched the FSM itself during its update keeps that switch.
        if (mCurrent != cur || next == cur.Behavior)
        {
            return;
        }
        Start(mBehaviors.ContainsKey(next) ? next : mDefault.Behavior);
    }
}
