/*
 * Holds one mission read from the mission csv together with its saved progress. The MissionId
 * setter splits the id into a type digit and a two-digit action id. The Condition setter then
 * derives the completion target and fills the description's Z placeholder, so a row must set
 * MissionId, MissionDesc and Condition in that order. UpdateProgress, Complete, GetReward and
 * ResetMission change the completion flags and progress, and each change is written through Save
 * to an ES2 record tagged with the mission id. Load restores those four fields over the csv
 * values.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using LitJson;


/**
 * 任务的各种状态 是否完成，是否领取过奖励，用进度这个 发起计算，
 * 完成后自动检测，如果完成一次，就刷新一次数据库*/
public class MissionModel : IResolver
{
    //任务ID 1=新手任务 2=日常任务 3=活动任务
    private int missionId;
    /// <summary>
    /// The first digit of missionId as text, compared by ChceckEventTime against
    /// MissionContainer.EVENT_MISSION.
    /// </summary>
    private string missionType;
    //任务描述
    private string missionDesc;
    //mission行为字段
    private int actionID;
    //完成条件 : 比如章节数大于9，或结构大于0 Z留空，可以用正则替换掉
    private int condition;
    //任务奖励 文字描述
    private string bonusItem;
    //奖励物品ID
    private int bonusItemID;
    //奖励物品数量
    private int qty;
    //开启条件（选了活动任务后才生效） 主要是针对活动任务用的
    private int switchId;
    //活动任务开始时间
    private string beginDate;
    //活动任务失效时间
    private string dueDate;
    //是否开放
    private bool isOpen;
    private bool isComplete;
    private bool isGetReward;
    private int completeProgress;
    private int completeTotal;
    private Dictionary<string, string> es2Dict;
    public MissionModel()
    {
    }

    /// <summary>
    /// The order matches GetColumnsValues; GetReward passes entry 2 to UpgradeDbValue.
    /// </summary>
    public static string[] Columns = { "MissionId", 
                                       "IsComplete", 
                                       "IsGetReward", 
                                       "CompleteProgress", 
                                       "CompleteTotal"};

    public string[] GetColumnsValues()
    {
        string[] cols = new string[]{missionId.ToString(),
                                       isComplete?"1":"0", 
                                       isGetReward?"1":"0", 
                                       completeProgress.ToString(),
                                       completeTotal.ToString()
                                       };
        // Values are wrapped in single quotes and flags become 1 or 0, so a completed, unrewarded
        // mission 10512 starts with '10512', '1', '0'.
        for (int i = 0; i < cols.Length; i++)
        {
            cols[i] = "'" + cols[i] + "'";
        }
        return cols;
    }
    public int MissionId
    {
        get
        {
            return this.missionId;
        }
        set
        {
            this.missionId = value;
            // For missionId 10512 the type is "1", and Substring(1, 2) gives "05", so actionID is
            // 5. An id with fewer than three digits makes Substring throw
            // ArgumentOutOfRangeException.
            this.missionType = this.missionId.ToString().Substring(0,1);
            this.actionID = int.Parse(this.missionId.ToString().Substring(1, 2));
        }
    }

    public string MissionType
    {
        get
        {
            return this.missionType;
        }
        set
        {
            this.missionType = value;
        }
    }

    public string MissionDesc
    {
        get
        {
            return this.missionDesc;
        }
        set
        {
            this.missionDesc = value;
        }
    }

    public int ActionID
    {
        get
        {
            return this.actionID;
        }
        set
        {
            this.actionID = value;
        }
    }

    public int Condition
    {
        get
        {
            return this.condition;
        }
        set
        {
            this.condition = value;

            // Armor activation missions complete on a single event, and their condition is an
            // armor id, so UpdateMissionDesc fills their description later with the armor's name.
            if (ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_ONE || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_TWO || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_THREE || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_FOUR)
            {
                this.completeTotal = 1;
            }
            else
            {
                // Otherwise the condition is the target count and replaces each Z with a space and
                // the number. For example, 'Pass chapter Z' with condition 9 becomes 'Pass chapter
                // 9' with completeTotal 9. MissionDesc must be set before this setter, or Replace
                // throws on null.
                this.completeTotal = value;
                this.missionDesc = this.MissionDesc.Replace("Z", " " + value.ToString());
            }
        }
    }

    /**
     * 有些任务描述是战机名字的会被替换掉Z
     * */
    public void UpdateMissionDesc()
    {
        if (ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_ONE || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_TWO || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_THREE || ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_FOUR)
        {
            // Needs the gang container's armors loaded; a missing armor id leaves the Z in place
            // and logs an error.
            ArmorModel am = GameData.Singleton.GangContainer.GetArmorById(condition);
            if (am != null)
            {
                missionDesc = this.MissionDesc.Replace("Z", " " + am.Name);
            }
            else
            {
                Game.Singleton.LogError("战机csv表里面没有该战机 :" + condition);
            }
        }
    }

    public string BonusItem
    {
        get
        {
            return this.bonusItem;
        }
        set
        {
            this.bonusItem = value;
        }
    }

    public int BonusItemID
    {
        get
        {
            return this.bonusItemID;
        }
        set
        {
            this.bonusItemID = value;
        }
    }

    public int Qty
    {
        get
        {
            return this.qty;
        }
        set
        {
            this.qty = value;
        }
    }

    public int SwitchId
    {
        get
        {
            return this.switchId;
        }
        set
        {
            this.switchId = value;
        }
    }

    public string BeginDate
    {
        get
        {
            return this.beginDate;
        }
        set
        {
            this.beginDate = value;
        }
    }

    public string DueDate
    {
        get
        {
            return this.dueDate;
        }
        set
        {
            this.dueDate = value;
        }
    }

    public bool IsOpen
    {
        get
        {
            return this.isOpen;
        }
        set
        {
            this.isOpen = value;
        }
    }

    public bool IsComplete
    {
        get
        {
            return this.isComplete;
        }
        set
        {
            this.isComplete = value;

            //如果直接调用结束任务，那么目标进度也要去修改到完成的状态
            if (value)
            {
                this.completeProgress = this.completeTotal;
            }
        }
    }

    public bool IsGetReward
    {
        get
        {
            return this.isGetReward;
        }
        set
        {
            this.isGetReward = value;
        }
    }

    public int CompleteProgress
    {
        get
        {
            return this.completeProgress;
        }
        set
        {
            this.completeProgress = value;
        }
    }

    public int CompleteTotal
    {
        get
        {
            return this.completeTotal;
        }
        set
        {
            this.completeTotal = value;
        }
    }


    /**检测是否开启*/
    public void ChceckEventTime()
    {
        // Only event missions are time-checked; every other type opens unconditionally.
        if (this.MissionType.Equals(MissionContainer.EVENT_MISSION))
        {
            //1. 先获取这个任务的开始时间和结束时间
            try
            {
                // Any unparseable date falls into the catch below, which closes the mission and
                // logs a config error.
                DateTime bDate = Convert.ToDateTime(this.BeginDate);
                DateTime dDate = Convert.ToDateTime(this.DueDate);

                //判断开始时间不能大于结束时间
                if (bDate <= dDate)
                {
                    //可以继续，判断服务器时间是否在bDate和dDate之间
                    if (GameData.Singleton.STime != null)
                    {
                        // Both bounds are inclusive, so a server time equal to the due date still
                        // counts as open. With no server time, or with a begin date after the due
                        // date, the mission stays closed.
                        if (GameData.Singleton.STime.DateTime <= dDate && GameData.Singleton.STime.DateTime >= bDate)
                        {
                            this.IsOpen = true;
                        }
                        else
                        {
                            this.IsOpen = false;
                        }
                    }
                    else
                    {
                        this.IsOpen = false;
                    }
                }
                else
                {
                    this.IsOpen = false;
                }
            }
            catch (Exception)
            {
                this.IsOpen = false;
                Game.Singleton.LogError("任务时间格式配置错误");
            }
        }
        else
        {
            this.IsOpen = true;
        }
    }

    public IResolver onLoadCsvToObject(string[] values)
    {
        if (values != null)
        {
            //K128,'成为VIP1',1,'钻石',20000002,120,0,'','',Vip:1
            MissionModel m = new MissionModel();
            int index = 0;
            // Setter order matters: MissionId comes first for the action id, and MissionDesc comes
            // before Condition for the placeholder replacement.
            m.MissionId = int.Parse(values[index++]);
            m.MissionDesc = values[index++];
            m.Condition = int.Parse(values[index++]);
            m.BonusItem = values[index++];
            m.BonusItemID = int.Parse(values[index++]);
            m.Qty = int.Parse(values[index++]);
            m.SwitchId = int.Parse(values[index++]);
            m.BeginDate = values[index++];
            m.DueDate = values[index++];

            // Open by default; ChceckEventTime narrows this for event missions, and completion
            // state comes from Load rather than the csv.
            m.IsOpen = true;
            return m;
        }
        return null;
    }

    //完成任务
    public void Complete()
    {
        // A second call only logs an error, so the save and the notice happen once per completion.
        if (!this.IsComplete)
        {
            KXDebug.Log("任务完成 :" + missionDesc);
            this.IsComplete = true;
            this.CompleteProgress = this.CompleteTotal;
            this.SaveToDb();

            Lobby lb = GameScene.Singleton.mLobby;
            // Without a lobby, the description is queued in the container's CompleteMission list
            // instead of being shown as a toast.
            if (lb != null)
            {
                lb.ShowToastForTask("[ffff00]任务[ffffff]" + missionDesc + "[ffff00]已完成！");
            }
            else
            {
                GameData.Singleton.MissionContainer.CompleteMission.Add(missionDesc);
            }
        }
        else
        {
            Game.Singleton.LogError("任务已经完成，重复提交 : " + this.MissionId);
        }
    }

    //领取
    public void GetReward()
    {
        if (this.IsComplete)
        {
            if (!this.IsGetReward)
            {
                KXDebug.Log(GetCompleteDesc());
                // The flag is set and saved before the goods are granted through CheckGoods. An
                // incomplete or already rewarded mission only logs an error.
                this.IsGetReward = true;
                this.UpgradeDbValue(Columns[2],isGetReward ? "1" : "0");
                GameData.Singleton.MaterialPackage.CheckGoods(this.BonusItemID, this.Qty, "任务奖励");
            }
            else
            {
                Game.Singleton.LogError("任务奖励已经领取，重复提交 : " + this.MissionId);
            }
        }
        else
        {
            Game.Singleton.LogError("任务未完成,非法操作");
        }
    }

    /**更新进度*/
    public bool UpdateProgress(int completeProgressCurrent)
    {
        // Returns true only on the call that completes the mission. For total 10, progress 7 saves
        // and returns false, while progress 12 completes and stores 10. An already completed
        // mission ignores new progress, returns false and saves nothing.
        if (!this.isComplete)
        {
            this.CompleteProgress = completeProgressCurrent;
            if (this.CompleteProgress >= this.CompleteTotal)
            {
                this.Complete();
                return true;
            }
            else
            {
                this.SaveToDb();
            }
        }
        return false;
    }

    /**重置任务（只有日常任务才允许）*/
    public void ResetMission()
    {
        // Clears progress, completion and reward flags together and saves. Assigning false to
        // IsComplete leaves progress untouched, so progress is zeroed explicitly.
        this.CompleteProgress = 0;
        this.IsComplete = false;
        this.isGetReward = false;
        this.SaveToDb();
    }

    public string GetCompleteDesc()
    {
        return "完成任务 : " + MissionId + "[" + missionDesc + "],奖励(" + BonusItemID + "),数量(" + Qty + ")";
    }

    /**更新某一行的值*/
    public void UpgradeDbValue(string col, string colvalue)
    {
        // Persists through Save, which rewrites all four stored values from the fields, so the
        // field must already hold the new value.
        Save();
    }

    /**更新到数据库*/
    private void SaveToDb()
    {
        Save();
    }

    public void Save()
    {
        // Records share the mission file and are told apart by the tag, so each missionId has its
        // own entry.
        string table = ES2Manager.FileNameHashCode(ES2Manager.TABLE_MISSION) + "?tag=" + missionId;
        if (es2Dict == null)
        {
            es2Dict = new Dictionary<string, string>();
        }
        es2Dict["isComplete"] = isComplete ? "1" : "0";
        es2Dict["isGetReward"] = isGetReward ? "1" : "0";
        es2Dict["completeProgress"] = completeProgress.ToString();
        es2Dict["completeTotal"] = completeTotal.ToString();

        ES2.Save(es2Dict, table, ES2Manager.OPEN_SETTING);
    }

    /**载入*/
    public void Load()
    {
        string table = ES2Manager.FileNameHashCode(ES2Manager.TABLE_MISSION) + "?tag=" + this.missionId;
        if (ES2.Exists(table, ES2Manager.OPEN_SETTING))
        {
            // The saved completeTotal overrides the csv-derived target; a record missing any key
            // throws from the dictionary indexer.
            es2Dict = ES2.LoadDictionary<string, string>(table, ES2Manager.OPEN_SETTING);
            this.isComplete = es2Dict["isComplete"].Equals("1") ? true : false;
            this.isGetReward = es2Dict["isGetReward"].Equals("1") ? true : false;
            this.completeProgress = int.Parse(es2Dict["completeProgress"]);
            this.completeTotal = int.Parse(es2Dict["completeTotal"]);
        }
        else
        {
            // With no saved record, the mission keeps its defaults: not complete, no reward and
            // zero progress.
            es2Dict = new Dictionary<string, string>();
        }
    }
}
