/*
 * Places one invincible enemy craft that carries an emitter prefab at a screen-relative point. The
 * constructor turns the shot string into a WayPoint. SpellCast converts it to a world position
 * with CalcWayPoint and passes that to Spawn, which keeps the craft in mAircraft. Stop destroys
 * that craft. No current action is installed, so this class does not move the craft after placing
 * it.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;
/// <summary>
/// 固定发射器
/// 有一个怪物在屏幕某处一直发射子弹。
/// </summary>
public class EnemySkill_03_StationaryEmitter : EnemyAbility
{
    /// <summary>
    /// The constructor casts the parsed shot number to this enum, so member order is the data
    /// format: 0 is topleft2lowleft through 11 lowright2lowleft. Here only the start point each
    /// member selects in CalcWayPoint is used.
    /// </summary>
    public enum WayPoint
    {
        /// <summary>
        /// 轨迹从顶部中间
        /// </summary>
        topleft2lowleft,
        topcent2lowcent,
        topright2lowright,
        /// <summary>
        /// 轨迹从底部中间
        /// </summary>
        lowleft2topleft,
        lowcent2topcent,
        lowright2topright,
        /// <summary>
        /// 水平轨迹，从顶部左右移动
        /// </summary>
        topleft2topright,
        /// <summary>
        /// 水平轨迹，从中间左右移动
        /// </summary>
        midleft2midright,
        /// <summary>
        /// 水平轨迹，从底部左右移动
        /// </summary>
        lowleft2lowright,
        /// <summary>
        /// 水平轨迹，从顶部右左移动
        /// </summary>
        topright2topleft,
        /// <summary>
        /// 水平轨迹，从中间右左移动
        /// </summary>
        midright2midleft,
        /// <summary>
        /// 水平轨迹，从底部右左移动
        /// </summary>
        lowright2lowleft,
    }

    /// <summary>
    /// One row per level, in the order SetSchedule appended them and read as mSchedules[Level - 1].
    /// </summary>
    List<EnemySkill_03_Schedule> mSchedules = new List<EnemySkill_03_Schedule>();
    AircraftInfo mAircraftInfo;
    /// <summary>
    /// Craft from the latest Spawn; Stop destroys it.
    /// </summary>
    Aircraft mAircraft;
    WayPoint mWayPoint;
    /// <summary>
    /// 一条归一化轨迹
    /// </summary>
    Vector3 mNormalized;

    public EnemySkill_03_StationaryEmitter(Actor actor, string shot) : base(actor, shot)
    {
        // An unparsable shot is logged and leaves mWayPoint at its default 0, topleft2lowleft. An
        // integer outside 0..11 casts silently and falls through every case of CalcWayPoint.
        try
        {
            mWayPoint = (WayPoint)int.Parse(shot);
        }
        catch
        {
            KXDebug.LogError("shot: " + shot + " 必须为整数！");
        }
    }

    /// <summary>
    /// Every JSON value must be a string; InitVelocity uses the invariant culture for a '.' decimal
    /// mark. Because rows are appended, their arrival order and not their Level field decides which
    /// level they serve.
    /// </summary>
    public override void SetSchedule(JsonData jd)
    {
        var schedule = new EnemySkill_03_Schedule();
        schedule.Id = int.Parse((string)jd["enemyID"]);
        schedule.Emitter = (string)jd["Emitter"];
        schedule.InitVelocity = float.Parse((string)jd["InitVelocity"], System.Globalization.CultureInfo.InvariantCulture);
        SetMaxLevel(int.Parse((string)jd["Level"]));
        mSchedules.Add(schedule);
    }

    /// <summary>
    /// Fetches the prefab named after the row's Id, places and registers the craft, and keeps it in
    /// mAircraft. Stats come from the enemy entry keyed by the owner's ParameterId. If nothing is
    /// fetched, mAircraft keeps its earlier value, which is returned.
    /// </summary>
    Aircraft Spawn(Vector3 position)
    {
        int shapeId = mSchedules[Level - 1].Id;
        mAircraftInfo = GameScene.Singleton.AllAircraftInfo[shapeId];
        GameObject obj = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Enemy_Prefab_" + mSchedules[Level - 1].Id, AssetsManager.ResType.Aircraft, true);
        if (obj != null)
        {
            obj.SetActive(true);
            obj.transform.rotation = Quaternion.identity;
            obj.transform.position = position;
            mAircraft = obj.GetComponent<Aircraft>();
            Aircraft oriAircraft = Owner as Aircraft;
            if (mAircraft != null)
            {
                if (mAircraftInfo != null)
                {
                    mAircraft.SetAircraftInfo(mAircraftInfo);
                }
                else
                {
                    KXDebug.LogError("找不到" + this.Bullet + "数据");
                }

                GameScene.Singleton.OnAircraftSpawn(mAircraft);
                mAircraft.ParameterId = oriAircraft.ParameterId;
                EnemyModel EM = GameData.Singleton.EnemyContainer.getEnemyValueFromIndex(mAircraft.ParameterId);
                // The row's emitter prefab is loaded from Prefabs/Projectiles/Boss, parented at
                // the craft's origin, given the craft as owner, initialised and registered with
                // the craft. If the prefab or its Emitter component is missing, that step is
                // skipped.
                var eGo = AssetsManager.Singleton.LoadObjectFromPath(mSchedules[Level - 1].Emitter, "Prefabs/Projectiles/Boss", true);
                if (eGo != null)
                {
                    eGo.transform.parent = mAircraft.transform;
                    eGo.transform.localPosition = Vector3.zero;
                    var eC = eGo.GetComponent<Emitter>();
                    if (eC != null)
                    {
                        eC.SetOwner(mAircraft);
                        eC.Initialize(true);
                        mAircraft.InitialAddEmiter(eC);
                    }
                }
                mAircraft.Towards2Target = false;
                mAircraft.WaveIndex = oriAircraft.WaveIndex;
                mAircraft.SetFaction(1);
                string pathName = "path_default";
                ActorPath path = PathManager.Singleton.CreatePath(pathName);
                if (path == null)
                {
                    KXDebug.LogError("创建Path " + pathName + "失败");
                }
                // Attack is set before OnGameInitialize and OnGameStart, while defence and max HP
                // are set after them.
                mAircraft.Force = EM.FinalAtk;
                mAircraft.OnGameInitialize();
                mAircraft.SetPath(path);
				mAircraft.OnGameStart();
                mAircraft.Def = EM.FinalDef;
                mAircraft.SetMaxHP(EM.FinalHp);
                mAircraft.tag = ("Summoned");
                mAircraft.Invincible = true;
            }
            else
                KXDebug.LogError(obj.name + " 没有Aircraft组件!");
        }

        return mAircraft;
    }

    /// <summary>
    /// Converts screen fractions to world space with Camera.main: x from 15%, 50% or 85% of the
    /// width, z from 25%, 50% or 65% of the height. For example, lowcent2topcent uses half the
    /// width and a quarter of the height. The method also writes a direction into mNormalized.
    /// </summary>
    private Vector3 CalcWayPoint(WayPoint wp)
    {
        Vector3 horizontal = Vector3.zero, vertical = Vector3.zero;
        switch (wp)
        {
            case WayPoint.topleft2lowleft:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.15f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.65f);
                mNormalized = Vector3.back;
                break;
            case WayPoint.topcent2lowcent:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.5f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.65f);
                mNormalized = Vector3.back;
                break;
            case WayPoint.topright2lowright:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.85f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.65f);
                mNormalized = Vector3.back;
                break;
            case WayPoint.lowleft2topleft:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.15f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.25f);
                mNormalized = Vector3.forward;
                break;
            case WayPoint.lowcent2topcent:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.5f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.25f);
                mNormalized = Vector3.forward;
                break;
            case WayPoint.lowright2topright:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.85f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.25f);
                mNormalized = Vector3.forward;
                break;
            case WayPoint.topleft2topright:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.15f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.65f);
                mNormalized = Vector3.right;
                break;
            case WayPoint.midleft2midright:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.15f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.5f);
                mNormalized = Vector3.right;
                break;
            case WayPoint.lowleft2lowright:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.15f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.25f);
                mNormalized = Vector3.right;
                break;
            case WayPoint.topright2topleft:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.85f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.65f);
                mNormalized = Vector3.left;
                break;
            case WayPoint.midright2midleft:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.85f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.5f);
                mNormalized = Vector3.left;
                break;
            case WayPoint.lowright2lowleft:
                horizontal = Camera.main.ScreenToWorldPoint(Vector3.right * Screen.width * 0.85f);
                vertical = Camera.main.ScreenToWorldPoint(Vector3.up * Screen.height * 0.25f);
                mNormalized = Vector3.left;
                break;
        }
        // Only x of the width point and z of the height point are kept, with y fixed at 0; an
        // unmatched enum value yields the origin.
        return new Vector3(horizontal.x, 0, vertical.z);
    }

    protected override void SpellCast()
    {
        // The spawn point is computed before Spawn, and no current action follows the spawn.
        base.SpellCast();
        Spawn(CalcWayPoint(mWayPoint));
    }

    /// <summary>
    /// Runs the base stop, then destroys the craft held in mAircraft if there is one.
    /// </summary>
    public override void Stop()
    {
        base.Stop();
        if (mAircraft != null)
        {
            mAircraft.Destroy();
        }
    }
}
