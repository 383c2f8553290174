/*
 * Holds one behavior of an actor as a type id, a name and four optional callbacks for start,
 * per-frame update, end and animation events. Start runs the start callback and then zeroes a
 * timer, Update advances that timer and returns the id chosen by the update callback, and End runs
 * the end callback with the behavior that follows. Update and OnAnimEvent return the behavior's
 * own id when no callback is set, which means the current behavior stays. The timer only grows
 * while an update callback exists.
 */
using UnityEngine;

public class ActorBehavior
{
    public const int OverrideBehaviorType = 1000000;


    //  Rule的动作:startDel, updateDel, endDel, animEventDel
    public delegate void StartDel(Actor p, ActorBehavior last);
    public delegate int UpdateDel(Actor p);
    public delegate void EndDel(Actor p, ActorBehavior next);
    public delegate int AnimEventDel(Actor p, string animName, int param);


    public ActorBehavior(int behv, StartDel startDel, UpdateDel updateDel, EndDel endDel, AnimEventDel animDel, string name)
    {
        mBehaviorType = behv;
        mBehaviorStartDel = startDel;
        mBehaviorUpdateDel = updateDel;
        mBehaviorEndDel = endDel;
        mAnimEventDel = animDel;
        mName = name;
    }

    private int mBehaviorType;
    private StartDel mBehaviorStartDel;
    private UpdateDel mBehaviorUpdateDel;
    private EndDel mBehaviorEndDel;
    private AnimEventDel mAnimEventDel;
    private string mName;
    private float mTimer;





    public int Behavior
    {
        get { return mBehaviorType; }
    }

    public string Name
    {
        get { return mName; }
    }



    // 启动这个behavior
    public void Start(Actor p, ActorBehavior lastBehv)
    {
        if (mBehaviorStartDel != null)
            mBehaviorStartDel(p, lastBehv);

        // The timer is zeroed after the start callback, so that callback still sees the previous
        // run's Timer_ value.
        mTimer = 0.0f;
    } // func Start()



    // 执行behavior
    // 返回下一个动作. 不换动作返回native.
    public int Update(Actor p)
    {
        if (mBehaviorUpdateDel != null)
        {
            // Time is added before the callback runs, so the callback sees elapsed time including
            // this frame; three frames of 0.02 give 0.06 on the third call.
            mTimer += GameScene.Singleton.TimeDelta;
            return mBehaviorUpdateDel(p);
        }

        // With no update callback the timer is not advanced and the behavior keeps itself.
        return Behavior;
    } // func Update()



    // 终止这个behavior
    public void End(Actor p, ActorBehavior nextBehv)
    {
        if (mBehaviorEndDel != null)
            mBehaviorEndDel(p, nextBehv);
    } // func End()



    // 帧触发
    // 返回下一个动作. 不换动作返回native.
    public int OnAnimEvent(Actor p, string animName, int param)
    {
        if (mAnimEventDel != null)
            return mAnimEventDel(p, animName, param);

        // Without an event callback the current behavior id is returned, so the event causes no
        // change.
        return Behavior;
    } // func OnAnimEvent





    public float Timer_
    {
        get { return mTimer; }
    }
} // class ActorBehavior
