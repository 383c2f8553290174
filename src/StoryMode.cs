/*
 * Story-stage game mode: most overrides read difficulty, recommended power, background and item
 * data from the current stage in GameData. ReconstructStage rebuilds the stage's spawn plan from a
 * per-level text file of JSON lines. It groups aircraft into group schedules by crew id and splits
 * those groups into a destroy-triggered list and a wave-ordered list. Every aircraft also goes
 * into a flat list and is queued for preloading, and boss skill data is loaded along the way.
 */
using System;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using Object = UnityEngine.Object;

public class StoryMode : GameMode
{
    public StoryMode()
    {
    }

    /// /////////////////////////////////////////////////////////////
    ///
    /// 描    述： 重写游戏类型
    /// 返回值：GameType 游戏类型
    /// 
    /// 
    public override GameType GetGameType()
    {
        return GameType.Story;
    }

    ///
    /// 描    述： 重写取得难度等级方法
    /// 返回值：int类型的难度等级
    /// 
    /// 
    public override int GetDiffLevel()
    {
        return GameData.Singleton.CurrentStage.StageDiffLv;
    }
    
    ///
    /// 描    述： 重写 取得任务关卡的难度
    /// 返回值：StageDifficulty 关卡难度
    /// 
    /// 
    public override StageDifficulty GetSDifficulty()
    {
        return  GameData.Singleton.CurrentStage.SDifficulty;
    }
    
    

    ///
    /// 描    述： 重写取得推荐的战力
    /// 返回值： float类型 战斗力
    /// 
    /// 
    public override float GetRecommendCombatPower()
    {
        return GameData.Singleton.CurrentStage.SuggestCf;
    }

    ///
    /// 描    述： 取得当前关卡的背景 名
    /// 返回值： 字符串 背景名
    /// 
    /// 
    public override string GetStageBg()
    {
        return GameData.Singleton.CurrentStage.StageBg;
    }

    ///
    /// 描    述：取得关卡中的道具
    /// 返回值： 返回 WaveItemInfo的列表
    /// 
    /// 
   public override  List<WaveItemInfo> GetStageItems()
    {
        // A fresh list is built on each call, so callers may change it; a stage with no matching
        // wave items yields an empty list.
        List<WaveItemInfo> items = new List<WaveItemInfo>();

        int currentStageID = GameData.Singleton.CurrentStage.StageID;

        foreach (WaveItemInfo item in GameData.Singleton.WaveItems)
        {
            if (item.stageID == currentStageID)
            {
                items.Add(item);
            }
        }
        return items;
    }

    public override void LoadGame()
    {
        base.LoadGame();
    }

    /// ////////////////////////////////////////////////////////////////////////////////
    ///
    /// 描     述： 根据不同的模式选择不同的策略
    /// 返回值：无 
    /// 
    public override void ReconstructStage()
    {
        // All three collections are cleared before the early returns, so a missing level name or
        // file leaves an empty spawn plan rather than the previous stage's.
        mAircraftGroup2Spawns.Clear();
        mAircraftWave2Spawns.Clear();
        mAllAircraftSpawnSchedules.Clear();
        if (string.IsNullOrEmpty(Battle.LevelName))
            return;

        string fileName = Battle.MakeFileName("Scenes/" + Battle.LevelName, "a");
        var text = BinaryReadNWrite.ReadAsString(fileName);
        if (text == null)
            return;

        // Each non-empty line is one JSON object describing a single aircraft plus the group it
        // belongs to.
        var lines = text.Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (var i = 0; i < lines.Length; i++)
        {
            var obj = JsonMapper.ToObject(lines[i]);
            var waveIndex = (int)obj["WaveIndex"];
            var crewId = (int)obj["CrewId"];
            var schedule = FindAircraftCrew(crewId);
            // A new group schedule is built only when FindAircraftCrew returns null; otherwise the
            // group fields on this line are ignored and only the aircraft below is added to the
            // existing schedule.
            if (schedule == null)
            {
                schedule = new AircraftGroupSpawnSchedule();
                schedule.mWaveIndex = waveIndex;
                schedule.mCrewId = crewId;
                // Fractional fields are read as double and then narrowed to float.
                schedule.mTimeTrigger = (float)(double)obj["TimeTrigger"];
                schedule.mSpawnPoint = (GameScene.SpawnPoint)(int)obj["SpawnPoint"];
                schedule.mSpawnCondition = (GameScene.SpawnCond)(int)obj["SpawnCond"];
                schedule.mSpawnDelay = (float)(double)obj["DelaySpawn"];
                schedule.mSpeedMultiplier = (float)(double)obj["SpeedMtp"];
                schedule.mScrollMultiplier = (float)(double)obj["ScrollMtp"];
                var flags = (int)obj["BooleanFlags"];
                schedule.mSpawnPointOffset = (float)(double)obj["SpawnPointOffset"];
                schedule.mIgnoreOffset = Misc.FlagAnd(flags, 1);
                schedule.mTowards2Target = Misc.FlagAnd(flags, 2);
                schedule.mIsBoss = Misc.FlagAnd(flags, 4);

                var _groupRot = (float)(double)obj["GRot"];
                schedule.mGroupRot = Quaternion.Euler(0f, _groupRot, 0f);
                 
                // Groups triggered by OnAllGroupDestroy get their own list; any other condition
                // goes to the wave list, which is re-sorted by ascending wave index after each
                // insert. List.Sort is not stable, so groups sharing a wave index may change
                // order.
                if ((int)schedule.mSpawnCondition == (int)GameScene.SpawnCond.OnAllGroupDestroy)
                {
                    mAircraftGroup2Spawns.Add(schedule);
                }
                else
                {
                    mAircraftWave2Spawns.Add(schedule);
                    mAircraftWave2Spawns.Sort((lhs, rhs) =>
                    {
                        return lhs.mWaveIndex - rhs.mWaveIndex;
                    });
                }
            }

            var aschedule = new AircraftSpawnSchedule();
            aschedule.mPrefabName = (string)obj["Name"];
            aschedule.mPathName = (string)obj["PathName"];
            aschedule.mParameterId = (int)obj["ParameterId"];
            // When the group already existed, the aircraft takes the group's wave index, not this
            // line's.
            aschedule.mWaveIndex = schedule.mWaveIndex;
			var _posx = (float)(double)obj["X"];
			var _posz =(float)(double)obj["Z"];
			Vector3 _relPos = Vector3.zero;
			_relPos.Set(_posx,0f,_posz);
            aschedule.mRelPos = _relPos;
            var rot = (float)(double)obj["Rot"];
            aschedule.mRot = Quaternion.Euler(0f, rot, 0f);
            if (schedule.mIsBoss)
            {
                // Boss prefab names are split around the last underscore, e.g. "Boss_9001":
                // headIndex 4, left "Boss_900", parameterIdNum 9001, bossIdNum 900, bossDifIdNum
                // 1. A name whose pieces are not numeric makes int.Parse throw.
                int headIndex = aschedule.mPrefabName.LastIndexOf("_");//查找最后一个"_"分隔符的位置。
                string left = aschedule.mPrefabName.Substring(0, aschedule.mPrefabName.Length - 1);//左半部分，是Prefab的名字 如 Boss_900（最后一位更换为难度数字）
                int parameterIdNum = int.Parse(aschedule.mPrefabName.Substring(headIndex + 1));//查找编号999 parameter
                int bossIdNum = int.Parse(left.Substring(headIndex + 1));//WBOss的编号
                int bossDifIdNum = int.Parse(aschedule.mPrefabName.Substring(aschedule.mPrefabName.Length - 1, 1)); //最后一位 "_999_EX" 代表 难度

                // A difficulty digit below 3 is replaced by the stage difficulty, so for
                // "Boss_9001" on a stage whose SDifficulty casts to 2 the digit becomes 2.
                if (bossDifIdNum < 3)
                {
                    bossDifIdNum = (int) GetSDifficulty();
                }
                
                if (parameterIdNum != 86010)
                {
                    // The concatenation joins the numbers as text: boss 900 with difficulty 2
                    // gives "EnemySkillSet/9002".
                    string _EnemyPath = Battle.MakeFileName("EnemySkillSet/" + bossIdNum + bossDifIdNum, "json");

                    GameScene.Singleton.AllAircraftInfo[parameterIdNum].EmitterSchedules = BinaryReadNWrite.ReadAsString(_EnemyPath);
                }
                if (parameterIdNum >= 90010 && parameterIdNum < 90090)
                {
                    // Inside this id range the preloaded prefab is left plus the chosen
                    // difficulty, i.e. the name with its last character swapped; outside it the
                    // name is used unchanged.
                    GameScene.Singleton.PreloadStuff.AddLoadTask(left + bossDifIdNum, AssetsManager.ResType.Boss);
                }
                else
                {
                    GameScene.Singleton.PreloadStuff.AddLoadTask(aschedule.mPrefabName, AssetsManager.ResType.Boss);
                }
            }
            else
            {
                GameScene.Singleton.PreloadStuff.AddLoadTask(aschedule.mPrefabName, AssetsManager.ResType.Aircraft);
            }
           
            // Each aircraft goes both into its group and into the flat list, so the two views stay
            // in step.
            schedule.mAircrafts.Add(aschedule);
            mAllAircraftSpawnSchedules.Add(aschedule);
        }
	}
}
