/*
 * Base for enemy skills. It loads per-level settings from a JSON file and, when channeling begins,
 * shows an alert effect at the owner's bone offset before firing. ReconstructCrews reads the file
 * and passes each entry naming this runtime type to SetSchedule, which subclasses override.
 * SpellChannel spawns the alert. ApplyChannel keeps the alert on the owner until its duration plus
 * CastingTime have passed, then calls SpellCast, or stops early if the owner dies.
 */
using System;
using UnityEngine;
using Spine;
using LitJson;

public class EnemyAbility : Ability
{
    EnemyAbilitySchedule<EnemyAbility> mEnemyAbilitySchedule;
    //技能子弹
    string mBullet;
    SpecialEffect mSpecialEffect;
    float mParentAlertTime;
    //动画骨骼控制
    Bone mBone;
    public EnemyAbility(Actor actor, string bullet) : base(actor)
    {
        mBullet = bullet;
    }

    public Vector3 BonePosition
    {
        get
        {
            // Maps the Spine bone's 2D world x/y onto the ground plane as x/z with y at zero;
            // without a bone the offset is zero.
            Vector3 BonePosition = Vector3.zero;
            if (mBone != null)
            {
                BonePosition.Set(mBone.WorldX, 0, mBone.WorldY);
            }
            return BonePosition;
        }
    }
    public float ParentAlertTime
    {
        get { return mParentAlertTime; }
        set { mParentAlertTime = value; }
    }

    /// <summary>
    /// 子弹预制体的名字
    /// </summary>
    /// <value>The bullet.</value>
    public string Bullet
    {
        get { return mBullet; }
    }

    /// <summary>
    /// 根据技能给的的骨骼码来设置骨骼的
    /// </summary>
    /// <param name="bone">Bone.</param>
    public void SetBone(Bone bone)
    {
        mBone = bone;
    }

    public virtual void ReconstructCrews(int id)
    {
        string path = Battle.MakeFileName("EnemySkillSet/" + id + "_Skill", "json");
        string c = BinaryReadNWrite.ReadAsString(path);
        if (c == null)
        {
            Game.Singleton.LogError("找不到Skill配置文件");
            return;
        }
        // Expects one JSON object per line, separated by Environment.NewLine. Blank lines are
        // dropped and lines holding only a bracket are skipped, so the file can be wrapped as an
        // array.
        string[] lines = c.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);//去掉空行
        for (int i = 0; i < lines.Length; i++)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            JsonData jd_skill = JsonMapper.ToObject(lines[i]);
            string skillName = (string)jd_skill["SkillName"];

            // Only entries whose SkillName equals this object's full runtime type name apply, so
            // one file can hold several skills. Matching entries reach SetSchedule in file order.
            if (skillName == GetType().FullName)
            {
                SetSchedule(jd_skill);
            }
        }
    }
    public virtual void SetSchedule(JsonData jd)
    {

    }

    protected override void ApplyChannel(float dt)
    {
        // Without an alert effect the timer never advances, so this path never calls SpellCast.
        if (mSpecialEffect == null)
        {
            return;
        }
        mTimer += dt;
        mSpecialEffect.transform.position = Owner.transform.position + BonePosition;
        // For example, with alert duration 1.5 and CastingTime 0.5, SpellCast fires once mTimer
        // reaches 2. Owner death is checked only before that point.
        if (mTimer >= mSpecialEffect.Duration + CastingTime)
        {
            SpellCast();
        }
        else
        {
            if (Owner.IsDead)
            {
                Stop();
            }
        }
    }

    protected override void SpellChannel()
    {
        CreateAlertEffect();

        base.SpellChannel();
    }

    public void CreateAlertEffect()
    {
        GameObject go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Eff_Plane_Enemy_Alert", AssetsManager.ResType.Effect, true);
        if (go != null)
        {
            go.SetActive(true);
            go.transform.position = Owner.transform.position + BonePosition;
            mSpecialEffect = go.GetComponent<SpecialEffect>();
            if (mSpecialEffect != null)
            {
                //警示特效在释放技能时
                mSpecialEffect.PrefabName = "Eff_Plane_Enemy_Alert";
                mSpecialEffect.Initialize();
                // Stores the same total wait that ApplyChannel uses, so others can read how long
                // the warning lasts.
                mParentAlertTime = mSpecialEffect.Duration + CastingTime;
            }
        }
    }



}

public class EnemyAbilitySchedule<T>
{



}
