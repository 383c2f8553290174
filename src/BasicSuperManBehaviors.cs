/*
 * Drives a SuperMan actor through a state machine whose states are integer ids, each registered
 * with enter, update and leave callbacks, and every update callback returns the id of the state to
 * run next. The intro runs SPAWN, then TRANS_FORM, then SPAWN again, which this time glides the
 * actor to the stay point while zooming the camera out, and then hands over to IDLE. MOVE,
 * MOVE_ATTACK and RAGE_MOVE_ATTACK steer the actor through UpdateDragging. The attack states tick
 * the emitters and escalate to a timed rage once attackState reaches attack4. All working values
 * are static fields, so every actor using these behaviors shares them.
 */
using UnityEngine;

public class BasicSuperManBehaviors : ActorBehaivorProvider
{
	#region
	/// <summary>
	/// State ids passed to the FSM and returned by the update callbacks; InitializeFSM registers
	/// each id once.
	/// </summary>
	public const int IDLE           = 0;
	public const int SPAWN          = 1;
	public const int TRANS_FORM     = 2;
	public const int DIE            = 3;
    public const int MOVE           = 4;
    public const int ATTACK         = 5;    
    public const int MOVE_ATTACK    = 6;
    public const int RAGE_ATTACK    = 7;
    public const int RAGE_MOVE_ATTACK = 8;

    /// <summary>
    /// Seconds a held pointer must be tracked before dragging moves the actor after input is
    /// re-enabled or restored; a fresh press shortens this to about 0.04.
    /// </summary>
    private const float DraggingDelay = 0.4f;
	#endregion
	#region
	/// <summary>
	/// Last world point hit under the pointer. Each drag step moves the actor by the difference
	/// between the new hit and this point, then replaces it.
	/// </summary>
	private static Vector3 msLastDraggingPos = 						Vector3.zero;
	private static float   msDraggingDelay = 						DraggingDelay;
	/// <summary>
	/// True once the outward spawn run has finished, so the second pass through SPAWN glides back
	/// to the stay point instead of running forward again.
	/// </summary>
	private static bool SMback =false;
	/// <summary>
	/// Camera size the return glide zooms out to, chosen in SpawnEnter.
	/// </summary>
	private static float orthographicSize;
	/// <summary>
	/// Remaining rage time, shared by both rage states.
	/// </summary>
	private static float mRageDT;
	/// <summary>
	/// mTransFormDT counts the time spent in TRANS_FORM; mTransFormTime is the length it must
	/// exceed.
	/// </summary>
	private static float mTransFormDT;
	private static float mTransFormTime;
	#endregion
	#region
	/// <summary>
	/// RAGE_ATTACK and RAGE_MOVE_ATTACK share RageEnter and RageLeave and differ only in their
	/// update. Clearing SMback makes a fresh FSM start the spawn with the forward run.
	/// </summary>
	public override bool InitializeFSM(ActorBehaviorFSM fsm)
	{
		fsm.InitialAddBehavior(new ActorBehavior(SPAWN, SpawnEnter, SpawnUpdate, SpawnLeave, null, "Spawn"));
		fsm.InitialAddBehavior(new ActorBehavior(IDLE, IdleEnter, IdleUpdate, IdleLeave, null, "Idle"));
        fsm.InitialAddBehavior(new ActorBehavior(MOVE, MoveEnter, MoveUpdate, MoveLeave, null, "Move"));
        fsm.InitialAddBehavior(new ActorBehavior(ATTACK, AttackEnter, AttackUpdate, AttackLeave, null, "Attack"));
        fsm.InitialAddBehavior(new ActorBehavior(MOVE_ATTACK, MoveNAttackEnter, MoveNAttackUpdate, MoveNAttackLeave, null, "MoveNAttack"));
        fsm.InitialAddBehavior(new ActorBehavior(RAGE_ATTACK, RageEnter, RageAttackUpdate, RageLeave, null, "RAGE_ATTACK"));
        fsm.InitialAddBehavior(new ActorBehavior(RAGE_MOVE_ATTACK, RageEnter, RageMoveAttaackUpdate, RageLeave, null, "RAGE_MOVE_ATTACK"));
		fsm.InitialAddBehavior(new ActorBehavior(TRANS_FORM, TransFormEnter, TransFormUpdate, TransFormLeave, null, "Transform"));
		fsm.InitialAddBehavior(new ActorBehavior(DIE, DieEnter, DieUpdate, DieLeave, null, "DIE"));

        SMback = false;
		
		return true;
	}
	
	public override void Reset()
	{
	}

	#endregion
	
	#region IDLE
	
	/// <summary>
	/// IDLE and MOVE switch the emitter objects off on entry and back on when leaving, so the
	/// emitters are active only outside these two states.
	/// </summary>
	public static void IdleEnter(Actor ac, ActorBehavior last)
	{	
		SuperMan sm = ac as SuperMan;
		sm.IteraterEmiters((be)=>
		{	
			be.gameObject.SetActive(false);
		});
	}
	
	public static int IdleUpdate(Actor ac)
	{
		return IDLE;
	}
	
	public static void IdleLeave(Actor ac, ActorBehavior next)
	{
		SuperMan sm = ac as SuperMan;
		sm.IteraterEmiters((be)=>
		{	
			be.gameObject.SetActive(true);
		});
	}
	
	#endregion

	public static void SpawnEnter(Actor ac, ActorBehavior last)
	{
		// Starts zoomed in at 5; the return glide in SpawnUpdate zooms to the target for the
		// current mode.
		Camera.main.orthographicSize=5;
		if (Game._GameMode == Game.GameMode.Endless) {
			orthographicSize = 10f;
		}
		else {
			orthographicSize = 9.5f;
		}
	}
	
	public static int SpawnUpdate(Actor ac)
	{
		SuperMan sm = ac as SuperMan;
		// Frame time scaled by the actor's own time scale, the same dt every update here uses.
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		Vector3 StayPiont=GameScene.Singleton.SuperStayPoint;
		if (SMback) {	
			float distance=Vector3.Distance(sm.transform.position,StayPiont);
			// The intro ends in IDLE only when the actor is within 0.15 of the stay point and the
			// zoom is within 0.01 of its target.
			if(distance<=0.15f && Camera.main.orthographicSize>=orthographicSize-0.01f){
				SMback=false;
				return IDLE;

			}
			else if(distance>0.15f)
			{
				Vector3 normalizedVector3=(StayPiont-sm.transform.position).normalized;
				// Speed equals the remaining distance, so each frame covers dt of the gap: 2 units
				// away with dt 0.02 moves 0.04, an easing approach.
				float speed = distance / 1.0f;
				sm.transform.position +=normalizedVector3*speed* dt;
			}
			if(Camera.main.orthographicSize<orthographicSize)
			{
				float currentZoom=Camera.main.orthographicSize;
				// The Lerp factor grows with the current size: at size 5 with dt 0.02 the factor
				// is 0.025, so with a target of 10 the next frame's size is 5.125. Lerp never
				// passes the target, hence the 0.01 tolerance above.
				float zoomRate = currentZoom / 4f;
				Camera.main.orthographicSize = Mathf.Lerp(currentZoom, orthographicSize, zoomRate * dt);
			}
		}
		else if(sm.transform.position.z <= (StayPiont*0.1f).z)
		{
			// Outward run: moves forward at 10 units per second until z passes one tenth of the
			// stay point's z.
			sm.transform.position+=Vector3.forward*10.0f*dt;
		}
		else
		{
			// Outward run done; the next SPAWN pass, after TRANS_FORM, takes the return branch.
			SMback=true;
			return TRANS_FORM;
		}
		
		return SPAWN;
	}
	
	public static void SpawnLeave(Actor ac, ActorBehavior next)
	{
		
	}

#region

    /// <summary>
    /// Resets the drag delay. If the pointer is already held, it also re-anchors msLastDraggingPos
    /// at the current hit, so the first drag step does not jump by the distance the pointer moved
    /// meanwhile.
    /// </summary>
    public static void RestoreGlobalBehaviorParams(bool restoreInput)
    {        
        if (restoreInput)
        {
            msDraggingDelay = DraggingDelay;

            if (RawInput.IsPressing())
            {
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    msLastDraggingPos = hit.point;
                }
            }
        }
    }

    private static void UpdateDragging(SuperMan superMan, float dt)
    {
        bool isInputEnable = true;

        KXTutorial t = KXTutorial.Singleton;
        // While a tutorial event blocks input, the actor can still be moved only when the block
        // flag is ExceptSuperMan. In that case the press branch below is skipped, so a new press
        // does not refresh the anchor.
        if ( t.HasEvent && t.IsInputBlocked )
        {
            isInputEnable = (t.CurEvent.mInputBlockFlag == TutorialEvent.InputBlock.ExceptSuperMan); 
        }
        else
        {
            // On a new press with the game not paused, re-anchors at the press point and waits
            // only about 0.04 seconds before moving.
            if (RawInput.IsPressed() && GameScene.Singleton.GameTimeScale != 0f)
            {
                msDraggingDelay = 0.040000003f;

                RaycastHit hit;
                Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
                if (Physics.Raycast(ray, out hit))
                {
                    msLastDraggingPos = hit.point;
                }
            }
        }

        if (isInputEnable)
        {
            bool isPressing;
            float keyboardMoveSpeed = 2.5f;

            // TV builds read any key instead of a pointer: the first frame of a press moves at 2.5
            // and a held key at 5.0.
            if ( Game.Singleton.GameVersion == Game._GameVersion.TV )
            {
                isPressing = Input.anyKey || Input.anyKeyDown;
                keyboardMoveSpeed =  Input.anyKeyDown ? 2.5f : 5.0f;
            }
            else
            {
                isPressing = RawInput.IsPressing();
            }

            if (isPressing && GameScene.Singleton.GameTimeScale != 0f)
            {

                Vector2 mousePosition = Input.mousePosition;


                // Mobile platforms take the first touch instead of the mouse position.
                if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.Android)
                {
                    mousePosition = Input.touches[0].position;
                }

                Ray ray = Camera.main.ScreenPointToRay(mousePosition);


                RaycastHit hit;
                if (Physics.Raycast(ray, out hit))
                {
                    // The delay counts down with Time.deltaTime rather than dt, and only while
                    // pressing, unpaused and with the ray hitting something.
                    if (msDraggingDelay > 0f)
                    {
                        msDraggingDelay -= Time.deltaTime;
                    }


               
                    if (msDraggingDelay <= 0f)
                    {
                        Vector3 left =new Vector3(0,0,0);
                        Vector3 right = new Vector3(0,0,0);

                        // TV builds limit x to a centered band of the screen: with width 1920 and
                        // desiredWidth 1440 the offset is 240, so x lies between 240 and 1680
                        // pixels before conversion to world space.
                        if (Game.Singleton.GameVersion == Game._GameVersion.TV)
                        {
                            float desiredWidth = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
                            float originPosOffset = (Screen.width - desiredWidth) * 0.5f;

                            left = Vector3.right * (originPosOffset);
                            right = Vector3.right * (Screen.width - originPosOffset);
                        }
                        else
                        {
                            right = Vector3.right * Screen.width;
                        }

                        // Drag step: the pointer's world displacement since the last frame, scaled
                        // by MoveSpeed.
                        Vector3 pos = superMan.transform.position + (hit.point - msLastDraggingPos) * superMan.MoveSpeed;

                        left = Camera.main.ScreenToWorldPoint(left);
                        right = Camera.main.ScreenToWorldPoint(right);
                        if (Game.Singleton.GameVersion == Game._GameVersion.TV)
                        {
                            // TV ignores the drag step and moves by the axis input, normalized so
                            // diagonals are not faster.
                            float hori = Input.GetAxisRaw("Horizontal");
                            float vert = Input.GetAxisRaw("Vertical");
                            
                            Vector3 move = new Vector3(0, 0, 0);
                            move.Set(hori, 0.0f, vert);
                            move = move.normalized * keyboardMoveSpeed * dt;

                            superMan.transform.position += move;

                            // The position already holds the step, so it is only clamped.
                            pos = superMan.transform.position;

                            // Clamps x to the bounds, pins y to 0 and clamps z to the scene's
                            // depth range, the same as the other branch.
                            superMan.transform.position = new Vector3(Mathf.Clamp(pos.x, left.x, right.x), 0.0f, Mathf.Clamp(pos.z, Game.SceneZero.y, Game.SceneHeight));

                        }
                        else
                        {
                            superMan.transform.position = new Vector3(Mathf.Clamp(pos.x, left.x, right.x),
                                                                       0.0f,
                                                                       Mathf.Clamp(pos.z, Game.SceneZero.y, Game.SceneHeight));
                        }
                        

                        // The anchor advances so that the next frame uses only new pointer motion.
                        msLastDraggingPos = hit.point;
                    }
                }
            }
        }
        else
        {
            // Disabled input rearms the full delay, so movement resumes only after DraggingDelay
            // of tracked pressing.
            msDraggingDelay = DraggingDelay;
        }
    }


#endregion
	#region
	
	public static void MoveEnter(Actor ac, ActorBehavior last)
	{
		// Plays the Attack animation even though the emitters are switched off.
		ac.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Attack, 1.0f);
		SuperMan sm = ac as SuperMan;
		sm.IteraterEmiters((be) =>
		{
			be.gameObject.SetActive(false);
		});
	}
	
	public static int MoveUpdate(Actor ac)
	{
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
        UpdateDragging((SuperMan)ac, dt);

		return MOVE;
	}

	public static void MoveLeave(Actor ac, ActorBehavior next)
	{
		SuperMan sm = ac as SuperMan;
		sm.IteraterEmiters((be) =>
		{
			be.gameObject.SetActive(true);
		});
	}
#endregion
#region ATTACK
	public static void AttackEnter(Actor ac, ActorBehavior last)
	{
		ac.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Attack, 1.0f);
	}
	
	public static int AttackUpdate(Actor ac)
	{
		SuperMan sm = ac as SuperMan;
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		
		sm.IteraterEmiters((be)=>
		{
			be.OnGameUpdate(dt);
		});

        // Reaching attack4 hands over to rage: the FSM is switched directly and the id is also
        // returned.
        if (sm.attackState == SuperMan.AttackState.attack4)
        {
            sm.BehaviorFSM.Switch2(BasicSuperManBehaviors.RAGE_ATTACK, false);
            return RAGE_ATTACK;
        }

		return ATTACK;
	}
	
	public static void AttackLeave(Actor ac, ActorBehavior next)
	{
	}

#endregion
#region  MOVE_ATTACK

    public static void MoveNAttackEnter(Actor ac, ActorBehavior last)
    {
        ac.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Attack, 1.0f);
	}

    public static int MoveNAttackUpdate(Actor ac)
    {
        SuperMan sm = ac as SuperMan;
        float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;

        sm.IteraterEmiters((be) =>
        {
            be.OnGameUpdate(dt);
        });

        if (sm.attackState == SuperMan.AttackState.attack4)
        {
            sm.BehaviorFSM.Switch2(BasicSuperManBehaviors.RAGE_MOVE_ATTACK, false);
            return RAGE_MOVE_ATTACK;
        }

        // Dragging is skipped on the frame that switches to rage.
        UpdateDragging(sm, dt);

        return MOVE_ATTACK;
    }

    public static void MoveNAttackLeave(Actor ac, ActorBehavior next)
    {
    }

#endregion
#region RAGE_ATTACK

    public static void RageEnter(Actor ac , ActorBehavior last)
    {
		SuperMan sm = ac as SuperMan;
		sm.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Rage, 1.0f);

        // Loads the power-max effect from the effect resources and places it at the camera's
        // ground position.
        GameObject Eff_Item_PowerMax_Player = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_PowerMax_Player", AssetsManager.RestType2PathName (AssetsManager.ResType.Effect), AssetsManager.ResType.Effect, true, false);
		if (Eff_Item_PowerMax_Player != null)
		{	
			SpecialEffect _SpecialEffect=Eff_Item_PowerMax_Player.GetComponent<SpecialEffect>();
			if(_SpecialEffect!=null)
			{
                Eff_Item_PowerMax_Player.transform.position = new Vector3(Camera.main.transform.position.x, 0f, Camera.main.transform.position.z);
			_SpecialEffect.PrefabName="Eff_Item_PowerMax_Player";
			_SpecialEffect.Initialize();
		}
		}
		else 
		{
			KXDebug.LogError("找不到Eff_Item_PowerMax_Player效果，请检查名字！");
		}		
		
        // Rage lasts RageDurationTime seconds of scaled time.
        mRageDT = sm.RageDurationTime;

        // Pairs with the AddMultipleScore call in RageLeave, which runs only while PowerMax_Effect
        // is active.
        sm.AddMultipleScore(1.0f);
		if (sm.PowerMax_Effect != null && sm.PowerMax_Effect.activeSelf == false)
		{
			sm.PowerMax_Effect.SetActive(true);
		}
    }

    public static int RageAttackUpdate(Actor ac)
    {
        SuperMan sm = ac as SuperMan;
        float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;

        sm.IteraterEmiters((be) =>
        {
            be.OnGameUpdate(dt);
        });

        mRageDT -= dt;

        // Rage ends only when the timer has run out and attackState is still attack4. Both
        // attack-state fields drop to attack3 before returning to ATTACK.
        if (mRageDT <= 0f && sm.attackState == SuperMan.AttackState.attack4 && sm.attackState == SuperMan.AttackState.attack4)
        {
            sm.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Rage, 1.0f);

            sm.mAttackState = SuperMan.AttackState.attack3;
            sm.attackState = SuperMan.AttackState.attack3;

            return ATTACK;
        }

        return RAGE_ATTACK;
    }

    public static int RageMoveAttaackUpdate(Actor ac)
    {
        SuperMan sm = ac as SuperMan;
        float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;

        sm.IteraterEmiters((be) =>
        {
            be.OnGameUpdate(dt);
        });

        mRageDT -= dt;

        // Same exit as RageAttackUpdate, but it returns to MOVE_ATTACK and keeps dragging while
        // the rage lasts.
        if (mRageDT <= 0f && sm.attackState == SuperMan.AttackState.attack4 && sm.attackState == SuperMan.AttackState.attack4)
        {
            sm.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Rage, 1.0f);

            sm.mAttackState = SuperMan.AttackState.attack3;
            sm.attackState = SuperMan.AttackState.attack3;

            return MOVE_ATTACK;
        }

        UpdateDragging(sm, dt);

        return RAGE_MOVE_ATTACK;
    }

    public static void RageLeave(Actor ac, ActorBehavior next)
    {
	    SuperMan sm = ac as SuperMan;
		// Only an active effect is turned off and counted, so leaving a second time does not apply
		// the multiplier call again.
		if (sm.PowerMax_Effect != null && sm.PowerMax_Effect.activeSelf == true)
		{
			sm.AddMultipleScore(1.0f);
			sm.PowerMax_Effect.SetActive(false);
		}
		
    }

#endregion
#region TRANS_FORM

	public static void TransFormEnter(Actor ac, ActorBehavior last)
	{
		SuperMan sm = ac as SuperMan;
		mTransFormDT = 0;


		
		// Reads the duration of track 0 before switching to Transform, so the state lasts as long
		// as the animation playing on entry. With no current entry, the previous mTransFormTime
		// stays.
		Spine.TrackEntry normalEntry = sm.ActorAnimator_.SpineAnim.state.GetCurrent(0);
		if (normalEntry != null)
		{
			mTransFormTime = normalEntry.Animation.Duration;
		}
		sm.ActorAnimator_.SpineAnim.loop = false;
		sm.ActorAnimator_.SwitchAnimation((int)SuperManAnimator.AnimationName.Transform, 1.0f);
		// Pets are parented to the actor so that the Lerp in TransFormUpdate works in its local
		// space.
		for (int i = 0; i < sm.Pet.Count; ++i)
		{
			sm.Pet[i].transform.parent = sm.transform;
			sm.Pet[i].OnGameStart();
		}
	}
	
	public static int TransFormUpdate(Actor ac)
	{
		SuperMan sm = ac as SuperMan;
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		mTransFormDT += dt;

		if (mTransFormDT > mTransFormTime)
		{
            // ShowReadyGo runs 0.2 seconds later, while SPAWN starts the return glide with SMback
            // already true.
            Timer.Singleton.SetSchedule(0.2f, (a) => GameScene.Singleton.ShowReadyGo() );
            return SPAWN;
		}
		
		for (int i = 0; i < sm.Pet.Count; ++i)
		{
			Vector3 petPoint = Vector3.zero;
			// The first pet heads for PetPoint1 and every other pet for PetPoint2.
			if(i==0)
			   petPoint = sm.PetPoint1;
		    else 
		    	petPoint = sm.PetPoint2;
			// A factor of dt*3 closes 6% of the gap per frame at dt 0.02.
			sm.Pet[i].transform.localPosition = Vector3.Lerp(sm.Pet[i].transform.localPosition, petPoint, dt*3.0f);
		}

		return TRANS_FORM;
	}

	public static void TransFormLeave(Actor ac, ActorBehavior next)
	{
	}
#endregion	// TRANS_FORM
#region DIE
	public static void DieEnter(Actor ac, ActorBehavior last)
	{
	}
	
	/// <summary>
	/// DIE has no exit; it keeps returning itself.
	/// </summary>
	public static int DieUpdate(Actor ac)
	{
		return DIE;
	}

	public static void DieLeave(Actor ac, ActorBehavior next)
	{
	}

#endregion	// DIE
}
