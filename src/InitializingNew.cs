/*
 * Runs the startup loading state. With network it first asks a web service for the province level,
 * then fetches Config.csv, whose rows give each config file's name and version number. These
 * numbers are compared with the ones cached through ES2, and each file is loaded from the server,
 * the ES2 cache or the URL from ConfigFileSteamUrl, then parsed in parallel coroutines that all
 * report to CompleteCallback. Once every file is complete, GameData loads its data and, after the
 * logo fill, the announcement panel is shown; clicking it switches to the Logo scene. A failure
 * along the way opens an error dialog, and clicking that dialog quits.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// 加载过程:检查更新, 获取csv文件, 解析
/// </summary>
public class InitializingNew : GameState
{
    public UILabel TestLabel;

    public GameObject Annoce;
    public GameObject tTexture;
    public GameObject ArmorLogo;


    /// <summary>
    /// Set by StartLoadingAnim and cleared by StartLoadingAnimCallback; while it is set,
    /// EndLoadingAnim leaves starting the final fill to that callback.
    /// </summary>
    private bool mIsLoading;

    public UISprite mArmorLogoSprite;

    //csv加载是否完成
    private bool mIsCsvComplete = false;

    //是否添加log
    private const int IsAddLog = 0;

    public GameObject ErrorDialog;

    //是否切换
    private bool IsSwitch;

    //已经完成的ES2 缓存
    private Dictionary<string, int> mLocalConfigDict = new Dictionary<string, int>();

    //需要处理的
    private Dictionary<string, CsvHelper.Csv> mHandlerConfigDict = new Dictionary<string, CsvHelper.Csv>();



    /// <summary>
    /// Appends a line to the on-screen test label, which must be assigned because many loading
    /// stages call this.
    /// </summary>
    private void AddLog(string s)
    {
        TestLabel.text = TestLabel.text + "\n" + s;
    }



    public override GameState.States GetStateEnum() { return GameState.States.Initializing; }

    public override void Initialize()
    {
        Init();
    }

    public override void PostInitialize()
    {
    }

    public override bool DoGameUpdate()
    {
        return false;
    }

    public override void Uninitialize()
    {
    }

    public override void PostUninitialize()
    {
    }

    public void Init()
    {
        // The network flag read here decides, for the whole run, whether the province request is
        // made and how BuildCsv picks each file's source.
        GameData.Singleton.IsNetWork = ServerConfig.IsNetWork();
        Game.Singleton.GetServerTime();


        BuglyInit.Init();


        PathManager.Singleton.Initialize();

        DCUtils.Init("KXCR_" + Game.Singleton.GetChannelId());
        //并发
        GetServerFile();
    }


    /// <summary>
    /// 当声明之后再进入LoadMainLuaInfoDB --> LoadAircraftMap  --> LoadEmitterMap --> LoadUnitMap --> LoadBulletMap
    /// </summary>
    private void GetServerFile()
    {
        StartLoadingAnim();
        // With network the province request runs first and starts CheckConfig when it is done,
        // whether or not it succeeded.
        if (GameData.Singleton.IsNetWork)
        {
            StartCoroutine(GetPopupProvinceLevel());
        }
        else
        {
            StartCoroutine(CheckConfig());
        }
    }



    private IEnumerator LoadAnimation(double progress, System.Action callback)
    {
        // Adds 0.01 every 0.01 seconds until the sprite is full or just past progress, then runs
        // the callback; without a sprite the callback runs at once.
        if (mArmorLogoSprite != null)
        {
            while (mArmorLogoSprite.fillAmount < 1 && mArmorLogoSprite.fillAmount <= progress)
            {
                mArmorLogoSprite.fillAmount += 0.01f;

                yield return new WaitForSeconds(0.01f);
            }
        }
        if (callback != null)
        {
            callback();
            callback = null;
        }
    }


    private void StartLoadingAnim()
    {
        mIsLoading = true;
        if (mArmorLogoSprite != null)
        {
            System.Random ran = new System.Random();
            double progress = ran.NextDouble();
            if (progress >= 1) progress = 0.3;
            StartCoroutine(LoadAnimation(progress, StartLoadingAnimCallback));
        }
    }
    /// <summary>
    /// 加载动画随机先完一部分后的回调
    /// </summary>
    private void StartLoadingAnimCallback()
    {
        mIsLoading = false;
        // If the data finished during the first fill, EndLoadingAnim found mIsLoading set and did
        // nothing, so the final fill to SwitchLogo starts here.
        if (mIsCsvComplete)
        {
            StartCoroutine(LoadAnimation(1, SwitchLogo));
        }
    }
    /// <summary>
    /// 资源加载完后的处理
    /// </summary>
    private void EndLoadingAnim()
    {
        // Whichever of the first fill and the data loading ends last starts the final fill.
        if (mIsCsvComplete && !mIsLoading)
        {
            StartCoroutine(LoadAnimation(1, SwitchLogo));
        }
    }

    /// <summary>
    /// 先效验文件是否被更新
    /// 再得到相应的文件,文件名,路径,addgit
    /// 
    /// 加载,赋值相应地方,效验完整性
    /// </summary>
    public IEnumerator CheckConfig()
    {
        // Builds mHandlerConfigDict from Config.csv and starts one LoadFile per entry;
        // mLocalConfigDict maps file names to the version numbers last recorded in ES2.
        KXDebug.Log("load csv start: " + Time.time);
        AddLog("load csv start: " + Time.time);
        //加载本地的ES2
        if (ES2.Exists(ES2Manager.FileNameHashCode("Config.csv"), ES2Manager.OPEN_SETTING))
        {
            // An empty map here means no config has been recorded yet, which changes the URL
            // choice and the failure handling below.
            mLocalConfigDict = ES2.LoadDictionary<string, int>(ES2Manager.FileNameHashCode("Config.csv"), ES2Manager.OPEN_SETTING);
        }
        AddLog("导入csv: " + Time.time);

        //无网能就用之前导入的
        string fileName = "Config.csv";
        // With network, Config.csv comes from the server URL. Without network it comes from the
        // ConfigFileSteamUrl URL only if nothing is cached; otherwise the URL is null and only the
        // cached map is used.
        string url = ServerConfig.ConfigFileServerUrl(fileName);
        //steam使用缓存，第一次加
        if (!GameData.Singleton.IsNetWork)
        {

            if (mLocalConfigDict.Count == 0)
            {
                url = ServerConfig.ConfigFileSteamUrl(fileName);
            }
            else
            {
                url = null;
            }

        }

        string configContent = null;
        if (url != null)
        {
            WWW www = new WWW(url);
            yield return www;
            //有网络加载
            if (StringUtil.IsNull(www.error) && www.isDone)
            {
                configContent = www.text;
            }
            else
            {
                // A failed fetch only matters when nothing is cached: an http URL retries from the
                // ConfigFileSteamUrl URL, and a failed retry or a non-http URL opens the error
                // dialog. With a cache, configContent stays null and the cached map is used below.
                KXDebug.Log(www.error + ":" + url);

                //不曾保存过的话
                if (mLocalConfigDict.Count == 0)
                {
                    if (url.StartsWith("http"))
                    {
                        //steamurl
                        string _url = ServerConfig.ConfigFileSteamUrl(fileName);
                        WWW _www = new WWW(_url);
                        yield return _www;
                        if (StringUtil.IsNull(_www.error) && _www.isDone)
                        {
                            configContent = _www.text;
                        }
                        else
                        {
                            Game.Singleton.LogError("第一次有网进入游戏 ,服务器上面得不到，本地也得不到" + www.error + ":" + url);
                            ShowErrorDialog();
                        }

                    }
                    else
                    {
                        Game.Singleton.LogError("第一次没网进入游戏，本地读取失败" + www.error + ":" + url);
                        ShowErrorDialog();
                    }
                }
            }
        }

        AddLog("解析: " + Time.time);
        if (!StringUtil.IsNull(configContent))
        {
            if (mLocalConfigDict == null)
            {
                mLocalConfigDict = new Dictionary<string, int>();
            }
            ServerConfig sc = new ServerConfig();
            //Update.csv,0
            string[] rowArray = configContent.Split(new char[] { '\r' });
            if (rowArray != null)
            {
                int len = rowArray.Length;
                // Only text with a header plus at least one row is used. The updated version map
                // is saved once after all rows, before any file downloads; LoadFile later writes
                // -1 for a file whose download fails, so the next launch marks that file again.
                if (len > 1)
                {
                    for (int i = 1; i < len; i++)
                    {
                        if (!StringUtil.IsNull(rowArray[i]))
                        {
                            ServerConfig s = (ServerConfig)sc.onLoadCsvToObject(rowArray[i].Split(new char[] { ',' }));
                            bool isNeedDownload = false;
                            // Example: with Update.csv cached at 3, a row number of 4 records 4
                            // and marks a download, while a row number of 3 leaves the record and
                            // BuildCsv uses the cache if it holds the file. New names are recorded
                            // and marked for download.
                            if (!mLocalConfigDict.ContainsKey(s.FileName))
                            {
                                // 如果本地从未记录过
                                mLocalConfigDict.Add(s.FileName, s.FileNO);
                                isNeedDownload = true;
                            }
                            else
                            {
                                if (mLocalConfigDict[s.FileName] != s.FileNO)
                                {
                                    // 本地中的版本记录与附件中新的版本记录不一致时
                                    mLocalConfigDict[s.FileName] = s.FileNO;
                                    isNeedDownload = true;
                                }
                            }

                            //构建csv
                            CsvHelper.Csv csv = BuildCsv(s.FileName, isNeedDownload);
                            //从表
                            mHandlerConfigDict[s.FileName] = csv;
                        }
                    }
                    // 保存下来
                    ES2.Save(mLocalConfigDict, ES2Manager.FileNameHashCode("Config.csv"), ES2Manager.OPEN_SETTING);
                }
            }
        }
        else
        {
            //从本地ES2缓存自己构建
            foreach (string key in mLocalConfigDict.Keys)
            {
                // With no config text, every cached name is rebuilt without a download mark, so
                // each file comes from the ES2 cache or the ConfigFileSteamUrl URL.
                CsvHelper.Csv csv = BuildCsv(key, false);
                //从表
                mHandlerConfigDict[key] = csv;
            }
        }

        AddLog("处理: " + Time.time);
        //需要处理的不为零
        if (mHandlerConfigDict != null && mHandlerConfigDict.Count > 0)
        {
            string popup = ServerConfig.GetPopupFileName();
            Debug.Log(popup);


            // With network, a popup file whose name differs from the default is added and marked
            // for download.
            if (GameData.Singleton.IsNetWork && !popup.Equals(ServerConfig.POPUP_DEFAULE_FILE_NAME))
            {
                mHandlerConfigDict.Add(popup, BuildCsv(popup, true));
            }

            KXDebug.Log(mHandlerConfigDict.Count);
            // All files load concurrently, and each LoadFile reports to CompleteCallback.
            foreach (CsvHelper.Csv c in mHandlerConfigDict.Values)
            {
                //加载,save
                StartCoroutine(LoadFile(c, CompleteCallback));
            }

        }
        else
        {
            //错误
            Game.Singleton.LogError("更新并加载处理失败");
            ShowErrorDialog();
        }
    }

    /// <summary>
    /// 保存加载csv配置
    /// </summary>
    /// <param name="c"></param>
    /// <param name="action"></param>
    /// <returns></returns>
    public IEnumerator LoadFile(CsvHelper.Csv c, System.Action<string> action)
    {
        // A null Url means BuildCsv found the file in the ES2 cache, so it is read from there;
        // otherwise the file is fetched, and a successful fetch is cached in ES2 under the hashed
        // file name.
        string url = c.Url;
        string fileName = c.CsvName;
        string content = null;

        KXDebug.Log("load file : " + (url == null ? "ES2[" + fileName + "]" : url));
        if (url != null)
        {
            //有网
            WWW www = new WWW(url);
            yield return www;
            if (StringUtil.IsNull(www.error) && www.isDone)
            {
                //成功
                content = www.text;
                ES2.Save(content, ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING);

            }
            else //没网
            {
                // A failed http download sets the file's recorded version to -1 and saves the map,
                // so the next launch sees a mismatch and downloads again; this run falls back to
                // the ES2 copy, then to the ConfigFileSteamUrl URL.
                if (url.StartsWith("http"))
                {
                    //下载失败: 不留新的版本号, 下次启动再下载
                    if (mLocalConfigDict.ContainsKey(fileName))
                    {
                        mLocalConfigDict[fileName] = -1;
                        ES2.Save(mLocalConfigDict, ES2Manager.FileNameHashCode("Config.csv"), ES2Manager.OPEN_SETTING);
                    }
                    //如果有本地缓存
                    if (ES2.Exists(ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING))
                    {
                        content = ES2.Load<string>(ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING);



                    }//如果本地也没有,steam , og(er)
                    else
                    {
                        string _url = ServerConfig.ConfigFileSteamUrl(fileName);
                        WWW _www = new WWW(_url);
                        yield return _www;
                        if (StringUtil.IsNull(_www.error) && _www.isDone)
                        {
                            content = _www.text;

                        }
                        else
                        {
                            Game.Singleton.LogError("load file error ,服务器上没有,本地也没有: " + _www.url);
                        }
                    }

                }
                else
                {
                    Game.Singleton.LogError("load file error : " + url);
                }
            }
        }
        //无网
        else
        {
            content = ES2.Load<string>(ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING);
        }


        // Empty content skips parsing; a parse failure opens the error dialog.
        if (!StringUtil.IsNull(content))
        {
            if (!CsvHelper.CsvMgr.GetInstance()._Parser(c, content))
            {

                Game.Singleton.LogError("parse fail :" + fileName);
                ShowErrorDialog();
            }
        }

        // Files whose names start with KXCR count as complete even if they did not parse; any
        // other file that is not complete by now opens the error dialog.
        if (c.CsvName.StartsWith("KXCR"))
        {
            c.IsComplete = true;
        }
        else if (!c.IsComplete)
        {
            ShowErrorDialog();
        }

        // The callback runs for every file, whether it succeeded or not; CompleteCallback ignores
        // its text.
        if (action != null)
        {
            action("LoadFinish" + c.CsvName);
        }
    }

    private bool CheckComplecte()
    {
        // True only when every entry in mHandlerConfigDict is marked complete.
        foreach (CsvHelper.Csv c in mHandlerConfigDict.Values)
        {
            if (!c.IsComplete)
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// 在check中调用
    /// </summary>
    /// <param name="s"></param>
    private void CompleteCallback(string s)
    {
        //加载完成切换
        bool isComplete = CheckComplecte();
        KXDebug.Log("CompleteCallback :" + isComplete);

        // Each LoadFile reports here, so the check repeats once per file; only the report after
        // the last file to complete finds all complete, and then GameData loads and the final fill
        // may start.
        if (isComplete)
        {
            KXDebug.Log("load csv end : " + Time.time);
            AddLog("load csv end : " + Time.time);
            GameData.Singleton.LoadData();
            mIsCsvComplete = true;
            EndLoadingAnim();
        }

    }



    private CsvHelper.Csv BuildCsv(string fileName, bool needDownload)
    {
        // With network, a file marked for download uses the server URL. Otherwise, and also
        // without network, a file already in the ES2 cache gets a null URL so LoadFile reads the
        // cache, and an uncached file uses the ConfigFileSteamUrl URL.
        CsvHelper.Csv csv = new CsvHelper.Csv(fileName);
        csv.IsComplete = false;

        string url = null;
        if (GameData.Singleton.IsNetWork)
        {
            if (needDownload)
            {
                url = ServerConfig.ConfigFileServerUrl(fileName);
            }
            //如果和本地缓存的一致
            else
            {
                if (!ES2.Exists(ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING))
                {
                    url = ServerConfig.ConfigFileSteamUrl(fileName);
                }
            }
        }
        //不可达走下面
        else
        {
            if (!ES2.Exists(ES2Manager.FileNameHashCode(fileName), ES2Manager.OPEN_SETTING))
            {
                url = ServerConfig.ConfigFileSteamUrl(fileName);
            }
        }
        csv.Url = url;
        return csv;
    }

    #region 
    /// <summary>
    /// 切换下一个界面,同时加上动画
    /// </summary>
    private void SwitchLogo()
    {
        // Runs after the final logo fill; showing the announcement leaves the scene switch to
        // AnnoceClickToLogo.
        ArmorLogo.SetActive(false);
        tTexture.SetActive(false);
        //这一步决定通知动画
        Annoce.SetActive(true);
    }
    /// <summary>
    /// 公告后进入Logo
    /// </summary>
    public void AnnoceClickToLogo()
    {
        //IsSwitch 是为了防止多重点击
        if (IsSwitch)
        {
            return;
        }
        IsSwitch = true;
        AddLog("switchLogo" + Time.time);
        Game.Singleton.SwitchScene("Logo");
    }



    /// <summary>
    /// 开启错误提示
    /// </summary>
    private void ShowErrorDialog()
    {
        // Setting IsSwitch also blocks AnnoceClickToLogo, so after an error only the dialog's quit
        // path remains.
        IsSwitch = true;
        if (ErrorDialog != null)
        {
            ErrorDialog.SetActive(true);
        }
    }

    private void HideErrorDialog()
    {
        if (ErrorDialog != null)
        {
            ErrorDialog.SetActive(false);
        }
    }
    /// <summary>
    /// 错误提示弹框关闭
    /// </summary>
    public void ErrorDialogClick()
    {
        Application.Quit();
    }
    #endregion

    #region
    /// <summary>
    /// java返回参数的回调
    /// </summary>
    public void SetPopupProvinceLevel(string s)
    {
        // Only logs the value it receives.
        AddLog("java返回参数 : " + s);
    }

    private IEnumerator GetPopupProvinceLevel()
    {
        // The request sends the app id, SIM number, IMSI, channel id and version name as query
        // parameters appended to the service URL.
        ProvinceLevelPostParams postParams = new ProvinceLevelPostParams();
        postParams.ckAppId = "YOUR_APP_ID";
        postParams.simNO = Game.Singleton.GetSimNO();
        postParams.imsi = Game.Singleton.GetIMSI();
        postParams.ckChannelId = Game.Singleton.GetChannelId();
        postParams.versionName = Game.Singleton.GetVersionName();


        string query = string.Empty;
        query += "?ckAppId=" + postParams.ckAppId;
        query += "&simNO=" + postParams.simNO;
        query += "&imsi=" + postParams.imsi;
        query += "&ckChannelId=" + postParams.ckChannelId;
        query += "&versionName=" + postParams.versionName;
        string url = "http://open.service.example/app/provincelevel";
        url += query;

        Debug.Log(url);
        WWW www = new WWW(url);
        yield return www;
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            Debug.Log("get pl 1: " + www.text);
            //             {"resultCode":1,"provinceLevel":1}
            //                resultCode:0，版本名称不匹配
            //                provinceLevel：1，大区；2，小区
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(www.text);
            // Any resultCode other than -1 stores provinceLevel in Game; a failed request leaves
            // ProvinceLevel untouched, and CheckConfig starts afterwards in every case.
            int resultCode = (int)jd["resultCode"];
            if (resultCode != -1)
            {
                int provinceLevel = (int)jd["provinceLevel"];
                Game.Singleton.ProvinceLevel = provinceLevel;
            }
        }

        //获取之后 进入，然后加载csv文件
        StartCoroutine(CheckConfig());
    }
    //省份的请求参数
    class ProvinceLevelPostParams
    {
        public string ckAppId;
        public string simNO;
        public string imsi;
        public string ckChannelId;
        public string versionName;
    }
    #endregion
}
