/*
 * Defines a companion that fights alongside the player, plus its shield and a rescuable figure.
 * Pet runs whichever per-frame delegate is current: Rotation, which orbits the owner once
 * StartRotate is called with Rotate set. Each frame it also ticks its abilities and buffs. Setting
 * attackState swaps the active emitter and Force from the schedule list given by
 * SetAttackStateSchedule, and IteraterEmiters exposes that emitter. PetShield follows its pet's
 * position and active state. Pilot shows a rescue bar while the player stands near it and dies
 * once the bar fills.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// 宠物 伙伴 就是地鼠
/// </summary>
public class Pet : Aircraft
{
    /// <summary>
    /// Each value doubles as an index into the attack schedule list: the attackState setter casts
    /// it to int, so attack1 reads entry 0 and attack4 reads entry 3.
    /// </summary>
    public enum AttackState
	{
        attack1,
        attack2,
        attack3,
        attack4
	}
    public AttackState mAttackState;
    public Polar Polar;//宠物的位置
    public bool Rotate;//是否围绕玩家转动
    private List<AttackStateSchedule> mAttackStateSchedules = new List<AttackStateSchedule>();
    private SuperMan mOwner;//主人
    private float mMultipleScore;
    private float mMultipleCoin;
    private System.Action<float> mCurrentUpdate;//当前更新函数
    /// <summary>
    /// Degrees added to Polar.angle while orbiting; it grows on each Rotation call and wraps back
    /// to 0 once it passes 360.
    /// </summary>
    private float mOffAngle;
    /// <summary>
    /// After an attackState change that carries an emitter, this holds exactly that one emitter;
    /// IteraterEmiters walks it.
    /// </summary>
    private List<Emitter> mIteraterEmitters = new List<Emitter>();//需要发射子弹的发射器
    /// <summary>
    /// Kept so the next AddBulletEmitter call can destroy this object before loading its
    /// replacement.
    /// </summary>
    private GameObject mEmitter;

    public override int Id
    {
        get { return base.Id; }
        set 
        {
            base.Id = value;
            // A PetShield prefab is loaded only for this Id value, tied to this pet and
            // initialised. Any other Id only stores the value, and setting this Id again loads a
            // further shield.
            if (base.Id == 74001)
            {
                GameObject pet_shield = AssetsManager.Singleton.LoadGameObjectByResType("Pet_Prefab_Shield", AssetsManager.RestType2PathName(AssetsManager.ResType.Pet), AssetsManager.ResType.Pet);
                if (pet_shield != null)
                {
                    PetShield p = pet_shield.GetComponent<PetShield>();
                    if (p != null)
                    {
                        p.SetPet(this);
                        p.Initialize();
                    }
                }
            }
        }
    }

    public SuperMan Owner
    {
        get { return mOwner; }
    }
    /// <summary>
    /// 计分倍数
    /// </summary>
    public float MultipleScore
    {
        get { return mMultipleScore; }
    }
    /// <summary>
    /// 掉落倍率
    /// </summary>
    public float MultipleCoin
    {
        get { return mMultipleCoin; }
    }
    public void SetMultipleScore(float value)
    {
        mMultipleScore = value;
    }
    public void SetMultipleCoin(float value)
    {
        mMultipleCoin = value;
    }
    private void Start()
    {
        // Until Start has created the animator, OnGameUpdate skips the time-scale sync.
        mAnimator = new AircraftAnimator();
        mAnimator.Initialize(gameObject);
    }
    public void StartRotate()
    {
        // Rotation reads Owner, so SetOwner must already have run. With Rotate false, the current
        // update delegate is left unchanged.
        if (Rotate)
        {
            mCurrentUpdate = Rotation;
        }
    }
    /// <summary>
    /// 设置新的拥有者
    /// </summary>
    /// <param name="o"></param>
    public virtual void SetOwner(SuperMan o)
    {
        mOwner = o;
    }
    public override void OnGameUpdate(float dt)
    {
        if (mCurrentUpdate != null)
        {
            mCurrentUpdate(dt);
        }
        if (mAnimator != null)
        {
            mAnimator.SyncGameSceneTimeScale();
        }
        // Abilities and buffs are copied out of the maps before they are ticked. An update that
        // adds or removes entries in mAbilityMap or mBuffMap therefore does not disturb the
        // enumeration.
        List<BasicAbility> abilities = new List<BasicAbility>();
        List<Buff> buffs = new List<Buff>();
        foreach (KeyValuePair<Type, BasicAbility> p in mAbilityMap)
        {
            abilities.Add(p.Value);
        }
        foreach (KeyValuePair<Type, Buff> p in mBuffMap)
        {
            buffs.Add(p.Value);
        }
        for (int i = 0; i < abilities.Count; ++i)
        {
            abilities[i].OnGameUpdate(dt);
        }
        for (int i = 0; i < buffs.Count; ++i)
        {
            buffs[i].OnGameUpdate(dt);
        }
    }
    private void Rotation(float dt)
    {
        // The step counts update calls and is not scaled by dt. This Id in the attack4 state
        // circles three times as fast as every other case.
        if (Id == 74001 && mAttackState == AttackState.attack4)
        {
            mOffAngle += 3;
        }
        else
        {
            mOffAngle += 1;
        }
        // At 1 degree per call the angle runs 0, 1, …, 360 and then resets on the next call. At 3
        // degrees it runs 0, 3, …, 360 and then resets.
        if (mOffAngle > 360)
        {
            mOffAngle = 0;
        }
        // Places the pet on a circle of radius Polar.dist around the owner, at the base angle plus
        // the running offset.
        transform.position = Polar.PolarProjection(Owner.transform.position, Polar.dist, mOffAngle + Polar.angle);
    }
    /// <summary>
    /// 遍历发射器
    /// </summary>
    /// <param name="act"></param>
    public void IteraterEmiters(Action<Emitter> act)
    {
        for (int i = 0; i < mIteraterEmitters.Count; i++)
        {
            act(mIteraterEmitters[i]);
        }
    }
    public override void DetermineTarget(Projectile p)
    {
        Collider[] cs;
        // Candidates are colliders on the LaserActive layer within twice the scene height. If
        // there are none, p.Target is left as it was.
        cs = Physics.OverlapSphere(transform.position, Game.SceneHeight * 2, 1 << LayerMask.NameToLayer("LaserActive"));
        if (cs.Length <= 0) return;

        //排序
        Collider temp;
        // A bubble sort orders the colliders by distance from the pet, nearest first, so the first
        // enemy accepted below is the closest one.
        for (int i = 0; i < cs.Length - 1; i++)
        {
            for (int j = 0; j < cs.Length - 1 - i; j++)
            {
                if ((cs[j].transform.position - transform.position).magnitude > (cs[j + 1].transform.position - transform.position).magnitude)
                {
                    temp = cs[j + 1];
                    cs[j + 1] = cs[j];
                    cs[j] = temp;
                }
            }
        }
        for (int i = 0; i < cs.Length; i++)
        {
            Aircraft aircraft = cs[i].gameObject.GetComponent<Aircraft>();
            // Only colliders with an Aircraft component, a faction different from the pet's, and
            // no invincibility are considered.
            if (aircraft != null && aircraft.FactionId != FactionId && !aircraft.Invincible)
            {
                Vector3 toAircraft = aircraft.transform.position - transform.position;
                Vector3 forward = toAircraft.normalized;
                Quaternion rotation = Quaternion.LookRotation(forward, Game.Up);
                float angle = rotation.eulerAngles.y;
                float angleR = 0;
                // Accepts the enemy if the yaw of the direction toward it is within 90 degrees of
                // 0. An enemy straight along +x gives yaw 90 and is taken; one along -z gives 180
                // and is not.
                if (angle >= angleR + 270 || angle <= angleR + 90)
                {
                    p.Target = aircraft.gameObject;
                    return;
                }
                else
                {
                    // An enemy behind the pet clears the target, and the loop goes on to the
                    // next-nearest collider.
                    p.Target = null;
                }
            }
        }
    }
    //子弹发射器(为了攻击怪物)
    public void AddBulletEmitter(string EmitterName)
    {
        // A previously loaded emitter is replaced: the base emitter list is cleared and its object
        // destroyed before the new prefab loads.
        if (mEmitter != null)
        {
            mEmitters.Clear();
            AssetsManager.Singleton.DestroyGameObject(mEmitter, AssetsManager.ResType.Projectile, mEmitter.name);
        }
        mEmitter = AssetsManager.Singleton.LoadGameObjectByResType(
            EmitterName,
            AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile),
            AssetsManager.ResType.Projectile);
        if (mEmitter != null)
        {
            Emitter em = mEmitter.GetComponent<Emitter>();
            if (em == null)
            {
                KXDebug.LogError("物体" + mEmitter.name + "缺少子弹发射器组件");
            }
            else
            {
                // The emitter is registered with a zero offset and keeps the prefab's own
                // rotation.
                InitialAddEmitter(em, Vector3.zero, em.transform.rotation);
            }
        }
        else
        {
            KXDebug.LogError("子弹发射器加载失败");
        }
    }
    /// <summary>
    /// 设置每种攻击的时间表
    /// </summary>
    /// <param name="schedules"></param>
    public void SetAttackStateSchedule(List<AttackStateSchedule> schedules)
    {
        mAttackStateSchedules = schedules;
    }
    /// <summary>
    /// 设置各种攻击状态进行显示
    /// </summary>
    public AttackState attackState
    {
        get
        {
            return mAttackState;
        }
        set
        {
            // With no schedule list, the state itself is not changed either.
            if (mAttackStateSchedules == null) return;
            mAttackState = value;
            int key = (int)value;
            // A schedule entry without an emitter still records the new state but keeps the
            // current emitters and Force.
            if (mAttackStateSchedules[key].Emitter != null)
            {
                for (int i = 0; i < mIteraterEmitters.Count; i++)
				{
                    mIteraterEmitters[i].gameObject.SetActive(false);
				}
                mIteraterEmitters.Clear();
                mAttackStateSchedules[key].Emitter.Initialize(true);
                mAttackStateSchedules[key].Emitter.gameObject.SetActive(true);
                mIteraterEmitters.Add(mAttackStateSchedules[key].Emitter);
                // The pet's Force follows the schedule entry of the state just chosen.
                Force = mAttackStateSchedules[key].Force;
            }
        }
    }
}
/// <summary>
/// 宠物护盾
/// </summary>
public class PetShield : Aircraft
{
    private Pet mPet;

    public override Actor.ActorType GetActorType()
    {
        return ActorType.Aircraft;
    }
    public void Initialize()
    {
        // Sets the shield up as an invincible, zero-Force actor with 100 max HP and registers it
        // through the scene's player-actor spawn call.
        CreateShieldEffect();
        Force = 0;
        SetMaxHP(100);
        Invincible = true;
        GameScene.Singleton.OnPlayerActorSpawn(this);
    }
    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        if (mPet != null)
        {
            // The shield's active state mirrors the pet's, and the shield sits at the pet's
            // position every frame.
            if (isActiveAndEnabled != mPet.isActiveAndEnabled)
            {
                gameObject.SetActive(mPet.isActiveAndEnabled);
            }
            transform.position = mPet.transform.position;
        }
    }
    /// <summary>
    /// 设置宠物
    /// </summary>
    /// <param name="pet"></param>
    public void SetPet(Pet pet)
    {
        if (pet == null) return;
        mPet = pet;
        // The shield takes the pet's faction. A null pet is ignored, leaving any earlier pet and
        // faction in place.
        SetFaction(mPet.FactionId);
    }
    /// <summary>
    /// 创建护盾的特效
    /// </summary>
    private void CreateShieldEffect()
    {
        GameObject shield = AssetsManager.Singleton.LoadGameObjectByResType("Eff_Item_Shield_Pet",
            AssetsManager.RestType2PathName(AssetsManager.ResType.Effect),
            AssetsManager.ResType.Effect);
        shield.transform.parent = transform;
        shield.transform.position = Vector3.zero;
    }
}
/// <summary>
/// 宠物尸体
/// </summary>
public class Pilot : Aircraft
{
    //护送界面
    private GameObject mUiRescue;
    //护送时间
    public float time = 2.0f;
    //解救物体
    public GameObject Label;
    //护送界面的提示条
    private UIBasicSprite sprite;

    public float distance = 3.0f;

	private SuperMan mSuperMan;


    private void Start()
    {
        mSuperMan = GameScene.Singleton.mSuperMan;
    }
    public override ActorType GetActorType()
    {
        return ActorType.Pilot;
    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        // Without a player, any open rescue bar is reset and destroyed, and nothing else runs.
        if (mSuperMan == null)
        {
            //护送界面不存在
            if (mUiRescue == null)
            {
                return;
            }
            else
            {
                sprite.fillAmount = 0;
                AssetsManager.Singleton.DestroyGameObject(mUiRescue, AssetsManager.ResType.Effect, mUiRescue.name);
                mUiRescue = null;
            }
            return;
        }

        // The rescue bar exists only while the player is closer than distance, which is 3 units by
        // default.
        if (Vector3.Distance(transform.position, mSuperMan.transform.position) < distance)
        {
            if (mUiRescue == null)
            {
                mUiRescue = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Rescue_Bar", AssetsManager.ResType.Effect,true);
                // The bar is placed in NGUI space over the figure's screen position, and the next
                // branch re-places it every frame.
                mUiRescue.transform.position = Screen2UI(transform.position);
                mUiRescue.SetActive(true);
                sprite = mUiRescue.GetComponent<UIBasicSprite>();
            }
            else
            {
                mUiRescue.transform.position = Screen2UI(transform.position);
					 
                // Each frame adds deltaTime divided by time. With time 2 the bar goes from 0 to 1
                // in about two seconds of staying close, and the figure dies only when the fill
                // equals 1.
                if (sprite.fillAmount != 1)
                {
                    sprite.fillAmount = sprite.fillAmount + (1 / time) * Time.deltaTime;
                }
                else
                {
					
                    AssetsManager.Singleton.DestroyGameObject(mUiRescue, AssetsManager.ResType.Effect, mUiRescue.name);
                    mUiRescue = null;
                    Die();
                }
            }
        }
        else if (mUiRescue != null)
        {
			 
            // Leaving range resets the fill and destroys the bar, so the rescue starts from zero
            // on the next approach.
            sprite.fillAmount = 0;
            AssetsManager.Singleton.DestroyGameObject(mUiRescue, AssetsManager.ResType.Effect, mUiRescue.name);
            mUiRescue = null;
        }
	}
    void OnTriggerEnter(Collider other)
    {
        

    }
	/// <summary>
	/// Projects a world point through the main camera to the screen, then back into world space
	/// through the NGUI camera at depth 0.
	/// </summary>
	public Vector3 Screen2UI(Vector3 v3)
	{
		Vector3 screen = Camera.main.WorldToScreenPoint(v3);
		return Game.NGUICamera.ScreenToWorldPoint(new Vector3(screen.x,screen.y,0));
	}
}
