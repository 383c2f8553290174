using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using CsvHelper;
using UnityEngine;

/// <summary>
/// The player's progress: currencies, stamina, selected fighter and pet, cleared stages, lifetime
/// and daily counters, mode unlocks, sign-in and the monthly card (VIP). Each value is one tag of
/// the Easy Save table "player" and is saved as soon as it is set. Load runs first in
/// GameData.LoadData, before the missions are loaded, so it fills the values without the mission
/// checks the setters make. On the first load of a new day the daily counters, daily missions,
/// boss and endless tries and the sign-in start over.
/// </summary>
public class PlayerInfo : DataLoder
{
    private static readonly PlayerInfo msSingleton = new PlayerInfo();

    public static PlayerInfo Singleton
    {
        get { return msSingleton; }
    }

    private PlayerInfo()
    {
    }

    /// <summary>Days of VIP one monthly card gives.</summary>
    private const int VIP_DAYS = 30;
    /// <summary>Diamonds the monthly card gives each day.</summary>
    private const int VIP_DAILY_DIAMOND = 80;
    private const int DAILY_CHALLENGE_COUNT = 3;
    private const string DATE_FORMAT = "yyyy-MM-dd";

    /// <summary>The save tags, one per value.</summary>
    private static readonly string[] Columns = {
        "TotalCoin", "TotalDiamond", "TotalShield", "TotalBomb", "CurStamina", "CurGangId", "CurPetId",
        "StageClearedEasy", "StageClearedNormal", "StageClearedHard",
        "TotalScore", "TotalDistance", "TotalTime", "TotalKill", "TotalDeath", "TotalResurrect", "TotalRescue",
        "BestMaxCombo", "TotalKillBoss", "QtyUpgradeArmor", "QtyUpgradeBomb", "ConsumedDiamond",
        "DailyUpgradeArmor", "DailyUpgradePet", "DailyUpgradeSkill", "DailyKillEnemy", "DailyKillBoss", "DailyConsumeDiamond",
        "SingleTopup", "TotalLuckyDrawCountEventTime", "TotalDiamondEventTime",
        "KillBossOneEventTime", "KillBossTwoEventTime", "KillBossThreeEventTime", "KillBossFourEventTime", "KillBossFiveEventTime",
        "BossModeIsOpen", "EndlessModeIsOpen", "NormalModeIsOpen", "HardModeIsOpen",
        "ContinuousSign", "LastLoginDate", "VipEndDate", "VipRewardDate"};

    private static readonly string[] DailyColumns = {
        "DailyUpgradeArmor", "DailyUpgradePet", "DailyUpgradeSkill", "DailyKillEnemy", "DailyKillBoss", "DailyConsumeDiamond"};

    /// <summary>Boss-kill event counters, by boss group in the boss table's order.</summary>
    private static readonly string[] KillBossEventColumns = {
        "KillBossOneEventTime", "KillBossTwoEventTime", "KillBossThreeEventTime", "KillBossFourEventTime", "KillBossFiveEventTime"};

    private readonly Dictionary<string, string> values = new Dictionary<string, string>();

    #region 数值
    public int TotalCoin { get { return GetInt("TotalCoin"); } set { Put("TotalCoin", value); } }

    /// <summary>Spending diamonds also counts toward the diamond-spending missions.</summary>
    public int TotalDiamond
    {
        get { return GetInt("TotalDiamond"); }
        set
        {
            int spent = TotalDiamond - value;
            Put("TotalDiamond", value);
            if (spent > 0)
            {
                ConsumedDiamond += spent;
                DailyConsumeDiamond += spent;
            }
        }
    }

    public int TotalShield { get { return GetInt("TotalShield"); } set { Put("TotalShield", value); } }
    public int TotalBomb { get { return GetInt("TotalBomb"); } set { Put("TotalBomb", value); } }
    public int CurStamina { get { return GetInt("CurStamina"); } set { Put("CurStamina", value); } }
    public int CurGangId { get { return GetInt("CurGangId"); } set { Put("CurGangId", value); } }
    public int CurPetId { get { return GetInt("CurPetId"); } set { Put("CurPetId", value); } }
    public int StageClearedEasy { get { return GetInt("StageClearedEasy"); } set { Put("StageClearedEasy", value); } }
    public int StageClearedNormal { get { return GetInt("StageClearedNormal"); } set { Put("StageClearedNormal", value); } }
    public int StageClearedHard { get { return GetInt("StageClearedHard"); } set { Put("StageClearedHard", value); } }
    #endregion

    #region 累计
    public int TotalScore { get { return GetInt("TotalScore"); } set { Put("TotalScore", value); } }
    public double TotalDistance { get { return GetDouble("TotalDistance"); } set { Put("TotalDistance", value); } }
    public double TotalTime { get { return GetDouble("TotalTime"); } set { Put("TotalTime", value); } }

    public int TotalKill
    {
        get { return GetInt("TotalKill"); }
        set
        {
            int added = value - TotalKill;
            Put("TotalKill", value);
            if (added > 0)
            {
                DailyKillEnemy += added;
            }
        }
    }

    public int TotalDeath { get { return GetInt("TotalDeath"); } set { Put("TotalDeath", value); } }
    public int TotalResurrect { get { return GetInt("TotalResurrect"); } set { Put("TotalResurrect", value); } }
    public int TotalRescue { get { return GetInt("TotalRescue"); } set { Put("TotalRescue", value); } }
    public int BestMaxCombo { get { return GetInt("BestMaxCombo"); } set { Put("BestMaxCombo", value); } }

    /// <summary>
    /// Boss kills count toward the daily mission, and in boss mode during an event toward the
    /// event mission of the boss's group.
    /// </summary>
    public int TotalKillBoss
    {
        get { return GetInt("TotalKillBoss"); }
        set
        {
            int added = value - TotalKillBoss;
            Put("TotalKillBoss", value);
            if (added > 0)
            {
                DailyKillBoss += added;
                if (Game._GameMode == Game.GameMode.BossMode && GameData.Singleton.CurrentBC != null && Total_EventTime_JudgeIsAdd())
                {
                    AddKillBossEvent(GameData.Singleton.CurrentBC.SpriteNameEnd, added);
                }
            }
        }
    }

    public int QtyUpgradeArmor
    {
        get { return GetInt("QtyUpgradeArmor"); }
        set
        {
            int added = value - QtyUpgradeArmor;
            Put("QtyUpgradeArmor", value);
            if (added > 0)
            {
                DailyUpgradeArmor += added;
            }
        }
    }

    public int QtyUpgradeBomb
    {
        get { return GetInt("QtyUpgradeBomb"); }
        set
        {
            int added = value - QtyUpgradeBomb;
            Put("QtyUpgradeBomb", value);
            if (added > 0)
            {
                DailyUpgradeSkill += added;
            }
        }
    }

    public int ConsumedDiamond
    {
        get { return GetInt("ConsumedDiamond"); }
        private set { Put("ConsumedDiamond", value); GameData.Singleton.MissionContainer.CheckConsumeDiamond(); }
    }
    #endregion

    #region 日常
    public int DailyUpgradeArmor
    {
        get { return GetInt("DailyUpgradeArmor"); }
        set { Put("DailyUpgradeArmor", value); CheckDaily(MissionContainer.DAILY_UPGRADE_ARMOR); }
    }

    public int DailyUpgradePet
    {
        get { return GetInt("DailyUpgradePet"); }
        set { Put("DailyUpgradePet", value); CheckDaily(MissionContainer.DAILY_UPGRADE_PET); }
    }

    public int DailyUpgradeSkill
    {
        get { return GetInt("DailyUpgradeSkill"); }
        private set { Put("DailyUpgradeSkill", value); CheckDaily(MissionContainer.DAILY_UPGRADE_SKILL); }
    }

    public int DailyKillEnemy
    {
        get { return GetInt("DailyKillEnemy"); }
        private set { Put("DailyKillEnemy", value); CheckDaily(MissionContainer.DAILY_KILL_ENEMY); }
    }

    public int DailyKillBoss
    {
        get { return GetInt("DailyKillBoss"); }
        private set { Put("DailyKillBoss", value); CheckDaily(MissionContainer.DAILY_KILL_BOSS); }
    }

    public int DailyConsumeDiamond
    {
        get { return GetInt("DailyConsumeDiamond"); }
        private set { Put("DailyConsumeDiamond", value); CheckDaily(MissionContainer.DAILY_CONSUME_DIAMOND); }
    }

    private void CheckDaily(int actionId)
    {
        GameData.Singleton.MissionContainer.CheckDailyMissionById(actionId);
    }
    #endregion

    #region 活动
    /// <summary>The amount of the latest real-money top-up, in yuan.</summary>
    public int SingleTopup
    {
        get { return GetInt("SingleTopup"); }
        set { Put("SingleTopup", value); GameData.Singleton.MissionContainer.CheckTopUpRmb(); }
    }

    public int TotalLuckyDrawCountEventTime
    {
        get { return GetInt("TotalLuckyDrawCountEventTime"); }
        set { Put("TotalLuckyDrawCountEventTime", value); GameData.Singleton.MissionContainer.CheckLuckyDarwCount(); }
    }

    public int TotalDiamondEventTime
    {
        get { return GetInt("TotalDiamondEventTime"); }
        set { Put("TotalDiamondEventTime", value); GameData.Singleton.MissionContainer.CheckConsumeDiamondEvent(); }
    }

    public int KillBossOneEventTime { get { return GetInt("KillBossOneEventTime"); } }
    public int KillBossTwoEventTime { get { return GetInt("KillBossTwoEventTime"); } }
    public int KillBossThreeEventTime { get { return GetInt("KillBossThreeEventTime"); } }
    public int KillBossFourEventTime { get { return GetInt("KillBossFourEventTime"); } }
    public int KillBossFiveEventTime { get { return GetInt("KillBossFiveEventTime"); } }

    /// <summary>
    /// Counts the kills for the boss group with this sprite; groups are numbered in the order of
    /// BossConfigContainer.ConfigList, and only the first five have an event mission.
    /// </summary>
    private void AddKillBossEvent(int spriteNameEnd, int added)
    {
        List<BossConfig> groups = GameData.Singleton.BcContainer.ConfigList;
        for (int i = 0; i < groups.Count && i < KillBossEventColumns.Length; i++)
        {
            if (groups[i].SpriteNameEnd == spriteNameEnd)
            {
                Put(KillBossEventColumns[i], GetInt(KillBossEventColumns[i]) + added);
                MissionContainer mc = GameData.Singleton.MissionContainer;
                switch (i)
                {
                    case 0: mc.CheckKillBossOne(); break;
                    case 1: mc.CheckKillBossTwo(); break;
                    case 2: mc.CheckKillBossThree(); break;
                    case 3: mc.CheckKillBossFour(); break;
                    case 4: mc.CheckKillBossFive(); break;
                }
                return;
            }
        }
    }

    /// <summary>True while an event is running, when event counters are added to.</summary>
    public bool Total_EventTime_JudgeIsAdd()
    {
        return GameData.Singleton.MissionContainer.CheckEventMissionTime();
    }
    #endregion

    #region 模式开启
    public bool BossModeIsOpen { get { return GetInt("BossModeIsOpen") == 1; } set { Put("BossModeIsOpen", value ? 1 : 0); } }
    public bool EndlessModeIsOpen { get { return GetInt("EndlessModeIsOpen") == 1; } set { Put("EndlessModeIsOpen", value ? 1 : 0); } }
    public bool NormalModeIsOpen { get { return GetInt("NormalModeIsOpen") == 1; } set { Put("NormalModeIsOpen", value ? 1 : 0); } }
    public bool HardModeIsOpen { get { return GetInt("HardModeIsOpen") == 1; } set { Put("HardModeIsOpen", value ? 1 : 0); } }
    #endregion

    #region 签到与月卡
    /// <summary>Days signed in one after another; day 1 is the first slot of the seven-day panel.</summary>
    public int ContinuousSign { get { return GetInt("ContinuousSign"); } }

    /// <summary>Days of VIP left, today included; 0 when not VIP.</summary>
    public int VipDueDate
    {
        get
        {
            string end = values["VipEndDate"];
            if (end.Length == 0)
            {
                return 0;
            }
            int days = (ParseDate(end) - DateTime.Now.Date).Days;
            return days > 0 ? days : 0;
        }
    }

    public bool IsVip()
    {
        return VipDueDate > 0;
    }

    /// <summary>A monthly card bought: 30 more days of VIP, counted from its end while still VIP.</summary>
    public void PurchaseVipSuc()
    {
        DateTime start = IsVip() ? ParseDate(values["VipEndDate"]) : DateTime.Now.Date;
        Put("VipEndDate", start.AddDays(VIP_DAYS).ToString(DATE_FORMAT, CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Gives today's VIP diamonds once a day; false when not VIP or when already taken today.
    /// </summary>
    public bool GetVipReward()
    {
        string today = Today();
        if (!IsVip() || values["VipRewardDate"] == today)
        {
            return false;
        }
        Put("VipRewardDate", today);
        GameData.Singleton.MaterialPackage.CheckGoods(KXMaterial.DIAMOND_ID, VIP_DAILY_DIAMOND, "月卡福利");
        return true;
    }
    #endregion

    public void Load()
    {
        values.Clear();
        foreach (string col in Columns)
        {
            string key = Key(col);
            if (ES2.Exists(key, ES2Manager.OPEN_SETTING))
            {
                values[col] = ES2.Load<string>(key, ES2Manager.OPEN_SETTING);
            }
            else
            {
                values[col] = DefaultValue(col);
            }
        }

        if (values["LastLoginDate"] != Today())
        {
            StartNewDay();
        }
    }

    /// <summary>
    /// The first load of a day: zero the daily counters and daily missions, refill the boss and
    /// endless tries, and open today's sign-in. The sign-in run goes on when yesterday's reward was
    /// taken, stays on the same day while the reward is not taken, and starts over after a missed
    /// day.
    /// </summary>
    private void StartNewDay()
    {
        string last = values["LastLoginDate"];
        foreach (string col in DailyColumns)
        {
            Put(col, 0);
        }
        ArrayList missions = CsvMgr.GetInstance().CsvParserCollection["Base-MissionSystem.csv"] as ArrayList;
        foreach (MissionModel mm in missions)
        {
            if (mm.MissionType.Equals(MissionContainer.DAILY_MISSION))
            {
                mm.ResetMission();
            }
        }

        GameData.Singleton.BossChallengeCount = DAILY_CHALLENGE_COUNT;
        GameData.Singleton.EndlessChallengeCount = DAILY_CHALLENGE_COUNT;

        int sign = ContinuousSign;
        if (last.Length == 0 || sign == 0)
        {
            sign = 1;
        }
        else if (PlayerPrefs.GetInt("isSign", 1) == 1)
        {
            sign = ParseDate(last).AddDays(1).ToString(DATE_FORMAT, CultureInfo.InvariantCulture) == Today() ? sign + 1 : 1;
        }
        Put("ContinuousSign", sign);
        PlayerPrefs.SetInt("isSign", 0);

        Put("LastLoginDate", Today());
    }

    private static string DefaultValue(string col)
    {
        // A new player starts with full stamina.
        if (col == "CurStamina")
        {
            return Game.MAX_STAMINA.ToString();
        }
        if (col == "LastLoginDate" || col == "VipEndDate" || col == "VipRewardDate")
        {
            return string.Empty;
        }
        return "0";
    }

    private static string Key(string col)
    {
        return ES2Manager.FileNameHashCode(ES2Manager.TABLE_PLAYER) + "?tag=" + col;
    }

    private int GetInt(string col)
    {
        return int.Parse(values[col], CultureInfo.InvariantCulture);
    }

    private double GetDouble(string col)
    {
        return double.Parse(values[col], CultureInfo.InvariantCulture);
    }

    private void Put(string col, object value)
    {
        string s = Convert.ToString(value, CultureInfo.InvariantCulture);
        values[col] = s;
        ES2.Save<string>(s, Key(col), ES2Manager.OPEN_SETTING);
    }

    private static string Today()
    {
        return DateTime.Now.Date.ToString(DATE_FORMAT, CultureInfo.InvariantCulture);
    }

    private static DateTime ParseDate(string date)
    {
        return DateTime.ParseExact(date, DATE_FORMAT, CultureInfo.InvariantCulture);
    }
}
