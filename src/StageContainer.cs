/*
 * Holds the stage list for one difficulty. Load takes the matching parsed CSV once, binds each
 * StageInfo to that difficulty's result table, loads its saved result, and marks chapter
 * boundaries and per-chapter stage numbers. MaxStage is not stored here but is read from and
 * written to PlayerInfo's per-difficulty cleared counter. PassStage saves a stage and then raises
 * that counter, and ReachedOpenStageAndStars sums best stars over the leading list entries.
 */
using CsvHelper;
using UnityEngine;
using System.Collections;
public class StageContainer : DataLoder
{
    /// <summary>
    /// Minimum cleared stage before ReachedOpenStageAndStars counts stars.
    /// </summary>
    public	const int STAGE_OPEN_INDEX			= 8;

    /// <summary>
    /// Total best stars needed across cleared stages, compared with &gt;=.
    /// </summary>
    public const int STAGE_OPEN_STAR = 22;

    private string dbName;

    private StageDifficulty sdifficulty;

    ArrayList stageList;

    /// <summary>
    /// Only a scratch copy; the MaxStage getter reloads it from PlayerInfo on every read.
    /// </summary>
    int maxStage;

    public StageContainer(StageDifficulty d)
    {
        sdifficulty = d;
    }

    public StageDifficulty Sifficulty
    {
        get
        {
            return sdifficulty;
        }
        set
        {
            sdifficulty = value;
        }
    }

    public ArrayList StageList
    {
        get
        {
            return stageList;
        }
    }

    public void Load()
    {
        if(stageList == null)
        {

            string stageFileName = null;

            if(Sifficulty == StageDifficulty.EASY)
            {
                dbName = ES2Manager.TABLE_BATTLE_RESULT_EASY;
                stageFileName = "Mode00-StageInfoEasy.csv";
            }
            else if(Sifficulty == StageDifficulty.NORMAL)
            {
                dbName = ES2Manager.TABLE_BATTLE_RESULT_NORMAL;
                stageFileName = "Mode00-StageInfoNorm.csv";
            }
            else if(Sifficulty == StageDifficulty.HARD)
            {
                dbName = ES2Manager.TABLE_BATTLE_RESULT_HARD;
                stageFileName = "Mode00-StageInfoHard.csv";
            }

            stageList = (ArrayList) CsvMgr.GetInstance().CsvParserCollection[stageFileName];

            // The list is kept after the first call, so a second Load does nothing; rows are
            // expected to be in chapter order.
            int size = stageList.Count;

            int minSID = 0;
            
            for(int i = 0;i < size;i++)
            {
                StageInfo info = stageList[i] as StageInfo;
                info.ModeName = dbName;
                info.Load();
                // A stage with a saved result and an id above the current MaxStage raises it,
                // which writes through to PlayerInfo and, on EASY, can enable boss mode.
                if(info.Result != null && MaxStage < info.StageID)
                {
                    MaxStage = info.StageID;
                }

                StageInfo nextInfo = null;

                if(i != size-1)
                {
                    nextInfo = stageList[i+1] as StageInfo;
                }

                info.SDifficulty = sdifficulty;

                // A stage is last in its chapter when the next row starts a higher chapter or when
                // it is the final row; a lower next chapter only logs an error and leaves
                // IsLastStage unchanged.
                if(nextInfo != null)
                {
                    if(info.ChapterID == nextInfo.ChapterID)
                    {
                        info.IsLastStage = false;
                    }
                    else if(info.ChapterID < nextInfo.ChapterID)
                    {
                        info.IsLastStage = true;
                    }
                    else
                    {
                        Game.Singleton.LogError("关卡列表顺序有问题 : " + info.ChapterID + "===" + nextInfo.StageID);
                    }
                }
                else
                {
                    info.IsLastStage = true;
                }

                // MinSID numbers stages within a chapter from 1 and restarts after each last
                // stage; for example, chapters 1, 1, 1, 2, 2 give MinSID 1, 2, 3, 1, 2.
                info.MinSID = ++minSID;

                if(info.IsLastStage)
                {
                    minSID = 0;
                }
            }
        }
    }



    /// <summary>
    /// 是否达到开放服务器所需的关卡数与星数
    /// </summary>
    /// <returns></returns>
    public bool ReachedOpenStageAndStars()
    {
        
        // MaxStage is used as the count of leading list entries to sum; for example, MaxStage 8
        // with best stars totalling 22 or more returns true, while a total of 21 returns false.
        if(MaxStage >= STAGE_OPEN_INDEX)
        {
            int star = 0;
            for(int i = 0;i < MaxStage;i++)
            {
                StageInfo info = stageList[i] as StageInfo;
                if(info != null && info.Result != null)
                {
                    star += info.Result.StageBestStars;
                }
                else
                {
                    // An entry without a saved result adds nothing to the sum and is only logged.
                    Game.Singleton.LogError("maxStage与本地db数据不同步");
                }
            }

            if(star >= STAGE_OPEN_STAR)
            {
                return true;
            }
        }

        return false;
    }

    public void PassStage(StageInfo si)
    {
        // Saves first, then raises the counter only when this stage id is higher, so replaying an
        // earlier stage never lowers it.
        si.Save();
        if(si.StageID > MaxStage)
        {
            MaxStage = si.StageID;
        }
    }

    public int MaxStage
    {
        get
        {
            // A difficulty outside the three returns the last cached value.
            if(Sifficulty == StageDifficulty.EASY)
            {
                maxStage = PlayerInfo.Singleton.StageClearedEasy;
            }
            else if(Sifficulty == StageDifficulty.NORMAL)
            {
                maxStage = PlayerInfo.Singleton.StageClearedNormal;
            }
            else if(Sifficulty == StageDifficulty.HARD)
            {
                maxStage = PlayerInfo.Singleton.StageClearedHard;
            }
            return maxStage;
        }
        set
        {
            maxStage = value;
            if(Sifficulty == StageDifficulty.EASY)
            {
                PlayerInfo.Singleton.StageClearedEasy = maxStage;
                // Clearing stage 4 or later on EASY turns boss mode on, and nothing here ever
                // turns it off.
                if(maxStage >= 4)
                {
                    GameData.Singleton.BossModeEnabled = true;
                }
            }
            else if(Sifficulty == StageDifficulty.NORMAL)
            {
                PlayerInfo.Singleton.StageClearedNormal = maxStage;
            }
            else if(Sifficulty == StageDifficulty.HARD)
            {
                PlayerInfo.Singleton.StageClearedHard = maxStage;
            }
        }
    }

    public StageInfo GetStageInfoByIndex(int index)
    {
        // Valid indexes run from 0 to Count-1; anything else logs an error and returns null
        // instead of throwing.
        if(index < 0 || index > stageList.Count-1)
        {
            Game.Singleton.LogError("索引异常 : " + index);
            return null;
        }
        return stageList[index] as StageInfo;
    }

}
