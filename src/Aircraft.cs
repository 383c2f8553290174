/*
 * Models an enemy aircraft actor: it owns bullet emitters, derives attack and defence from base
 * values times multipliers, and drives behaviour, steering, regeneration and a hit flash every
 * tick. InitEmittersBySubTransfroms reads the prefab name from the AircraftInfo, so
 * SetAircraftInfo has to come first. OnGameInitialize builds the animator and behaviour FSM, plus
 * a life bar for higher tiers. OnGameStart then initializes whatever emitters were collected and
 * pushes Force to them. Path nodes queue a behaviour switch through OnNodeNotify, which
 * OnGameUpdate applies on its next tick; OnHit lowers HP, reveals the life bar and restarts the
 * flash, while drops and the death effect come from preloaded pools.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class Aircraft: Actor
{ 
    /// <summary>
    /// Caps how many emitter slots WriteEmitterJson writes; when there are fewer emitters, the
    /// remaining slots are padded with empty names up to this count.
    /// </summary>
    public const int            MaxAttachedEmiters = 8;
    
    // 飞机默认转向速度，单位为弧度/秒
    public const float          DefaultRotSpeed = (Mathf.PI/5.0f);  //每0.5s转动18度 (π/10)
    /// <summary>
    /// Length in seconds of the hit flash; mTwinkleTimer starts at this value so no flash plays
    /// until OnHit resets it to zero.
    /// </summary>
    protected const float       TwinkleTime  = 0.25f;

    /// <summary>
    /// The numeric order matters: OnGameInitialize tests Tier &gt; Tiers.C, so B, A, S and Boss get
    /// a life bar while D and C do not.
    /// </summary>
    public enum                 Tiers      // 飞机按档次划分
    {
        D   = 0,
        C   = 1,
        B   = 2,
        A   = 3,
        S   = 4,
        Boss = 5
    }
    
    [HideInInspector]
    public int                  ParameterId;    
    public string               DieEffect;
    
    protected Lifebar           mLifebar;
    protected List<Emitter>     mEmitters   = new List<Emitter>();    
    /// <summary>
    /// Duration copied from mNextBehaviorTimedout at the moment a queued behaviour switch is
    /// applied.
    /// </summary>
    protected float             mPathBehaviorTimedout = 0.0f;
    /// <summary>
    /// Behaviour queued for the next OnGameUpdate; -1 means nothing is pending, and it is set back
    /// to -1 once the switch is applied.
    /// </summary>
    protected int               mBehavior2Switch      = -1;    
    /// <summary>
    /// Multipliers that Force, Def and HpIncrease apply on top of the base values; they start at 1
    /// so base and effective values match.
    /// </summary>
    private float               mForceIncrease         = 1f;
    private float               mDefIncrease         = 1f;
    private float               mHpIncrease          = 1f;
    
    private int                 mId;
    protected int               mWaveIndex;
    protected int               mCrewId;
        
    /// <summary>
    /// Duration taken from the last path node, held until the queued switch is applied.
    /// </summary>
    protected float             mNextBehaviorTimedout = 0.0f;
    protected ItemDropInfo      mDropInfo   = new ItemDropInfo();    

    [HideInInspector]
    public bool                 Towards2Target  = true;

    [HideInInspector]
    public List<EventDelegate>  PathEnd = new List<EventDelegate>();
    
    protected float             mDisturbMovement = 0.0f;
    protected float             mPathVelocity = 0.0f;

    protected AircraftInfo      mAircraftInfo;

    /// <summary>
    /// Seconds accumulated toward the next once-per-second regeneration step.
    /// </summary>
    protected float             mRegenHPDT;

    private Tiers               mTier;
    private float               mForce;
    private float               mBaseForce;
    private float               mDef;
    private float               mBaseDef;
    private float               mRegenHP;
    protected float             mTwinkleTimer = TwinkleTime;
    private bool                mInvincible;
    public virtual int Id
    {
        get { return mId; } set { mId = value; }
    }
    public int CrewId
    {
        get { return mCrewId; }
        set { mCrewId = value; }
    }
    public virtual float OrderTime() { return 0.0f; }
    public int WaveIndex{ get { return mWaveIndex; } set { mWaveIndex = value; } }

    public float PathBehaviorTimedout { get { return mPathBehaviorTimedout; } }
    public float DisturbMovementVal { get { return mDisturbMovement; } }
    public float PathVelocity { get { return mPathVelocity; } }   

    public Lifebar lifebar { get { return mLifebar; } }

    public Tiers Tier { get { return mTier; }  set{ mTier = value; } }
    public float Force 
    { 
        // The getter uses mBaseForce times the multiplier; the setter keeps the base that gives
        // the value set.
        get { return mBaseForce * mForceIncrease; }
        set { 
            // The emitters get the value set, which the Force getter returns too.
            mForce = value;
            // Example: with mForceIncrease 2, setting Force to 50 stores a base of 25, and the
            // getter returns 25 * 2 = 50.
            mBaseForce = mForce / mForceIncrease;
            for (int i = 0;i < mEmitters.Count; i++)
            {
                mEmitters[i].SetForce(mForce);
            }
        } 
    } //发射物的叠加攻击力
    public float BaseForce 
    {
        get { return mBaseForce; }    
        set { 
            // Example: BaseForce 30 with ForceIncrease 2 sends 60 to every emitter.
            mBaseForce = value;
            for (int i = 0;i < mEmitters.Count; i++)
            {
                // Emitters get the multiplied Force, as the ForceIncrease setter pushes it.
                mEmitters[i].SetForce(Force);
            }
        } 
    }//飞机的基础攻击力

    /// <summary>
    /// As with Force, the getter scales BaseDef, and the setter keeps the base that gives the value
    /// set.
    /// </summary>
    public float Def { get { return DefIncrease * mBaseDef; } set { mDef = value; mBaseDef = mDef / DefIncrease; } }
    /// <summary>
    /// Writing the base has no side effects; Def picks it up on its next read.
    /// </summary>
    public float BaseDef { get { return mBaseDef; } set { mBaseDef = value; } }
    public float ForceIncrease
    {
        get { return mForceIncrease; }
        set
        {
            // Emitters hold a force value of their own, so every multiplier change re-sends the
            // effective Force to each of them.
            mForceIncrease = value;
            for (int i = 0; i < mEmitters.Count; i++)
            {
                mEmitters[i].SetForce (Force);
            }
        }
    }
    public float DefIncrease
    {
        get { return mDefIncrease; }
        set
        {
            // Nothing is pushed here, because Def multiplies by this value each time it is read.
            mDefIncrease = value;
        }
    }
    public float HpIncrease
    {
        get { return mHpIncrease; }
        set
        {
            mHpIncrease = value;
            // Example: a BaseHP of 100 with a multiplier of 1.5 gives a buffed max of 150.
            SetMaxHPForBuff (BaseHP * mHpIncrease);
        }
    }
    
    /// <summary>
    /// Fraction of MaxHP restored per elapsed second in OnGameUpdate.
    /// </summary>
    public float RegenHP { get { return mRegenHP; } set { mRegenHP = value; } }

    public virtual bool Invincible { get { return mInvincible; } set { mInvincible = value; } }

    public int NumBulletEmitters { get { return mEmitters.Count; } }
    public AircraftInfo     AircraftInfo_               { get { return mAircraftInfo; } }
    public ItemDropInfo     DropInfo                    { get { return mDropInfo; } }

    public override ActorType GetActorType()
    {
        return ActorType.Aircraft;
    }
    
    /// <summary>
    /// Returns null rather than throwing when the actor is not an aircraft, so callers can test the
    /// result.
    /// </summary>
    public static Aircraft ActorCast2Aircraft(Actor ac)
    {
        if (ac.GetActorType() == Actor.ActorType.Aircraft)
        {
            return (Aircraft)ac;
        }
        return null;
    }
    
    public void InitEmittersBySubTransfroms()
    {
        // Clearing first drops any emitters added earlier through InitialAddEmiter or
        // InitialAddEmitter.
        mEmitters.Clear();
        
        // Needs SetAircraftInfo first; the literal name "null", even with surrounding spaces,
        // means the aircraft has no emitter.
        if (AircraftInfo_ != null &&  AircraftInfo_.mEmitterPrefab.Trim() != "null" )
        {
            GameObject em = AssetsManager.Singleton.LoadGameObjectByResType(AircraftInfo_.mEmitterPrefab, "Prefabs/Projectiles/Enemy", AssetsManager.ResType.Projectile);
            if (em != null)
            {
                // The loaded emitter is parented at the aircraft's origin so it moves and turns
                // with the body.
                em.transform.parent        = transform;
                em.transform.localPosition = Vector3.zero;
                Emitter       bulletEmitter = em.GetComponent<Emitter>();
                if (bulletEmitter != null)
                {
                    // Only objects that carry an Emitter are tracked; any other object stays
                    // parented but is not added to the list.
                    bulletEmitter.SetOwner(this);
                    mEmitters.Add(bulletEmitter);
                }
                else
                {
                    KXDebug.Log(em.name + "找不到BulletEmitter组件");
                }
            }
            else
            {
                KXDebug.Log("找不到EmitterPrefab： " + AircraftInfo_.mEmitterPrefab);
            }
        }
    }
    
    public void InitialAddEmiter(Emitter be)
    {
        // The Contains check keeps an emitter from being registered twice, which would make it
        // receive SetForce and Initialize twice per call.
        if (be != null && !mEmitters.Contains(be))
        {
            mEmitters.Add(be);
        }
    }
    
    public void InitialAddEmitter(Emitter be, Vector3 localOffset, Quaternion localRot)
    {
        if (be != null && !mEmitters.Contains(be))
        {
            // Unlike InitialAddEmiter, this also parents the emitter and places it at the given
            // local offset and rotation.
            be.transform.parent        = transform;
            be.transform.localPosition = localOffset;
            be.transform.localRotation = localRot;
            mEmitters.Add(be);
        }
    }
    
    public void SetAircraftInfo(AircraftInfo info)
    {
        mAircraftInfo = info;
    }

    public void SetDropInfo(ItemDropInfo info)
    {
        mDropInfo = info;
    }
    
    public void WriteEmitterJson(LitJson.JsonData jd)
    {
        // Numbers each child that carries an Emitter as em0, em1 and so on, writing its name and
        // its local x and z; children without an Emitter do not use up a slot.
        int count = 0;
        string key = "em";
        foreach (Transform t in transform)
        {
            Emitter be = t.GetComponent<Emitter>();
            if (be != null)
            {
                string     name       = key + count;                    // em#
                jd[name] = t.name;                              // em1 = "name"

                string     posx_key   = name + "_x";                    // em#_x
                jd[posx_key] = t.localPosition.x;               // em0_x = data

                string     posz_key   = name + "_z";                    // em0_z
                jd[posz_key] = t.localPosition.z;               // em0_z = data
                count++;
            }
            
            // Stops after MaxAttachedEmiters emitters so the slot keys never go past em7.
            if (count >= MaxAttachedEmiters)
            {
                break;
            }
        }        
        // Example: with three emitters, em0 to em2 hold names and em3 to em7 are set to empty
        // strings, so a reader always finds all eight name keys; only filled slots get _x and _z
        // keys.
        for (int i = count; i < MaxAttachedEmiters; i++)               // 剩下的以'' 补齐
        {
            string     name       = key + i;
            jd[name] = string.Empty;
        }       
    }

    public Emitter GetBulletEmitterByIndex(int i)
    {
        if (i >= 0  && i < mEmitters.Count)
        {
            return mEmitters[i];
        }
        
        return null;
    }

    /// <summary>
    /// Reads the pair of keys that WriteEmitterJson writes; the stored z value becomes Offset.y.
    /// </summary>
    public static void BulletEmitterInfoFromJson(string emName, LitJson.JsonData jd, ref BulletEmitterInfo info)
    {
        string     posx_key   = emName + "_x";
        info.Offset.x = (float)((double)jd[posx_key]);
        
        string     posz_key   = emName + "_z";
        info.Offset.y = (float)((double)jd[posz_key]);
    }
    
    public override void OnGameInitialize()
    {
        mAnimator = new AircraftAnimator();
        mAnimator.Initialize(gameObject);
        
        // The FSM is built before the behaviour provider fills it, and Start relies on those
        // behaviours being registered.
        mBehaviorFSM = new ActorBehaviorFSM(this);
        mBehaviorProvider = new BasicAircraftBehaviors();                                  // 初始化基本飞机行为
        mBehaviorProvider.InitializeFSM(mBehaviorFSM);
        mBehaviorFSM.Start((int)AircraftBehaviorCatalog.Move);          // 启动

        // 设置自身的默认属性
        SetMaxHP(100f);
        if (Tier > Tiers.C)
        {
            Createlifebg();
        }
    }

    public virtual void Createlifebg()
    {
        // The life bar is a UI object placed under the NGUI camera's parent and kept hidden until
        // OnHit shows it on the first hit.
        GameObject g = AssetsManager.Singleton.LoadGameObjectByResType("Aircraft_lifebar",AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject),AssetsManager.ResType.UIObject);
        g.transform.parent = Game.NGUICamera.transform.parent;
        g.transform.localPosition = g.transform.position;
        g.transform.localScale = new Vector3(1, 1, 1);
        g.SetActive(false);
        mLifebar = g.GetComponent<Lifebar>();
        mLifebar.OnGameInitialize();
    }
    
    public override void OnGameStart()
    {
        base.OnGameStart();
        
        // Each emitter is initialized and bound to this aircraft here, since emitters added
        // through InitialAddEmiter or InitialAddEmitter never had SetOwner called.
        for (int i = 0; i< mEmitters.Count; i++)
        {
            mEmitters[i].Initialize(true);
            mEmitters[i].SetOwner(this);
        }

        // Force is pushed after initialization so each emitter starts with the current effective
        // attack value.
        for (int i = 0; i< mEmitters.Count; i++)
        {
            mEmitters[i].SetForce(Force);
        }
    }
    
    public override void OnNodeNotify(NPPath.Pt pt)     // 响应运行路径上点通知
    {
        // The switch is only recorded here; OnGameUpdate applies it, together with the duration,
        // on its next tick.
        mBehavior2Switch        = pt.Behavior;
        mNextBehaviorTimedout   = pt.BehaviorDuration;
        mDisturbMovement        = pt.Disturbance;
        mPathVelocity           = pt.Veloc;
    }

    public virtual void SwitchBehaviorFSM(int bt)
    {
        // Starts the FSM now and also queues the same behaviour, so the next OnGameUpdate calls
        // Switch2 with it and refreshes mPathBehaviorTimedout from mNextBehaviorTimedout.
        mBehavior2Switch = bt;
        BehaviorFSM.Start(bt);
    }
    
    //让飞机朝向目标方向飞
    protected void TowardsToTarget()
    {
        if (ActorTarget != null)
        {
            Vector3 dir = ActorTarget.transform.position - transform.position;
            Quaternion q = Quaternion.LookRotation(dir.normalized, Game.Up);
            
            // DefaultRotSpeed * Time.deltaTime is a Lerp fraction, not an angle: at 60 frames per
            // second it is about 0.628 * 0.0167 ≈ 0.0105, so each frame closes roughly 1% of the
            // remaining turn. This uses Time.deltaTime, not the scene's scaled dt.
            transform.rotation = Quaternion.Lerp(transform.rotation, q, DefaultRotSpeed * Time.deltaTime);
        }
    }
    
    public override void OnPathUpdate(ActorPath.QuatT qt)
    {
        // Adds a turn step on each path update, in addition to the one OnGameUpdate makes.
        if (Towards2Target && ActorTarget != null)
        {
            TowardsToTarget();
        }
    }

    public override void OnPathEnd(GameObject g)
    {
        // 如果呼叫方没有指定回调，则直接销毁自己        
        if (PathEnd.Count > 0)
        {
            // When any callbacks are registered, the aircraft stays alive and the callbacks decide
            // what happens next.
            EventDelegate.Execute(PathEnd);
        }
        else
        {
            Destroy();
        }
    }
    
    public virtual void OnHit(Double damage)
    {
        // Zero damage is ignored, so no flash is triggered; negative damage passes this check and
        // raises HP.
        if (IsDead || damage == 0 || Invincible)
        {
            return;
        }
        // The life bar, which is made only for tiers above C, is revealed on the first hit that
        // lands.
        if (mLifebar != null && !mLifebar.gameObject.activeSelf)
        {
            mLifebar.gameObject.SetActive(true);
        }
        // Damage arrives as a double and is narrowed to float for HP.
        SetHP(HP - (float)damage);
        CreateFloatingLabel(transform.position, (long)damage);
        // Resetting the timer restarts the flash that OnGameUpdate plays over TwinkleTime.
        mTwinkleTimer = 0f;
    }
    
    public override void SetHP(float hp)
    {
        base.SetHP(hp);
        
        if (mLifebar != null)
        {
            // The bar shows the HP fraction; for example, 30 of 120 HP sets it to 0.25.
            mLifebar.SetValue(HP / MaxHP);
        }
    }
    
    public void UpdateLifeValue(Action<Lifebar> act)
    {
        // Unless Createlifebg has run, mLifebar is null, and the callback receives it as it is.
        act(mLifebar);
    }
       
    private void CreateFloatingLabel(Vector3 position, long DamageValue)
    {
        
    }
    
    // 创建死亡溅射效果
    public virtual void CreateDieEffect()
    {
        // Only an exactly empty name skips the effect.
        if (DieEffect == string.Empty)
        {
            return;
        }
        
        // The effect comes from the scene's preload pool and is placed at the aircraft's position
        // and rotation.
        GameObject gameObj = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(DieEffect, AssetsManager.ResType.Effect);

        if (gameObj != null)
        {
            gameObj.SetActive(true);
            gameObj.transform.position = transform.position;
            gameObj.transform.rotation = transform.rotation;
            SpecialEffect effect = gameObj.GetComponent<SpecialEffect>();
            if (effect != null)
            {
                // The effect is given its prefab name before Initialize runs.
                effect.PrefabName = DieEffect;
                effect.Initialize();
            }
        }
        else
        {
            KXDebug.LogError("找不到" + DieEffect + "效果，请检查名字！");   
        }
    }

    public void DestroyLifebar()
    {
        if (mLifebar != null)
        {
            // The life bar is handed back through AssetsManager under its object name, the same
            // manager that loaded it.
            AssetsManager.Singleton.DestroyGameObject(mLifebar.gameObject,AssetsManager.ResType.UIObject,mLifebar.gameObject.name);
        }
    }
    
    public override void OnGameUpdate(float dt)
    {
        if (mAnimator != null)
        {
            mAnimator.SyncGameSceneTimeScale();
        }
        // The incoming dt only gates the update: a zero or negative step skips everything except
        // the animator's time-scale sync.
        if (dt <= 0.0f)
        {
            return;
        }

        // The step actually used is the scene's TimeDelta scaled by this actor's SelfTimeScale.
        dt = GameScene.Singleton.TimeDelta * SelfTimeScale;
        // The target is reassigned every tick, so steering always follows the scene's mSuperMan.
        SetActorTarget(GameScene.Singleton.mSuperMan);
        
        if (mBehaviorFSM != null)
        {
            // Applies a switch queued by OnNodeNotify or SwitchBehaviorFSM once, then clears the
            // queue with -1.
            if (mBehavior2Switch >= 0)
            {
                mPathBehaviorTimedout = mNextBehaviorTimedout;
                mBehaviorFSM.Switch2(mBehavior2Switch);
                mBehavior2Switch = -1;
            }

            mBehaviorFSM.UpdateBehaviors();            
        }
        
        if (Towards2Target)
        {
            TowardsToTarget();
        }

        // Zeroing the x Euler angle after steering removes pitch, keeping the aircraft level
        // wherever the target sits.
        Quaternion q =  transform.rotation;
        Vector3 e = q.eulerAngles;
        e.x = 0;
        q.eulerAngles = e;
        transform.rotation = q;

        
        // 迭代器遍历buff和Ability
        List<BasicAbility> abilities = new List<BasicAbility>();
        List<Buff>  buffs = new List<Buff>();
        // Values are copied into lists first, so an update that adds or removes entries does not
        // disturb iteration over the maps.
        foreach (KeyValuePair<Type, BasicAbility> pair in mAbilityMap)
        {
            abilities.Add(pair.Value);
        }
        foreach (KeyValuePair<Type, Buff> pair in mBuffMap)
        {
            buffs.Add(pair.Value);
        }
        
        for (int i = 0; i < abilities.Count; i++)
        {
            abilities[i].OnGameUpdate(dt);
        }
        
        for (int i=0;i < buffs.Count;i++)
        {
            buffs[i].OnGameUpdate(dt);
        }
        
        //更新时间间隔内的血量变化
        if (RegenHP != 0 && HP != MaxHP)
        {
            // Regeneration runs in whole-second steps: for example, MaxHP 200 and RegenHP 0.05 add
            // 10 HP each time the accumulator reaches 1, and any time past 1 is dropped when it
            // resets to 0.
            mRegenHPDT += dt;
            if (mRegenHPDT >= 1)
            {
                float regenHP = MaxHP * RegenHP;
                SetHP(HP + regenHP);
                mRegenHPDT = 0;
            }
        }
        
        if (mAnimator != null && mAnimator.SpineAnim != null && mTwinkleTimer < TwinkleTime)
        {
            mTwinkleTimer += dt;
            float twinkleWeight = 0f;
            // The flash weight rises from 0 to 1 over the first half and falls back over the
            // second: it is 0.5 at 0.0625 s, 1 at 0.125 s and 0.5 again at 0.1875 s.
            float halfTime = TwinkleTime / 2;
            
            if (mTwinkleTimer < halfTime)
                twinkleWeight = (mTwinkleTimer) / halfTime;
            else
                twinkleWeight = (TwinkleTime - mTwinkleTimer) / halfTime;
            mAnimator.SpineAnim.renderer.material.SetFloat("_TwinkeWeight", twinkleWeight);
            // The last step can overshoot TwinkleTime and make the weight negative, e.g. 0.26 s
            // gives -0.08, so the weight is forced back to 0.
            if (mTwinkleTimer >= TwinkleTime)
            {
                mAnimator.SpineAnim.renderer.material.SetFloat("_TwinkeWeight", 0);
            }
        }
    }
    
    // 攻击指令
    public virtual void OrderAttack() {}
    
    /// <summary>
    /// Runs the action on each registered emitter in list order.
    /// </summary>
    public void IteraterAllEmiters(Action<Emitter> act)
    {        
        for (int i = 0; i < mEmitters.Count; i++)
        {
            act(mEmitters[i]);
        }
    }
    
    // 处理掉落
    public virtual void ItemsDropped()
    {
        // Each dropped object is fetched from the preload pool, activated at the aircraft's
        // position, registered with the scene, then initialized; a missing pool entry is logged
        // and skipped.
        GamePreload gamePreload = GameScene.Singleton.PreloadStuff;
        
        // Each of the three bonus slots spawns its item as many times as its quantity says,
        // building the full prefab name from the slot's bonus item value.
        for (int i = 0; i < DropInfo.mItemQty01; ++i)               // BonusItem 01 type
        {
            string prefabName01                     = ResourceNameUtil.BuildResourceName(DropInfo.mBonusItem01,
                             ResourceCatelog.ITEM, ResourceDetail.PREFAB);   // BuildName全名
            GameObject itemGameObject = gamePreload.FetchPreloadedItem(prefabName01, AssetsManager.ResType.Item);
            
            if (itemGameObject != null)
            {
                itemGameObject.SetActive(true);
                itemGameObject.transform.position = transform.position;
                Item item = itemGameObject.GetComponent<Item>();
                if (item != null)
                {
                    GameScene.Singleton.OnItemSpawn(item);
                    item.Initialize();
                }
            }
            else
            {
                KXDebug.LogError("找不到预制物体： " + prefabName01);
            }                                       
        }
        
        for (int i = 0; i < DropInfo.mItemQty02; ++i)               // BonusItem 02 type
        {
            string prefabName02                     = ResourceNameUtil.BuildResourceName(DropInfo.mBonusItem02,
                            ResourceCatelog.ITEM, ResourceDetail.PREFAB);
            
            GameObject itemGameObject = gamePreload.FetchPreloadedItem(prefabName02, AssetsManager.ResType.Item);
            if (itemGameObject != null)
            {
                itemGameObject.SetActive(true);
                itemGameObject.transform.position = transform.position;
                Item item = itemGameObject.GetComponent<Item>();
                if (item != null)
                {
                    GameScene.Singleton.OnItemSpawn(item);
                    item.Initialize();
                }
            }
            else
            {
                KXDebug.LogError("找不到预制物体： " + prefabName02);
            }
        }  
        
        for (int i = 0; i < DropInfo.mItemQty03; ++i)               // BonusItem 03 type
        {
            string prefabName03 = ResourceNameUtil.BuildResourceName(DropInfo.mBonusItem03,
                                    ResourceCatelog.ITEM, ResourceDetail.PREFAB);
            
            GameObject itemGameObject = gamePreload.FetchPreloadedItem(prefabName03, AssetsManager.ResType.Item);
            if (itemGameObject != null)
            {
                itemGameObject.SetActive(true);
                itemGameObject.transform.position = transform.position;
                Item item = itemGameObject.GetComponent<Item>();
                if (item != null)
                {
                    GameScene.Singleton.OnItemSpawn(item);
                    item.Initialize();
                }
            }
            else
            {
                KXDebug.LogError("找不到预制物体： " + prefabName03);
            }
        }
        
        // 掉落宝石处理
        string[] itemPrefabName   =new String[]{"Item_Prefab_10008", "Item_Prefab_10009", "Item_Prefab_10010", "Item_Prefab_10011", "Item_Prefab_10012"};
        // Needs AircraftInfo set; each stone count spawns that many copies of the prefab at the
        // same index in itemPrefabName.
        int[]    itemNum          =new int[]{AircraftInfo_.blue_stoneNum, AircraftInfo_.green_stoneNum, AircraftInfo_.purple_stoneNum, AircraftInfo_.red_stoneNum, AircraftInfo_.yellow_stoneNum};
        for (int j = 0; j < itemPrefabName.Length; j ++)
        {
            for (int i = 0; i < itemNum[j]; ++i)
            {
                GameObject itemGameObject = gamePreload.FetchPreloadedItem(itemPrefabName[j], AssetsManager.ResType.Item);
                if (itemGameObject != null)
                {
                    itemGameObject.SetActive(true);
                    itemGameObject.transform.position = transform.position;
                    Item item = itemGameObject.GetComponent<Item>();
                    if (item != null)
                    {
                        GameScene.Singleton.OnItemSpawn(item);
                        item.Initialize();
                        // True only when the runtime type is exactly Aircraft, since this object
                        // is always an Aircraft or a subclass; subclasses also scatter their
                        // stones 1.5 times as far.
                        if (GetType().IsAssignableFrom(typeof(Aircraft)))
                        {
                            item.SetScatterDirection(new Vector2(-90f,90f));
                        }
                        else
                        {
                            item.SetScatterDirection(new Vector2(-90f,90f));
                            item.SetScatterDistance(item.ScatterDistance*1.5f);
                        }
                    }
                }
                else
                {
                    KXDebug.LogError("找不到Item： blue_stone" );
                }
            }            
        }
    }
}
