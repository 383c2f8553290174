/*
 * Stages a non-interactive showcase of a hero with its pets, or of a boss, in front of a
 * background and a fixed group of enemies. Initialize must run first: it prepares the background
 * scroller and the game scene, computes a square clip region around the given object, and spawns
 * four enemies. ChangeArmor then clears the previous showcase, sets camera and background for the
 * chosen DemoType, and spawns the matching actors. OnGameUpdate runs every frame: it ticks assets,
 * the scene and the enemies, and every AttackUpTime seconds moves the shared attack-state index
 * one level, pushing it to the hero's emitters and to each pet.
 */
using UnityEngine;
using System.Collections.Generic;

public class ArmorDemo
{
	/// <summary>
	/// Null, and any value without a case in ChangeArmor, only clears the previous showcase;
	/// AllStarSkyBgPanel only swaps the background and leaves the camera at the origin.
	/// </summary>
	public enum DemoType
	{
		SuperManNPet,
		SuperMan,
		Pet,
		Null,
		Boss,
		AllStarSkyBgPanel
	}
	
	/// <summary>
	/// Offsets for the four demo enemies; CreateEnemy adds (0, 5, 1.55) to each, so (-5,0,10) ends
	/// up at (-5,5,11.55).
	/// </summary>
	Vector3[] EnemyPositions = new Vector3[] 
	{ 
		new Vector3(-5,0,10), 
		new Vector3(5, 0, 10), 
		new Vector3(-2, 0, 12), 
		new Vector3(2, 0, 12) 
	};

	/// <summary>
	/// Half-width of a square, not a circle, in x and z around the lobby object; with the lobby at
	/// the origin and 20, projectiles stay alive only while x and z are within [-20, 20].
	/// </summary>
	[Tooltip("子弹的剔除范围半径")]
	public float ProjectileClipRadius = 20;
	/// <summary>
	/// Seconds between two attack-level steps in OnGameUpdate.
	/// </summary>
	[Tooltip("攻击提升等待时间")]
	public float AttackUpTime = 2;

	/// <summary>
	/// Enemies spawned by CreateEnemy during Initialize; OnGameUpdate ticks each of them every
	/// frame.
	/// </summary>
	private List<Aircraft> mAircrafts = new List<Aircraft>();
	/// <summary>
	/// Current hero, or null when none; OnGameUpdate, ClearAudio and ClearAll skip their hero work
	/// while it is null.
	/// </summary>
	private SuperMan      mSuperMan;
	/// <summary>
	/// The four clip bounds are computed once in Initialize and only read by ClipProjectile.
	/// </summary>
	private float         mMinClipX;
	private float         mMinClipZ;
	private float         mMaxClipX;
	private float         mMaxClipZ;
	/// <summary>
	/// Time gathered since the last level step; reset to zero at each step and by ClearAll when a
	/// hero exists.
	/// </summary>
	private float mAttackUpTimeDt;

	public void Initialize(GameObject go)
	{
		mLobby = go;

		mBGScroller = BGScroller.Singleton;
		mBGScroller.Initialize();
		mBGScroller.ToScrollSpeed(0.5f);

		GameScene.Singleton.OnGameInitializeFake();

		Vector3 boxloc = mLobby.transform.position;
		mMinClipX      = boxloc.x - ProjectileClipRadius;
		mMinClipZ      = boxloc.z - ProjectileClipRadius;
		mMaxClipX      = boxloc.x + ProjectileClipRadius;
		mMaxClipZ      = boxloc.z + ProjectileClipRadius;

		// Hands the scene a per-projectile test; ClipProjectile answers true for a projectile
		// outside the square.
		GameScene.Singleton.SetProjectileCliper(ClipProjectile);
	
		for (int i = 0; i < EnemyPositions.Length; i++)
		{
			CreateEnemy(80010, EnemyPositions[i]);
		}
	}
	
	public void ChangeArmor(DemoType type, int SuperManID, int PetId)
	{
		// Clearing first removes the previous projectiles and actors, drops the hero reference
		// and, when a hero existed, puts the attack index back at attack4 and the timer at zero.
		ClearAll();

		Camera cam = Camera.main;
		// Cases below move the camera again; AllStarSkyBgPanel and unhandled types keep it at the
		// origin.
		cam.transform.position = Vector3.zero;

		switch (type)
		{
			case DemoType.SuperManNPet:
				mBGScroller.SetBackground("Background2");
				mBGScroller.ToScrollSpeed(0);	
				// One bit per named layer; the hero cases include the Panel layer, while the Pet
				// and Boss cases leave it out.
				cam.cullingMask = (1 << LayerMask.NameToLayer("Default") | 
				                   1 << LayerMask.NameToLayer("LaserActive") | 
				                   1 << LayerMask.NameToLayer("Panel"));
				cam.transform.position = Vector3.zero;
				CreateSuperMan(SuperManID);
				CreatePet(PetId);
				break;
			case DemoType.SuperMan:
				mBGScroller.SetBackground("Background2");
				mBGScroller.ToScrollSpeed(0);
				cam.cullingMask = (1 << LayerMask.NameToLayer("Default") | 
				                   1 << LayerMask.NameToLayer("LaserActive") | 
				                   1 << LayerMask.NameToLayer("Panel"));
				cam.transform.position = Vector3.forward * -1.22f;
	            CreateSuperMan(SuperManID);
				break;
			case DemoType.Pet:
				mBGScroller.SetBackground("Background2");
				mBGScroller.ToScrollSpeed(0);
				cam.cullingMask = (1 << LayerMask.NameToLayer("Default") | 
				                   1 << LayerMask.NameToLayer("LaserActive"));
				cam.transform.position = Vector3.forward * -1.22f;
	            // CreatePet attaches its pets to mSuperMan, so a hero with its body hidden stands
	            // in as their anchor.
	            CreateSubstituteSuperMan();
	            CreatePet(PetId);
				break;
			case DemoType.Boss:
				mBGScroller.SetBackground("BG_LevelScreen");
				mBGScroller.ToScrollSpeed(0);
				cam.cullingMask = (1 << LayerMask.NameToLayer("Default") | 
				                   1 << LayerMask.NameToLayer("LaserActive"));
				// Only this case sets orthographicSize; the other cases keep whatever size the
				// camera already has.
				cam.orthographicSize = 11;
				cam.transform.position = Vector3.forward * -2.5f;
				// In the Boss case, SuperManID is used as the boss id.
				CreateBoss(SuperManID);
				break;
			case DemoType.AllStarSkyBgPanel:
				mBGScroller.SetBackground("BG_LevelScreen");
				break;
		}
		
		// Runs after spawning, so a newly created hero's sub-emitters also lose their shoot sound.
		ClearAudio();
	}
	
	/// <summary>
	/// Only x and z are tested; y is ignored. With bounds of ±20, a projectile at (21, 0, 0) is
	/// clipped, while one at (19, 100, -19) is not.
	/// </summary>
	bool ClipProjectile(Projectile p)
	{
		Vector3 pos = p.transform.position;
		return (pos.x < mMinClipX ||
		        pos.x > mMaxClipX ||
		        pos.z < mMinClipZ ||
		        pos.z > mMaxClipZ);
	}
	
	public void OnGameUpdate(float dt)
	{
		AssetsManager.Singleton.UpdateTasks();
		GameScene.Singleton.OnGameUpdate();
		
		if (mSuperMan != null)
		{
			// Only a hero present advances the level timer; enemies are ticked below in every
			// case.
			mAttackUpTimeDt += dt;
			
			if (mAttackUpTimeDt > AttackUpTime)
			{
				mAttackUpTimeDt = 0;

				// The index climbs one step per interval up to attack4, then wraps to 0; a freshly
				// built hero starts at attack4, so its first step goes to 0.
				mAttackStateIndex = mAttackStateIndex < (int)SuperMan.AttackState.attack4 ? mAttackStateIndex + 1 : 0;

				// This list is null for the substitute hero, so its hidden body never switches
				// emitters, while its pets still follow the index.
				if (mSuperManAttackStateSchedules != null)
				{
	                mSuperMan.SwitchBulletEmitte(mAttackStateIndex);
	                mSuperMan.OnGameStart();

					// The power-max effect shows only at the top level, matching the hero's
					// starting state in CreateSuperMan, which also skips a hero without one.
					if (mSuperMan.PowerMax_Effect != null)
					{
						if (mAttackStateIndex >= (int)SuperMan.AttackState.attack4)
						{
							mSuperMan.PowerMax_Effect.SetActive(true);
						}
						else
						{
							mSuperMan.PowerMax_Effect.SetActive(false);
						}
					}
				}

				if (mPetAttackStateSchedules != null)
				{
	                for (int i = 0; i < mSuperMan.Pet.Count; i++)
	                {
	                    Pet p = mSuperMan.Pet[i];
	                    // The cast gives pets the same number as the hero's level, relying on both
	                    // enums sharing their numeric values.
	                    p.attackState = (Pet.AttackState)mAttackStateIndex;
						p.OnGameStart();
	                }
				}
			}
		}
		
		for (int i = 0; i < mAircrafts.Count; i++)
		{
			mAircrafts[i].OnGameUpdate(dt);
		}
	}
	
	/// <summary>
	/// An id of zero or below means no hero is built, so the later CreatePet call has no hero to
	/// attach to.
	/// </summary>
	public void CreateSuperMan(int id)
	{
		if (id <= 0) return;

		string superManResName = ResourceNameUtil.BuildResourceName(id, ResourceCatelog.ARMOR, ResourceDetail.PREFAB);
		GameObject superManRes = AssetsManager.Singleton.LoadGameObjectByResType(superManResName, 
		                                                                         AssetsManager.RestType2PathName(AssetsManager.ResType.Armor),
		                                                                         AssetsManager.ResType.Armor,
		                                                                         true, false);
		if (superManRes != null)
		{
			mSuperMan = superManRes.GetComponent<SuperMan>();
			mSuperMan.transform.position = new Vector3(0, 5, 3.5f);
		}
		else
		{
			KXDebug.Log("创建超人: " + superManResName + "失败！");
			return;
		}
		
		string[] Emitters = null;
		
		// Emitter names exist for ids 50001 to 50005, four per hero, one per level; any other id
		// gets none, and its schedule list stays empty.
		switch (id)
		{
		    case 50001:
				Emitters = new string[] { "Emitter_KXSM_L01", "Emitter_KXSM_L02", "Emitter_KXSM_L03", "Emitter_KXSM_L04" };
		        break;
		    case 50002:
				Emitters = new string[] { "Emitter_TXSM_L01", "Emitter_TXSM_L02", "Emitter_TXSM_L03", "Emitter_TXSM_L04" };
		        break;
		    case 50003:
				Emitters = new string[] { "Emitter_CXSM_L01", "Emitter_CXSM_L02", "Emitter_CXSM_L03", "Emitter_CXSM_L04" };
		        break;
		    case 50004:
				Emitters = new string[] { "Emitter_HXSM_L01", "Emitter_HXSM_L02", "Emitter_HXSM_L03", "Emitter_HXSM_L04" };
		        break;
		    case 50005:
				Emitters = new string[] { "Emitter_XXSM_L01", "Emitter_XXSM_L02", "Emitter_XXSM_L03", "Emitter_XXSM_L04" };
		        break;
		}
		
		mSuperMan.Safeguard = new SM_Safeguard(mSuperMan);
	    // When the hero raises this event, AttackStateArgs copies the given index to each of its
	    // pets.
	    mSuperMan.mAttackStateArgs += AttackStateArgs;

		mSuperMan.OnGameInitialize();
		mSuperMan.SetFaction(0);
		mSuperMan.SetRageDurationTime(10);
		
		mSuperManAttackStateSchedules = new List<AttackStateSchedule>();
		
		// One schedule per emitter name, in order, so list position i is level i; a schedule whose
		// emitter failed to load is still added, with no emitter, keeping later positions aligned.
		for (int i = 0; Emitters != null && i < Emitters.Length; i++)
		{
			AttackStateSchedule attackStateSchedule = new AttackStateSchedule();
			if (Emitters != null)
			{
	            GameObject emitObject = AssetsManager.Singleton.LoadGameObjectByResType("Armor/" + Emitters[i],
				                                                                     AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile),
				                                                                     AssetsManager.ResType.Projectile,
				                                                                     true, false);
				if (emitObject != null)
				{
					// Parented at the hero's origin so the emitter moves with the hero.
					emitObject.transform.parent = mSuperMan.transform;
					emitObject.transform.localPosition = Vector3.zero;

					Emitter emitter = emitObject.GetComponent<Emitter>();
					if (emitter != null)
					{
						emitter.SetOwner(mSuperMan);
						emitter.Initialize(true);
						mSuperMan.InitialAddEmiter(emitter);
						attackStateSchedule.Emitter = emitter;
					}

					emitObject.SetActive(false);
				}
			}
			mSuperManAttackStateSchedules.Add(attackStateSchedule);
		}
		mSuperMan.SetAttackStateSchedule(mSuperManAttackStateSchedules);
	
		mSuperMan.OnGameStart();
		
        ClearAudio();

		// The hero starts at the top level with the power-max effect on, which OnGameUpdate keeps
		// only while the index stays at attack4.
		mAttackStateIndex = (int)SuperMan.AttackState.attack4;
		mSuperMan.SwitchBulletEmitte(mAttackStateIndex);
		mSuperMan.BehaviorFSM.Start(BasicSuperManBehaviors.IDLE);

		if (mSuperMan.PowerMax_Effect != null)
		{
			mSuperMan.PowerMax_Effect.SetActive(true);
		}
	}
	
	/// <summary>
	/// Builds hero 50001 with its body hidden and no emitter schedules, used only to carry pets in
	/// the Pet showcase.
	/// </summary>
	public void CreateSubstituteSuperMan()
	{
		string superManResName = ResourceNameUtil.BuildResourceName(50001, ResourceCatelog.ARMOR, ResourceDetail.PREFAB);
		GameObject superManRes = AssetsManager.Singleton.LoadGameObjectByResType(superManResName,
		                                                                         AssetsManager.RestType2PathName(AssetsManager.ResType.Armor),
		                                                                         AssetsManager.ResType.Armor,
		                                                                         true, false);
		if (superManRes != null)
		{
			mSuperMan = superManRes.GetComponent<SuperMan>();
			mSuperMan.transform.position = Vector3.forward * 1.55f;

			// The prefab must have a child named body, or Find returns null and the gameObject
			// access throws.
			GameObject body = mSuperMan.transform.Find("body").gameObject;
			body.SetActive(false);
		}
		else
		{
			KXDebug.Log("创建超人: " + superManResName + "失败！");
			return;
		}

	    mSuperMan.mAttackStateArgs += AttackStateArgs;
		mSuperMan.OnGameInitialize();
		mSuperMan.SetFaction(0);
		mSuperMan.SetRageDurationTime(10);
		mSuperManAttackStateSchedules = null;
		mSuperMan.BehaviorFSM.Start(BasicSuperManBehaviors.IDLE);
	}

	/// <summary>
	/// Builds two copies of the pet, attaches both to mSuperMan at mirrored polar slots, and so
	/// requires a hero to exist; a load failure on the second copy returns with the first already
	/// attached.
	/// </summary>
	private void CreatePet(int id)
	{
		if (id <= 0) return;

		Vector3[] petPositions = new Vector3[] { Vector3.zero, Vector3.zero };

		for (int i = 0; i < 2; i++)
		{
			string petResName = ResourceNameUtil.BuildResourceName(id, ResourceCatelog.PET, ResourceDetail.PREFAB);
			GameObject petRes = AssetsManager.Singleton.LoadGameObjectByResType(petResName,
			                                                                     AssetsManager.RestType2PathName(AssetsManager.ResType.Pet),
			                                                                     AssetsManager.ResType.Pet,
			                                                                     true, false);
			if (petRes == null)
			{
				KXDebug.Log("创建宠物: " + petResName + "失败！");
				return;
			}
			
			Pet pet = petRes.GetComponent<Pet>();

			// Levels 0 to 2 share the base emitter; only the top level, index 3, uses the _PUP
			// variant.
			string[] Emitters = new string[]
			{
				"Emitter_Pet_" + id,
				"Emitter_Pet_" + id,
				"Emitter_Pet_" + id,
				"Emitter_Pet_" + id + "_PUP"
			};
			
			// A new list per copy, so after the loop this field holds the second pet's list;
			// OnGameUpdate only checks it for null.
			mPetAttackStateSchedules = new List<AttackStateSchedule>();

			for (int j = 0; j < 4; j++)
			{
				AttackStateSchedule attackStateSchedule = new AttackStateSchedule();
				if (Emitters != null)
				{
		            GameObject emitObject = AssetsManager.Singleton.LoadGameObjectByResType("Pet/" + Emitters[j],
					                                                                     AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile),
					                                                                     AssetsManager.ResType.Projectile,
					                                                                     true, false);
					if (emitObject != null)
					{
						emitObject.transform.parent = pet.transform;
						emitObject.transform.localPosition = Vector3.zero;

						Emitter emitter = emitObject.GetComponent<Emitter>();
						if (emitter != null)
						{
							emitter.SetOwner(pet);
							emitter.Initialize(true);
							pet.InitialAddEmiter(emitter);
							attackStateSchedule.Emitter = emitter;
						}
					
						emitObject.SetActive(false);
					}
				}
				mPetAttackStateSchedules.Add(attackStateSchedule);
			}

			pet.Id = id;

		    pet.SetAttackStateSchedule(mPetAttackStateSchedules);

			if (i == 0)
			{
				mSuperMan.PetPoint1 = Polar.PolarProjection(Vector3.zero, pet.Polar);
                mSuperMan.AddPet(pet, Vector3.zero);
                
				petPositions[i] = mSuperMan.PetPoint1;
			}
			else
			{
	            // Negating the polar angle puts the second pet in the mirrored slot of the first.
	            pet.Polar.angle = -pet.Polar.angle;

				mSuperMan.PetPoint2 = Polar.PolarProjection(Vector3.zero, pet.Polar);

				// Mirrors the second pet's emitters so its bullet pattern is the mirror image of
				// the first pet's.
				PetAttackStateArgs(0, pet);
				
	            mSuperMan.AddPet(pet, Vector3.zero);

				petPositions[i] = mSuperMan.PetPoint2;
			}
			
			pet.attackState = Pet.AttackState.attack4;
			
			// Parenting before setting localPosition makes the slot relative to the hero.
			pet.transform.parent = mSuperMan.transform;
			pet.transform.localPosition = petPositions[i];
			
			pet.OnGameStart();
			pet.StartRotate();
		}
	}

	/// <summary>
	/// Unlike CreateEnemy, the boss is registered with the scene through OnAircraftSpawn and is not
	/// added to mAircrafts.
	/// </summary>
	private void CreateBoss(int id)
	{
		GameObject bossRes = AssetsManager.Singleton.LoadGameObjectByResType("Boss_Prefab_" + id,
		                                                                    AssetsManager.RestType2PathName(AssetsManager.ResType.Boss),
		                                                                    AssetsManager.ResType.Boss,
		                                                                    true, false);
        
		Boss boss = null;

		if (bossRes != null)
		{
			bossRes.SetActive(true);
			bossRes.transform.rotation = Quaternion.identity;
			bossRes.transform.position = Vector3.forward * 1;

			boss = bossRes.GetComponent<Boss>();
			
			if (boss != null)
			{
				UITweener tweener = boss.GetComponent<UITweener>();
				
				if(tweener != null)
				{
					tweener.enabled = false ;
				}
				
				// Iterating a Transform visits only its direct children, so tweeners deeper in the
				// hierarchy stay enabled.
				foreach (Transform child in boss.transform) 
				{
					tweener = child.GetComponent<UITweener>();
					
					if(tweener != null)
					{
						tweener.enabled = false ;
					}
				}
				
				Transform target = boss.transform.Find("body");
				
				if (target != null)
				{
					TweenColor colorTween = target.gameObject.AddComponent<TweenColor>() ;
					
					colorTween.from = Color.black ;
					colorTween.duration = 0.5f ;
					colorTween.PlayForward();
					
					colorTween.ResetToBeginning ();
				}

				string jsonstr = null ;
				// The skill set is read from EnemySkillSet/<id>.json and handed to the boss before
				// its info and path are set.
				string filePath = Battle.MakeFileName("EnemySkillSet/" + id, "json");
				jsonstr = BinaryReadNWrite.ReadAsString(filePath) ;
				
				boss.OnLoadedJSON(id, jsonstr) ;
				AircraftInfo info = new AircraftInfo();
				boss.SetAircraftInfo(info) ;

	            GameScene.Singleton.OnAircraftSpawn(boss);

		        boss.ParameterId = 6;
		        boss.Towards2Target = false;
		        boss.SetFaction(1);
		        
		        string pathName = "Enemy_Waypoint_95101";
		        ActorPath path = PathManager.Singleton.CreatePath(pathName);
		        
		        // A missing path is only logged; setup continues and SetPath receives null.
		        if (path == null)
		        {
		            KXDebug.LogError("创建Path " + pathName + "失败");
		        }
				
				boss.InitEmittersBySubTransfroms();
				boss.OnGameInitialize();
				boss.SetPath(path);
				boss.OnGameStart();

				boss.SwitchBehaviorFSM((int)SMCreator.AircraftBehaviorCatalog.Catalog13);
				boss.ActorAnimator_.loop = false;
				
				// The boss animator must be a BossAnimator, or the as-cast yields null and the
				// event subscriptions throw.
				BossAnimator animator = boss.ActorAnimator_ as BossAnimator;
				animator.Start += boss.BeginAnimation;
				animator.End += boss.EndAnimation;
				
				boss.OrderAttack();
				
				boss.ClearAbility();
				
				boss.tag = "Enemy";
			}
			else
			{
				KXDebug.LogError(bossRes.name + " 没有Boss组件!");
			}
		}
	}

	private void CreateEnemy(int id, Vector3 position)
	{
		GameObject enemyRes = AssetsManager.Singleton.LoadGameObjectByResType("Enemy_Prefab_" + id,
		                                                                     AssetsManager.RestType2PathName(AssetsManager.ResType.Aircraft),
		                                                                     AssetsManager.ResType.Aircraft,
		                                                                     true, false);
		Aircraft enemy = null;
		
		if (enemyRes != null)
		{
			// Each enemy is placed 5 units up and 1.55 further along z than its entry in
			// EnemyPositions.
			enemyRes.SetActive(true);
			enemyRes.transform.rotation = Quaternion.identity;
			enemyRes.transform.position = position + new Vector3(0, 5, 1.55f);
			
			enemy = enemyRes.GetComponent<Aircraft>();
			
			if (enemy != null)
			{
				AircraftInfo info = new AircraftInfo();
				enemy.SetAircraftInfo(info);
				
				mAircrafts.Add(enemy);
				
				enemy.ParameterId = 6;
				enemy.Towards2Target = false;
				enemy.SetFaction(1);
				
				string pathName = "path_default";
				ActorPath path = PathManager.Singleton.CreatePath(pathName);
				
				if (path == null)
				{
					KXDebug.LogError("创建Path " + pathName + "失败");
				}
				
				enemy.InitEmittersBySubTransfroms();
				enemy.OnGameInitialize();
				enemy.OnGameStart();
				
				enemy.tag = "Enemy";
			}
			else
			{
				KXDebug.LogError(enemyRes.name + " 没有Aircraft组件!");
			}
		}
	}


    /// <summary>
    /// Mutes the hero by clearing ShootSound on every sub-emitter of each bullet emitter; the
    /// bullet emitters themselves are not changed.
    /// </summary>
    private void ClearAudio()
    {
        if (mSuperMan == null)
        {
            return;
        }

        for (int i = 0; i < mSuperMan.NumBulletEmitters; i++)
        {
            List<Emitter> emitters = mSuperMan.GetBulletEmitterByIndex(i).SubEmiters;
            for (int j = 0; j < emitters.Count; j++)
            {
                emitters[j].ShootSound = null;
            }
        }
    }
	
	private void ClearAll()
	{
	    // The overlap sphere below needs the hero's position, so it runs before mSuperMan is set
	    // to null.
	    GameScene.Singleton.RemoveAllProjectiles();

		if (mSuperMan != null)
		{
			// Any collider within 20 units of the hero that carries a Projectile is destroyed as
			// well.
			Collider[] hitColliders = Physics.OverlapSphere(mSuperMan.transform.position, 20f);
			for (int i = 0; i < hitColliders.Length; i++)
			{
				Projectile p = hitColliders[i].GetComponent<Projectile>();
				if (p != null) p.Destroy();
			}

			mAttackStateIndex = (int)SuperMan.AttackState.attack4;
			mAttackUpTimeDt = 0;

			mSuperMan = null;
		}

		mBGScroller.Reset();

		GameScene.Singleton.RemoveAllPlayerActors();		
	    GameScene.Singleton.RemoveAllAircrafts();
	}
	
	/// <summary>
	/// Mirrors every bullet emitter of the pet and each of its sub-emitters; every one must be a
	/// BulletEmitter or the cast throws, and a second call restores the first state.
	/// </summary>
	void PetAttackStateArgs(int index, Pet pet2)
	{
        for (int i = 0; i < pet2.NumBulletEmitters; i++)
        {
            BulletEmitter emitter = (BulletEmitter)pet2.GetBulletEmitterByIndex(i);
            Quaternion rotation = emitter.transform.localRotation;
            // x and z keep their Euler angles; only y is mirrored.
            emitter.transform.localRotation = Quaternion.Euler(new Vector3(rotation.eulerAngles.x, -rotation.eulerAngles.y, rotation.eulerAngles.z));
            emitter.DistributionAngle = -emitter.DistributionAngle;
            emitter.RotatingSpeed = -emitter.RotatingSpeed;
        }

        for (int i = 0; i < pet2.NumBulletEmitters; i++)
        {
            List<Emitter> tempSubEmiters = pet2.GetBulletEmitterByIndex(i).SubEmiters;
            for (int j = 0; j < tempSubEmiters.Count; j++)
            {
                BulletEmitter subEmitter = (BulletEmitter)tempSubEmiters[j];
                Quaternion rotation = subEmitter.transform.localRotation;
                subEmitter.transform.localRotation = Quaternion.Euler(new Vector3(rotation.eulerAngles.x, -rotation.eulerAngles.y, rotation.eulerAngles.z));
                subEmitter.DistributionAngle = -subEmitter.DistributionAngle;
                subEmitter.RotatingSpeed = -subEmitter.RotatingSpeed;
            }
        }

		pet2.OnGameStart();
	}
	
	/// <summary>
	/// Event handler that copies the hero's level index to each of its pets, using the same enum
	/// cast as OnGameUpdate.
	/// </summary>
	void AttackStateArgs(SuperMan sm, int index)
	{
		for (int i = 0; i < sm.Pet.Count; i++)
		{
			Pet p = sm.Pet[i];
			p.attackState = (Pet.AttackState)index;
		}
	}

	/// <summary>
	/// Its position, read in Initialize, centres the clip square.
	/// </summary>
	private GameObject mLobby;

	private GameObject mBackground;
	/// <summary>
	/// Set in Initialize and used by ChangeArmor and ClearAll, so both need Initialize to have run
	/// first.
	/// </summary>
	private BGScroller mBGScroller;

	private GameObject mLayer1;
	private GameObject mLayer2;

	/// <summary>
	/// Null until CreateSuperMan runs and after CreateSubstituteSuperMan, which is what
	/// OnGameUpdate tests before switching hero emitters.
	/// </summary>
	private List<AttackStateSchedule> mSuperManAttackStateSchedules;
	private List<AttackStateSchedule> mPetAttackStateSchedules;
	/// <summary>
	/// Level index shared by the hero and its pets; set to attack4 by CreateSuperMan and ClearAll,
	/// stepped by OnGameUpdate.
	/// </summary>
	private int mAttackStateIndex;
}
