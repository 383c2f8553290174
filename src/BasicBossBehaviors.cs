/*
 * Drives a boss actor through a finite state machine by registering static enter, update and leave
 * callbacks for each state id. Each update callback returns the id of the state to run next. Only
 * SpawnUpdate ever returns a different id, MOVE_ATTACK, and it does so once the life bar has
 * filled every segment and the spawn path has ended. The other states do the following: move
 * states steer the boss within the visible screen width, attack states aim emitters at the hero,
 * and the die state schedules staggered explosions. Timers and maneuver targets are static fields,
 * so every boss using these callbacks shares them.
 */
using UnityEngine;
public class BasicBossBehaviors : ActorBehaivorProvider
{
	/// <summary>
	/// State ids that tie each registered ActorBehavior to the value its update callback returns.
	/// </summary>
	public const int IDLE = 0;
	public const int SPAWN = 1;
	public const int TRANS_FORM = 2;
	public const int DIE = 3;
	public const int MOVE = 4;
	public const int MOVE2 = 5;
	public const int ATTACK = 6;
	public const int MOVE_ATTACK = 7;
	/// <summary>
	/// Elapsed time since the last maneuver, shared by MoveUpdate and MoveUpdate2.
	/// </summary>
	protected static float mRandomTime;
	protected static float mTargetManeuverX;
	protected static float mTargetManeuverZ;
    /// <summary>
    /// This is the first x target for MoveNAttackUpdate, used until the boss reaches a screen edge.
    /// It is evaluated when the class's statics initialize, so GameScene.Singleton must already
    /// exist then.
    /// </summary>
    private static float mTargetManeuver = GameScene.Singleton.MaxViewX - 1;
    private static float dieTime;
    private static float dieTimeDT;
    private static float EffectCount;
    public override bool InitializeFSM (ActorBehaviorFSM fsm)
    {
        // Any id returned by an update callback must be one of the ids registered here.
        fsm.InitialAddBehavior(new ActorBehavior(IDLE, IdleEnter, IdleUpdate, IdleLeave,null,"Idle"));
        fsm.InitialAddBehavior(new ActorBehavior(SPAWN, SpawnEnter, SpawnUpdate, SpawnLeave,null,"Spawn"));

        fsm.InitialAddBehavior(new ActorBehavior(MOVE, MoveEnter, MoveUpdate, MoveLeave,null,"Move"));
        fsm.InitialAddBehavior(new ActorBehavior(MOVE2, MoveEnter2, MoveUpdate2, MoveLeave2, null, "Move2"));
        fsm.InitialAddBehavior(new ActorBehavior(ATTACK, AttackEnter, AttackUpdate, AttackLeave, null, "Attack"));
        fsm.InitialAddBehavior(new ActorBehavior(MOVE_ATTACK, MoveNAttackEnter, MoveNAttackUpdate, MoveNAttackLeave,null,"MoveNAttack"));

        fsm.InitialAddBehavior(new ActorBehavior(TRANS_FORM, TransFormEnter, TransFormUpdate, TransFormLeave,null,"Transform"));
        
        fsm.InitialAddBehavior(new ActorBehavior(DIE, DieEnter, DieUpdate, DieLeave,null,"DIE"));

		return true;
	}
	public override void Reset ()
	{
	}

	#region behavior callbacks
	public static void IdleEnter (Actor ac, ActorBehavior last)
	{
		// Looping is turned on before the clip switch so the idle animation repeats, and IdleLeave
		// turns it back off.
		ac.ActorAnimator_.loop = true;
        ac.ActorAnimator_.SwitchAnimation(0, 1);
	}

	public static int IdleUpdate (Actor ac)
	{
		return IDLE;
	}
	
	public static void IdleLeave (Actor ac, ActorBehavior next)
	{
		ac.ActorAnimator_.loop = false;
	}
	//------------------------------------------------------[SPAWN出现]
	public static void SpawnEnter (Actor ac, ActorBehavior last)
	{
        // Spawn callbacks assume the actor is a Boss, because the as-cast yields null otherwise.
        Boss boss = ac as Boss;
        boss.Createlifebg();
        // HP starts at 1 so SpawnUpdate can animate the bar filling. The collider stays off during
        // spawn and is re-enabled in SpawnLeave.
        boss.SetHP(1);
		boss.ActorAnimator_.loop = true;
		Game.Singleton.SetBGM ("BGM_Boss");
        boss.ActorAnimator_.SwitchAnimation(0, 1);
        boss.collider.enabled = false;
	}
	
	public static int SpawnUpdate (Actor ac)
	{
        Boss boss = ac as Boss;
		ActorPathMotor apm = ac.Locomotion;

		// Spawn ends only when three things hold: the current segment is full, all MaxLifebarNum
		// segments have been shown, and either there is no motor or its path has ended.
		if (boss.lifebar.value >= 1 && boss.lifebar.MaxIndex == boss.MaxLifebarNum) {
			if (null == apm || apm.Path.PathEnded ())
            {
                // PathEndPoint is stored so that MoveUpdate2 can clamp z around the arrival point.
                boss.PathEndPoint = boss.transform.position;
                // MaxHP becomes one segment's share, so 3000 with 3 segments becomes 1000.
                boss.SetMaxHP(boss.MaxHP / boss.MaxLifebarNum);
				return MOVE_ATTACK; 
			}
		}
		if (null != apm) {
            
			// Time is scaled per actor so that slowed or sped-up bosses advance consistently.
			float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
			apm.OnGameUpdate (dt);
            // 初始状态时，fill 血量到满
            boss.UpdateLifeValue((lifeValue)=> {
                
               // 初始状态时，fill 血量到满
                    if (boss.HP < boss.MaxHP)
                    {
                        // Each fill step adds MaxHP*0.01*MaxLifebarNum. With 3 segments that is 3%
                        // of MaxHP, so a segment fills in about 34 steps.
                        boss.SetHP(boss.HP + (boss.MaxHP * 0.01f * boss.MaxLifebarNum));
                    }
                    else if (boss.lifebar.MaxIndex < boss.MaxLifebarNum)
                    {
                        // A full segment with more segments remaining moves to the next index and
                        // resets HP to 1, restarting the fill.
                        boss.lifebar.SetMaxIndex(boss.lifebar.MaxIndex + 1);
                        boss.SetHP(1);
                    }
                   
                
            } );
		}
		return SPAWN;
	}
	
	public static void SpawnLeave (Actor ac, ActorBehavior next)
	{
        Boss boss = ac as Boss;
        // Leaving spawn makes the boss hittable and vulnerable, issues its first attack and
        // switches the hero into its MOVE_ATTACK state.
        boss.collider.enabled = true;
		boss.Invincible = false;
		boss.ActorAnimator_.loop = false;
		boss.OrderAttack ();
        GameScene.Singleton.mSuperMan.BehaviorFSM.Switch2(BasicSuperManBehaviors.MOVE_ATTACK, false);
	}
	//------------------------------------------------------[MOVE 移动]
	public static void MoveEnter (Actor ac, ActorBehavior last)
	{
	}
    /// <summary>
    /// The integer Random.Range with equal bounds returns 2, so the first maneuver waits 2 seconds.
    /// Later maneuvers set this to 1.5 or 1.
    /// </summary>
    protected static float mManeuverInterval = Random.Range(2, 2);
	public static int MoveUpdate (Actor ac)
	{
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		mRandomTime += dt;
		
		Boss boss = ac as Boss;
		// Each time the interval elapses, the boss attacks and picks an x target on the opposite
		// side of 0. The integer range yields 1 or 2, so a boss at x=0.5 targets -1 or -2.
		// Mathf.Sign(0) is 1, so a boss at x=0 targets a negative x.
		if (mRandomTime > mManeuverInterval) {
			boss.OrderAttack ();
			mRandomTime = 0;
			mManeuverInterval = 1.5f;
			mTargetManeuverX = Random.Range (1, 3) * -Mathf.Sign(boss.transform.position.x);
		}
		// Outside battle the timer still advances and attacks still fire, but the boss does not
		// move.
		if (!Game.Singleton.IsInCurrentState (GameState.States.Battle)) {
			return MOVE;
		}
		
		Vector3 point = Vector3.zero, max = Vector3.zero;
		if (Game.Singleton.GameVersion == Game._GameVersion.TV) {
			// On the TV version the playable width is GameAreaW*Screen.width/StandardAspectH,
			// centered with equal margins. For example, Screen.width 1920 with width 1440 gives
			// margins of 240, so the bounds are 240 to 1680 pixels.
			float width = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
			float zerowidth = (Screen.width - width) * 0.5f;
			point = Vector3.right * zerowidth;
			max = Vector3.right *(Screen.width - zerowidth);
		} else {
			max = Vector3.right * Screen.width;
		}
		
		// The boss moves toward the target at no more than 2 world units per second.
		float x = Mathf.MoveTowards (boss.transform.position.x, mTargetManeuverX, 2f * dt);
		point = Camera.main.ScreenToWorldPoint (point);
		max = Camera.main.ScreenToWorldPoint (max);
		// The clamp keeps the boss's half-width inside the screen bounds converted to world space.
		boss.transform.position = new Vector3
			(
				Mathf.Clamp (x, point.x + (boss.BoundSize.x / 2), max.x - (boss.BoundSize.x / 2)),
				boss.transform.position.y,
				boss.transform.position.z
			);
		return MOVE;
	}
	
	public static void MoveLeave (Actor ac, ActorBehavior next)
	{
	}
    //------------------------------------------------------[MOVE2 移动2]<与MOVE不同之处：考虑了Z轴的移动>
	public static void MoveEnter2(Actor ac, ActorBehavior last)
	{
	}

	public static int MoveUpdate2(Actor ac)
	{
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		mRandomTime += dt;

		Boss boss = ac as Boss;
		Vector3 point = Vector3.zero, max = Vector3.zero;
		if (Game.Singleton.GameVersion == Game._GameVersion.TV)
		{
			float width = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
			float zerowidth = (Screen.width - width) * 0.5f;
			point = Vector3.right * zerowidth;
			max = Vector3.right * (Screen.width - zerowidth);
		}
		else
		{
			max = Vector3.right * Screen.width;
		}
		// MoveUpdate2 uses the same cadence as MoveUpdate but with a 1 second interval. It also
		// picks a z offset: the integer range -100..99 scaled to -1..0.99, times 1 or 2.
		if (mRandomTime > mManeuverInterval)
		{
			boss.OrderAttack();
			mRandomTime = 0;
			mManeuverInterval = 1f;
			mTargetManeuverX = Random.Range(1, 3) * -Mathf.Sign(boss.transform.position.x);
			mTargetManeuverZ = Random.Range(1, 3) * ((Random.Range(-100, 100) * 0.01f));
		}
		//计算位置
		float x = Mathf.MoveTowards(boss.transform.position.x, mTargetManeuverX, 2f * dt);
		// The z target is relative to the current z, so the boss keeps drifting every frame. Only
		// the clamp to PathEndPoint.z ±1 below bounds it.
		float z = Mathf.MoveTowards(boss.transform.position.z, boss.transform.position.z + mTargetManeuverZ, 2f * dt);
		
		point = Camera.main.ScreenToWorldPoint(point);
		max = Camera.main.ScreenToWorldPoint(max);
		boss.transform.position = new Vector3
		(
			Mathf.Clamp(x, point.x + (boss.BoundSize.x / 2), max.x - (boss.BoundSize.x / 2)),
			boss.transform.position.y,
			Mathf.Clamp(z, boss.PathEndPoint.z - 1f, boss.PathEndPoint.z + 1f)
		);
		return MOVE2;
	}

	public static void MoveLeave2(Actor ac, ActorBehavior next)
	{
	}
    //------------------------------------------------------[ATTACK 攻击]
    public static void AttackEnter(Actor ac, ActorBehavior last)
    {
    }

    public static int AttackUpdate(Actor ac)
    {
        float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
        Boss boss = ac as Boss;
        // Every emitter faces the hero horizontally, or the boss's forward if there is no hero. It
        // is then placed at its bone's x/y and advanced by dt.
        boss.IteraterEmiters((be,bone) => {
            SuperMan hero = GameScene.Singleton.mSuperMan;
            Vector3 dir = hero != null ? (hero.transform.position - boss.transform.position).normalized : boss.transform.forward;
            be.SetOrientation(Quaternion.LookRotation(dir, Game.Up).eulerAngles.y);
            be.transform.localPosition = new Vector3(bone.WorldX, bone.WorldY, 0);
            be.OnGameUpdate(dt);
        });
        return ATTACK;
    }

    public static void AttackLeave(Actor ac, ActorBehavior next)
    {
    }
	
	//------------------------------------------------------[MOVE_ATTACK 边移动边攻击]
	public static void MoveNAttackEnter (Actor ac, ActorBehavior last)
	{
	}
	public static int MoveNAttackUpdate (Actor ac)
	{
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		
		Boss boss = ac as Boss;
        Vector3 point = Vector3.zero, max = Vector3.zero;
		if (Game.Singleton.GameVersion == Game._GameVersion.TV) {
			float width = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
			float zerowidth = (Screen.width - width) * 0.5f;
			point = Vector3.right * zerowidth;
			max = Vector3.right * (Screen.width - zerowidth);
		} else {
			max = Vector3.right * Screen.width;
		}
		point = Camera.main.ScreenToWorldPoint (point);
		max = Camera.main.ScreenToWorldPoint (max);
		// The boss ping-pongs between edges. Within 1.5 units of the right edge it targets the
		// left edge, and the reverse at the left edge. It moves at 1.5 units per second, while the
		// clamp below uses scene bounds rather than screen bounds.
		if (boss.transform.position.x >= (max.x - 1.5f)) {
			mTargetManeuver = point.x;
		} else if (boss.transform.position.x <= (point.x + 1.5f)) {
			mTargetManeuver = max.x;
		}
		float x = Mathf.MoveTowards (boss.transform.position.x, mTargetManeuver, 1.5f * dt);
		boss.transform.position = new Vector3
			(
				Mathf.Clamp (x, Game.SceneZero.x + boss.BoundSize.x / 2, Game.SceneWidth - (boss.BoundSize.x / 2)),
				boss.transform.position.y,
				boss.transform.position.z
			);
        // The emitters are handled the same way as in AttackUpdate, so the boss fires while
        // moving.
        boss.IteraterEmiters((be, bone) =>
        {
            SuperMan hero = GameScene.Singleton.mSuperMan;
            Vector3 dir = hero != null ? (hero.transform.position - boss.transform.position).normalized : boss.transform.forward;
            be.SetOrientation(Quaternion.LookRotation(dir, Game.Up).eulerAngles.y);
            be.transform.localPosition = new Vector3(bone.WorldX, bone.WorldY, 0);
            be.OnGameUpdate(dt);
        });
		return MOVE_ATTACK;
	}

	public static void MoveNAttackLeave (Actor ac, ActorBehavior next)
	{
	}
	//------------------------------------------------------[TRANS_FORM 变身]
	public static void TransFormEnter (Actor ac, ActorBehavior last)
	{
        Boss boss = ac as Boss;
        boss.ActorAnimator_.loop = false;
        // The transform clip plays once. TransFormUpdate never returns another id.
        boss.ActorAnimator_.SwitchAnimation(2, 1);
	}
	
	public static int TransFormUpdate (Actor ac)
	{
		return TRANS_FORM;
	}
	
	public static void TransFormLeave (Actor ac, ActorBehavior next)
	{
	}
	//------------------------------------------------------[DIE 死亡]
	public static void DieEnter (Actor ac, ActorBehavior last)
	{
        Boss boss = ac as Boss;
        boss.ClearAbility();
        GameScene.Singleton.mBattle.ClearEnemyAllBullet();
        // dieTimeDT accumulates frame time in DieUpdate.
        dieTimeDT = 4;
        dieTime = 0.5f;
        EffectCount = 0f;
        // The value passed to each SetExplodeSchedule call grows with every explosion. With both
        // effects set, the small effects get 0.5, 1.0 and 1.5, the normal effects 1.8 to 3.0 in
        // steps of 0.3, and the big blast 3.7.
        float dieShake = 0f;
        if (boss.SmallDieEffect != string.Empty)
        {
            for (int count = 0; count < 3; count++)
            {
                dieShake += 0.5f;
                // The offset is horizontal, built from the x and z of two separate unit-sphere
                // samples and scaled by 0.5 to 2. Its length therefore varies beyond that scale.
                Vector3 EffectLocalPos = new Vector3(Random.onUnitSphere.x, 0, Random.onUnitSphere.z) * Random.Range(0.5f, 2.0f);
                boss.SetExplodeSchedule(boss.SmallDieEffect, boss.transform.position + EffectLocalPos, dieShake, true);
            }
        }
        if (boss.NormalDieEffect != string.Empty)
        {
            for (int count = 0; count < 5; count++)
            {
                dieShake += 0.3f;
                Vector3 EffectLocalPos = new Vector3(Random.onUnitSphere.x, 0, Random.onUnitSphere.z) * Random.Range(2.5f, 5f);
                boss.SetExplodeSchedule(boss.NormalDieEffect, boss.transform.position + EffectLocalPos, dieShake, true);
            }
        }
        dieShake += 0.7f;
        boss.SetExplodeSchedule(boss.DieEffect, boss.transform.position, dieShake, true);//大爆炸
	}
	
	public static int DieUpdate (Actor ac)
	{
		float dt = ac.SelfTimeScale * GameScene.Singleton.TimeDelta;
		
		dieTimeDT += dt;
		Boss dieactor = ac as Boss;
		if (dieactor != null) {
            // Each frame advances the scheduled explosions and shake. The state never leaves DIE
            // by itself.
            dieactor.UpdateExplodeEffect(dt);
            dieactor.UpdateShake(dt);
		}
		
		return DIE;
	}
	
	public static void DieLeave (Actor ac, ActorBehavior next)
	{
	}
	public static float AngleBetweenVector3(Vector3 a, Vector3 b)
	{
        // Returns the heading of b from a on the xz plane, in degrees from +z toward +x. For a at
        // the origin and b at (1,0,0), the result is 90.
        return Mathf.Atan2(b.x - a.x, b.z - a.z) * Mathf.Rad2Deg;
	}
	#endregion
}
