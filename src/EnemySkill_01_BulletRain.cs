/*
 * Enemy skill that fires bullets from the screen edges, one bullet per interval. Per-level
 * settings come from JSON through SetSchedule, one schedule per level in file order. When the cast
 * completes, SpellCast sets Emit as the current action. Emit counts the interval and calls
 * CalcRandomPoint for a start point and heading. Spawn then creates the projectile, aimed either
 * at the player or along that heading.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


/// <summary>
/// 敌人机体技能通用的技能——矩阵弹幕技能：在四个方向向玩家机体进行弹幕攻击
/// </summary>
public class EnemySkill_01_BulletRain : EnemyAbility
{
    //计时器
    float mIntervalDt;
    float mTimeDt;
    //每波子弹的起点
    Vector3 mStartPoint;
    /// <summary>
    /// Heading chosen by the latest CalcRandomPoint call; Spawn uses it when the schedule does not
    /// aim at the player.
    /// </summary>
    Vector3 mNormalized;
    /// <summary>
    /// Numeric values in the JSON Position field map by declaration order: 0 Top, 1 Left, 2 buttom,
    /// 3 Right, 4 Random.
    /// </summary>
    public enum EmitPosition { Top, Left, buttom, Right, Random }

    string mShot;
    // 用来设置子弹生成概率的测试
    Vector2[] testP = new Vector2[] { new Vector2(0.0f, 0.0f), new Vector2(0.0f, 0.5f), new Vector2(0.0f, 1.0f), new Vector2(0.5f, 0.0f), new Vector2(0.5f, 1.0f), new Vector2(1.0f, 0.0f), new Vector2(1.0f, .5f), new Vector2(1.0f, 1f) };

    /// <summary>
    /// Indexed by Level - 1, so entry 0 is level 1, and there must be at least as many entries as
    /// the current level.
    /// </summary>
    List<EnemySkill_01_Schedule> mSchedules = new List<EnemySkill_01_Schedule>();
    //等级的上限和技能本身的等级同步

    public EnemySkill_01_BulletRain(Actor actor, string shot) : base(actor, shot)
    {

    }

    public override void SetSchedule(JsonData jd)
    {
        EnemySkill_01_Schedule s = new EnemySkill_01_Schedule();
        // Every field arrives as a JSON string and is parsed. Decimals use the invariant culture,
        // so a dot separator works under any locale.
        s.Position = (EmitPosition)int.Parse((string)jd["Position"]);
        s.Interval = float.Parse((string)jd["Interval"], System.Globalization.CultureInfo.InvariantCulture);
        s.InitialVeloc = float.Parse((string)jd["InitVelocity"], System.Globalization.CultureInfo.InvariantCulture);
        s.Acc = float.Parse((string)jd["Acc"], System.Globalization.CultureInfo.InvariantCulture);
        s.OrientateByParent = bool.Parse((string)jd["Aiming"]);

        // Each entry also sets MaxLevel from its Level field, so the last matching entry decides
        // the cap.
        SetMaxLevel(int.Parse((string)jd["Level"]));
        mSchedules.Add(s);
    }
    public void Emit(float dt)
    {
        mTimeDt += dt;
        mIntervalDt += dt;
        // The test is strictly greater. With interval 0.1 and dt 0.03, the counter reaches 0.12 on
        // the fourth update and a bullet fires; resetting to 0 drops the 0.02 overshoot.
        if (mIntervalDt > mSchedules[Level - 1].Interval)
        {
            mIntervalDt = 0;
            mStartPoint = CalcRandomPoint(mSchedules[Level - 1].Position);
            Spawn(mStartPoint);
        }

    }

    void Spawn(Vector3 position)
    {
        GameObject go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Boss/" + Bullet, AssetsManager.ResType.Projectile, true);
        Quaternion q = Quaternion.identity;
        // Aiming points the bullet from its spawn point at the player's aircraft as it is at spawn
        // time; otherwise the bullet flies along the edge heading.
        if (mSchedules[Level - 1].OrientateByParent)
        {
            Vector3 direction = GameScene.Singleton.mSuperMan.transform.position - position;
            q = Quaternion.LookRotation(direction.normalized, Game.Up);
        }
        else
        {
            q = Quaternion.LookRotation(mNormalized, Game.Up);
        }
        go.transform.position = position;
        go.transform.rotation = q;
        Projectile p = go.GetComponent<Projectile>();
        if (p != null)
        {
            GameScene.Singleton.OnSpawnProjectile(p);
            // Speed and acceleration come from the current level's schedule, and the projectile
            // takes the owner's faction.
            p.SetLocomotion(mSchedules[Level - 1].InitialVeloc, mSchedules[Level - 1].Acc, 1f);
            p.PrefabName = Bullet;
            p.setForce(this.Force);
            p.FactionId = Owner.FactionId;
        }
        else
        {
            KXDebug.LogError("GameObject" + Bullet + "没有Projectile组件");
        }
    }

    Vector3 CalcRandomPoint(EmitPosition ep)
    {

        Vector3 begin = Vector3.zero;
        Vector3 end = Vector3.zero;
        Vector3 point = Vector3.zero;
        // begin and end bound the horizontal screen range for spawning. On TV the side margins
        // deltW are excluded; elsewhere the range is the full screen width from 0.
        if (Game.Singleton.GameVersion == Game._GameVersion.TV)
        {
            float gameViewportW = Game.Singleton.GameAreaW * Screen.width / Game.Singleton.StandardAspectH;
            float deltW = (Screen.width - gameViewportW) * 0.5f;
            begin = Vector3.right * deltW;
            end = Vector3.right * (Screen.width - deltW);
        }
        else
        {
            end = Vector3.right * Screen.width;
        }
        switch (ep)
        {
            case EmitPosition.Top:
                // Top: random x within the game area, starting at the top edge and flying toward
                // the bottom.
                end = Camera.main.ScreenToWorldPoint(Vector3.right * UnityEngine.Random.Range(begin.x, end.x));
                point = Camera.main.ScreenToWorldPoint(Vector3.up * (Screen.height));
                mNormalized = Vector3.back;
                break;
            // Bottom mirrors Top: a random x, z from the bottom screen edge, and a forward
            // heading.
            case EmitPosition.buttom:
                end = Camera.main.ScreenToWorldPoint(Vector3.right * UnityEngine.Random.Range(begin.x, end.x));
                point = Camera.main.ScreenToWorldPoint(Vector3.zero);
                mNormalized = Vector3.forward;
                break;
            case EmitPosition.Left:
                // Left and Right fix x at that edge of the range, take z from a random screen
                // height, and head inward.
                end = Camera.main.ScreenToWorldPoint(Vector3.right * begin.x);
                point = Camera.main.ScreenToWorldPoint(Vector3.up * UnityEngine.Random.Range(0, Screen.height));
                mNormalized = Vector3.right;
                break;
            case EmitPosition.Right:
                end = Camera.main.ScreenToWorldPoint(Vector3.right * end.x);
                point = Camera.main.ScreenToWorldPoint(Vector3.up * UnityEngine.Random.Range(0, Screen.height));
                mNormalized = Vector3.left;
                break;
            case EmitPosition.Random:
                // Range(0, 4) over ints yields 0 to 3, so Random resolves to one of the four edges
                // and recurses only once.
                return CalcRandomPoint((EmitPosition)(UnityEngine.Random.Range(0, 4)));
        }
        // The result takes x from one conversion and z from the other, with y at 0.
        return new Vector3(end.x, 0, point.z);
    }
    protected override void SpellCast()
    {
        base.SpellCast();
        mTimeDt = 0;
        // Switches the ability's current action to Emit, so firing continues through Emit after
        // the cast.
        mCurAction = Emit;
    }



}

public class EnemySkill_01_Schedule
{
    [Tooltip("发射点")]
    public EnemySkill_01_BulletRain.EmitPosition Position;
    [Tooltip("每次发射的间隔")]
    public float Interval;
    [Tooltip("子弹初始速度")]
    public float InitialVeloc;
    [Tooltip("子弹运行的加速度")]
    public float Acc;
    [Tooltip("是否使用机体设置的朝向发射")]
    public bool OrientateByParent;
}
