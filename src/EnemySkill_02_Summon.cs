/*
 * Summons a line of enemy aircraft near its owner and then starts them one at a time. SetSchedule
 * appends one settings row per call, and every method reads the row for the current level through
 * mSchedules[Level - 1]. SpellCast builds Count crafts through Spawn, keeps them in mSequential
 * and installs Emit as the current action. Emit, fed frame time, starts one craft every
 * SequentialInterval in the row's order. After the last craft it clears the list and the action,
 * so the next cast starts fresh.
 */
using UnityEngine;
using LitJson;
using System.Collections.Generic;
using Object = UnityEngine.Object;

public class EnemySkill_02_Summon : EnemyAbility
{
    /// <summary>
    /// One row per level, kept in the order the rows arrived; index Level - 1 picks the active row.
    /// </summary>
    List<EnemySkill_02_Schedule> mSchedules = new List<EnemySkill_02_Schedule>();
    /// <summary>
    /// Crafts from the latest SpellCast, one per spawn slot; Emit walks it by index and empties it
    /// at the end of a cycle.
    /// </summary>
    List<Aircraft> mSequential = new List<Aircraft>();
    AircraftInfo mAircraftInfo;
    float mTimeDt;
    /// <summary>
    /// Number of crafts started so far in this cast; it is also the lower bound of the random draw.
    /// </summary>
    int mLaunchIndex;

    public EnemySkill_02_Summon(Actor actor, string shot) : base(actor, shot) { }

    /// <summary>
    /// Builds one craft from the preloaded prefab named after the row's Id, places it at position,
    /// and takes its stats from the enemy entry keyed by the row's DiffLevel. It returns null when
    /// nothing is fetched or the object has no Aircraft component; SpellCast still stores that
    /// null, which keeps indices aligned, and Emit skips it.
    /// </summary>
    Aircraft Spawn(Vector3 position)
    {
        int shapeId = mSchedules[Level - 1].Id;
        mAircraftInfo = GameScene.Singleton.AllAircraftInfo[shapeId];
        GameObject obj = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Enemy_Prefab_" + mSchedules[Level - 1].Id, AssetsManager.ResType.Aircraft, true);
        Aircraft aircraft = null;
        if (obj != null)
        {
            obj.SetActive(true);
            obj.transform.rotation = Quaternion.identity;
            obj.transform.position = position;
            aircraft = obj.GetComponent<Aircraft>();
            Aircraft oriAircraft = Owner as Aircraft;
            if (aircraft != null)
            {
                if (mAircraftInfo != null)
                {
                    aircraft.SetAircraftInfo(mAircraftInfo);
                }
                else
                {
                    KXDebug.LogError("找不到" + this.Bullet + "数据");
                }

                GameScene.Singleton.OnAircraftSpawn(aircraft);
                aircraft.ParameterId = mSchedules[Level - 1].DiffLevel;
                EnemyModel EM = null;
				// In Endless mode the current round's DiffLevel from EndlessManager is passed as a
				// second argument; otherwise the entry comes from ParameterId alone.
				if(Game._GameMode != Game.GameMode.Endless)
	                EM = GameData.Singleton.EnemyContainer.getEnemyValueFromIndex(aircraft.ParameterId);
				else
				{
					EndlessCF cf = EndlessManager.Singleton.GetRoundDiff(GameScene.Singleton.CurrentRound);
					EM = GameData.Singleton.EnemyContainer.getEnemyValueFromIndex(aircraft.ParameterId,cf.DiffLevel);
				}
                aircraft.Towards2Target = false;
                aircraft.WaveIndex = oriAircraft.WaveIndex;
                aircraft.SetFaction(1);
                string pathName = "path_default";
                ActorPath path = PathManager.Singleton.CreatePath(pathName);
                if (path == null)
                {
                    KXDebug.LogError("创建Path " + pathName + "失败");
                }
                // Attack is set before OnGameInitialize and OnGameStart, while defence and HP are
                // set after them.
                aircraft.BaseForce = EM.FinalAtk;
                aircraft.InitEmittersBySubTransfroms();
                aircraft.OnGameInitialize();
                aircraft.SetPath(path);
                aircraft.OnGameStart();
                aircraft.BaseDef = EM.FinalDef;
                aircraft.SetBaseHP(EM.FinalHp);
                aircraft.tag = ("Summoned");
            }
            else
                KXDebug.LogError(obj.name + " 没有Aircraft组件!");
        }

        return aircraft;
    }

    /// <summary>
    /// Every value arrives as a JSON string, and floats parse with the invariant culture so '.' is
    /// the decimal mark on any locale. The row is appended rather than placed by its Level field,
    /// so rows must arrive in level order.
    /// </summary>
    public override void SetSchedule(JsonData jd)
    {
        EnemySkill_02_Schedule schedule = new EnemySkill_02_Schedule();
        schedule.mSequential = (EnemySkill_02_Schedule.Sequential)int.Parse((string)jd["mSequential"]);
        schedule.SequentialInterval = float.Parse((string)jd["SequentialInterval"], System.Globalization.CultureInfo.InvariantCulture);
        schedule.SpawnDistance = float.Parse((string)jd["SpawnDistance"], System.Globalization.CultureInfo.InvariantCulture);
        schedule.SpawnAngle = float.Parse((string)jd["SpawnAngle"], System.Globalization.CultureInfo.InvariantCulture);
        schedule.Distance = float.Parse((string)jd["Distance"], System.Globalization.CultureInfo.InvariantCulture);
        schedule.Effect = (string)jd["Effect"];
        schedule.Id = int.Parse((string)jd["EnemyID"]);
        schedule.Count = int.Parse((string)jd["Count"]);
        schedule.DiffLevel = int.Parse((string)jd["DiffLevel"]);
        SetMaxLevel(int.Parse((string)jd["Level"]));
        mSchedules.Add(schedule);
    }

    public void Emit(float dt)
    {
        mTimeDt += dt;
        // Fires only when the gathered time exceeds the interval, then drops the remainder. With
        // interval 0.05 and 0.02 frames, the total reaches 0.06 and a craft starts on the third
        // frame.
        if (mTimeDt > mSchedules[Level - 1].SequentialInterval)
        {
            mTimeDt = 0;
            int spawnIndex = 0;
            var sp = mSchedules[Level - 1];
            // Positive order starts index 0 first, which is the craft with the smallest x offset
            // in the line.
            if (sp.mSequential == EnemySkill_02_Schedule.Sequential.positive)
            {
                spawnIndex = mLaunchIndex;
            }
            // Random swaps a craft not yet started, drawn from mLaunchIndex..Count-1, into slot
            // mLaunchIndex, so each craft is started once in a random order.
            if (sp.mSequential == EnemySkill_02_Schedule.Sequential.random)
            {
                int j = Random.Range(mLaunchIndex, sp.Count);
                Aircraft picked = mSequential[j];
                mSequential[j] = mSequential[mLaunchIndex];
                mSequential[mLaunchIndex] = picked;
                spawnIndex = mLaunchIndex;
            }
            if (sp.mSequential == EnemySkill_02_Schedule.Sequential.inverted)
            {
                // Inverted order walks from the last craft back; with Count 5, mLaunchIndex = 0..4
                // gives indices 4,3,2,1,0.
                spawnIndex = sp.Count - mLaunchIndex - 1;
            }
            if (mSequential[spawnIndex] != null)
            {
                mSequential[spawnIndex].OnGameStart();
            }
            // After Count starts the cycle ends: the counter and the list are reset, and
            // mCurAction no longer points at Emit.
            mLaunchIndex++;
            if (mLaunchIndex >= sp.Count)
            {
                mLaunchIndex = 0;
                mSequential.Clear();
                mCurAction = null;
            }
        }
    }

    protected override void SpellCast()
    {
        base.SpellCast();
        var sp = mSchedules[Level - 1];
        Vector3 spawnCenter = Polar.PolarProjection(Owner.transform.position, sp.SpawnDistance, sp.SpawnAngle);
        for (int i = 0; i < sp.Count; i++)
        {
            // Offsets centre the line on spawnCenter along world x. Count 5 with Distance 1 gives
            // -2, -1, 0, 1, 2; Count 4 gives -1.5, -0.5, 0.5, 1.5.
            Vector3 spawnPos = spawnCenter + (-(sp.Count - 1) / 2f + i) * sp.Distance * Vector3.right;
            mSequential.Add(Spawn(spawnPos));
        }
        // Emit indexes mSequential by mLaunchIndex, so the list must hold exactly Count entries,
        // which this loop guarantees.
        mCurAction = Emit;
    }
}

/// <summary>
/// One level of summon settings; SetSchedule overwrites every field, so these initialisers matter
/// only for instances filled another way.
/// </summary>
public class EnemySkill_02_Schedule
{
    /// <summary>
    /// SetSchedule casts the JSON integer to this enum, so member positions are part of the data
    /// format: 0 positive, 1 inverted, 2 random.
    /// </summary>
    public enum Sequential
    {
        positive,
        inverted,
        random,
    }
    /// 序列顺序
    [Tooltip("序列顺序")]
    public Sequential mSequential;
    /// 序列间隔时间
    [Tooltip("序列间隔时间")]
    public float SequentialInterval = 0.05f;
    /// 出生效果
    [Tooltip("出生效果")]
    public string Effect;
    /// 出生距离
    [Tooltip("出生距离")]
    public float SpawnDistance = 3;
    /// 出生角度
    [Tooltip("出生角度")]
    public float SpawnAngle = 180;
    /// 怪物id
    [Tooltip("怪物id")]
    public int Id;
    /// 间隔距离
    [Tooltip("间隔距离")]
    public float Distance = 1;
    /// 怪物数量
    [Tooltip("怪物数量")]
    public int Count = 5;
    /// 难度系数
    [Tooltip("难度系数")]
    public int DiffLevel = 3;
}
