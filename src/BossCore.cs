/*
 * Runs a boss fight from its skill set. OnLoadedJSON builds phases of orders, each order a list of
 * emitter schedules, and OnGameStart binds each loaded emitter to a Spine bone. SetHP turns an
 * emptied life bar into a refill, a higher attack state and the TRANS_FORM behaviour. OnGameUpdate
 * times that transform and then calls OrderAttack, which picks the phase by attack state and
 * cycles through its orders. IteraterEmiters, BeginAnimation and EndAnimation all act on the same
 * current order, and on death the scheduled explosions and a shake play out until Destroy.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// A boss: several life bars, one attack state per bar (a transform between them), attacks
/// ordered from its skill set, and a death of timed explosions.
/// Skill set (OnLoadedJSON): one JSON object per line, every value a string:
/// Phase (attack state index), Order (index within the phase), Emitter (projectile prefab),
/// Bone (Spine bone the emitter rides), Anim (attack clip), Timing (Begin/End), Duration (seconds
/// the emitter fires, 0 = until the next order), TimeScale, Stationary, Ability (EnemyAbility
/// class), Bullet (the ability's projectile).
/// </summary>
public class Boss : Aircraft
{
    /// <summary>
    /// Listener signature for attack state changes; index is the new AttackState as an int.
    /// </summary>
    public delegate void AttackStateArgs(Boss boss, int index);

    /// <summary>
    /// Starts at attack1, its default value, and each emptied bar but the last moves it one step
    /// up. OrderAttack uses it as the phase index, clamped to the last phase loaded.
    /// </summary>
    public enum AttackState
    {
        attack1,
        attack2,
        attack3,
        attack4,
        attack5,
    }

    /// <summary>
    /// Transform length used when the animator has no Spine clip playing on track 0.
    /// </summary>
    public const float DefaultTransformTime = 2.0f;
    /// <summary>
    /// Seconds each explosion shakes the boss; a later explosion restarts the count without moving
    /// the shake origin.
    /// </summary>
    public const float ShakeTime = 0.3f;

    [Tooltip("血条层数")]
    public int MaxLifebarNum = 3;
    public string SmallDieEffect = string.Empty;
    public string NormalDieEffect = string.Empty;

    public event AttackStateArgs mAttackStateArgs;

    private AttackState mAttackState;
    /// <summary>
    /// The collider's size, taken at game start; it stays one unit on each axis when there is no
    /// collider.
    /// </summary>
    private Vector3 mBoundSize = Vector3.one;
    private List<PhaseSchedule> mPhases = new List<PhaseSchedule>();
    /// <summary>
    /// Emitter schedules with the bone name they ride. Only emitters that loaded are added, and
    /// their bones are looked up only in OnGameStart, so a schedule loaded after it keeps a null
    /// Bone and IteraterEmiters skips it.
    /// </summary>
    private Dictionary<BossEmitterSchedule, string> mBoneNames = new Dictionary<BossEmitterSchedule, string>();
    /// <summary>
    /// Null before the first OrderAttack and after Die; while null, order timing and emitter
    /// iteration do nothing.
    /// </summary>
    private List<BossEmitterSchedule> mCurrentOrder;
    /// <summary>
    /// Counts orders started and is never reset, so after a transform the new phase starts at the
    /// counter modulo its order count. Example: counter 5 and a phase of 3 orders gives order 2.
    /// </summary>
    private int mOrderIndex;
    /// <summary>
    /// Seconds since the current order began, in the boss's scaled time.
    /// </summary>
    private float mOrderTime;
    /// <summary>
    /// Behaviour seen on the previous update, so entering TRANS_FORM is detected only once.
    /// </summary>
    private int mLastBehavior = -1;
    private float mTransformDt;
    private float mTransformTime;
    private List<ExplodeSchedule> mExplodeSchedules = new List<ExplodeSchedule>();
    private float mExplodeTime;
    /// <summary>
    /// Stays -1 until every scheduled explosion has gone off, then holds the explosion time at
    /// which the boss is destroyed.
    /// </summary>
    private float mDieEndTime = -1;
    private float mShakeDt;
    private Vector3 mShakeOrigin;

    public Vector3 PathEndPoint { get; set; }
    public Vector3 BoundSize { get { return mBoundSize; } }

    /// <summary>
    /// The setter notifies listeners on every assignment, even when the value is unchanged.
    /// </summary>
    public AttackState attackState
    {
        get { return mAttackState; }
        set
        {
            mAttackState = value;
            if (mAttackStateArgs != null)
            {
                mAttackStateArgs(this, (int)value);
            }
        }
    }

    /// <summary>
    /// Collects every SkeletonAnimation in the subtree depth first, with each child's subtree added
    /// before its parent.
    /// </summary>
    public void FindAllChilds(List<SkeletonAnimation> spineAnims, Transform tr)
    {
        for (int i = 0; i < tr.childCount; i++)
        {
            FindAllChilds(spineAnims, tr.GetChild(i));
        }
        SkeletonAnimation spine = tr.GetComponent<SkeletonAnimation>();
        if (spine != null)
        {
            spineAnims.Add(spine);
        }
    }

    /// <summary>
    /// OnGameUpdate returns early while mBehaviorFSM is null, so the FSM built here must exist
    /// before updates do anything.
    /// </summary>
    public override void OnGameInitialize()
    {
        mAnimator = new BossAnimator();
        mAnimator.Initialize(gameObject);
        mBehaviorFSM = new ActorBehaviorFSM(this);
        mBehaviorProvider = new BasicBossBehaviors();
        mBehaviorProvider.InitializeFSM(mBehaviorFSM);
        mBehaviorFSM.Start(BasicBossBehaviors.SPAWN);
    }

    /// <summary>
    /// The boss cannot be hurt until its entrance ends; emitters ride the bones named in the
    /// skill set.
    /// </summary>
    public override void OnGameStart()
    {
        base.OnGameStart();
        Invincible = true;
        if (collider != null)
        {
            mBoundSize = collider.bounds.size;
        }
        BossAnimator ba = mAnimator as BossAnimator;
        foreach (KeyValuePair<BossEmitterSchedule, string> pair in mBoneNames)
        {
            // Tries the skeletons in SpineAnims order and stops at the first that has the bone.
            // Without a BossAnimator the loop never runs and the bone stays null.
            for (int i = 0; ba != null && pair.Key.Bone == null && i < ba.SpineAnims.Count; i++)
            {
                pair.Key.Bone = ba.SpineAnims[i].skeleton.FindBone(pair.Value);
                // SkeletonAnimation is set only together with a found bone; a skeleton without the
                // bone clears it to null.
                pair.Key.SkeletonAnimation = pair.Key.Bone != null ? ba.SpineAnims[i] : null;
            }
            if (pair.Key.Bone == null)
            {
                KXDebug.LogError(name + " 找不到骨骼: " + pair.Value);
            }
        }
    }

    /// <summary>
    /// The boss's own behaviours drive it: of a path node it takes the pace, not the behaviour an
    /// aircraft would switch to.
    /// </summary>
    public override void OnNodeNotify(NPPath.Pt pt)
    {
        mDisturbMovement = pt.Disturbance;
        mPathVelocity = pt.Veloc;
    }

    /// <summary>
    /// The boss stays where its entrance path ends.
    /// </summary>
    public override void OnPathEnd(GameObject g)
    {
    }

    public override void Createlifebg()
    {
        GameObject g = AssetsManager.Singleton.LoadGameObjectByResType("boss_lifebar", AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject), AssetsManager.ResType.UIObject);
        g.transform.parent = Game.NGUICamera.transform.parent;
        g.transform.localPosition = g.transform.position;
        g.transform.localScale = Vector3.one;
        g.SetActive(true);
        mLifebar = g.GetComponent<Lifebar>();
        mLifebar.OnGameInitialize();
    }

    /// <summary>
    /// Emptying a bar while another is left refills the life, raises the attack state and
    /// transforms; emptying the last one kills.
    /// </summary>
    public override void SetHP(float hp)
    {
        // This branch runs only when hp reaches zero on a living boss that has a life bar, and
        // ChangeColor returns true. Otherwise the hp goes to the base class as given.
        if (hp <= 0 && !IsDead && mLifebar != null && mLifebar.ChangeColor())
        {
            base.SetHP(MaxHP);
            // Raising the state before the switch lets listeners and the next OrderAttack see the
            // new phase.
            attackState = attackState + 1;
            mBehaviorFSM.Switch2(BasicBossBehaviors.TRANS_FORM);
            // Returning skips base.SetHP(hp), so the zero never reaches the base class while a bar
            // remains.
            return;
        }
        base.SetHP(hp);
    }

    public override void Die()
    {
        if (IsDead)
        {
            return;
        }
        base.Die();
        // Clearing the order stops OnGameUpdate's order timing and IteraterEmiters.
        mCurrentOrder = null;
        mBehaviorFSM.Switch2(BasicBossBehaviors.DIE);
    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        // The incoming dt is only tested for zero or less; the step used below is recomputed from
        // the scene's time delta times this boss's SelfTimeScale.
        if (dt <= 0 || mBehaviorFSM == null)
        {
            return;
        }
        dt = GameScene.Singleton.TimeDelta * SelfTimeScale;
        int behavior = mBehaviorFSM.CurrentBehavior;
        // On the first update in TRANS_FORM, the transform is given the length of the clip now on
        // Spine track 0, or DefaultTransformTime when there is none.
        if (behavior != mLastBehavior && behavior == BasicBossBehaviors.TRANS_FORM)
        {
            mTransformDt = 0;
            Spine.TrackEntry entry = mAnimator.SpineAnim != null ? mAnimator.SpineAnim.state.GetCurrent(0) : null;
            mTransformTime = entry != null ? entry.Animation.Duration : DefaultTransformTime;
        }
        mLastBehavior = behavior;
        if (behavior == BasicBossBehaviors.TRANS_FORM)
        {
            mTransformDt += dt;
            if (mTransformDt >= mTransformTime)
            {
                // Once the transform has run its length, the boss moves and attacks, and starts an
                // order from the phase of its new attack state.
                mBehaviorFSM.Switch2(BasicBossBehaviors.MOVE_ATTACK);
                OrderAttack();
            }
        }
        else if (behavior >= BasicBossBehaviors.ATTACK && mCurrentOrder != null)
        {
            // An order whose emitters all have a duration moves on to the next one when they end.
            mOrderTime += dt;
            float longest = 0;
            for (int i = 0; i < mCurrentOrder.Count; i++)
            {
                // Any emitter without a duration keeps the order running until something else
                // calls OrderAttack. Example: durations 2 and 3.5 move on at 3.5 s, while
                // durations 2 and 0 never move on here.
                if (mCurrentOrder[i].Duration <= 0)
                {
                    return;
                }
                longest = Mathf.Max(longest, mCurrentOrder[i].Duration);
            }
            // An empty order has a longest time of 0, so it is passed through on the next
            // attacking update.
            if (mOrderTime >= longest)
            {
                OrderAttack();
            }
        }
    }

    /// <summary>
    /// Starts the next order of the current attack state's phase: its emitters, abilities and
    /// attack clip.
    /// </summary>
    public override void OrderAttack()
    {
        if (mPhases.Count == 0)
        {
            return;
        }
        // With 2 phases, attack3 and above use phase 1.
        PhaseSchedule phase = mPhases[Mathf.Min((int)attackState, mPhases.Count - 1)];
        if (phase.OrderSchedules.Count == 0)
        {
            return;
        }
        // Orders cycle: counter values 0, 1, 2, 3 over 3 orders pick orders 0, 1, 2, 0.
        mCurrentOrder = phase.OrderSchedules[mOrderIndex % phase.OrderSchedules.Count].EmitterSchedules;
        mOrderIndex++;
        // Reset before the emitters start, so each duration counts from this moment.
        mOrderTime = 0;
        BossAnimator ba = mAnimator as BossAnimator;
        for (int i = 0; i < mCurrentOrder.Count; i++)
        {
            BossEmitterSchedule s = mCurrentOrder[i];
            if (s.Emitter != null)
            {
                s.Emitter.Initialize(true);
            }
            // An ability still on cooldown is skipped for this order, not delayed.
            if (s.Ability != null && !s.Ability.IsCD())
            {
                s.Ability.Cast();
            }
            if (!string.IsNullOrEmpty(s.AnimName) && ba != null)
            {
                // A TimeScale of zero or less plays the clip at normal speed.
                ba.SwitchAttackAnimation(s.AnimName, s.TimeScale > 0 ? s.TimeScale : 1f);
            }
        }
    }

    /// <summary>
    /// The emitters of the current order still firing, each with the bone it rides.
    /// </summary>
    public void IteraterEmiters(Action<Emitter, Spine.Bone> act)
    {
        if (mCurrentOrder == null)
        {
            return;
        }
        // Works on a local reference, so an act that starts a new order does not change the list
        // being walked.
        List<BossEmitterSchedule> order = mCurrentOrder;
        for (int i = 0; i < order.Count; i++)
        {
            BossEmitterSchedule s = order[i];
            // An emitter with a duration drops out once the order has run that long. Example:
            // duration 1.5 at an order time of 1.6 is skipped; an emitter without a duration stays
            // for the whole order.
            if (s.Emitter != null && s.Bone != null && (s.Duration <= 0 || mOrderTime < s.Duration))
            {
                act(s.Emitter, s.Bone);
            }
        }
    }

    /// <summary>
    /// Restarts the current order's emitters whose Timing is Begin; both arguments are unused.
    /// </summary>
    public void BeginAnimation(Spine.AnimationState state, float duration)
    {
        RestartEmitters(BossEmitterSchedule.Timing.Begin);
    }

    /// <summary>
    /// Same as BeginAnimation, for the emitters whose Timing is End.
    /// </summary>
    public void EndAnimation(Spine.AnimationState state, float duration)
    {
        RestartEmitters(BossEmitterSchedule.Timing.End);
    }

    private void RestartEmitters(BossEmitterSchedule.Timing timing)
    {
        for (int i = 0; mCurrentOrder != null && i < mCurrentOrder.Count; i++)
        {
            if (mCurrentOrder[i].timing == timing && mCurrentOrder[i].Emitter != null)
            {
                mCurrentOrder[i].Emitter.Initialize(true);
            }
        }
    }

    /// <summary>
    /// Each call clears the phases and bone names first, so an empty text leaves the boss with no
    /// orders and OrderAttack does nothing.
    /// </summary>
    public void OnLoadedJSON(int id, string json)
    {
        mPhases.Clear();
        mBoneNames.Clear();
        if (string.IsNullOrEmpty(json))
        {
            KXDebug.LogError("找不到Boss技能配置: " + id);
            return;
        }
        // Splitting on both line break characters and dropping empty entries accepts either line
        // ending style.
        string[] lines = json.Split(new char[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            // Bracket lines are skipped and the trailing comma is cut, so a JSON array written one
            // object per line parses line by line.
            if (line == string.Empty || line == "[" || line == "]")
            {
                continue;
            }
            JsonData jd = JsonMapper.ToObject(line.TrimEnd(','));
            // A value that does not parse throws, leaving only the lines read before it.
            int phaseIndex = int.Parse((string)jd["Phase"]);
            int orderIndex = int.Parse((string)jd["Order"]);
            // Phases and orders are padded with empty entries up to the given index, so lines may
            // come in any order. A gap phase has no orders, and a gap order has no schedules.
            while (mPhases.Count <= phaseIndex)
            {
                PhaseSchedule p = new PhaseSchedule();
                p.OrderSchedules = new List<OrderSchedule>();
                mPhases.Add(p);
            }
            List<OrderSchedule> orders = mPhases[phaseIndex].OrderSchedules;
            while (orders.Count <= orderIndex)
            {
                OrderSchedule o = new OrderSchedule();
                o.EmitterSchedules = new List<BossEmitterSchedule>();
                orders.Add(o);
            }

            BossEmitterSchedule s = new BossEmitterSchedule();
            s.AnimName = (string)jd["Anim"];
            // Enum.Parse matches case-sensitively, so the text must be exactly Begin or End.
            s.timing = (BossEmitterSchedule.Timing)Enum.Parse(typeof(BossEmitterSchedule.Timing), (string)jd["Timing"]);
            // Parsed with the invariant culture, so "1.5" reads the same on every device locale.
            s.Duration = float.Parse((string)jd["Duration"], System.Globalization.CultureInfo.InvariantCulture);
            s.TimeScale = int.Parse((string)jd["TimeScale"]);
            s.Stationary = bool.Parse((string)jd["Stationary"]);
            string emitterName = (string)jd["Emitter"];
            // Without an emitter the schedule may still carry an animation or an ability.
            if (emitterName != string.Empty)
            {
                GameObject go = AssetsManager.Singleton.LoadGameObjectByResType(emitterName, AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile), AssetsManager.ResType.Projectile);
                if (go != null && go.GetComponent<Emitter>() != null)
                {
                    // The emitter sits at the boss's origin; the bone it rides is resolved later,
                    // in OnGameStart.
                    go.transform.parent = transform;
                    go.transform.localPosition = Vector3.zero;
                    s.Emitter = go.GetComponent<Emitter>();
                    s.Emitter.SetOwner(this);
                    mBoneNames[s] = (string)jd["Bone"];
                }
                else
                {
                    KXDebug.LogError("找不到Boss发射器: " + emitterName);
                }
            }
            string abilityName = (string)jd["Ability"];
            if (abilityName != string.Empty)
            {
                // A name that is not assembly-qualified is found only in the calling assembly or
                // the core library.
                Type t = Type.GetType(abilityName);
                if (t != null)
                {
                    // An actor holds one ability of a kind, with every level of its skill file:
                    // the phases that name it share it.
                    BasicAbility held;
                    if (!mAbilityMap.TryGetValue(t, out held))
                    {
                        // The ability type needs a constructor that takes the boss and the bullet
                        // name.
                        EnemyAbility ability = (EnemyAbility)Activator.CreateInstance(t, this, (string)jd["Bullet"]);
                        ability.ReconstructCrews(id);
                        held = ability;
                    }
                    s.Ability = (Ability)held;
                }
                else
                {
                    KXDebug.LogError("找不到Boss技能: " + abilityName);
                }
            }
            // The schedule is added even when its emitter or ability failed to load.
            orders[orderIndex].EmitterSchedules.Add(s);
        }
    }

    #region death
    public void SetExplodeSchedule(string effectName, Vector3 position, float delay, bool playAudio)
    {
        // The first schedule of a batch resets the explosion clock and the end time, so each delay
        // counts from that call.
        if (mExplodeSchedules.Count == 0)
        {
            mExplodeTime = 0;
            mDieEndTime = -1;
        }
        ExplodeSchedule s = new ExplodeSchedule();
        s.Name = effectName;
        s.Position = position;
        s.DelayTime = delay;
        s.PlayAudio = playAudio;
        mExplodeSchedules.Add(s);
    }

    /// <summary>
    /// Sets off each explosion at its time (each shakes the boss); one second after the last,
    /// the boss is removed.
    /// </summary>
    public void UpdateExplodeEffect(float dt)
    {
        mExplodeTime += dt;
        for (int i = 0; i < mExplodeSchedules.Count; i++)
        {
            ExplodeSchedule s = mExplodeSchedules[i];
            if (s.DelayTime > mExplodeTime)
            {
                continue;
            }
            // Due explosions are removed as they fire; i-- keeps the index on the element that
            // moves into the freed slot.
            mExplodeSchedules.RemoveAt(i--);
            // The origin is taken only when no shake is running, so overlapping explosions all
            // return the boss to where it stood before the first.
            if (mShakeDt <= 0)
            {
                mShakeOrigin = transform.position;
            }
            mShakeDt = ShakeTime;
            // A schedule without an effect name still shakes the boss.
            if (string.IsNullOrEmpty(s.Name))
            {
                continue;
            }
            GameObject go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(s.Name, AssetsManager.ResType.Effect, true);
            if (go == null)
            {
                continue;
            }
            go.SetActive(true);
            go.transform.position = s.Position;
            SpecialEffect effect = go.GetComponent<SpecialEffect>();
            if (effect != null)
            {
                effect.PrefabName = s.Name;
                effect.Initialize();
            }
            AudioSource audio = go.GetComponent<AudioSource>();
            if (s.PlayAudio && audio != null)
            {
                audio.Play();
            }
        }
        if (mExplodeSchedules.Count == 0)
        {
            // The first call with nothing left sets the end one second on, and a later call at or
            // past it destroys the boss. Example: the last explosion at 2.0 s ends the boss at 3.0
            // s.
            if (mDieEndTime < 0)
            {
                mDieEndTime = mExplodeTime + 1.0f;
            }
            else if (mExplodeTime >= mDieEndTime)
            {
                Destroy();
            }
        }
    }

    public void UpdateShake(float dt)
    {
        if (mShakeDt <= 0)
        {
            return;
        }
        mShakeDt -= dt;
        // While shaking, the boss jitters up to 0.1 on x and z around the origin on each update;
        // when the time runs out, it goes back exactly to the origin.
        transform.position = mShakeDt > 0 ? mShakeOrigin + new Vector3(UnityEngine.Random.Range(-0.1f, 0.1f), 0, UnityEngine.Random.Range(-0.1f, 0.1f)) : mShakeOrigin;
    }
    #endregion
}
