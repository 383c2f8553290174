using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;

/// <summary>
/// The game's root object. It survives scene loads and drives the GameState of each scene: it picks
/// up the GameState of every newly loaded scene, calls Initialize and PostInitialize, then
/// DoGameUpdate every frame until that returns false, then Uninitialize and PostUninitialize.
/// It also runs the timers shared by all scenes (Timer, stamina refill, the extreme gift offer, the
/// purchase cooldown) and is the way to the device, the carrier SDK and billing.
/// </summary>
public class Game : MonoBehaviour
{
    public static Game Singleton;

    public enum RunMode
    {
        LOBBY,
        OfflineTest
    }

    public static RunMode _RunMode = RunMode.LOBBY;

    /// <summary>
    /// Play mode. The story mode is spelled four ways in the code; they are one value.
    /// </summary>
    public enum GameMode
    {
        Story = 0,
        BossMode = 1,
        Endless = 2,
        StoryMode = Story,
        Stage = Story,
        Normal = Story
    }

    public static GameMode _GameMode = GameMode.Story;

    /// <summary>
    /// Build variant. TV centres a narrower play strip on a landscape screen.
    /// </summary>
    public enum _GameVersion
    {
        Phone,
        TV
    }

    public _GameVersion GameVersion = _GameVersion.Phone;

    /// <summary>
    /// Real-money products, by BigGiftBag ProductId.
    /// </summary>
    public enum RMB_GOODS
    {
        goods_2 = 2,
        goods_3 = 3,
        goods_4 = 4,
        goods_9 = 9,
        goods_10 = 10,
        goods_11 = 11,
        goods_12 = 12,
        goods_14 = 14
    }

    /// <summary>
    /// Fighters given as special rewards, by gang id.
    /// </summary>
    public enum SpecialReward
    {
        GangAssistant = Gang.TX
    }

    public delegate void SecondCallback(string text);

    /// <summary>payResult 0 means paid.</summary>
    public delegate void RMBResponse(int payResult, BigGiftBag b);

    public delegate void GameEventHandler(GameEvent evt);

    // Design resolution (640x960, the reference screen of the layouts) and the play area of the TV
    // build: on a 1920x1080 screen the area is GameAreaW * 1920 / StandardAspectH = 1080 wide.
    public float StandardAspectW = 640f;
    public float StandardAspectH = 960f;
    public float GameAreaW = 540f;
    public float GameAreaH = 960f;

    // The current scene's NGUI root (its UIRoot) and the camera below it, refreshed for each scene.
    public static Camera NGUICamera;
    public static GameObject NGUIRoot;

    // The play area in world space (x and z), measured from the main camera by CalcViewSize.
    public static float SceneWidth;
    public static float SceneHeight;
    public static Vector2 SceneZero;
    public static Vector3 Up = Vector3.up;

    public static List<MsgBoxCtl> mbc_lst = new List<MsgBoxCtl>();

    /// <summary>Shown while SwitchSceneAsyncWaitSignal waits, when asked for.</summary>
    public Loading LoadingUI;

    public int ProvinceLevel;
    public int CurrentPanelID;
    public string CurrentStageName;
    public int CurrentStageType;
    public int CurrentBossIndex;

    /// <summary>Stamina refill countdown text; empty when stamina is full.</summary>
    public SecondCallback StaminaTimeCallback;
    /// <summary>Stamina changed; the text is the new amount.</summary>
    public SecondCallback StaminaChangedCallback;
    /// <summary>Extreme gift countdown text; null when the offer has expired.</summary>
    public SecondCallback ExtremeTimeCallback;

    public const int MAX_STAMINA = 100;
    public const int STAMINA_RECOVER_SECONDS = 300;
    public const int EXTREME_GIFT_SECONDS = 2 * 3600;
    public const float PURCHASE_CD = 10f;

    private const string STAMINA_TIME_KEY = "stamina_recover_time";
    private const string EXTREME_END_KEY = "extreme_gift_end";

    private GameState mCurrentState;
    private bool mStateRunning;
    private bool mWaitingScene = true;
    private string mSceneName;
    private Func<string, bool> mSignalCheck;

    private Dictionary<int, List<GameEventHandler>> mEventHandlers = new Dictionary<int, List<GameEventHandler>>();

    private AudioSource mBGM;
    private float mSecondTimer;
    private float mPurchaseCD;
    private bool mExtremeCounting;

    public GameState CurrentState
    {
        get { return mCurrentState; }
    }

    void Awake()
    {
        Singleton = this;
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        float dt = Time.deltaTime;
        Timer.Singleton.Update(dt);

        if (mPurchaseCD > 0f)
        {
            mPurchaseCD -= dt;
        }
        mSecondTimer += dt;
        if (mSecondTimer >= 1f)
        {
            mSecondTimer -= 1f;
            UpdateStamina();
            UpdateExtremeTime();
        }

        UpdateState(dt);
    }

    private void UpdateState(float dt)
    {
        if (mWaitingScene)
        {
            // The old state stays findable until the new scene is loaded.
            GameState state = FindObjectOfType<GameState>();
            if (state == null || state == mCurrentState)
            {
                return;
            }
            mWaitingScene = false;
            mCurrentState = state;
            RefreshSceneObjects();
            state.Initialize();
            state.PostInitialize();
            mStateRunning = true;
        }

        if (mSignalCheck != null && mSignalCheck(mSceneName))
        {
            mSignalCheck = null;
            if (LoadingUI != null)
            {
                LoadingUI.Hide();
            }
        }

        if (mStateRunning)
        {
            mCurrentState.EventProc.UpdateEvents(dt);
            if (!mCurrentState.DoGameUpdate())
            {
                StopState();
            }
        }
    }

    /// <summary>
    /// Uninitializes the running state once. The flag is cleared first, because a state's
    /// Uninitialize may itself switch scene.
    /// </summary>
    private void StopState()
    {
        if (!mStateRunning)
        {
            return;
        }
        mStateRunning = false;
        mCurrentState.Uninitialize();
        mCurrentState.PostUninitialize();
    }

    private void RefreshSceneObjects()
    {
        UIRoot root = FindObjectOfType<UIRoot>();
        NGUIRoot = root != null ? root.gameObject : null;
        NGUICamera = root != null ? root.GetComponentInChildren<Camera>() : null;
        if (Camera.main != null)
        {
            CalcViewSize();
        }
    }

    /// <summary>
    /// Measures the play area from the main camera, which looks down on the y = 0 plane.
    /// </summary>
    public void CalcViewSize()
    {
        Camera cam = Camera.main;
        float depth = cam.transform.position.y;
        Vector3 zero = cam.ScreenToWorldPoint(new Vector3(0f, 0f, depth));
        Vector3 top = cam.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, depth));
        SceneZero = new Vector2(zero.x, zero.z);
        SceneWidth = top.x;
        SceneHeight = top.z;
    }

    public bool IsInCurrentState(GameState.States state)
    {
        return mCurrentState != null && mCurrentState.GetStateEnum() == state;
    }

    public void SwitchScene(string name)
    {
        BeginSwitch(name);
    }

    /// <summary>
    /// Switches scene like SwitchScene after calling resetSignal. The new scene starts as usual;
    /// from its first frame Game asks signalCheck(name) every frame and, once it is true, hides
    /// the loading overlay shown meanwhile when showLoading is set.
    /// </summary>
    public void SwitchSceneAsyncWaitSignal(string name, Action resetSignal, Func<string, bool> signalCheck, bool showLoading)
    {
        resetSignal();
        BeginSwitch(name);
        mSignalCheck = signalCheck;
        if (showLoading && LoadingUI != null)
        {
            LoadingUI.Show();
        }
    }

    private void BeginSwitch(string name)
    {
        StopState();
        // The handlers and callbacks belong to the objects of the scene being left.
        mEventHandlers.Clear();
        StaminaTimeCallback = null;
        StaminaChangedCallback = null;
        ExtremeTimeCallback = null;
        mExtremeCounting = false;
        mSignalCheck = null;
        mSceneName = name;
        mWaitingScene = true;
        Application.LoadLevel(name);
    }

    public void RegisterEventHandler(int eventType, GameEventHandler handler)
    {
        List<GameEventHandler> list;
        if (!mEventHandlers.TryGetValue(eventType, out list))
        {
            list = new List<GameEventHandler>();
            mEventHandlers.Add(eventType, list);
        }
        list.Add(handler);
    }

    public void DispatchEvent(GameEvent evt)
    {
        List<GameEventHandler> list;
        if (mEventHandlers.TryGetValue(evt.GetEventType(), out list))
        {
            foreach (GameEventHandler handler in list.ToArray())
            {
                handler(evt);
            }
        }
    }

    public void LogError(string msg, Exception e = null)
    {
        Debug.LogError(e == null ? msg : msg + "\n" + e);
    }

    public void SetSpriteName(UISprite sprite, string spriteName)
    {
        sprite.spriteName = spriteName;
    }

    public void SetBGM(string name)
    {
        if (mBGM == null)
        {
            mBGM = gameObject.AddComponent<AudioSource>();
        }
        mBGM.clip = Resources.Load("Audio/" + name, typeof(AudioClip)) as AudioClip;
        mBGM.Play();
    }

    /// <summary>Toggles all sound; returns true when sound is now off.</summary>
    public bool ChangeAudio()
    {
        AudioListener.pause = !AudioListener.pause;
        return AudioListener.pause;
    }

    #region stamina
    public void ConsumeStamina(int value)
    {
        PlayerInfo.Singleton.CurStamina -= value;
        OnStaminaChanged();
    }

    public void ResumeStamina(int value)
    {
        PlayerInfo.Singleton.CurStamina += value;
        OnStaminaChanged();
    }

    /// <summary>
    /// Below the maximum, one point comes back every STAMINA_RECOVER_SECONDS, counted from the
    /// time kept in PlayerPrefs so the refill goes on while the game is closed.
    /// </summary>
    private void OnStaminaChanged()
    {
        int cur = PlayerInfo.Singleton.CurStamina;
        if (cur < MAX_STAMINA)
        {
            if (!PlayerPrefs.HasKey(STAMINA_TIME_KEY))
            {
                PlayerPrefs.SetString(STAMINA_TIME_KEY, DateTime.Now.Ticks.ToString());
            }
        }
        else
        {
            PlayerPrefs.DeleteKey(STAMINA_TIME_KEY);
        }
        if (StaminaChangedCallback != null)
        {
            StaminaChangedCallback(cur.ToString());
        }
        ShowStaminaTime();
    }

    private void UpdateStamina()
    {
        // Nothing to refill before the player data is loaded.
        PlayerInfo info = GameData.Singleton.PlayerInfo;
        if (info == null)
        {
            return;
        }
        if (info.CurStamina < MAX_STAMINA)
        {
            if (!PlayerPrefs.HasKey(STAMINA_TIME_KEY))
            {
                PlayerPrefs.SetString(STAMINA_TIME_KEY, DateTime.Now.Ticks.ToString());
            }
            DateTime start = new DateTime(long.Parse(PlayerPrefs.GetString(STAMINA_TIME_KEY)));
            int points = (int)((DateTime.Now - start).TotalSeconds / STAMINA_RECOVER_SECONDS);
            if (points > 0)
            {
                int add = Math.Min(points, MAX_STAMINA - info.CurStamina);
                info.CurStamina += add;
                if (info.CurStamina >= MAX_STAMINA)
                {
                    PlayerPrefs.DeleteKey(STAMINA_TIME_KEY);
                }
                else
                {
                    PlayerPrefs.SetString(STAMINA_TIME_KEY, start.AddSeconds((double)points * STAMINA_RECOVER_SECONDS).Ticks.ToString());
                }
                if (StaminaChangedCallback != null)
                {
                    StaminaChangedCallback(info.CurStamina.ToString());
                }
            }
        }
        ShowStaminaTime();
    }

    private void ShowStaminaTime()
    {
        if (StaminaTimeCallback == null)
        {
            return;
        }
        string text = string.Empty;
        if (PlayerPrefs.HasKey(STAMINA_TIME_KEY))
        {
            DateTime start = new DateTime(long.Parse(PlayerPrefs.GetString(STAMINA_TIME_KEY)));
            int left = STAMINA_RECOVER_SECONDS - (int)(DateTime.Now - start).TotalSeconds;
            text = DateUtil.TransTimeSecondIntToString(Math.Max(left, 0));
        }
        StaminaTimeCallback(text);
    }
    #endregion

    #region extreme gift
    /// <summary>
    /// The extreme gift is offered for EXTREME_GIFT_SECONDS from the first time it is shown.
    /// </summary>
    public void StartCountDownExtremeTime()
    {
        if (!PlayerPrefs.HasKey(EXTREME_END_KEY))
        {
            PlayerPrefs.SetString(EXTREME_END_KEY, DateTime.Now.AddSeconds(EXTREME_GIFT_SECONDS).Ticks.ToString());
        }
        mExtremeCounting = true;
        UpdateExtremeTime();
    }

    public void StopCountDownExtremeTime()
    {
        mExtremeCounting = false;
    }

    private void UpdateExtremeTime()
    {
        if (!mExtremeCounting)
        {
            return;
        }
        DateTime end = new DateTime(long.Parse(PlayerPrefs.GetString(EXTREME_END_KEY)));
        int left = (int)(end - DateTime.Now).TotalSeconds;
        if (left <= 0)
        {
            mExtremeCounting = false;
        }
        if (ExtremeTimeCallback != null)
        {
            ExtremeTimeCallback(left > 0 ? DateUtil.TransTimeSecondIntToString(left) : null);
        }
    }
    #endregion

    #region billing
    /// <summary>
    /// Starts a real-money order. Returns false while the previous order is inside its cooldown.
    /// A bag that costs nothing (the free packages) needs no order: it is answered as paid and
    /// starts no cooldown.
    /// </summary>
    public bool RMBPay(int productId, RMBResponse response)
    {
        if (mPurchaseCD > 0f)
        {
            return false;
        }
        BigGiftBag bag = BigGiftBag.GetGiftByProductId(productId);
        int payResult = Billing.PAID;
        if (bag == null || bag.Price != 0)
        {
            mPurchaseCD = PURCHASE_CD;
            payResult = Billing.Pay(productId);
        }
        response(payResult, bag);
        return true;
    }

    /// <summary>Time left before another order can start.</summary>
    public string PurchaseCDTime
    {
        get { return Mathf.CeilToInt(Mathf.Max(mPurchaseCD, 0f)) + "秒"; }
    }
    #endregion

    #region server time
    /// <summary>
    /// Asks the game server for its time when the network is reachable. The start calls it before
    /// its tables load, so that the event missions are checked against the server's time.
    /// </summary>
    public void GetServerTime()
    {
        if (GameData.Singleton.IsNetWork)
        {
            StartCoroutine(GetServerTime(ServerConfig.GET_TIME));
        }
    }

    private IEnumerator GetServerTime(string url)
    {
        WWW www = new WWW(url);
        yield return www;
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            JsonData timeData = JsonMapper.ToObject(www.text);
            if ((int)timeData["iRet"] == 0)
            {
                JsonData list = timeData["list"];
                if (list.IsArray && list.Count > 0)
                {
                    GameData.Singleton.STime = new ServerTime((long)list[0]["serverTime"]);
                    // Missions that have loaded already check their windows again.
                    if (GameData.Singleton.MissionContainer != null)
                    {
                        GameData.Singleton.MissionContainer.HandlerEventMissionTime();
                    }
                }
            }
        }
    }
    #endregion

    #region device and carrier
    public string GetChannelId()
    {
        return Device.ChannelId;
    }

    public string GetVersionName()
    {
        return Device.VersionName;
    }

    public string GetSimNO()
    {
        return Device.SimSerial;
    }

    public string GetIMSI()
    {
        return Device.Imsi;
    }

    public string GetCarriersSubfix()
    {
        return Device.Carrier;
    }

    /// <summary>True for the China Telecom build.</summary>
    public bool IsDianxin()
    {
        return Device.IsTelecomBuild;
    }

    /// <summary>True for the carrier review build, which shows no popups.</summary>
    public bool IsMMAT()
    {
        return Device.IsReviewBuild;
    }

    public void ComplaintTel()
    {
        Device.CallComplaintLine();
    }

    public void MoreGame()
    {
        Device.OpenMoreGames();
    }

    /// <summary>Asks through the carrier's exit dialog and quits when the player confirms.</summary>
    public void ExitGame()
    {
        if (Device.ConfirmExit())
        {
            Application.Quit();
        }
    }
    #endregion

    #region analytics hooks
    public void toStore()
    {
        DCEvent.onEvent("store_enter");
    }

    public void exitStore()
    {
        DCEvent.onEvent("store_exit");
    }

    /// <summary>Level start: type 0 story, 1 boss.</summary>
    public void toLevel(int type, string name)
    {
        DCEvent.onEvent("level_" + type + "_" + name);
    }
    #endregion
}
