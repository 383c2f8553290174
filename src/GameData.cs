/*
 * A process-wide store of game tables and player progress, reached through the static Singleton.
 * LoadData must run first: it builds each container, lists them in DataContainerList and calls
 * Load on each in that order. It then builds the diamond and coin lists, may enable boss mode, and
 * only then sets IsLoad. Until then the container properties return null. BossModeEnabled and both
 * challenge counts go to PlayerPrefs on every get and set, so their backing fields only cache the
 * last value. WaveItems and EndlessEnemySetting are fetched from the CSV manager's parsed
 * collection by file name.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using CsvHelper;

public class GameData
{
    private GameData()
    {

    }

    /// <summary>
    /// Created eagerly by the static initializer. The private constructor keeps it the only
    /// instance.
    /// </summary>
    private static readonly GameData msSingleton = new GameData();
    /// <summary>
    /// These are PlayerPrefs keys, and renaming one leaves any value already saved under the old
    /// name unread.
    /// </summary>
    private const string BOSS_MODE_ENABLED = "bossModeEnabled";
    private const string BOSS_CHALLENGE_COUNT = "bossChallengeCount";
    private const string ENDLESS_CHALLENGE_COUNT = "endlessChallengeCount";

    public static GameData Singleton
    {
        get
        {
            return msSingleton;
        }
    }

    /// <summary>
    /// Set true only at the end of LoadData, so it stays false if any Load call throws first.
    /// </summary>
    private bool isLoad = false;
    public bool IsLoad
    {
        get
        {
            return isLoad;
        }
    }


    private bool bossModeEnabled;
    public bool BossModeEnabled
    {
        get
        {
            // A missing key reads as false, and so does any stored value other than 1.
            if (UnityEngine.PlayerPrefs.HasKey(BOSS_MODE_ENABLED))
            {
                bossModeEnabled = (UnityEngine.PlayerPrefs.GetInt(BOSS_MODE_ENABLED) == 1) ? true : false;
            }
            else
            {
                bossModeEnabled = false;
            }
            return bossModeEnabled;
        }
        set
        {
            bossModeEnabled = value;
            // Stored as 1 or 0 through SetInt because PlayerPrefs has no bool setter.
            UnityEngine.PlayerPrefs.SetInt(BOSS_MODE_ENABLED, value ? 1 : 0);
        }
    }

    private bool isNetWork;
    public bool IsNetWork
    {
        get { return isNetWork; }
        set { isNetWork = value; }
    }
    
    private int bossChallengeCount;
	public int BossChallengeCount
    {
        get
        {
			// Clamped to 0..3 only when read. The setter stores the raw value, so writing 5 saves
			// 5 but reads back 3, and writing -2 reads back 0.
			if (UnityEngine.PlayerPrefs.HasKey(BOSS_CHALLENGE_COUNT))
            {
                bossChallengeCount = UnityEngine.PlayerPrefs.GetInt(BOSS_CHALLENGE_COUNT);
            }
            else
            {
                bossChallengeCount = 0;
            }

            if (bossChallengeCount < 0)
            {
                bossChallengeCount = 0;
            }

            if (bossChallengeCount > 3)
            {
                bossChallengeCount = 3;
            }

            return bossChallengeCount;
        }
        set
        {
            bossChallengeCount = value;
			UnityEngine.PlayerPrefs.SetInt(BOSS_CHALLENGE_COUNT, bossChallengeCount);
        }
    }
    
    private int endlessChallengeCount;
    public int EndlessChallengeCount
    {
        get
        {
            // Uses the same read-side clamp as BossChallengeCount: a stored 7 returns 3 and a
            // missing key returns 0.
            if (UnityEngine.PlayerPrefs.HasKey(ENDLESS_CHALLENGE_COUNT))
            {
                endlessChallengeCount = UnityEngine.PlayerPrefs.GetInt(ENDLESS_CHALLENGE_COUNT);
            }
            else
            {
                endlessChallengeCount = 0;
            }

            if (endlessChallengeCount < 0)
            {
                endlessChallengeCount = 0;
            }

            if (endlessChallengeCount > 3)
            {
                endlessChallengeCount = 3;
            }

            return endlessChallengeCount;
        }
        set
        {
            endlessChallengeCount = value;
            UnityEngine.PlayerPrefs.SetInt(ENDLESS_CHALLENGE_COUNT, endlessChallengeCount);
        }
    }
    
    private List<DataLoder> dataContainerList = null;
    public System.Collections.Generic.List<DataLoder> DataContainerList
    {
        get { return dataContainerList; }
        set { dataContainerList = value; }
    }

    private PlayerInfo playerInfo;
    public PlayerInfo PlayerInfo
    {
        get { return playerInfo; }
    }

    private GangContainer gangContainer;
    public GangContainer GangContainer
    {
        get { return gangContainer; }
    }

    private Gang currentGang;
    public Gang CurrentGang
    {
        get { return currentGang; }
        set {
            // An incoming gang with the same Id as the current one is ignored, so Count does not
            // rerun. A null value throws, because its Id is read when a gang is already set and
            // Count is called on it otherwise.
            if (currentGang != null && currentGang.Id == value.Id) return;
            currentGang = value;
            CurrentGang.Count();
        }
    }

    private PetModel currentPetModel;
    public PetModel CurrentPetModel
    {
        get { return currentPetModel; }
        set {
            // Recounts the current gang after the pet changes, so CurrentGang must already be set
            // or this throws.
            currentPetModel = value;
            CurrentGang.Count();
        }
    }

    private MissionContainer missionContainer;

    public MissionContainer MissionContainer
    {
        get { return missionContainer; }
    }

    private EnemyContainer enemyContainer;

    public EnemyContainer EnemyContainer
    {
        get { return enemyContainer; }
    }

    private SignContainer signContainer;
    public SignContainer SignContainer
    {
        get { return signContainer; }
    }

    private StageContainer easyStageContainer;
    public StageContainer EastStageContainer
    {
        get { return easyStageContainer; }
    }

    private StageContainer normalStageContainer;
    public StageContainer NormalStageContainer
    {
        get { return normalStageContainer; }
    }

    private StageContainer hardStageContainer;
    public StageContainer HardStageContainer
    {
        get { return hardStageContainer; }
    }

    private LotteryContainer lotteryCard;
    public LotteryContainer LotteryCard
    {
        get { return lotteryCard; }
    }

    private LotteryContainer luckDraw;
    public LotteryContainer LuckDraw
    {
        get { return luckDraw; }
    }

    private int stageIndex;
    public int StageIndex
    {
        get { return stageIndex; }
        set { stageIndex = value; }
    }

    private EnemySettingContainer mEnemySettingContainer;
    public EnemySettingContainer EnemySettingContainer
    {
        get { return mEnemySettingContainer; }
    }

    private ArrayList mEndlessEnemySetting;
    public ArrayList EndlessEnemySetting
    {
        get
        {
            // Looked up on first access and cached, so later reads return that same list object.
            if (mEndlessEnemySetting == null)
            {
                mEndlessEnemySetting = CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Mode02-EnemySetting.csv"] as ArrayList;
            }
            return mEndlessEnemySetting;
        }
    }

    private WaveItemContainer mWaveItemContainer;
    public WaveItemContainer WaveItemContainer
    {
        get { return mWaveItemContainer; }
    }

    private ArrayList mWaveItems;
    public ArrayList WaveItems
    {
        get {
            // Not cached like EndlessEnemySetting: each read looks up the table again for the
            // current mode. In any mode other than Story or Endless it returns the list last
            // fetched, or null if none was.
            if (Game._GameMode == Game.GameMode.Story)
            {
                // Story mode reads CurrentStage, so a stage must be selected before this property
                // is used.
                StageDifficulty SDifficulty = Singleton.CurrentStage.SDifficulty;
                string sourcePath = string.Empty;
                switch (SDifficulty)
                {
                    case StageDifficulty.EASY:
                        sourcePath = "Mode00-ItemDropEasy.csv";
                        break;
                    case StageDifficulty.NORMAL:
                        sourcePath = "Mode00-ItemDropNorm.csv";
                        break;
                    case StageDifficulty.HARD:
                        sourcePath = "Mode00-ItemDropHard.csv";
                        break;
                }
                mWaveItems = CsvHelper.CsvMgr.GetInstance().CsvParserCollection[sourcePath] as ArrayList;
            }
            else if (Game._GameMode == Game.GameMode.Endless)
            {
                mWaveItems = CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Mode02-ItemDropList.csv"] as ArrayList;
            }
            return mWaveItems;
        }
    }

    private StageInfo currentStage = null;
    public StageInfo CurrentStage
    {
        get { return currentStage; }
        set { currentStage = value; }
    }

    private BossConfig currentBC = null;
    public BossConfig CurrentBC
    {
        get { return currentBC; }
        set { currentBC = value; }
    }

    /// <summary>
    /// Filled by BuildDiamondList during LoadData. The lists are not cleared first, so a second
    /// LoadData call appends a second set.
    /// </summary>
    public List<Diamond> DiamondList = new List<Diamond>();
    public List<Coin> CoinList = new List<Coin>();

    private BattleResultModel battleResultModel;
    public BattleResultModel BattleResultModel
    {
        get
        {
            // Created on first access and reused after that.
            if (battleResultModel == null)
            {
                battleResultModel = new BattleResultModel();
            }
            return battleResultModel;
        }
    }

    private MaterialPackageContainer materialPackage;
	public MaterialPackageContainer MaterialPackage
	{
		get{ return materialPackage; }
	}

	private PopConfigContainer popConfigContainer;
	public PopConfigContainer PopContainer
	{
		get { return popConfigContainer; }
	}
	
	private BossConfigContainer bcContainer;
	public BossConfigContainer BcContainer
	{
		get { return bcContainer; }
	}

	private GiftCardContainer gcContainer;
	public GiftCardContainer GcContainer {
		get { return gcContainer; }
	}
    
    private ServerTime sTime;
    public ServerTime STime
    {
        get { return sTime; }
        set { sTime = value; }
    }
    
    private EndlessShopListContainer slContainer;
    public EndlessShopListContainer SlContainer
    {
        get { return slContainer; }
    }

    private EndlessGainListContainer glContainer;
    public EndlessGainListContainer GlContainer
    { 
        get { return glContainer; }
    }
    
    private EndlessItemContainer eiContainer;
    public EndlessItemContainer EiContainer
    {
        get { return eiContainer; }
    }

    private EndlessGlobalGainListContainer ggContainer;
    public EndlessGlobalGainListContainer GgContainer
    {
        get { return ggContainer; }
    }
    
    private EndlessChestItemPoolContainer ciContainer;
    public EndlessChestItemPoolContainer CiContainer
    {
        get { return ciContainer; }
    }
    
    public void LoadData()
    {
        KXDebug.Log("GameData : loadData");

        // PlayerInfo is its own singleton and becomes the first entry in the load list below.
        playerInfo = PlayerInfo.Singleton;

        gangContainer = new GangContainer();

        signContainer = new SignContainer();

        missionContainer = new MissionContainer();

        enemyContainer = new EnemyContainer();

        easyStageContainer = new StageContainer(StageDifficulty.EASY);

        normalStageContainer = new StageContainer(StageDifficulty.NORMAL);

        hardStageContainer = new StageContainer(StageDifficulty.HARD);

        // The two lottery containers receive pre-parsed CSV rows in their constructors, unlike the
        // other containers here, which take no table.
        lotteryCard = new LotteryContainer(CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Mode00-BattleReward.csv"] as ArrayList);

        luckDraw = new LotteryContainer(CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Base-LuckyDraw.csv"] as ArrayList);

        mWaveItemContainer = new WaveItemContainer();

        mEnemySettingContainer = new EnemySettingContainer();

        materialPackage = new MaterialPackageContainer();

        popConfigContainer = new PopConfigContainer();

        bcContainer = new BossConfigContainer();

        gcContainer = new GiftCardContainer();
        
        slContainer = new EndlessShopListContainer();
        
        glContainer = new EndlessGainListContainer();
        
        eiContainer = new EndlessItemContainer();
        
        ggContainer = new EndlessGlobalGainListContainer();

        ciContainer = new EndlessChestItemPoolContainer();

        // List order is load order: PlayerInfo loads first and the chest item pool container last.
        dataContainerList = new List<DataLoder>();
        dataContainerList.Add(playerInfo);
        dataContainerList.Add(missionContainer);
        dataContainerList.Add(gangContainer);
        dataContainerList.Add(signContainer);
        dataContainerList.Add(enemyContainer);
        dataContainerList.Add(easyStageContainer);
        dataContainerList.Add(normalStageContainer);
        dataContainerList.Add(hardStageContainer);
        dataContainerList.Add(lotteryCard);
        dataContainerList.Add(luckDraw);
        dataContainerList.Add(mWaveItemContainer);
        dataContainerList.Add(mEnemySettingContainer);
        dataContainerList.Add(materialPackage);
        dataContainerList.Add(popConfigContainer);
        dataContainerList.Add(bcContainer);
        dataContainerList.Add(gcContainer);        
        dataContainerList.Add(slContainer);
        dataContainerList.Add(glContainer);
        dataContainerList.Add(eiContainer);
        dataContainerList.Add(ggContainer);
        dataContainerList.Add(ciContainer);
		
        foreach (DataLoder dc in dataContainerList)
		{
			dc.Load();
		}

        // These steps run only after every container's Load has returned.
        BigGiftBag.LoadAllGiftDesc();
        BuildDiamondList();
        buildPlayer();

		// Boss mode turns on once the easy container's MaxStage reaches 4 or the player is VIP.
		// This step only ever sets it true, and the setter saves that to PlayerPrefs.
		if (EastStageContainer.MaxStage >= 4 || PlayerInfo.Singleton.IsVip())
		{
			BossModeEnabled = true;
		}

        isLoad = true;
    }

    private void buildPlayer()
    {
    }

    private void BuildDiamondList()
    {
        DiamondList.Add(new Diamond(Diamond.Type.LARGE));
        DiamondList.Add(new Diamond(Diamond.Type.MEDIUM));
        DiamondList.Add(new Diamond(Diamond.Type.SMALL));

        CoinList.Add(new Coin(100, 10000, 500));
        CoinList.Add(new Coin(50, 5000, 150));
        CoinList.Add(new Coin(10, 1000, 0));
    }

    /// <summary>
    /// Deletes five saved banner keys, so later HasKey checks on them return false.
    /// </summary>
    private void ResetGiftBagTest()
    {
        UnityEngine.PlayerPrefs.DeleteKey("banner_Package_09");
        UnityEngine.PlayerPrefs.DeleteKey("banner_Package_10");
        UnityEngine.PlayerPrefs.DeleteKey("banner_Package_11");
        UnityEngine.PlayerPrefs.DeleteKey("banner_Package_13");
        UnityEngine.PlayerPrefs.DeleteKey("banner_Package_14");
    }

    public void Lottery()
    {
        // Uses stage 1 when no stage is selected. currentGang must be set, because its armor level
        // is read.
        LotteryCard.Lottery(currentGang.ArmorM.Level, (CurrentStage != null) ? CurrentStage.StageID : 1);
    }
    public void ConsumeStamina(int value)
    {
        // Forwards to Game, and GameData keeps no stamina state itself.
        Game.Singleton.ConsumeStamina(value);
    }

    public void ResumeStamina(int value)
    {
        Game.Singleton.ResumeStamina(value);
    }

    public void PassStage(StageInfo si)
    {
        StageDifficulty SDifficulty = si.SDifficulty;

        // Records the pass in the container matching the stage's difficulty. Any other difficulty
        // returns without recording anything.
        switch (SDifficulty)
        {
            case StageDifficulty.EASY:
                {
                    EastStageContainer.PassStage(si);
                }
                break;
            case StageDifficulty.NORMAL:
                {
                    NormalStageContainer.PassStage(si);
                }
                break;
            case StageDifficulty.HARD:
                {
                    HardStageContainer.PassStage(si);
                }
                break;
            default:
                {
                    return;
                }
        }
    }

}
