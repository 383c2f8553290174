/*
 * Spawns enemy aircraft in timed, alternating waves from a TimingSpawnAircraftSchedule that
 * SetSchedule must supply before the first update. OnGameUpdate waits out mInterval, then spawns
 * one aircraft per SequentialInterval until BatchQuantity are out, and Reset starts the next wave.
 * Wave 0 uses the schedule's first enemy, path and spawn point, wave 1 the second, and one random
 * aircraft per wave carries the item drop.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
/*
 * 时间定时生产敌机
 * 每隔时间生成
 * 每次生成N架飞机
*/
public class TimingSpawnAircraft:EnemyAbility
{
    private TimingSpawnAircraftSchedule mSchedule;
    private float mTimeDt = 0;
    private float mIntervalDt = 0;
    private float mInterval = 0;
    private float mQutIndex = 0;
    private float mWaveIndex = 0;
    private float mItemIndex = 0;
    private List<Aircraft> mAircrafts = new List<Aircraft>();
    /// <summary>
    /// Fixed pause between wave 0 ending and wave 1 starting; BatchInterval only applies before
    /// wave 0.
    /// </summary>
    private int mWaveInterval = 15;

    public TimingSpawnAircraft(Actor actor, string shot)
        : base(actor, shot)
    {
    }

    /// <summary>
    /// Fetches a preloaded enemy prefab, places it and sets it up as a faction 1 summon on the
    /// named path with stats from enemy entry 1; returns null when the fetch fails or no Aircraft
    /// component exists.
    /// </summary>
    private Aircraft Spawn(int enemyID, string pathName,Vector3 position)
    {
        GameObject enemy = GameScene.Singleton.PreloadStuff.FetchPreloadedItem("Enemy_Prefab_" + enemyID,
            AssetsManager.ResType.Aircraft, true);

        Aircraft enemyAircraft = null;
        if (enemy != null)
        {
            enemy.SetActive(true);
            enemy.transform.rotation = Quaternion.identity;
            enemy.transform.position = position;

            enemyAircraft = enemy.GetComponent<Aircraft>();
            Aircraft owner = this.Owner as Aircraft;
            if (enemyAircraft != null)
            {
                enemyAircraft.SetAircraftInfo(GameScene.Singleton.AllAircraftInfo[enemyID]);
                GameScene.Singleton.OnAircraftSpawn(enemyAircraft);
                enemyAircraft.ParameterId = 1;
                EnemyModel amodel = GameData.Singleton.EnemyContainer.getEnemyValueFromIndex(enemyAircraft.ParameterId);
                enemyAircraft.Towards2Target = false;
                enemyAircraft.WaveIndex = owner.WaveIndex;
                enemyAircraft.SetFaction(1);

                ActorPath path = PathManager.Singleton.CreatePath(pathName);
                // A missing path is only logged; the aircraft is still set up and given the null
                // path.
                if (path == null)
                {
                    KXDebug.LogError("创建Path " + pathName + "失败");
                }
                enemyAircraft.BaseForce = amodel.FinalAtk;
                enemyAircraft.InitEmittersBySubTransfroms();
                enemyAircraft.OnGameInitialize();
                enemyAircraft.SetPath(path);
                enemyAircraft.Locomotion.SpeedMultipiler = 1.5f;
                enemyAircraft.OnGameStart();
                enemyAircraft.BaseDef = amodel.FinalDef;
                enemyAircraft.SetBaseHP(amodel.FinalHp);

                enemyAircraft.tag = "Summoned";
                mAircrafts.Add(enemyAircraft);
            }
            else
            {
                KXDebug.LogError(enemy.name + " 没有Aircraft组件!");
            }
        }
        return enemyAircraft;
    }

    public override void OnGameUpdate(float dt)
    {
        base.OnGameUpdate(dt);
        // An Enemy1SpawnId of 0 switches the spawner off entirely.
        if (mSchedule.Enemy1SpawnId == 0)
        {
            return;
        }
        mTimeDt += dt;
        if (mTimeDt > mInterval)
        {
            //一波内序列生成
            mInterval = mWaveInterval;
            if (mQutIndex < mSchedule.BatchQuantity)
            {
                mIntervalDt += dt;
                // mIntervalDt only starts accumulating once the wait is over, so even the first
                // aircraft of a wave comes one SequentialInterval after it.
                if (mIntervalDt > mSchedule.SequentialInterval)
                {
                    mIntervalDt = 0;
                    int enemyId = 0;
                    string path = "";
                    Vector3 pos = new Vector3();
                    if (mWaveIndex == 0)
                    {
                        enemyId = mSchedule.Enemy1SpawnId;
                        path = mSchedule.Path1.name;
                        pos = GameScene.Singleton.SpawnPointToVector3(mSchedule.SpawnPoint1);
                    }
                    else
                    {
                        enemyId = mSchedule.Enemy2SpawnId;
                        path = mSchedule.Path2.name;
                        pos = GameScene.Singleton.SpawnPointToVector3(mSchedule.SpawnPoint2);
                    }
                    Aircraft enemyAircraft = Spawn(enemyId, path, pos);
                    // The aircraft at the position picked in Reset carries the wave's item drop;
                    // when that spawn failed (null), the wave drops none.
                    if (mQutIndex == mItemIndex && enemyAircraft != null)
                    {

                        ItemDropInfo info;
                        info = new ItemDropInfo();
                        info.mBonusItem01 = mSchedule.ItemSpawnId;
                        info.mItemQty01 = mSchedule.ItemQty;
                        enemyAircraft.SetDropInfo(info);
                    }
                    mQutIndex += 1;
                }
            }
            else
            {
                mWaveIndex += 1;
                Reset();
            }
        }
    }
    private void Reset()
    {
        // Wrapping at 2 alternates between exactly the two enemy sets and restores the long
        // BatchInterval; after wave 0, mInterval keeps the 15 s value set during the update.
        if (mWaveIndex >= 2)
        {
            mWaveIndex = 0;
            mInterval = mSchedule.BatchInterval;
        }
        mTimeDt = 0;
        mIntervalDt = 0;
        mQutIndex = 0;
        // The integer overload excludes the upper bound, so with BatchQuantity 5 the carrier is
        // one of spawns 0 through 4.
        mItemIndex = UnityEngine.Random.Range(0, mSchedule.BatchQuantity);
    }
    public void SetSchedule(TimingSpawnAircraftSchedule schedule) 
    {
        mSchedule = schedule;
        mInterval = mSchedule.BatchInterval;
        Reset();
    }

}
/// <summary>
/// Inspector-editable spawner settings: two enemy, path and spawn-point sets for alternate waves,
/// one item drop per wave, and timing.
/// </summary>
[Serializable]
public class TimingSpawnAircraftSchedule {
    public int Enemy1SpawnId;
    public int Enemy2SpawnId;
    public PathEditGroup Path1;
    public PathEditGroup Path2;
    public GameScene.SpawnPoint SpawnPoint1;
    public GameScene.SpawnPoint SpawnPoint2;

    public int ItemSpawnId;
    public int ItemQty;
    [TooltipAttribute("每一波敌机生成时间间隔")]
    public int BatchInterval = 30;
    [TooltipAttribute("一波敌机序列时间间隔")]
    public float SequentialInterval = 0.5f;
    public int BatchQuantity = 5;//一波敌机数量
} 
