/*
 * Drives the player's aircraft: Awake binds battle UI widgets and attaches shield, power-max and
 * tail effects. OnGameInitialize then builds the animator and behavior FSM, registers with
 * GameScene and copies bomb and shield stocks from PlayerInfo. Each OnGameUpdate applies a queued
 * behavior switch, updates pets, abilities and buffs, ends timed invincibility, restores the
 * attack-drop cooldown, regenerates HP and eases the main camera toward the player. Attack levels
 * index emitter and force pairs given through SetAttackStateSchedule, and hits lower the level at
 * most once per five seconds. SetHP clamps health and at zero spends a shield or calls Die, which
 * a death-sprint buff can postpone.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

#region

using String = System.String;

#endregion

/// <summary>
/// Pairs an emitter with the force that SwitchBulletEmitte copies into BaseForce when its attack
/// level becomes active.
/// </summary>
public class AttackStateSchedule
{
    public Emitter Emitter;
    public float Force;
}

/// <summary>
/// 玩家机
/// Gameplay layer is left, right, up, down & bf.
/// Support behavior fsm.
/// </summary>
public class SuperMan : Aircraft
{
    /// <summary>
    /// Raised by the attackState setter after each assignment that passes its null check, with the
    /// schedule index used.
    /// </summary>
    public delegate void AttackStateArgs(SuperMan sm, int index);

    /// <summary>
    /// Order matters: the setter compares levels with &gt; and uses each value as an index into
    /// mAttackStateSchedules.
    /// </summary>
    public enum AttackState
    {
        attack1,
        attack2,
        attack3,
        attack4
    }

    [HideInInspector] public UISprite HeadPortrait;
    [HideInInspector] public TweenAlpha Playerdamaged;
    [HideInInspector] public TweenAlpha Playerdamaged_white;
    /// <summary>
    /// SuperUlt and Safeguard hold the bomb and shield stocks; the BombNum and ShieldNum getters
    /// read them without a null check, so they must be assigned before those getters run.
    /// </summary>
    [HideInInspector] public SuperMan_Boom SuperUlt;

    [HideInInspector] public ItemAbility Safeguard;

    /// <summary>
    /// 宠物坐标点
    /// </summary>
    public Vector3 PetPoint1 = new Vector3(-1.5f, 0f, -0.8f);

    public Vector3 PetPoint2 = new Vector3(1.5f, 0f, -0.8f);
    private bool Down;
    public AttackState mAttackState;
    /// <summary>
    /// Added to attack1 whenever attack1 is assigned, raising the lowest reachable level; e.g. with
    /// 1, assigning attack1 yields attack2.
    /// </summary>
    public int mAttackStateIncrease = 0;
    /// <summary>
    /// Indexed by AttackState value, so it needs an entry for every level that can be assigned.
    /// </summary>
    private List<AttackStateSchedule> mAttackStateSchedules = new List<AttackStateSchedule>();
    private GameObject mSafeguardEffect;
    private GameObject mPowerMax_Effect;
    private float mSpawnTime;
    /// <summary>
    /// mInvincibleTime is stamped by the Invincible setter; OnGameUpdate clears invincibility once
    /// GameScene elapsed time passes it by mInvincibleDurationTime.
    /// </summary>
    private float mInvincibleDurationTime;
    private float mInvincibleTime;

    private float mRageDurationTime;

    [HideInInspector] public bool isDoubleClick;

    /// <summary>
    /// 基于AttackState的发射器
    /// </summary>
    private List<Emitter> mIteraterEmitters = new List<Emitter>();

    /// <summary>
    /// These multipliers start at 1 and change only by multiplying or dividing, so an Add followed
    /// by the matching Sub with the same value restores the factor, e.g. 1 × 1.5 ÷ 1.5 = 1.
    /// </summary>
    private float mMultipleScore = 1f;
    private float mMultipleExp = 1f;
    private float mItemAdsorbDistance = 1f;
    private float mMultipleCoin = 1f;

    private List<Pet> mPlayerPet = new List<Pet>();
    /// <summary>
    /// Half of the Spine renderer's bounds, filled in OnGameInitialize.
    /// </summary>
    private Vector3 mBoundSize;
    private float mMoveSpeed = 0.9f;
    private float maskY;
    /// <summary>
    /// mAttackDown allows a hit to drop the attack level; after a drop it is false until
    /// mAttackDownDT, set to 5 seconds, counts down in OnGameUpdate.
    /// </summary>
    private bool mAttackDown = true;
    private float mAttackDownDT;

    public event AttackStateArgs mAttackStateArgs;

    public override Actor.ActorType GetActorType()
    {
        return Actor.ActorType.SuperMan;
    }

    public void Awake()
    {
        
        // UI widgets are bound only in the Battle scene with an NGUI root; elsewhere they stay
        // null and OnHit and SetHP skip them.
        if (Application.loadedLevelName == "Battle" && Game.NGUIRoot != null)
        {
            HeadPortrait = Game.NGUIRoot.transform.Find("player/icon_bg/icon").GetComponent<UISprite>();
            Playerdamaged = Game.NGUIRoot.transform.Find("player_damaged").GetComponent<TweenAlpha>();
            Playerdamaged_white = Game.NGUIRoot.transform.Find("damaged_white").GetComponent<TweenAlpha>();
            Playerdamaged_white.gameObject.SetActive(false);
            mLifebar = Game.NGUIRoot.transform.Find("player/Player_lifebar").GetComponent<Lifebar>();
        }

        // Effects are attached to the player and hidden; the Invincible setter shows the shield,
        // the power-max effect is exposed through PowerMax_Effect, and a failed load is logged and
        // leaves the field null.
        mSafeguardEffect = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_Shield", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                  AssetsManager.ResType.Effect, true);
        if (mSafeguardEffect != null)
        {
            mSafeguardEffect.transform.parent   = transform;
            mSafeguardEffect.transform.localPosition = Vector3.zero;
            mSafeguardEffect.SetActive(false);
        }
        else
        {
            KXDebug.LogError("找不到Eff_Item_Shield效果，请检查名字！");
        }

        mPowerMax_Effect = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_PowerMax", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                 AssetsManager.ResType.Effect, true);
        if (mPowerMax_Effect != null)
        {
            mPowerMax_Effect.transform.parent = transform;
            mPowerMax_Effect.transform.localPosition = Vector3.zero;
            mPowerMax_Effect.SetActive(false);
        }
        else
        {
            KXDebug.LogError("找不到Eff_Item_PowerMax效果，请检查名字！");
        }

        var body = transform.Find("body");
        GameObject _go = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Plane_Player_Tail", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                AssetsManager.ResType.Effect, true);
        if (_go != null)
        {
            // The tail effect stays visible and sits behind the body at z -0.55.
            _go.transform.parent   = body;
            _go.transform.localPosition = new Vector3(0f,0f,-0.55f);
        }
        else
        {
            KXDebug.LogError("找不到Eff_Plane_Player_Tail效果，请检查名字！");
        }
    }

    /// <summary>
    /// 游戏初始化
    /// </summary>
    public override void OnGameInitialize()
    {
        ClearBuff();
        // The animator must exist before its renderer bounds are read below.
        mAnimator = new SuperManAnimator();
        mAnimator.Initialize(gameObject);
        mAnimator.SpineAnim.loop = false;
        mAnimator.SwitchAnimation((int)SuperManAnimator.AnimationName.Idle, 0f);
        mBoundSize = mAnimator.SpineAnim.renderer.bounds.size;
        mBoundSize = mBoundSize / 2;

        if (mLifebar != null)
        {
            mLifebar.OnGameInitialize();
        } 
        mBehaviorFSM = new ActorBehaviorFSM(this);
        mBehaviorProvider = new BasicSuperManBehaviors();
        mBehaviorProvider.InitializeFSM(mBehaviorFSM);
        // The FSM starts in the spawn behavior; later switches go through mBehavior2Switch and
        // OnGameUpdate.
        mBehaviorFSM.Start(BasicSuperManBehaviors.SPAWN);

        GameScene.Singleton.OnPlayerActorSpawn(this);

        mSpawnTime = GameScene.Singleton.Elapsed;

        //设置本次抓到的炸弹和护盾数量
        BombNum = PlayerInfo.Singleton.TotalBomb;
        ShieldNum = PlayerInfo.Singleton.TotalShield;
        

        // Without an NGUI camera and parent the method returns here, so maskY stays 0 and the
        // tutorial handler is not registered.
        if (Game.NGUICamera == null || Game.NGUICamera.transform.parent == null)
            return;

        Transform _mask = Game.NGUICamera.transform.parent.Find("mask/top");
        if (_mask != null)
        {
            UISprite maskSprite = _mask.GetComponent<UISprite>();
            maskY = maskSprite.CalculateBounds().size.y;
        }
        
        //注册新手引导事件
        Game.Singleton.RegisterEventHandler((int)GameEvent.EventType.TUTORIAL_REQUEST, OnTutorialEvent);
    }

    /// <summary>
    /// Depth-first: children are visited before their parent, so descendants are appended first and
    /// tr itself last, into the caller's list.
    /// </summary>
    public void FindAllChilds(List<SkeletonAnimation> spineAnims, Transform tr)
    {
        if (tr.childCount > 0)
        {
            for (var i = 0; i < tr.childCount; i++)
            {
                FindAllChilds(spineAnims, tr.GetChild(i));
            }
        }
        var _spine = tr.GetComponent<SkeletonAnimation>();
        if (_spine != null)
        {
            spineAnims.Add(_spine);
        }
    }

    /// <summary>
    /// 判断子弹是否可以射击到目标
    /// </summary>
    /// <param name="p"></param>
    public override void DetermineTarget(Projectile p)
    {
        
        // Candidates are colliders in the LaserActive layer within twice the scene height of the
        // player.
        Collider[] cols = Physics.OverlapSphere(transform.position, Game.SceneHeight * 2, 1<< LayerMask.NameToLayer("LaserActive"));

        if (cols.Length <= 0)
            return;

        Collider c;
        float _rot = 0f;
        // Bubble sort by distance to the player, nearest first, so the first qualifying enemy
        // found below is the closest.
        for (int j = 0; j < cols.Length - 1; j++)
        {
            for (int k = 0; k < cols.Length - 1 - j; k++)
            {
                if ((cols[k].transform.position - transform.position).magnitude > (cols[k + 1].transform.position - transform.position).magnitude)
                {
                    c = cols[k + 1];
                    cols[k + 1] = cols[k];
                    cols[k] = c;
                }
            }
        }

        for (int i = 0; i < cols.Length; i++)
        {
            Aircraft _aircraft = cols[i].gameObject.GetComponent<Aircraft>();
            // Only enemies of another faction that are not invincible are considered.
            if (null != _aircraft && (_aircraft.FactionId != FactionId && !_aircraft.Invincible))
            {
                Vector3 _dir = _aircraft.transform.position - transform.position;
                Quaternion LookTarget_dir = Quaternion.LookRotation(_dir.normalized, Game.Up);
                float euRot = LookTarget_dir.eulerAngles.y;
                // _rot is 0, so an enemy qualifies when its look yaw is at least 270 or at most 90
                // degrees; e.g. yaw 45 qualifies and yaw 180 does not. A failing angle clears
                // p.Target and the search goes on; if no collider is a considered enemy, p.Target
                // stays unchanged.
                if ((euRot >= (_rot + 270f)) || (euRot <= (_rot + 90f)))
                {
                    p.Target = _aircraft.gameObject;
                    return;
                }
                else
                    p.Target = null;
            }
        }
        
    }

    
    /// <summary>
    /// 游戏循环
    /// </summary>
    /// <param name="dt"></param>
    public override void OnGameUpdate(float dt)
    {
        if (mAnimator != null)
        {
            mAnimator.SyncGameSceneTimeScale();
        }

        if (mBehaviorFSM != null)
        {
            // A non-negative mBehavior2Switch is a switch queued by SetBehavior2Switch; applying
            // it here and resetting to -1 runs it once, before the behaviors update.
            if (mBehavior2Switch >= 0)
            {
                mBehaviorFSM.Switch2(mBehavior2Switch);
                mPathBehaviorTimedout = mNextBehaviorTimedout;
                mBehavior2Switch = -1;
            }
            mBehaviorFSM.UpdateBehaviors();
        }
        for (int i = 0; i < mPlayerPet.Count; i++)
        {
            mPlayerPet[i].OnGameUpdate(dt);
        }

        // Abilities and buffs are copied into lists first, so an update that adds or removes map
        // entries does not alter the collection being enumerated.
        List<BasicAbility> abilities = new List<BasicAbility>();
        List<Buff> buffs = new List<Buff>();

        foreach (var pair in mAbilityMap) { abilities.Add(pair.Value); }
        foreach (var pair in mBuffMap) { buffs.Add(pair.Value); }

        for (int i = 0; i < abilities.Count; i++) { abilities[i].OnGameUpdate(dt); }
        for (int i = 0; i < buffs.Count; i++) { buffs[i].OnGameUpdate(dt); }

        // Expiry uses elapsed scene time, not dt: set at 10 s with duration 3 s, it ends on the
        // first update after 13 s.
        if (Invincible && (GameScene.Singleton.Elapsed - mInvincibleTime) > mInvincibleDurationTime)
        {
            Invincible = false;
        }

        //周期攻击5秒
        mAttackDownDT -= dt;
        // Once the 5-second cooldown from OnHit runs out, hits may lower the attack level again.
        if (mAttackDownDT <= 0f)
        {
            if (!mAttackDown)
                mAttackDown = true;
        }

        //每秒回复血量的状态
        if (RegenHP != 0 && HP != MaxHP)
        {
            // RegenHP is a fraction of MaxHP healed per whole second accumulated; e.g. MaxHP 1000
            // and RegenHP 0.02 heal 20, and the timer restarts at 0, discarding any excess.
            mRegenHPDT += dt;

            if (mRegenHPDT >= 1)
            {
                float _tempRegenHP = MaxHP * RegenHP;
                SetHP(HP + _tempRegenHP);
                mRegenHPDT = 0;

                KXDebug.Log("MaxHp: " + MaxHP + ", hp: " + HP + " , 1秒回复的血量: " + _tempRegenHP);
            }
        }

        // The main camera moves toward the player by at most 4 units per second, with x clamped to
        // [-0.7, 0.7] and y and z kept; at dt 0.02 it moves up to 0.08.
        var _toCamPos = Vector3.MoveTowards(Camera.main.transform.position, transform.position, dt * 4.0F);
        Camera.main.transform.position = new Vector3(Mathf.Clamp(_toCamPos.x, -0.7f, 0.7f),
                                                           Camera.main.transform.transform.position.y,
                                                           Camera.main.transform.transform.position.z);
    }

    /// <summary>
    /// Visits the active attack emitters first, then each pet's emitters through the pet's own
    /// iterator.
    /// </summary>
    public void IteraterEmiters(Action<Emitter> act)
    {
        for (int i = 0; i < mIteraterEmitters.Count; i++)
        {
            act(mIteraterEmitters[i]);
        }

        for (int i = 0; i < mPlayerPet.Count; i++)
        {
            mPlayerPet[i].IteraterEmiters(be=>
            {
                act(be);
            });
        }
    }

    public List<Pet> Pet { get { return mPlayerPet; } }

    public float MultipleScore { get { return mMultipleScore; } }

    public float MultipleCoin { get { return mMultipleCoin; } }

    public float MultipleExp { get { return mMultipleExp; } }
    public float MultipeItemAdsorbDistance { get { return mItemAdsorbDistance; } }

    public float RageDurationTime { get { return mRageDurationTime; } }

    public override bool Invincible
    {
        get
        {
            return base.Invincible;
        }
        set
        {
            // Setting true restamps mInvincibleTime, so repeating it restarts the timer; the
            // shield effect follows the value either way.
            base.Invincible = value;

            if (base.Invincible)
            {
                mInvincibleTime = GameScene.Singleton.Elapsed;
            }

            if (mSafeguardEffect != null)
            {
                mSafeguardEffect.SetActive(value);
            }
        }
    }

    public void SetBehavior2Switch(int value)
    {
        mBehavior2Switch = value;
    }

    public void AddMultipleScore(float value)
    {
        mMultipleScore *= value;
    }

    public void SubDivisionScore(float value) { mMultipleScore /= value; }

    public void AddMultipleCoin(float value)
    {
        mMultipleCoin *= value;
    }

    public void SubDivisionCoin(float value)
    {
        mMultipleCoin /= value;
    }

    public void AddMultipleExp(float value)
    {
        mMultipleExp *= value;
    }

    public void SubMultipleExp(float value) { mMultipleExp /= value; }

    public void AddMultipeItemAdsorb(float value)
    {
        mItemAdsorbDistance *= value;
    }

    public void SubDivisionItemAdsorb(float value)
    {
        mItemAdsorbDistance/= value;
    }

    public void SetInvulnerableDurationTime(float time)
    {
        mInvincibleDurationTime = time;
    }

    public void SetRageDurationTime(float time)
    {
        mRageDurationTime = time;
    }

    public GameObject PowerMax_Effect { get { return mPowerMax_Effect; } }

    public override void OnHit(double damage)
    {
        // Dead, zero-damage or invincible hits do nothing: no damage, shake or attack drop.
        if (IsDead || damage == 0 || Invincible)
            return;
        base.OnHit(damage);
        iTween.ShakePosition(Game.NGUICamera.gameObject, new Vector3(0.05f, 0.06f, 0.05f), 0.2f);
        iTween.ShakePosition(Camera.main.gameObject, new Vector3(0.1f, 0f, 0.1f), 0.5f);
        if (Playerdamaged != null)
        {
            // Above the TwinkleTime fraction of MaxHP the red overlay plays once; at or below it
            // loops, and SetHP hides it when hp rises above the threshold.
            if (HP > MaxHP * TwinkleTime)
            {
                if (!Playerdamaged.gameObject.activeSelf)
                {
                    Playerdamaged.gameObject.SetActive(true);
                }
                Playerdamaged.style = UITweener.Style.Once;
                Playerdamaged.ResetToBeginning();
                Playerdamaged.PlayForward();
            }
            else
            {
                Playerdamaged.style = UITweener.Style.Loop;
                Playerdamaged.ResetToBeginning();
                Playerdamaged.PlayForward();
            }
        }
        if (Playerdamaged_white != null)
        {
            if (!Playerdamaged_white.gameObject.activeSelf)
            {
                Playerdamaged_white.gameObject.SetActive(true);
            }
            Playerdamaged_white.style = UITweener.Style.Once;
            Playerdamaged_white.ResetToBeginning();
            Playerdamaged_white.PlayForward();
        }

        // Drops one attack level per hit, then locks further drops for 5 seconds; attack1 and
        // attack4 never drop. Because the setter adds mAttackStateIncrease to attack1, dropping
        // from attack2 with an increase of 1 lands on attack2 again.
        if (mAttackDown && attackState != AttackState.attack1 && attackState != AttackState.attack4)
        {
            mAttackDown = false;
            mAttackDownDT = 5f;
            attackState--;
        }
    }
    public override void SetHP(float hp)
    {
        // HP is clamped to [0, MaxHP] and the lifebar shows the resulting fraction.
        mHP.Reset(Mathf.Clamp(hp, 0f, MaxHP));
        
        if (mLifebar != null)
        {
            mLifebar.SetValue(HP / MaxHP);
        }

        // This compares the requested hp, before clamping, with the threshold.
        if (Playerdamaged != null && hp > MaxHP * TwinkleTime)
        {
            if (Playerdamaged.gameObject.activeSelf)
                Playerdamaged.gameObject.SetActive(false);
        }
        if (HP <= 0f)
        {
            // When IsDianxin() is true, reaching 0 HP dies at once without trying a shield.
            if (Game.Singleton.IsDianxin())
            {
                Die();
                return;
            }
            // In non-Endless modes a shield saves the player at 0 HP, and one shield is taken from
            // the saved total and counted in the round's result.
            if (Game._GameMode != Game.GameMode.Endless && StartSafeguard())
            {
                PlayerInfo.Singleton.TotalShield--;
                GameData.Singleton.BattleResultModel.RoundShieldConsumed++;
            }
            else
            {
                Die();
            }
        }
    }

    public void AddPet(Pet pet, Vector3 position)
    {
        // From here the pet shares the player's faction and is updated and iterated by the player.
        pet.SetFaction(mFactionId);
        pet.SetOwner(this);
        mPlayerPet.Add(pet);
    }

    public void SwitchBulletEmitte(int index)
    {
        // All active emitters are disabled and the list cleared, so one schedule emitter is active
        // afterwards; index must be valid for mAttackStateSchedules.
        for (int i = 0; i < mIteraterEmitters.Count; i++)
        {
            mIteraterEmitters[i].gameObject.SetActive(false);
        }
        mIteraterEmitters.Clear();

        mAttackStateSchedules[index].Emitter.gameObject.SetActive(true);
        mAttackStateSchedules[index].Emitter.Initialize(true);
        mIteraterEmitters.Add(mAttackStateSchedules[index].Emitter);

        BaseForce = mAttackStateSchedules[index].Force;

        GameScene.Singleton.ShowLevelInfo();
    }

    public float MoveSpeed {get { return mMoveSpeed; }}

    public Vector3 BoundSize {get { return mBoundSize; }}

    public void OnTutorialEvent(GameEvent e)
    {
        NotifyTutorialEvent _event = e as NotifyTutorialEvent;
        // The cast assumes every TUTORIAL_REQUEST event is a NotifyTutorialEvent.
        BasicSuperManBehaviors.RestoreGlobalBehaviorParams(_event.mRestoreInput);
    }
     
    #region Super Skill
    /// <summary>
    /// 炸弹的获得数量
    /// </summary>
    public int BombNum
    {
        get
        {
            // The stock lives in SuperUlt.StockMaximum; the setter ignores negative values or a
            // missing SuperUlt.
            return SuperUlt.StockMaximum;
        }
        set
        {
            if (SuperUlt != null && value >= 0)
            {
                SuperUlt.StockMaximum = value;
            }
        }
    }

    /// <summary>
    /// 护盾的可存储量
    /// </summary>
    public int ShieldNum
    {
        get
        {
            return Safeguard.StockMaximum;
        }

        set
        {
            if (Safeguard != null && value >= 0)
            {
                Safeguard.StockMaximum = value;
            }
        }
    }

    /// <summary>
    /// 释放炸弹
    /// </summary>
    /// <returns></returns>
    public bool CastBomb()
    {
        // Fails with no stock or while on cooldown; otherwise one bomb is taken before casting.
        if (SuperUlt != null && BombNum > 0)
        {
            if (SuperUlt.IsCD())
                return false;

            BombNum -= 1;
            SuperUlt.Cast();
            return true;
        }
        return false;
    }

    /// <summary>
    /// Same pattern as CastBomb for shields; SetHP uses the result to choose between saving the
    /// player and Die.
    /// </summary>
    public bool StartSafeguard()
    {
        if (Safeguard != null && ShieldNum > 0)
        {
            if (Safeguard.IsCD())
                return false;

            ShieldNum -= 1;

            Safeguard.Cast();
            return true;
        }
        return false;
    }

    #endregion Super Skill

    public override void Die()
    {
        // With a DeathSprintBuff, death is postponed: a sprint is cast, reusing the existing
        // ability or creating one, one DieSprint item is taken, and base.Die runs only when
        // OnSpellStop fires, after the buff is removed.
        if(ContainsBuff<DeathSprintBuff>())
        {
            ItemSkill_Sprint _continue = GetAbility<ItemSkill_Sprint>();
            if (_continue == null)
            {
                _continue = new ItemSkill_Sprint(this);
            }
            _continue.Cast();
            GameData.Singleton.EiContainer.DieSprint = new EndlessItem(GameData.Singleton.EiContainer.DieSprint.Num - 1, 0);
            _continue.OnSpellStop += () =>
            {
                DeathSprintBuff sprintBuff = GetBuff<DeathSprintBuff>();
                if (sprintBuff != null)
                {
                    RemoveBuff(sprintBuff);
                }
                base.Die();
            };
            return;
        }
        base.Die();
    }



    public override void ItemsDropped()
    {
        GamePreload _stuff = GameScene.Singleton.PreloadStuff;
        // Drops 10 of the first preloaded item and 3 of the second at the player's position; each
        // is registered with GameScene before it is initialized.
        string[] _names = new string[] { "Item_Prefab_10003", "Item_Prefab_20007" };
        int[] _itemNums = new int[] { 10, 3 };
        for (int j = 0; j < _names.Length; j++)
        {
            int _count = _itemNums[j];
            for (int i = 0; i < _count; i++)
            {
                GameObject _go =  _stuff.FetchPreloadedItem(_names[j], AssetsManager.ResType.Item, true);
                _go.SetActive(true);
                _go.transform.position = transform.position;

                Item _item = _go.GetComponent<Item>();
                if (_item != null)
                {
                    GameScene.Singleton.OnItemSpawn(_item);// add to visible map
                    _item.Initialize();
                }
            }
        }
    }

    /// <summary>
    /// 攻击等级，切换对应的发射器并播放升级效果
    /// </summary>
    public AttackState attackState
    {
        get
        {
            return mAttackState;
        }
        set
        {
            if (mAttackStateSchedules == null)
                return;

            // Only attack1 is shifted by mAttackStateIncrease; e.g. with an increase of 2,
            // assigning attack1 uses index 2.
            if (value == AttackState.attack1)
            {
                value = value + mAttackStateIncrease;
            }

            int _index = (int)value;
            // Once the current level is attack4 the emitter is never switched, even when a lower
            // level is assigned.
            if (mAttackStateSchedules[_index].Emitter != null && mAttackState != AttackState.attack4)
            {
                SwitchBulletEmitte(_index);
            }

            // The text effect plays only on a rise below attack4; the power-up effect plays on any
            // rise and each time attack4 is assigned.
            if (value > mAttackState && value != AttackState.attack4)
            {
                GameObject _textGo = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_PowerUp_Text", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                        AssetsManager.ResType.Effect, true);
                if (_textGo != null)
                {
                    SpecialEffect _textEffect = _textGo.GetComponent<SpecialEffect>();
                    if (_textEffect != null)
                    {
                        _textEffect.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                        _textEffect.PrefabName = "Eff_Item_PowerUp_Text";
                        _textEffect.Initialize();
                    }
                }
                else
                {
                    KXDebug.LogError("找不到Eff_Item_PowerUp_Text效果，请检查名字！");
                }
            }

            if (value > mAttackState || value == AttackState.attack4)
            {
                GameObject _go = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_PowerUp", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
                                                                    AssetsManager.ResType.Effect, true);
                if (_go != null)
                {
                    SpecialEffect _effect = _go.GetComponent<SpecialEffect>();
                    if (_effect != null)
                    {
                        _effect.transform.position = new Vector3(transform.position.x, transform.position.y + 0.1f, transform.position.z);
                        _effect.PrefabName = "Eff_Item_PowerUp";
                        _effect.SetTarget(gameObject);
                        _effect.Initialize();
                    }
                }
                else
                {
                    KXDebug.LogError("找不到Eff_Item_PowerUp效果，请检查名字！");
                }
            }

            // The new level is stored only after the comparisons above, which read the old one.
            mAttackState = value;
            if (mAttackStateArgs != null)
            {
                mAttackStateArgs(this, _index);
            }
        }
    }

    /// <summary>
    /// Replaces the list by reference; it must be set before attackState is assigned, as the setter
    /// indexes it directly.
    /// </summary>
    public void SetAttackStateSchedule(List<AttackStateSchedule> schedules)
    {
        mAttackStateSchedules = schedules;
    }
}
