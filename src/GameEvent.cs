/*
 * Defines the event payload classes. Each subclass holds the objects involved as public fields and
 * returns its EventType value from GetEventType as the integer key. Senders fill the fields after
 * construction. Nothing is validated, so an unset Actor, Projectile, SuperMan or Item field stays
 * null.
 */
using UnityEngine;

/// <summary>
/// Base of every game event: the type number is what handlers register under
/// (Game.RegisterEventHandler) and what EventType names.
/// </summary>
public abstract class GameEvent
{
    /// <summary>
    /// The values are explicit and non-contiguous: there is no 12 and nothing below 3. Existing
    /// numbers must stay unchanged for handlers keyed by them, and a new event needs a number not
    /// yet used.
    /// </summary>
    public enum EventType
    {
        SwitchScene = 3,
        ActorCollideWithActor = 4,
        ActorCollideWithProj = 5,
        SuperManCollideWithItem = 6,
        ActorSpawn = 7,
        ActorDie = 8,
        DoubleClick = 9,
        AllWavesSpawned = 10,
        Restart = 11,
        WaveSpawn = 13,
        TUTORIAL_REQUEST = 14,
        AllWavesDie = 15,
        ProjCollideWithProj = 16
    }

    /// <summary>
    /// Each subclass casts its own enum member. If two classes returned the same member, handlers
    /// could not tell them apart by this value.
    /// </summary>
    public abstract int GetEventType();
}

public class SwitchSceneEvent : GameEvent
{
    public override int GetEventType()
    {
        return (int)EventType.SwitchScene;
    }
}

public class ActorCollideWithActor : GameEvent
{
    public Actor mActor;
    public Actor mOther;
    public override int GetEventType()
    {
        return (int)EventType.ActorCollideWithActor;
    }
}

public class ActorCollideWithProj : GameEvent
{
    public Actor mActor;
    public Projectile mProj;
    public override int GetEventType()
    {
        return (int)EventType.ActorCollideWithProj;
    }

}

public class ProjCollideWithProj : GameEvent
{
    public Projectile mProj;
    public Projectile mOtherProj;
    public override int GetEventType()
    {
        return (int)EventType.ProjCollideWithProj;
    }
}

public class SuperManCollideWithItem : GameEvent
{
    public SuperMan mSuperMan;
    public Item mItem;
    public override int GetEventType()
    {
        return (int)EventType.SuperManCollideWithItem;
    }
}

public class WaveSpawnEvent : GameEvent
{
    /// <summary>
    /// Defaults to 0 when the sender leaves it unset.
    /// </summary>
    public int mWaveIndex = 0;
    public override int GetEventType()
    {
        return (int)EventType.WaveSpawn;
    }
}

public class ActorSpawnEvent : GameEvent
{
    public Actor mActor;
    public override int GetEventType()
    {
        return (int)EventType.ActorSpawn;
    }
}

public class ActorDieEvent : GameEvent
{
    public Actor mActor;
    /// <summary>
    /// Defaults to false. The event only carries the flag and acts on nothing itself.
    /// </summary>
    public bool Destroy = false;
    public override int GetEventType()
    {
        return (int)EventType.ActorDie;
    }
}

public class DoubleClickEvent : GameEvent
{
    public override int GetEventType()
    {
        return (int)EventType.DoubleClick;
    }
}

public class AllWavesSpawnedEvent : GameEvent
{
    public override int GetEventType()
    {
        return (int)EventType.AllWavesSpawned;
    }
}

public class AllWavesDieEvent : GameEvent
{
    public override int GetEventType()
    {
        return (int)EventType.AllWavesDie;
    }
}

public class RestartEvent : GameEvent
{
    /// <summary>
    /// Defaults to 0. Its meaning is whatever sender and handler agree on.
    /// </summary>
    public int actionType = 0;
    public override int GetEventType()
    {
        return (int)EventType.Restart;
    }
}

public class NotifyTutorialEvent : GameEvent
{
    /// <summary>
    /// Both flags default to false when not set by the sender.
    /// </summary>
    public bool mEnterOrLeave = false;
    public bool mRestoreInput = false;
    public override int GetEventType()
    {
        return (int)EventType.TUTORIAL_REQUEST;
    }
}
