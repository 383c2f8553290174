/*
 * Plain data holders for wave spawning. A group schedule holds its trigger time, spawn delay,
 * spawn point and condition, plus a list of per-aircraft schedules. AircraftInfo holds the score,
 * emitter prefab, experience and reward counts, and AircraftDelaySpawn pairs an aircraft with a
 * delay.
 */
using UnityEngine;

public class AircraftGroupSpawnSchedule
{
    public int mWaveIndex;
    public int mCrewId;
    public float mTimeTrigger;
    public float mSpawnDelay;
    public float mSpawnPointOffset;
    public bool mIgnoreOffset;
    public bool mTowards2Target;
    public bool mIsBoss;
    public bool mWavePushed;
    public float mSpeedMultiplier = 1;
    public float mScrollMultiplier = 1;

    public GameScene.SpawnPoint mSpawnPoint;
    public GameScene.SpawnCond mSpawnCondition;
    /// <summary>
    /// new Quaternion() has all four components zero, unlike Quaternion.identity.
    /// </summary>
    public UnityEngine.Quaternion mGroupRot = new UnityEngine.Quaternion();
    public System.Collections.Generic.List<AircraftSpawnSchedule> mAircrafts = new System.Collections.Generic.List<AircraftSpawnSchedule>();
}

public class AircraftInfo
{
    public int id = 10000;
    public int mScore;
    /// <summary>
    /// Defaults to the text null, not a null reference.
    /// </summary>
    public string mEmitterPrefab = "null";

    public int Exp;
    public int blue_stoneNum;
    public int green_stoneNum;
    public int purple_stoneNum;
    public int red_stoneNum;
    public int yellow_stoneNum;

    public string EmitterSchedules;
}

public class AircraftSpawnSchedule
{
    public string mPrefabName;
    public int mWaveIndex;
    public int mParameterId;

    public string mPathName;

    public Vector3 mRelPos;
    public Quaternion mRot;
    public ItemDropInfo mDropInfo;
}

public class AircraftDelaySpawn
{
    public Aircraft mAC;
    public float mDelay;
}
