/*
 * Runs the startup loading state. It picks the online or offline version check, which stores the
 * current version in the CSV manager and decides each CSV's load action, and then loads every
 * listed CSV in parallel coroutines. Each finished load reports to CheckCsvComplete, which either
 * hands all data to GameData or retries the incomplete files for a few rounds before quitting.
 * Meanwhile a logo sprite fills to a random fraction, and the final fill to full, which marks the
 * state done, starts only once the data is loaded and that first fill is not running. loadCount,
 * reloadCount, mIsCsvComplete and mIsLoading are the shared state linking these coroutine
 * callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Initializing : GameState
{
    public Camera mUIcamera;
    public UILabel testLable;
    /// <summary>
    /// Set by Initialized at the very end; DoGameUpdate reports true until then.
    /// </summary>
    bool mInitialized;

    public bool DataEyeEnable = true;
    public bool BuglyEnable = true;
    //加载计数
    private int loadCount = 0;
    /// <summary>
    /// loadCount counts the loads that have reported in the current round and is compared with the
    /// CSV list size; reloadCount counts retry rounds, so three rounds run and the fourth ReloadCsv
    /// call quits the application.
    /// </summary>
    private int reloadCount = 0;
    /// <summary>
    /// Set once every CSV is loaded; both animation callbacks read it to decide which of them
    /// starts the final fill.
    /// </summary>
    private bool mIsCsvComplete = false;

    /// <summary>
    /// Set at the start of each LoadAnimation run and cleared by StartLoadingAnimCallback; while it
    /// is set, EndLoadingAnim leaves starting the final fill to that callback.
    /// </summary>
    private bool mIsLoading;

    public UISprite mArmorLogoSprite;

    public override GameState.States GetStateEnum()
    {
        return GameState.States.Initializing;
    }

    public override void Initialize()
    {
        if (BuglyEnable)
        {
            BuglyInit.Init();
        }

        if (DataEyeEnable)
        {
        }

        PathManager.Singleton.Initialize();

        // Starts the version check and the logo animation as coroutines, so Initialize returns
        // before any file is loaded.
        GetServerFile();
        testLable.text = "运营商 : " + Game.Singleton.GetCarriersSubfix() + "\n渠道号 : " + Game.Singleton.GetChannelId();
    }

    public override void PostInitialize()
    {

    }

    public override bool DoGameUpdate()
    {
        // True until Initialized has run, false afterwards.
        return !mInitialized;
    }

    public override void Uninitialize()
    {
        // Only the LOBBY and OfflineTest run modes switch scene here; any other mode leaves the
        // scene unchanged.
        if (Game._RunMode == Game.RunMode.LOBBY)
        {
            Game.Singleton.SwitchScene("Logo");
        }
        else if (Game._RunMode == Game.RunMode.OfflineTest)
        {
            Game.Singleton.SwitchScene("Battle");
        }
    }

    public override void PostUninitialize()
    {

    }

    /// <summary>
    /// Final step, passed as the callback of the last LoadAnimation; it hides the UI camera if one
    /// is assigned and marks the state finished.
    /// </summary>
    private void Initialized()
    {
        if (mUIcamera != null)
        {
            mUIcamera.gameObject.SetActive(false);
        }
        mInitialized = true;
    }

    private void GetServerFile()
    {
        KXDebug.Log("load csv start: " + Time.time);
        // Reachability only picks the path: CheckVersion still falls back to local files when its
        // request fails, so both paths end in CheckVersionCallback.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(CheckVersion(CheckVersionCallback));
        }
        else
        {
            StartCoroutine(CheckVersionNoNet(CheckVersionCallback));
        }
        // Runs alongside the version check; the two meet again through mIsCsvComplete and
        // mIsLoading.
        StartLoadingAnim();
    }

    //对比本地版本与服务器端的版本
    private IEnumerator CheckVersion(System.Action<Dictionary<string, object>> callback)
    {
        // isSuc false makes CheckVersionCallback quit; needUpdate true tells it to use each file's
        // own action from the server version instead of one shared intNeedUpdate value.
        bool isSuc = true;
        bool needUpdate = false;

        string url;

        // The channel id must parse as an integer, since int.Parse throws on other text; channel 0
        // uses the local version URL and any other value uses the remote one.
        if (int.Parse(Game.Singleton.GetChannelId()) == 0)
        {
            url = CsvHelper.Csv.VERSION_CSV_URL_LOCAL;
        }
        else
        {
            url = CsvHelper.Csv.VERSION_CSV_URL;
        }
        string fileName = url.Substring(url.LastIndexOf('/') + 1);

        //向调用者返回的参数
        Dictionary<string, object> callbackValue = new Dictionary<string, object>();

        //本地版本文件
        string oldVersionString = FileUtils.loadFileFromLocal(fileName, CsvHelper.Csv.LOCAL_BASE_PATH);

        //取得服务器版本文件
        WWW www = new WWW(url);
        yield return www;
        // The request succeeded, so the server version is parsed and compared with the locally
        // saved one by versionCode.
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            isSuc = true;

            Version newVersion = CsvHelper.CsvMgr.GetInstance().ParserVersion(www.text);
            if (newVersion != null)
            {
                // The server version is made current first; only the equal-version case below
                // replaces it with the local one.
                CsvHelper.CsvMgr.GetInstance().CurrentVersion = newVersion;


                if (!StringUtil.IsNull(oldVersionString))
                {
                    Version oldVersion = CsvHelper.CsvMgr.GetInstance().ParserVersion(oldVersionString);
                    if (oldVersion != null)
                    {
                        // Example: server versionCode 5 against local 4 sets needUpdate; 4 against
                        // 4 keeps the local files with ACTION_LOCAL; 3 against 4 also sets
                        // needUpdate, resetting to the server's files.
                        if (newVersion.versionCode > oldVersion.versionCode)
                        {
                            KXDebug.Log("更新");
                            needUpdate = true;
                        }
                        else if (newVersion.versionCode == oldVersion.versionCode)
                        {

                            KXDebug.Log("读取本地csv");

                            callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_LOCAL);
                            needUpdate = false;

                            CsvHelper.CsvMgr.GetInstance().CurrentVersion = oldVersion;
                        }
                        else
                        {

                            KXDebug.Log("服务器版本更小,资源重置");

                            needUpdate = true;
                        }
                    }
                    else
                    {

                        // A local version file that does not parse is treated like an older local
                        // version.
                        KXDebug.Log("本地文件已经被损坏,更新");

                        needUpdate = true;
                    }
                }
                else
                {
                    //第一次登陆
                    KXDebug.Log("第一次登陆");

                    needUpdate = true;
                }
            }
            else
            {
                // The server text did not parse, so the code falls back to the local version with
                // ACTION_LOCAL, or fails startup if the local version is unusable too.
                needUpdate = false;

                //获取的服务器文件已经被损坏了
                string error = "服务器文件已经被损坏";


                Version oldVersion = CsvHelper.CsvMgr.GetInstance().ParserVersion(oldVersionString);
                if (oldVersion != null)
                {
                    //继续读取本地资源
                    error += ",读取本地文件";
                    callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_LOCAL);
                    CsvHelper.CsvMgr.GetInstance().CurrentVersion = oldVersion;
                }
                else
                {
                    error += ",本地文件也被损坏,不能进入游戏";
                    isSuc = false;
                    KXDebug.LogError(error);
                }

                KXDebug.Log(error);

            }

            // Only in the update case is the server version text written over the local copy,
            // after a one-second wait, so the next launch compares against it.
            if (needUpdate)
            {
                yield return new WaitForSeconds(1);
                FileUtils.saveFileToLocal(fileName, CsvHelper.Csv.LOCAL_BASE_PATH, www.text);

            }
        }
        else
        {
            // The request failed. With no saved version file, the bundled one at
            // VERSION_CSV_URL_NONET is read and saved and the files are marked
            // ACTION_FIRST_BUT_NONET; with a saved file, that file is parsed and the files are
            // marked ACTION_LOCAL. needUpdate stays false in both cases.
            Version version = null;
            if (StringUtil.IsNull(oldVersionString))
            {

                url = CsvHelper.Csv.VERSION_CSV_URL_NONET;
                //取得local版本文件
                WWW _www = new WWW(url);
                yield return _www;
                if (StringUtil.IsNull(_www.error) && _www.isDone)
                {
                    version = CsvHelper.CsvMgr.GetInstance().ParserVersion(_www.text);
                    FileUtils.saveFileToLocal(fileName, CsvHelper.Csv.LOCAL_BASE_PATH, _www.text);
                    callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_FIRST_BUT_NONET);
                }
                else
                {
                    KXDebug.LogError("StreamingAssets没有version.csv或者读取失败");
                    isSuc = false;
                    yield return new WaitForSeconds(1);
                }
                _www.Dispose();
            }
            else
            {
                //调用附在本地的csv文件
                version = CsvHelper.CsvMgr.GetInstance().ParserVersion(oldVersionString);
                if (version == null)
                {
                    isSuc = false;
                }

                callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_LOCAL);
            }
            CsvHelper.CsvMgr.GetInstance().CurrentVersion = version;
        }

        if (www != null)
        {
            www.Dispose();
        }

        // needUpdate and isSuc are always added; every path that ends with isSuc true and
        // needUpdate false also adds intNeedUpdate, which CheckVersionCallback reads in that case.
        callbackValue.Add("needUpdate", needUpdate);
        callbackValue.Add("isSuc", isSuc);
        // The callback runs inside this coroutine, so CSV loading starts before the coroutine's
        // final yield.
        callback(callbackValue);
        yield return 0;
    }

    //无网络下加载
    private IEnumerator CheckVersionNoNet(System.Action<Dictionary<string, object>> callback)
    {

        // Works like the failed-request branch of CheckVersion but with the fixed name
        // Version.csv; needUpdate stays false, so every file gets the shared intNeedUpdate action.
        bool isSuc = true;
        bool needUpdate = false;

        //向调用者返回的参数
        Dictionary<string, object> callbackValue = new Dictionary<string, object>();

        //本地版本文件
        string oldVersionString = FileUtils.loadFileFromLocal("Version.csv", CsvHelper.Csv.LOCAL_BASE_PATH);

        Version version = null;
        if (StringUtil.IsNull(oldVersionString))
        {

            string url = CsvHelper.Csv.VERSION_CSV_URL_NONET;
            //取得local版本文件
            WWW _www = new WWW(url);
            yield return _www;
            if (StringUtil.IsNull(_www.error) && _www.isDone)
            {
                version = CsvHelper.CsvMgr.GetInstance().ParserVersion(_www.text);
                FileUtils.saveFileToLocal("Version.csv", CsvHelper.Csv.LOCAL_BASE_PATH, _www.text);
                callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_FIRST_BUT_NONET);
            }
            else
            {
                KXDebug.LogError("StreamingAssets没有version.csv或者读取失败");
                isSuc = false;
                yield return new WaitForSeconds(1);
            }
            _www.Dispose();
        }
        else
        {
            //调用附在本地的csv文件
            version = CsvHelper.CsvMgr.GetInstance().ParserVersion(oldVersionString);
            if (version == null)
            {
                isSuc = false;
            }

            callbackValue.Add("intNeedUpdate", CsvHelper.Csv.ACTION_LOCAL);
        }
        CsvHelper.CsvMgr.GetInstance().CurrentVersion = version;

        callbackValue.Add("needUpdate", needUpdate);
        callbackValue.Add("isSuc", isSuc);
        callback(callbackValue);
        yield return 0;
    }


    private void ReloadCsv()
    {
        // loadCount restarts from the number of CSVs already complete, so once each restarted load
        // reports back it again equals the list size. Example: 10 files with 7 complete gives
        // loadCount 7 and 3 restarted loads; after their callbacks it reaches 10 and
        // CheckCsvComplete judges the round.
        loadCount = 0;
        // Three retry rounds are allowed; the fourth call quits the application.
        if (++reloadCount > 3)
        {

            reloadCount = 0;
            KXDebug.LogError("读取失败:illegal csv");
            Application.Quit();
        }
        else
        {
            foreach (CsvHelper.Csv c in CsvHelper.CsvMgr.GetInstance().CsvFileArrayList)
            {
                if (c.IsComplete)
                {

                    loadCount++;
                }
                else
                {

                    StartCoroutine(LoadCsv(c, CheckCsvComplete));
                }
            }

        }
    }

    private IEnumerator LoadCsv(CsvHelper.Csv csv, System.Action callback)
    {
        // Fetches the CSV's Url and parses the text into the CSV manager; the callback runs
        // whether the fetch or the parse succeeded or not, which keeps loadCount in step with the
        // number of started loads.
        WWW www = new WWW(csv.Url);
        yield return www;
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            // On a parse failure the action type becomes ACTION_SERVER, so when ReloadCsv restarts
            // this same object it carries the server action.
            if (!CsvHelper.CsvMgr.GetInstance().Parser(csv, www.text))
            {
                KXDebug.LogError(csv.CsvName + "导入失败");
                //如果本地加载先不管，会再去抓取服务器文件的，
                csv.CsvActionType = CsvHelper.Csv.ACTION_SERVER;
            }

        }
        else
        {
            KXDebug.LogError("导入" + csv.Url + "失败");
        }

        if (www != null)
        {
            www.Dispose();
        }
        callback();
    }

    private void CheckVersionCallback(Dictionary<string, object> map)
    {
        bool isSuc = (bool)map["isSuc"];
        KXDebug.Log("callback result : 下载结果" + isSuc);
        // A failed version check quits the application; otherwise one Csv per entry in the current
        // version's files is created, registered and loaded.
        if (isSuc)
        {
            bool needUpdate = (bool)map["needUpdate"];
            // Each LoadCsv yields on its request before reporting, so every entry is in
            // CsvFileArrayList before any CheckCsvComplete compares loadCount with the list size.
            foreach (KeyValuePair<string, object> kv in CsvHelper.CsvMgr.GetInstance().CurrentVersion.files)
            {
                CsvHelper.Csv csv = new CsvHelper.Csv(kv.Key);

                int csvIsNeedUpdate;
                if (needUpdate)
                {

                    // In the update case each file entry is itself a dictionary holding its own
                    // intNeedUpdate action; otherwise every file shares the one action chosen by
                    // the version check.
                    Dictionary<string, object> subFiles = (Dictionary<string, object>)kv.Value;
                    csvIsNeedUpdate = (int)subFiles["intNeedUpdate"];

                }
                else
                {
                    csvIsNeedUpdate = (int)map["intNeedUpdate"];
                }

                csv.CsvActionType = csvIsNeedUpdate;
                CsvHelper.CsvMgr.GetInstance().CsvFileArrayList.Add(csv);
                StartCoroutine(LoadCsv(csv, CheckCsvComplete));
            }

        }
        else
        {
            KXDebug.LogError("进入游戏失败");
            Application.Quit();
        }

    }

    private void CheckCsvComplete()
    {
        // Every finished load counts, whether it succeeded or not. When the manager reports all
        // CSVs loaded, GameData is filled and the final fill may start; when all loads have
        // reported but some failed, a retry round begins.
        loadCount++;
        if (CsvHelper.CsvMgr.GetInstance().CheckAllCsvLoadComplete())
        {
            KXDebug.Log("load csv end : " + Time.time);
            GameData.Singleton.LoadData();
            mIsCsvComplete = true;
            EndLoadingAnim();

        }
        else if (loadCount == CsvHelper.CsvMgr.GetInstance().CsvFileArrayList.Count)
        {
            ReloadCsv();
        }
    }

    private IEnumerator LoadAnimation(double progress, System.Action callback)
    {
        mIsLoading = true;
        if (mArmorLogoSprite != null)
        {
            // Adds 0.01 every 0.01 seconds until the sprite is full or just past progress. For
            // example, progress 0.42 from empty stops near 0.43 after about 43 steps, while
            // progress 1 runs to full.
            while (mArmorLogoSprite.fillAmount < 1 && mArmorLogoSprite.fillAmount <= progress)
            {
                mArmorLogoSprite.fillAmount += 0.01f;

                yield return new WaitForSeconds(0.01f);
            }
        }
        // With no sprite assigned the loop is skipped and the callback runs at once.
        if (callback != null)
        {
            callback();
            callback = null;
        }
    }


    private void StartLoadingAnim()
    {
        // Without a sprite no first fill runs and mIsLoading stays false, so EndLoadingAnim starts
        // the final step directly.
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
        // If the data finished during the first fill, EndLoadingAnim skipped the final fill
        // because mIsLoading was set, so the final fill starts here.
        if (mIsCsvComplete)
        {
            StartCoroutine(LoadAnimation(1, Initialized));
        }
        mIsLoading = false;
    }
    /// <summary>
    /// 资源加载完后的处理
    /// </summary>
    private void EndLoadingAnim()
    {
        // If the first fill is still running, StartLoadingAnimCallback starts the final fill
        // instead; this way whichever of the two finishes last starts it.
        if (mIsCsvComplete && !mIsLoading)
        {
            StartCoroutine(LoadAnimation(1, Initialized));
        }
    }

}
