/*
 * Decides which popup configurations are active. Load picks the channel's popup CSV, falling back
 * to the default file when the parsed collection lacks it, then fills configList when online or
 * configOfflineList when offline. It resolves configs by id through GetPCById and GetFixedPCById,
 * and copies display settings from fixed id 18 into several locally built configs, each bound to
 * one or more gift-bag package ids. Load needs CsvMgr to have parsed the files, and both lookups
 * read GameData.Singleton.IsNetWork at the moment they are called.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
public class PopConfigContainer:DataLoder
{
    /// <summary>
    /// 第一次登录的标志tag
    /// </summary>
    public const string FIRST = "first";

    /// <summary>
    /// 是否已经弹出界面（15.Opening Pop）
    /// </summary>
    public bool Popup15Enable = false;

     /// <summary>
     /// 是否采用本地弹框
     /// </summary>
    private bool IsLocalConfig = false;
    /// <summary>
    /// 弹窗开关
    /// </summary>
    public bool Enabled = false;

    /// <summary>
    /// Vip弹框配置
    /// </summary>
    public PopupConfig VipConfig;

    /// <summary>
    /// 弹框列表配置
    /// </summary>
    public ArrayList configList = new ArrayList();
    /// <summary>
    /// 离线弹框列表配置
    /// </summary>
    public ArrayList configOfflineList = new ArrayList();

    /// <summary>
    /// 是否第一次进入主界面
    /// </summary>
    public bool IsFirstInMain = true;

    /// <summary>
    /// 是否第一次进入BOSS
    /// </summary>
    public bool IsFirstInBoss = true;

    /// <summary>
    /// 是否第一次进入无尽
    /// </summary>
    public bool IsFirstInEndless = true;

    /// <summary>
    /// 老练玩家的VIP弹框
    /// </summary>
    public PopupConfig MainVipConfig = new PopupConfig();

    /// <summary>
    /// 天籁弹框
    /// </summary>
    public PopupConfig GodLikeConfig = new PopupConfig();

    /// <summary>
    /// 神兵弹框
    /// </summary>
    public PopupConfig ExtremeConfig = new PopupConfig();

    /// <summary>
    /// 神兵弹框（主界面）
    /// </summary>
    public PopupConfig ExtremeConfigMain = new PopupConfig();

    /// <summary>
    /// 加载页弹框
    /// </summary>
    public PopupConfig GameFailConfig = new PopupConfig();

    /// <summary>
    /// 活动奖励领取弹窗
    /// </summary>
    public PopupConfig TeamConfig = new PopupConfig();

    /// <summary>
    /// 新Vip主界面弹窗
    /// </summary>
    public PopupConfig LuckyConfig = new PopupConfig();

    
    public PopConfigContainer()
    {
    }

    public void Load()
    {
        // Enabled is recomputed on each Load. When IsMMAT is true, both lookups return null, so
        // VipConfig becomes null, LuckyConfig is untouched and the fixed block below is skipped.
        Enabled = !Game.Singleton.IsMMAT();

        string csvFileName = string.Empty;
        //1弹框组：弹框组数据配置文件代码 
        csvFileName = ServerConfig.GetPopupFileName(); 

        //检查是否加载了正确的配置文件，如果加载了错误的配置文件，则使用PopupConfigDefault.csv
        //否则会出错，因为当前数据不正确
        if (!CsvMgr.GetInstance().CsvParserCollection.ContainsKey(csvFileName))
        {
            Game.Singleton.LogError("渠道配置文件出错 :" + csvFileName + ",使用默认"+ServerConfig.POPUP_DEFAULE_FILE_NAME);
            csvFileName = ServerConfig.POPUP_DEFAULE_FILE_NAME;
        }

        // Online with popups off, configList keeps whatever it held before, which is empty at
        // first; the as-cast gives null if the entry is not an ArrayList.
        if (GameData.Singleton.IsNetWork && Enabled)
        {
            //load data from csv file.
            configList = CsvMgr.GetInstance().CsvParserCollection[csvFileName] as ArrayList;
        }

        //离线始终使用默认配置
        //默认配置是在 ：ServerConfig.InitDefaultConfig()，不是使用的   PopupConfigDefault.csv 文件
        if (!GameData.Singleton.IsNetWork)
        {
            // configList is not cleared when offline, but both lookups ignore it whenever
            // IsNetWork is false.
            configOfflineList = CsvMgr.GetInstance().CsvParserCollection[ServerConfig.POPUP_DEFAULE_FILE_NAME] as ArrayList; 
        }

        // VipConfig is set straight from the lookup, so it is null when id 14 is absent or
        // disabled.
        VipConfig = GetPCById(14);

        PopupConfig popup15 = GetPCById(15);
        if (popup15 != null && popup15.Enabled)
        {
            // Popup15Enable is only ever set to true, so a later Load that finds id 15 disabled
            // does not clear it.
            Popup15Enable = true;
        }

        //如果是离线则使用本地的弹框
        IsLocalConfig = !GameData.Singleton.IsNetWork;

        // GetPCById searches only the online list, so luckyVip is always null offline, whereas id
        // 18 comes from GetFixedPCById, which also searches the offline list.
        PopupConfig luckyVip = GetPCById(17);
        // fixedPopup is read by every fallback block below; if id 18 is absent or disabled (or the
        // channel disables popups) it is null and the fallback configs stay disabled.
        PopupConfig fixedPopup = GetFixedPCById(18);

        //优先使用弹窗组中的配置，如果为空则使用本地固化的配置
        if (luckyVip != null && !IsLocalConfig)
        {
            // LuckyConfig then refers to the list's own PopupConfig instead of the one created
            // with this container.
            LuckyConfig = luckyVip;
        }
        else if (fixedPopup != null)
        {
            // The fallback copies only display settings from id 18 and binds the lucky gift
            // package; PackageList.Add appends, so each Load that reaches this branch adds another
            // entry.
            LuckyConfig.IsNeedMatchOperator = false;
            LuckyConfig.Enabled = true;
            //套餐组ID
            LuckyConfig.PackageList.Add(BigGiftBag.LUCKY_GIFT);
            LuckyConfig.PopSequence = fixedPopup.PopSequence;
            LuckyConfig.PopType = fixedPopup.PopType;
            LuckyConfig.CloseStyle = fixedPopup.CloseStyle;
            LuckyConfig.ClickRect = fixedPopup.ClickRect;
            LuckyConfig.IsFinger = false;
        }
        if (fixedPopup == null)
        {
            // Without id 18, none of the configs below are filled in and they keep whatever values
            // they already had.
            return;
        }
        MainVipConfig.IsNeedMatchOperator = false;
        // MainVipConfig and ExtremeConfigMain are enabled whenever id 18 exists, whatever the
        // network state.
        MainVipConfig.Enabled = true;
        //套餐组ID
        MainVipConfig.PackageList.Add(BigGiftBag.VIP_GIFT);
        MainVipConfig.PopSequence = fixedPopup.PopSequence;
        MainVipConfig.PopType = fixedPopup.PopType;
        MainVipConfig.CloseStyle = fixedPopup.CloseStyle;
        MainVipConfig.ClickRect = fixedPopup.ClickRect;
        MainVipConfig.IsFinger = false;

        GodLikeConfig.IsNeedMatchOperator = false;
        // Past the early return, Enabled is necessarily true, because GetFixedPCById returns null
        // when popups are off; so this and the Extreme, Team and GameFail configs are enabled
        // exactly when offline.
        GodLikeConfig.Enabled = IsLocalConfig && Enabled;
        //套餐组ID
        GodLikeConfig.PackageList.Add(BigGiftBag.BigGod_GIFT);
        GodLikeConfig.PopSequence = fixedPopup.PopSequence;
        GodLikeConfig.PopType = fixedPopup.PopType;
        GodLikeConfig.CloseStyle = fixedPopup.CloseStyle;
        GodLikeConfig.ClickRect = fixedPopup.ClickRect;
        GodLikeConfig.IsFinger = false;

        ExtremeConfig.IsNeedMatchOperator = false;
        ExtremeConfig.Enabled = IsLocalConfig && Enabled; 
        //套餐组ID
        ExtremeConfig.PackageList.Add(BigGiftBag.XXSuperMan_GIFT);
        ExtremeConfig.PopSequence = fixedPopup.PopSequence;
        ExtremeConfig.PopType = fixedPopup.PopType;
        ExtremeConfig.CloseStyle = fixedPopup.CloseStyle;
        ExtremeConfig.ClickRect = fixedPopup.ClickRect;
        ExtremeConfig.IsFinger = false;

        ExtremeConfigMain.IsNeedMatchOperator = false;
        ExtremeConfigMain.Enabled = true;
        //套餐组ID
        ExtremeConfigMain.PackageList.Add(BigGiftBag.XXSuperMan_GIFT);
        ExtremeConfigMain.PopSequence = fixedPopup.PopSequence;
        ExtremeConfigMain.PopType = fixedPopup.PopType;
        ExtremeConfigMain.CloseStyle = fixedPopup.CloseStyle;
        ExtremeConfigMain.ClickRect = fixedPopup.ClickRect;
        ExtremeConfigMain.IsFinger = false;

        TeamConfig.IsNeedMatchOperator = false;
        TeamConfig.Enabled = IsLocalConfig && Enabled;
        //套餐组ID
        TeamConfig.PackageList.Add(BigGiftBag.TEAM_GIFT);
        TeamConfig.PopSequence = fixedPopup.PopSequence;
        TeamConfig.PopType = fixedPopup.PopType;
        TeamConfig.CloseStyle = fixedPopup.CloseStyle;
        TeamConfig.ClickRect = fixedPopup.ClickRect;
        TeamConfig.IsFinger = false;

        GameFailConfig.IsNeedMatchOperator = false;
        GameFailConfig.Enabled = IsLocalConfig && Enabled;
        //套餐组ID
        GameFailConfig.PopSequence = fixedPopup.PopSequence;
        GameFailConfig.PopType = fixedPopup.PopType;
        GameFailConfig.CloseStyle = fixedPopup.CloseStyle;
        GameFailConfig.ClickRect = fixedPopup.ClickRect;
        // GameFailConfig is the only one given two packages: the coin gift first, then the
        // XXSuperMan gift.
        GameFailConfig.PackageList.Add(BigGiftBag.COIN_GIFT);
        GameFailConfig.PackageList.Add(BigGiftBag.XXSuperMan_GIFT);
        GameFailConfig.IsFinger = false;
    }

    /// <summary>
    /// 检查是否第一次进入
    /// </summary>
    /// <returns></returns>
    private bool IsFirstIn(string lobbyId)
    {
        // Counts only when the current lobby location equals lobbyId. The first such call writes
        // the PlayerPrefs key FIRST plus lobbyId and returns true; later calls, and calls from any
        // other location, return false. For example, lobbyId "MAIN" uses the key "firstMAIN".
        if (Lobby.LocationName.Equals(lobbyId))
        {
            if (PlayerPrefs.HasKey(FIRST + lobbyId))
            {
                return false;
            }
            else
            {
                PlayerPrefs.SetInt(FIRST + lobbyId, 1);
                return true;
            }
        }
        return false;
    }


    /// <summary>
    /// 第一次进入主界面
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup1()
    {
        // Returns the field as it is; nothing in this class ever clears IsFirstInMain.
        return IsFirstInMain;
    }

    /// <summary>
    /// 进入boss界面
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup2()
    {
        // Compares the current location with the string form of Lobby.MAIN.
        if (Lobby.LocationName.Equals(Lobby.MAIN.ToString()))
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 老玩家
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup3()
    {
        // True for any player that PlayerInfo does not report as VIP.
        return !PlayerInfo.Singleton.IsVip();
    }

    /// <summary>
    /// 天籁，不屑弹窗
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup4()
    {
        // Always true; no condition is checked.
        return true;
    }

    /// <summary>
    /// 神兵弹窗
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup5()
    {
        return true;
    }

    /// <summary>
    /// 加载页弹窗
    /// </summary>
    /// <returns></returns>
    public bool CheckPopup6()
    {
        return true;
    }

    private bool CheckPopup10()
    {
        // True until boss mode is enabled, which the EASY StageContainer does once 4 or more
        // stages are cleared.
        return !GameData.Singleton.BossModeEnabled;
    }

    public PopupConfig GetPCById(int pid)
    {
        //渠道不打开弹窗
        if (!Enabled)
        {
            return null;
        }
        
        // Online-only lookup where the first enabled entry with a matching id wins; offline, or
        // with an empty list, the result is null.
        if (GameData.Singleton.IsNetWork && configList != null && configList.Count > 0)
        {
            foreach (PopupConfig pc in configList)
            {
                if (pc.Id == pid && pc.Enabled)
                {
                    return pc;
                }
            }
        }
        return null;
    }
 
    public PopupConfig GetFixedPCById(int pid)
    {
        //渠道不打开弹窗
        if (!Enabled)
        {
            return null;
        }

        // Runs the same online search as GetPCById, then falls back to the default offline list
        // when IsNetWork is false.
        if (GameData.Singleton.IsNetWork && configList != null && configList.Count > 0)
        {
            foreach (PopupConfig pc in configList)
            {
                if (pc.Id == pid && pc.Enabled)
                {
                    return pc;
                }
            }
        }
        //离线始终使用默认配置
        if (!GameData.Singleton.IsNetWork && configOfflineList != null && configOfflineList.Count > 0)
        {
            foreach (PopupConfig pc in configOfflineList)
            {
                if (pc.Id == pid && pc.Enabled)
                {
                    return pc;
                }
            }
        }
        return null;
    }

    private bool isEnbale(int pid)
    {
        // Because this relies on GetPCById, an id never counts as enabled while offline or while
        // popups are off.
        PopupConfig pc = GetPCById(pid);
        if(pc != null)
        {
            return true;
        }
        return false;
    }

    private bool Check(int pid)
    {
        // Every id is held back until the ENERGY_OUT tutorial event is finished.
        if (KXTutorial.Singleton.IsEventFinished(EventTrigger.ENERGY_OUT,true))
        {
            if (configList == null || !isEnbale(pid))
            {
                return false;
            }

            // Ids 1, 4 and 6 only need to be enabled, while 2, 3 and 5 add their own checks; any
            // other id, including 14, 15, 17 and 18, returns false.
            switch (pid)
            {
                case 1: return true;
                case 2: return CheckPopup2();
                case 3: return CheckPopup3();
                case 4: return true;
                case 5: return CheckPopup5();
                case 6: return true;
                default: return false;
            }
        }
        return false;
    }

}
