/*
 * Registers four built-in aircraft behaviors (Move, Idle, Attack and MoveAndAttack) with an
 * actor's FSM as enter, update and leave callbacks. Each update returns the id of the behavior to
 * run next: its own id to stay, or Null for Idle, Attack and MoveAndAttack once the behavior timer
 * reaches PathBehaviorTimedout, while Move never times out. Attack and MoveAndAttack turn every
 * emitter toward the scene's hero and order attacks on a timer, and every update keeps the lifebar
 * under the aircraft on screen. A static dictionary keeps one DisturbMovement per actor from
 * AttackEnter until AttackLeave releases it.
 */
using System.Collections.Generic;
using UnityEngine;

public class BasicAircraftBehaviors :ActorBehaivorProvider
{
    public override bool InitializeFSM(ActorBehaviorFSM fsm)
    {
        // Each behavior pairs a catalog id with its callbacks; the update callbacks return these
        // same ids to choose the next behavior.
        fsm.InitialAddBehavior(new ActorBehavior((int)AircraftBehaviorCatalog.Move, MoveEnter, MoveUpdate, MoveLeave, null, "Move"));
        fsm.InitialAddBehavior(new ActorBehavior((int)AircraftBehaviorCatalog.Idle, IdleEnter, IdleUpdate, IdleLeave, null, "Idle"));
        fsm.InitialAddBehavior(new ActorBehavior((int)AircraftBehaviorCatalog.Attack, AttackEnter, AttackUpdate, AttackLeave, null, "Attack"));
        fsm.InitialAddBehavior(new ActorBehavior((int)AircraftBehaviorCatalog.MoveAndAttack, MoveNAttackEnter, MoveNAttackUpdate, MoveNAttackLeave, null, "MoveNAttack"));
        return true;
    }

    public override void Reset()
    {
    }

    #region 内建状态实现
    public static void MoveEnter(Actor ac, ActorBehavior last)
    {
        ac.ActorAnimator_.SwitchAnimation(AnimatorLibrary.ANINUM_MOVE);
    }
    /// <summary>
    /// The path only moves by the actor's own time scale times the scene delta, and without a path
    /// the lifebar is not updated either.
    /// </summary>
    public static int MoveUpdate(Actor ac)
    {
        Aircraft aft = ac as Aircraft;
        ActorPathMotor path = ac.Locomotion;
        if (path != null)
        {
            path.OnGameUpdate(ac.SelfTimeScale * GameScene.Singleton.TimeDelta);
            aft.UpdateLifeValue(delegate(Lifebar lifeValue)
            {
                if (lifeValue != null)
                {
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(aft.transform.position);
                    // The lifebar goes 26 screen pixels below the aircraft, converted into the
                    // NGUI camera's world space.
                    Vector3 fixpos = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y - 26, 0));
                    lifeValue.transform.position = fixpos;
                }
            });
        }
        return (int)AircraftBehaviorCatalog.Move;
    }
    public static void MoveLeave(Actor ac, ActorBehavior next)
    {
    }

    public static void IdleEnter(Actor ac, ActorBehavior last)
    {
        ac.ActorAnimator_.SwitchAnimation(AnimatorLibrary.ANINUM_IDLE);
    }
    public static int IdleUpdate(Actor ac)
    {
        Aircraft airc = ac as Aircraft;
        airc.UpdateLifeValue(delegate(Lifebar lifeValue)
        {
            if (lifeValue != null)
            {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(airc.transform.position);
                Vector3 fixpos = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y - 26, 0));
                lifeValue.transform.position = fixpos;
            }
        });

        //当Path总时间到达时不再进行状态转换
        if (ac.BehaviorFSM.CurrentBehaviorInst.Timer_ >= airc.PathBehaviorTimedout)
        {
            return (int)AircraftBehaviorCatalog.Null;
        }
        else
        {
            return (int)AircraftBehaviorCatalog.Idle;
        }
    }
    public static void IdleLeave(Actor ac, ActorBehavior next)
    {

    }

    public static void AttackEnter(Actor ac, ActorBehavior last)
    {
        ac.ActorAnimator_.SwitchAnimation(AnimatorLibrary.ANINUM_ATTACK);

        Aircraft airc = ac as Aircraft;
        // A disturbance runs only for a positive DisturbMovementVal; it starts from the current
        // position and lasts PathBehaviorTimedout.
        if (airc.DisturbMovementVal > 0)
        {
            DisturbMovement dm = GetBindedDisturbMov(ac);
            dm.Start(airc.Locomotion, airc.DisturbMovementVal, airc.PathBehaviorTimedout, airc.transform.position, 0);
        }
    }
    /// <summary>
    /// Static, so a single timer is shared by every aircraft in Attack or MoveAndAttack; two
    /// aircraft each updated with 0.016 add 0.032 per frame.
    /// </summary>
    static float mOrderTimeDt = 0;
    public static int AttackUpdate(Actor ac)
    {
        float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
        Aircraft aft = ac as Aircraft;
        if (aft.DisturbMovementVal > 0)
        {
            DisturbMovement dm = GetBindedDisturbMov(ac);
            dm.UpdateMovement(dt);
        }
        aft.IteraterAllEmiters(delegate(Emitter be)
        {
			SuperMan sm = GameScene.Singleton.mSuperMan;
			float angle;
			if (sm != null)
			{
				// Yaw of the direction from the aircraft to the hero about Game.Up; with no hero
				// the emitters face yaw 0.
				angle = Quaternion.LookRotation((GameScene.Singleton.mSuperMan.transform.position - aft.transform.position).normalized, Game.Up).eulerAngles.y;
			}
			else
			{
				angle = 0;
			}
			be.SetOrientation(angle);
			
			be.OnGameUpdate(dt);

        });
        aft.UpdateLifeValue(delegate(Lifebar lifeValue)
        {
            if (lifeValue != null)
            {
                Vector3 screenPos = Camera.main.WorldToScreenPoint(aft.transform.position);
                Vector3 fixpos = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y - 26, 0));
                lifeValue.transform.position = fixpos;
            }
        });

        mOrderTimeDt += dt;
        // An OrderTime of zero or less turns ordering off; with 3, OrderAttack fires once the
        // shared timer passes 3 seconds, and the timer then restarts at zero.
        if (mOrderTimeDt > aft.OrderTime() && aft.OrderTime() > 0)
        {
            aft.OrderAttack();
            mOrderTimeDt = 0;
        }

        //当Path总时间到达时不再进行状态转换
        if (ac.BehaviorFSM.CurrentBehaviorInst.Timer_ >= aft.PathBehaviorTimedout)
        {
            return (int)AircraftBehaviorCatalog.Null;
        }
        else
        {
            return (int)AircraftBehaviorCatalog.Attack;
        }
    }

    public static float AngleBetweenVector3(Vector3 a, Vector3 b)
    {
        // Yaw in degrees from a to b, measured from +z toward +x in the range -180 to 180; a at
        // the origin and b at (1,0,1) give 45.
        return Mathf.Atan2(b.x - a.x, b.z - a.z) * 180 / Mathf.PI;
    }
    public static void AttackLeave(Actor ac, ActorBehavior next)
    {
        // Releases the actor's disturbance entry; if none was bound, nothing is removed.
        ReleaseBindedDisturbMov(ac);
    }

    public static void MoveNAttackEnter(Actor ac, ActorBehavior last)
    {
        ac.ActorAnimator_.SwitchAnimation(AnimatorLibrary.ANINUM_MOVENATTACK);
    }
    public static int MoveNAttackUpdate(Actor ac)
    {
        Aircraft aft = ac as Aircraft;
        // Without a path, this behavior neither moves, shoots nor updates the lifebar, but the
        // timeout is still checked.
        ActorPathMotor path = ac.Locomotion;
        if (path != null)
        {
            float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
            path.OnGameUpdate(dt);

            aft.IteraterAllEmiters(delegate(Emitter be)
            {
                SuperMan sm = GameScene.Singleton.mSuperMan;
			    float angle;
			    if (sm != null)
			    {
				    angle = Quaternion.LookRotation((GameScene.Singleton.mSuperMan.transform.position - aft.transform.position).normalized, Game.Up).eulerAngles.y;
			    }
			    else
			    {
				    angle = 0;
			    }
			    be.SetOrientation(angle);
			    be.OnGameUpdate(dt); 

            });
            aft.UpdateLifeValue(delegate(Lifebar lifeValue)
            {
                if (lifeValue != null)
                {
                    Vector3 screenPos = Camera.main.WorldToScreenPoint(aft.transform.position);
                    Vector3 fixpos = Game.NGUICamera.ScreenToWorldPoint(new Vector3(screenPos.x, screenPos.y - 26, 0));
                    lifeValue.transform.position = fixpos;
                }
            });

            mOrderTimeDt += dt;
            if (mOrderTimeDt > aft.OrderTime() && aft.OrderTime() > 0)
            {
                aft.OrderAttack();
                mOrderTimeDt = 0;
            }

        }
        //当Path总时间到达时不再进行状态转换
        if (ac.BehaviorFSM.CurrentBehaviorInst.Timer_ >= aft.PathBehaviorTimedout)
        {
            return (int)AircraftBehaviorCatalog.Null;
        }
        else
        {
            return (int)AircraftBehaviorCatalog.MoveAndAttack;
        }
    }
    public static void MoveNAttackLeave(Actor ac, ActorBehavior next)
    {
    }
    #endregion

    #region DisturbMovement
    /// <summary>
    /// One DisturbMovement per actor, keyed by the actor itself.
    /// </summary>
    static Dictionary<Actor, DisturbMovement> msDisturbMovements = new Dictionary<Actor, DisturbMovement>();
    /// <summary>
    /// Creates and stores an entry on first request and returns the same one afterward; a null
    /// actor gets null and nothing is stored.
    /// </summary>
    public static DisturbMovement GetBindedDisturbMov(Actor ac)
    {
        if (ac != null)
        {
            DisturbMovement result = null;
            if (msDisturbMovements.TryGetValue(ac, out result))
            {
                return result;
            }
            result = new DisturbMovement();
            msDisturbMovements.Add(ac, result);
            return result;
        }
        return null;
    }
    public static void ReleaseBindedDisturbMov(Actor ac)
    {
        msDisturbMovements.Remove(ac);
    }
    #endregion

}
