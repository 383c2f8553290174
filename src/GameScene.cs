/*
 * Runs a battle as a lazily created singleton. OnGameInitialize picks the mode, loads enemy data,
 * resets the shared BattleResultModel, registers event handlers and builds the first round's
 * schedules. OnGameStart creates the hero and pet. Each OnGameUpdate then advances spawning,
 * updates the player side, enemies, projectiles and items, counts kills, watches the hero and
 * decides the end. Spawning waits for ShowReadyGo. Group schedules fire by time or by wave, and
 * delayed spawns stay inactive until their delay runs out. A cleared story or boss battle ends
 * after a delay that FillResult closes, while a cleared endless round runs the between-rounds
 * processor and rebuilds the stage instead.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The battle world, kept in code across scenes: the mode and its spawn schedules, the hero, pets,
/// enemies, projectiles and items, their per-frame updates, collisions, score and the end of the
/// battle. The lobby runs it too, as a preview with no mode (OnGameInitializeFake).
/// </summary>
public class GameScene
{
    /// <summary>
    /// Named entry points on the edge of the play area, which SpawnPointToVector3 turns into
    /// positions.
    /// </summary>
    public enum SpawnPoint
    {
        TopLeft,
        TopCenter,
        TopRight,
        /// <summary>
        /// LeftHigh through RightLow are the side points, and SpawnGroup relies on this contiguous
        /// order to shift their offset along z instead of x.
        /// </summary>
        LeftHigh,
        LeftMid,
        LeftLow,
        RightHigh,
        RightMid,
        RightLow,
        /// <summary>
        /// A count rather than a point. Given to SpawnPointToVector3, it falls to the default case
        /// and lands at the top centre, like TopCenter.
        /// </summary>
        NumSpawnPoints
    }

    /// <summary>
    /// Time: seconds from the start of spawning. TimeAndWave: seconds from the start of the group's
    /// wave. OnAllGroupDestroy: as TimeAndWave, once no enemy is left alive.
    /// </summary>
    public enum SpawnCond
    {
        Time,
        TimeAndWave,
        /// <summary>
        /// Compared with the number of live enemies taken once at the start of an UpdateSpawns
        /// pass, so groups fired earlier in the same pass do not hold back later ones.
        /// </summary>
        OnAllGroupDestroy
    }

    // Seconds from the win to the result, so a boss's death explosions can play out.
    private const float WinDelay = 4f;
    // The tutorial stage KXMainPanel.Go2StoryMode starts until its event is finished.
    private const string TutorialLevel = "Ep000";
    private const int TutorialEvent = 180;
    // Seconds the hero stays down (no relay, sprint or revive) before the battle is lost.
    private const float FailDelay = 2f;

    /// <summary>
    /// Created on the first read of Singleton and never replaced; OnGameUninitialize clears the
    /// state but keeps this object.
    /// </summary>
    static GameScene msSingleton;
    public static GameScene Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new GameScene();
            }
            return msSingleton;
        }
    }

    public Lobby mLobby { get; set; }
    /// <summary>
    /// The battle UI; every use in this class checks it for null first, so the scene can run
    /// without one.
    /// </summary>
    public Battle mBattle;
    /// <summary>
    /// The hero in play, set by OnPlayerActorSpawn and CreateSuperMan. ClearWorld nulls it, but
    /// RemoveAllPlayerActors leaves it in place.
    /// </summary>
    public SuperMan mSuperMan;
    public GameObject mDialog_SecondBubble;
    public int SceneToastNum;

    /// <summary>
    /// Multiplied into Time.deltaTime every frame. A value of 0 stops every update this class
    /// drives, Elapsed included, since they all use the scaled delta.
    /// </summary>
    private float mGameTimeScale = 1f;
    public float GameTimeScale { get { return mGameTimeScale; } }
    /// <summary>
    /// Recomputed at the start of OnGameUpdate and again by SetGameTimeScale, so a reader later in
    /// the same frame sees the current scale.
    /// </summary>
    public float TimeDelta { get; private set; }
    /// <summary>
    /// Scaled seconds since this object was made; ClearWorld does not reset it.
    /// </summary>
    public float Elapsed { get; private set; }

    /// <summary>
    /// Cache of prefabs keyed by resource type and name. Enemy spawns and item drops are fetched
    /// through it.
    /// </summary>
    private GamePreload mPreloadStuff = new GamePreload();
    public GamePreload PreloadStuff { get { return mPreloadStuff; } }
    /// <summary>
    /// Null after OnGameUninitialize. OnGameUpdate only reads it once mInBattle is set.
    /// </summary>
    public GameMode GameMode { get; private set; }
    public Gang Gang { get; set; }
    /// <summary>
    /// Keyed by enemy id and filled by LoadAircraftInfo. SpawnAircraft looks entries up by the
    /// number after the last underscore of a prefab name.
    /// </summary>
    public Dictionary<int, AircraftInfo> AllAircraftInfo = new Dictionary<int, AircraftInfo>();
    /// <summary>
    /// Set to 1 by OnGameInitialize and raised by UpdateBetweenRounds after each cleared endless
    /// round.
    /// </summary>
    public int CurrentRound = 1;
    /// <summary>
    /// The wave now in play. StartStage sets it to the lowest wave index of any group, and
    /// UpdateSpawns moves it forward once a wave is cleared.
    /// </summary>
    private int mCurrentWave;
    public int CurrentWave { get { return mCurrentWave; } }
    /// <summary>
    /// Set through Switch2BombProc and cleared by ClearWorld.
    /// </summary>
    public bool Bombing { get; private set; }

    /// <summary>Where the hero settles after its entrance: centred, a fifth up the play area.</summary>
    public Vector3 SuperStayPoint
    {
        // y is always 0 because the play area lies on x and z. Example: with SceneZero.y = -10 and
        // SceneHeight = 10, z = -10 + 20 * 0.2 = -6.
        get { return new Vector3(0f, 0f, Game.SceneZero.y + (Game.SceneHeight - Game.SceneZero.y) * 0.2f); }
    }

    public float MaxViewX { get { return Game.SceneWidth; } }

    /// <summary>
    /// Enemies in play. Null or inactive entries are pruned by UpdateList on the next update, not
    /// when they die.
    /// </summary>
    private List<Aircraft> mAircrafts = new List<Aircraft>();
    /// <summary>
    /// The hero and its pets, updated before the enemies each frame.
    /// </summary>
    private List<Aircraft> mPlayerActors = new List<Aircraft>();
    private List<Item> mItems = new List<Item>();
    private List<Projectile> mProjectiles = new List<Projectile>();
    /// <summary>
    /// Aircraft already built but held inactive until their group's delay runs out. Wave
    /// advancement and CheckEnd both wait while any remain.
    /// </summary>
    private List<AircraftDelaySpawn> mDelaySpawns = new List<AircraftDelaySpawn>();
    /// <summary>
    /// Actors whose death has been counted, so CheckDeaths and CheckHero act only once per death. A
    /// respawn through OnAircraftSpawn or a revive removes the entry.
    /// </summary>
    private HashSet<Aircraft> mDeadCounted = new HashSet<Aircraft>();
    /// <summary>
    /// OutOfView in a real battle. ClearWorld nulls it, so the preview and offline test never clip
    /// shots here.
    /// </summary>
    private Predicate<Projectile> mProjectileCliper;
    /// <summary>
    /// Drives the steps between endless rounds. It is reset when a round is cleared and polled by
    /// UpdateBetweenRounds until AllFinished.
    /// </summary>
    private EndlessProcessor mProcessor = new EndlessProcessor();

    /// <summary>
    /// True from OnGameInitialize until the result is shown. It gates spawning, the death and hero
    /// checks, and the end check.
    /// </summary>
    private bool mInBattle;
    /// <summary>
    /// Turned on by ShowReadyGo and off by ClearWorld. It stays on across endless rounds, so a
    /// rebuilt round starts spawning at once.
    /// </summary>
    private bool mSpawning;
    /// <summary>
    /// Set to true once OnGameInitialize finishes, and cleared only by ResetSignal.
    /// </summary>
    private bool mSignal;
    /// <summary>
    /// Set by ShowReadyGo. CheckHero consumes it once, moving a hero still idle after its entrance
    /// into MOVE_ATTACK.
    /// </summary>
    private bool mHeroReady;
    /// <summary>
    /// The battle is decided and is waiting out its end delay. CheckEnd clears it together with
    /// mInBattle once the result is shown.
    /// </summary>
    private bool mEnded;
    private bool mWon;
    /// <summary>
    /// Endless only: the round is cleared and mProcessor is running. Spawning and the end check are
    /// paused meanwhile.
    /// </summary>
    private bool mBetweenRounds;
    /// <summary>
    /// Seconds since spawning began in this round, read by Time groups.
    /// </summary>
    private float mSpawnTime;
    /// <summary>
    /// Seconds since the current wave began, read by wave groups and reset on each wave change.
    /// </summary>
    private float mWaveTime;
    /// <summary>
    /// Scaled seconds of play. OnGameStart zeroes it, it stops once the battle is decided, and it
    /// becomes the result's RoundTime.
    /// </summary>
    private float mBattleTime;
    private float mEndTimer;
    private float mFailTimer;
    /// <summary>
    /// Kills since the hero was last hit. CheckDeaths raises it and CheckHero zeroes it when HP
    /// drops.
    /// </summary>
    private int mCombo;
    /// <summary>
    /// The hero and HP seen on the previous frame. A lower HP on the same hero counts as a hit,
    /// while a swapped-in hero starts fresh.
    /// </summary>
    private SuperMan mLastHero;
    private float mLastHeroHP;
    /// <summary>
    /// The number of spawn schedules, that is aircraft, in the round last built by StartStage. It
    /// is the denominator of the kill percentage.
    /// </summary>
    private int mTotalEnemies;

    /// <summary>
    /// Shared with the rest of the game through GameData, so writes here are what the result panel
    /// reads.
    /// </summary>
    private BattleResultModel Result { get { return GameData.Singleton.BattleResultModel; } }

    /// <summary>Pauses (0) or resumes (1) the battle from this moment on, this frame included.</summary>
    public void SetGameTimeScale(float scale)
    {
        mGameTimeScale = scale;
        // Recomputed here so code later in this frame sees the new scale before the next
        // OnGameUpdate.
        TimeDelta = Time.deltaTime * scale;
    }

    #region Lifecycle

    /// <summary>
    /// Lobby preview: the base mode with no spawns and the current gang, so shots still hurt, but
    /// nothing spawns, scores or ends.
    /// </summary>
    public void OnGameInitializeFake()
    {
        ClearWorld();
        mInBattle = false;
        // With a plain GameMode and mInBattle false, OnGameUpdate still moves actors, shots and
        // items, but it never reaches spawning, death, hero or end checks.
        GameMode = new GameMode();
        Gang = GameData.Singleton.CurrentGang;
    }

    public void OnGameInitialize()
    {
        // Offline test runs take the preview path, with no stage, result or event handlers.
        if (Game._RunMode == Game.RunMode.OfflineTest)
        {
            // A developer's test scene (BulletTester): no stage and no hero, only what it spawns.
            OnGameInitializeFake();
            return;
        }
        ClearWorld();
        Gang = GameData.Singleton.CurrentGang;
        // The round count restarts here; ClearWorld leaves it alone.
        CurrentRound = 1;
        if (Game._GameMode == Game.GameMode.BossMode)
        {
            GameMode = new BossMode();
        }
        else if (Game._GameMode == Game.GameMode.Endless)
        {
            GameMode = new EndlessMode();
        }
        else
        {
            GameMode = new StoryMode();
        }
        // Set after ClearWorld, which nulls the clipper.
        mProjectileCliper = OutOfView;
        // Needs GameMode to be set already, because the enemy table is chosen by mode type and
        // difficulty.
        LoadAircraftInfo();
        ResetResult();
        RegisterEventHandlers();
        // The mode loads first, then StartStage builds the round's schedules from it and preloads
        // their drops.
        GameMode.LoadGame();
        StartStage();
        mInBattle = true;
        // From here on SignalCheck reports the battle as ready.
        mSignal = true;
    }

    public void OnGameStart()
    {
        // Zeroed even when the guard below returns, so a preview never keeps an old battle's time.
        mBattleTime = 0f;
        // The preview and offline test never get a hero from here.
        if (!mInBattle || Gang == null)
        {
            return;
        }
        string bg = GameMode.GetStageBg();
        if (!string.IsNullOrEmpty(bg) && BGScroller.Singleton != null)
        {
            BGScroller.Singleton.SetBackground(bg);
        }
        // The hero must come first: CreatePet attaches pets to mSuperMan and does nothing when
        // there is none.
        CreateSuperMan(Gang.ArmorM.Id);
        if (GameData.Singleton.CurrentPetModel != null)
        {
            CreatePet(GameData.Singleton.CurrentPetModel.Id);
        }
        // The endless consumables act on the hero, so they come after it is created.
        if (GameMode.GetGameType() == GameMode.GameType.Endless)
        {
            StartEndlessItems();
        }
    }

    public void OnGameUpdate()
    {
        // Scaled by the current time scale, so a scale of 0 makes dt 0 for every step below.
        TimeDelta = Time.deltaTime * mGameTimeScale;
        float dt = TimeDelta;
        Elapsed += dt;

        // Spawn clocks only advance in a live, undecided and unpaused battle.
        if (mInBattle && !mEnded && dt > 0f)
        {
            mBattleTime += dt;
            UpdateSpawns(dt);
        }

        // Player side first, then enemies, projectiles and items. These run in the preview too, so
        // its actors keep moving.
        UpdateList(mPlayerActors, dt);
        UpdateList(mAircrafts, dt);
        UpdateProjectiles(dt);
        UpdateItems(dt);

        // The preview stops here, with no deaths counted and no end.
        if (!mInBattle)
        {
            return;
        }
        if (GameMode.GetGameType() == GameMode.GameType.Endless)
        {
            EndlessManager.Singleton.Update(dt);
            if (mBetweenRounds)
            {
                UpdateBetweenRounds(dt);
            }
        }
        // Deaths are counted before CheckHero, so a kill in the same frame as a hit still raises
        // the combo before the hit resets it.
        CheckDeaths();
        CheckHero(dt);
        CheckEnd(dt);
    }

    public void OnGameUninitialize()
    {
        // The world is emptied first, then the mode and UI references are dropped. Caches and
        // AllAircraftInfo are kept.
        ClearWorld();
        mInBattle = false;
        GameMode = null;
        mBattle = null;
        mLobby = null;
    }

    /// <summary>Called before a scene switch that waits on SignalCheck.</summary>
    public void ResetSignal()
    {
        mSignal = false;
    }

    /// <summary>
    /// True once the battle is set up: its schedules built and their prefabs preloaded (preloads
    /// load at once, so an endless round is ready as soon as it is rebuilt).
    /// </summary>
    public bool SignalCheck(string signal)
    {
        // The argument is ignored; one flag answers every caller.
        return mSignal;
    }

    private void ClearWorld()
    {
        // Projectiles and enemies are destroyed, while player actors are only hidden. Every
        // per-battle flag and timer is then reset, but Elapsed, CurrentRound, Gang, mSignal and
        // the caches are not.
        RemoveAllProjectiles();
        RemoveAllPlayerActors();
        RemoveAllAircrafts();
        for (int i = 0; i < mItems.Count; i++)
        {
            if (mItems[i] != null && mItems[i].gameObject.activeSelf)
            {
                mItems[i].Destroy();
            }
        }
        mItems.Clear();
        mDelaySpawns.Clear();
        mDeadCounted.Clear();
        mProjectileCliper = null;
        mSuperMan = null;
        // Restores the time scale, so a pause left at 0 does not carry into the next battle.
        mGameTimeScale = 1f;
        TimeDelta = 0f;
        Bombing = false;
        mSpawning = false;
        mHeroReady = false;
        mEnded = false;
        mWon = false;
        mBetweenRounds = false;
        mEndTimer = 0f;
        mFailTimer = 0f;
        mCombo = 0;
        mCurrentWave = 0;
    }

    /// <summary>Builds the current round's schedules and rewinds the wave clock.</summary>
    private void StartStage()
    {
        GameMode.ReconstructStage();
        mSpawnTime = 0f;
        mWaveTime = 0f;
        // int.MaxValue is a sentinel for the search for the lowest wave. Example: groups on waves
        // 2, 3 and 5 start the round on wave 2, and with no groups at all it falls back to 0.
        mCurrentWave = int.MaxValue;
        // Counted before any spawn. There is one schedule per aircraft, so this is the number of
        // enemies the round can produce.
        mTotalEnemies = GameMode.AllAircraftSpawnSchedules.Count;
        ForEachGroup(g => mCurrentWave = Mathf.Min(mCurrentWave, g.mWaveIndex));
        if (mCurrentWave == int.MaxValue)
        {
            mCurrentWave = 0;
        }
        // Drops are distributed after the schedules are rebuilt, because they are attached to the
        // new schedule objects.
        DistributeDrops();
    }

    private static readonly int[] StoneIds = { 10008, 10009, 10010, 10011, 10012 };

    /// <summary>
    /// The drop table of the stage or round (GetStageItems): each wave's items ride one aircraft
    /// of that wave. Those items and the stones any enemy may drop are preloaded, as
    /// Aircraft.ItemsDropped only takes preloaded items.
    /// </summary>
    private void DistributeDrops()
    {
        for (int i = 0; i < StoneIds.Length; i++)
        {
            PreloadItem(StoneIds[i]);
        }
        // The tutorial's stage is built in code with no difficulty, so it has no drop table.
        if (GameMode is StoryMode && !Enum.IsDefined(typeof(StageDifficulty), GameMode.GetSDifficulty()))
        {
            return;
        }
        List<WaveItemInfo> items = GameMode.GetStageItems();
        for (int i = 0; i < items.Count; i++)
        {
            WaveItemInfo w = items[i];
            // Schedules are per aircraft, so the wave's drop goes to one random aircraft with that
            // wave index. A wave with no aircraft loses its drop.
            List<AircraftSpawnSchedule> wave = GameMode.AllAircraftSpawnSchedules.FindAll(a => a.mWaveIndex == w.mWaveIndex);
            if (wave.Count == 0)
            {
                continue;
            }
            // Random.Range with int arguments excludes the maximum, so the index runs from 0 to
            // Count - 1. A later table entry for the same wave may pick the same aircraft and
            // overwrite its drop.
            wave[UnityEngine.Random.Range(0, wave.Count)].mDropInfo = w.mDropInfo;
            PreloadItem(w.mDropInfo.mBonusItem01);
            PreloadItem(w.mDropInfo.mBonusItem02);
            PreloadItem(w.mDropInfo.mBonusItem03);
        }
    }

    private void PreloadItem(int id)
    {
        // Ids of 0 or less are skipped.
        if (id > 0)
        {
            // GamePreload.AddLoadTask ignores a key that is already cached or pending, so
            // re-adding the stones every endless round costs nothing.
            PreloadStuff.AddLoadTask(ResourceNameUtil.BuildResourceName(id, ResourceCatelog.ITEM, ResourceDetail.PREFAB), AssetsManager.ResType.Item);
        }
    }

    /// <summary>Enemy data by enemy id from the EnemySetting table of the mode's difficulty.</summary>
    private void LoadAircraftInfo()
    {
        // Cleared first so a new battle never keeps the previous difficulty's rows.
        AllAircraftInfo.Clear();
        System.Collections.ArrayList rows;
        // Endless uses its own table whatever the difficulty, and any difficulty other than HARD
        // or NORMAL falls to the easy table.
        if (GameMode.GetGameType() == GameMode.GameType.Endless)
        {
            rows = GameData.Singleton.EndlessEnemySetting;
        }
        else if (GameMode.GetSDifficulty() == StageDifficulty.HARD)
        {
            rows = GameData.Singleton.EnemySettingContainer.GetHardSetting();
        }
        else if (GameMode.GetSDifficulty() == StageDifficulty.NORMAL)
        {
            rows = GameData.Singleton.EnemySettingContainer.GetNormalSetting();
        }
        else
        {
            rows = GameData.Singleton.EnemySettingContainer.GetEasySetting();
        }
        // With no table the dictionary stays empty, and SpawnAircraft then gives every enemy a
        // blank AircraftInfo.
        if (rows == null)
        {
            return;
        }
        // foreach casts each ArrayList entry to EnemySetting and throws on an entry of another
        // type.
        foreach (EnemySetting s in rows)
        {
            AircraftInfo info = new AircraftInfo();
            info.id = s.enemyID;
            info.mEmitterPrefab = s.emitterPrefab;
            info.Exp = s.exp;
            info.mScore = s.score;
            info.blue_stoneNum = s.blue_stoneID;
            info.green_stoneNum = s.green_stoneID;
            info.purple_stoneNum = s.purple_stoneID;
            info.red_stoneNum = s.red_stoneID;
            info.yellow_stoneNum = s.yellow_stoneID;
            // Indexer assignment, so a repeated enemyID keeps the last row.
            AllAircraftInfo[s.enemyID] = info;
        }
    }

    private void ResetResult()
    {
        BattleResultModel brm = Result;
        brm.BattleStatus = BattleResultModel.Status.Normal;
        brm.EndlessRoundNum = 0;
        brm.RoundTotalScore = brm.RoundScore = brm.RoundCoin = brm.RoundTotalCoin = brm.RoundExp = 0f;
        brm.RoundTime = brm.RoundDistance = 0;
        brm.RoundKill = brm.RoundDeath = brm.RoundBossDeath = brm.RoundResurrect = brm.RoundRescue = 0;
        brm.RoundShieldConsumed = brm.RoundBombConsumed = brm.RoundMaxCombo = brm.RoundHitCount = brm.BoxCount = 0;
        brm.RoundBerserkCount = 0;
        brm.RoundStars = 0;
        // Starts at -1, not 0, until CheckDeaths writes the first combo.
        brm.CurrentCombo = -1;
        brm.RoundBossScore = brm.RoundAircraftScore = brm.RoundGemScore = 0f;
        brm.SettleCoinIncrease = brm.SettleExpIncrease = brm.SettleScoreIncrease = brm.KillBossScoreIncrease = 0f;
    }

    #endregion

    #region Registration and lists

    public void OnAircraftSpawn(Aircraft ac)
    {
        // A pooled aircraft reused after dying must be countable again. Contains keeps the list
        // free of duplicates.
        mDeadCounted.Remove(ac);
        if (!mAircrafts.Contains(ac))
        {
            mAircrafts.Add(ac);
        }
    }

    /// <summary>The hero and its pets; a hero spawning is the scene's hero (the lobby's preview too).</summary>
    public void OnPlayerActorSpawn(Aircraft ac)
    {
        // Any SuperMan that registers becomes mSuperMan, whether it was created here or elsewhere.
        if (ac is SuperMan)
        {
            mSuperMan = (SuperMan)ac;
        }
        if (!mPlayerActors.Contains(ac))
        {
            mPlayerActors.Add(ac);
        }
    }

    public void OnItemSpawn(Item item)
    {
        // Contains keeps an item from being updated twice per frame.
        if (!mItems.Contains(item))
        {
            mItems.Add(item);
        }
    }

    public void OnSpawnProjectile(Projectile p)
    {
        if (!mProjectiles.Contains(p))
        {
            // Contains keeps a projectile from being updated twice per frame.
            mProjectiles.Add(p);
        }
    }

    /// <summary>Visits the player side, then the enemies, until the visitor returns true.</summary>
    public void IterateActors(Func<Actor, bool> visit)
    {
        // The visitor walks a snapshot, so it may spawn or remove actors without disturbing the
        // walk. Null and inactive entries are skipped.
        List<Aircraft> all = new List<Aircraft>(mPlayerActors);
        all.AddRange(mAircrafts);
        for (int i = 0; i < all.Count; i++)
        {
            if (all[i] != null && all[i].gameObject.activeSelf && visit(all[i]))
            {
                return;
            }
        }
    }

    /// <summary>A shot that left the play area (with a margin for big ones) is gone.</summary>
    private static bool OutOfView(Projectile p)
    {
        Vector3 pos = p.transform.position;
        const float margin = 3f;
        // Example: with SceneZero.x = -5 and SceneWidth = 5, a shot at x = 8.5 is out because 8.5
        // > 5 + 3, while one at x = 7.9 stays.
        return pos.x < Game.SceneZero.x - margin || pos.x > Game.SceneWidth + margin
            || pos.z < Game.SceneZero.y - margin || pos.z > Game.SceneHeight + margin;
    }

    /// <summary>Projectiles the predicate accepts are removed at the next update.</summary>
    public void SetProjectileCliper(Predicate<Projectile> cliper)
    {
        mProjectileCliper = cliper;
    }

    /// <summary>
    /// Only active projectiles are destroyed, but every entry is dropped from the list.
    /// </summary>
    public void RemoveAllProjectiles()
    {
        for (int i = 0; i < mProjectiles.Count; i++)
        {
            if (mProjectiles[i] != null && mProjectiles[i].gameObject.activeSelf)
            {
                mProjectiles[i].Destroy();
            }
        }
        mProjectiles.Clear();
    }

    public void RemoveAllPlayerActors()
    {
        // Player actors are deactivated rather than destroyed.
        for (int i = 0; i < mPlayerActors.Count; i++)
        {
            if (mPlayerActors[i] != null)
            {
                mPlayerActors[i].gameObject.SetActive(false);
            }
        }
        // mSuperMan stays: a preview boss's entrance still tells the last hero to attack.
        mPlayerActors.Clear();
    }

    public void RemoveAllAircrafts()
    {
        // Only active enemies are destroyed, but every entry is dropped from the list.
        for (int i = 0; i < mAircrafts.Count; i++)
        {
            if (mAircrafts[i] != null && mAircrafts[i].gameObject.activeSelf)
            {
                mAircrafts[i].Destroy();
            }
        }
        mAircrafts.Clear();
    }

    /// <summary>Enemy projectiles only; the boss's death clears the screen with this.</summary>
    public void ClearEnemyProjectiles()
    {
        for (int i = 0; i < mProjectiles.Count; i++)
        {
            Projectile p = mProjectiles[i];
            // Faction 0 is the player side: CreateSuperMan sets the hero's faction to 0 and
            // SpawnAircraft sets enemies to 1. The list itself is left for UpdateProjectiles to
            // prune.
            if (p != null && p.gameObject.activeSelf && p.FactionId != 0)
            {
                p.Destroy();
            }
        }
    }

    private void UpdateList(List<Aircraft> list, float dt)
    {
        // The loop runs over a copy so OnGameUpdate may add or remove aircraft. Dead entries are
        // removed from the real list.
        List<Aircraft> copy = new List<Aircraft>(list);
        for (int i = 0; i < copy.Count; i++)
        {
            Aircraft ac = copy[i];
            if (ac == null || !ac.gameObject.activeSelf)
            {
                list.Remove(ac);
                continue;
            }
            ac.OnGameUpdate(dt);
        }
    }

    private void UpdateProjectiles(float dt)
    {
        // The loop runs over a copy, because a projectile's update may spawn or destroy others.
        List<Projectile> copy = new List<Projectile>(mProjectiles);
        for (int i = 0; i < copy.Count; i++)
        {
            Projectile p = copy[i];
            if (p == null || !p.gameObject.activeSelf)
            {
                mProjectiles.Remove(p);
            }
            else if (mProjectileCliper != null && mProjectileCliper(p))
            {
                mProjectiles.Remove(p);
                p.Destroy();
            }
            else
            {
                p.OnGameUpdate(dt);
            }
        }
    }

    private void UpdateItems(float dt)
    {
        // The loop runs over a copy, because an item's update may remove it or add others.
        List<Item> copy = new List<Item>(mItems);
        for (int i = 0; i < copy.Count; i++)
        {
            Item item = copy[i];
            if (item == null || !item.gameObject.activeSelf)
            {
                mItems.Remove(item);
                continue;
            }
            item.OnGameUpdate(dt);
            // Items that fell off the bottom of the play area are gone.
            if (mInBattle && item.transform.position.z < Game.SceneZero.y - 2f)
            {
                mItems.Remove(item);
                item.Destroy();
            }
        }
    }

    #endregion

    #region Spawning

    public Vector3 SpawnPointToVector3(SpawnPoint sp)
    {
        float left = Game.SceneZero.x, right = Game.SceneWidth;
        // Example: bottom -10 and top 10 give h = 20, so LeftHigh sits at z = -10 + 20 * 0.75 = 5
        // and RightLow at z = -5.
        float bottom = Game.SceneZero.y, top = Game.SceneHeight, h = top - bottom;
        switch (sp)
        {
            case SpawnPoint.TopLeft: return new Vector3(left, 0f, top);
            case SpawnPoint.TopRight: return new Vector3(right, 0f, top);
            case SpawnPoint.LeftHigh: return new Vector3(left, 0f, bottom + h * 0.75f);
            case SpawnPoint.LeftMid: return new Vector3(left, 0f, bottom + h * 0.5f);
            case SpawnPoint.LeftLow: return new Vector3(left, 0f, bottom + h * 0.25f);
            case SpawnPoint.RightHigh: return new Vector3(right, 0f, bottom + h * 0.75f);
            case SpawnPoint.RightMid: return new Vector3(right, 0f, bottom + h * 0.5f);
            case SpawnPoint.RightLow: return new Vector3(right, 0f, bottom + h * 0.25f);
            // Covers TopCenter and NumSpawnPoints: the top edge, halfway between left and right.
            default: return new Vector3((left + right) * 0.5f, 0f, top);
        }
    }

    private void ForEachGroup(Action<AircraftGroupSpawnSchedule> act)
    {
        // Group schedules first, then wave schedules. Every spawn check, wave search and
        // AllGroupsPushed goes through both lists.
        GameMode.AircraftGroup2Spawns.ForEach(act);
        GameMode.AircraftWave2Spawns.ForEach(act);
    }

    private void UpdateSpawns(float dt)
    {
        // Both clocks stand still before Ready-Go and between endless rounds.
        if (!mSpawning || mBetweenRounds)
        {
            return;
        }
        mSpawnTime += dt;
        mWaveTime += dt;

        // Taken once for the whole pass, so enemies spawned by earlier groups in this pass do not
        // block OnAllGroupDestroy groups.
        int alive = NumEnemiesAlive();
        bool waveOpen = false;
        int nextWave = int.MaxValue;
        ForEachGroup(g =>
        {
            // A fired group never fires again and no longer affects waveOpen or nextWave.
            if (g.mWavePushed)
            {
                return;
            }
            bool ready;
            if (g.mSpawnCondition == SpawnCond.Time)
            {
                // Time groups ignore waves and fire on the round's clock alone.
                ready = mSpawnTime >= g.mTimeTrigger;
            }
            else
            {
                // Example: on wave 2, an OnAllGroupDestroy group of wave 2 with a trigger of 3
                // fires once mWaveTime >= 3 and no enemy is alive. A TimeAndWave group only needs
                // the time.
                ready = g.mWaveIndex <= mCurrentWave && mWaveTime >= g.mTimeTrigger
                    && (g.mSpawnCondition == SpawnCond.TimeAndWave || alive == 0);
            }
            if (ready)
            {
                SpawnGroup(g);
            }
            else if (g.mWaveIndex <= mCurrentWave)
            {
                // An unfired group of the current or an earlier wave keeps the wave open, so the
                // next wave cannot start.
                waveOpen = true;
            }
            else
            {
                // Unfired groups of later waves give nextWave, the lowest wave still waiting.
                nextWave = Mathf.Min(nextWave, g.mWaveIndex);
            }
        });

        // Walks backwards so RemoveAt does not shift entries that are still to be visited.
        for (int i = mDelaySpawns.Count - 1; i >= 0; i--)
        {
            AircraftDelaySpawn d = mDelaySpawns[i];
            d.mDelay -= dt;
            if (d.mDelay <= 0f)
            {
                mDelaySpawns.RemoveAt(i);
                // Activated first and only then registered, so a delayed enemy counts as alive
                // only from this frame.
                d.mAC.gameObject.SetActive(true);
                OnAircraftSpawn(d.mAC);
            }
        }

        // A wave is over when all its groups are out and no enemy is left; the next wave starts.
        if (!waveOpen && mDelaySpawns.Count == 0 && NumEnemiesAlive() == 0 && nextWave != int.MaxValue)
        {
            // Jumps straight to the next wave that has an unfired group, skipping empty numbers.
            // Example: from wave 1 with groups left only on wave 4, the wave becomes 4 and its
            // clock restarts at 0.
            mCurrentWave = nextWave;
            mWaveTime = 0f;
            WaveSpawnEvent e = new WaveSpawnEvent();
            e.mWaveIndex = mCurrentWave;
            SendEvent(e);
        }
    }

    private bool AllGroupsPushed()
    {
        // Starts true, so a round with no groups counts as fully pushed.
        bool all = true;
        ForEachGroup(g => all &= g.mWavePushed);
        return all;
    }

    private int NumEnemiesAlive()
    {
        int n = 0;
        for (int i = 0; i < mAircrafts.Count; i++)
        {
            Aircraft ac = mAircrafts[i];
            // Counts active, living enemies. Delayed spawns are inactive and not yet in the list,
            // so they are not counted here.
            if (ac != null && ac.gameObject.activeSelf && !ac.IsDead && ac.FactionId != 0)
            {
                n++;
            }
        }
        return n;
    }

    private void SpawnGroup(AircraftGroupSpawnSchedule g)
    {
        // Marked before spawning, so a failed aircraft spawn does not make the group retry.
        g.mWavePushed = true;
        Vector3 origin = SpawnPointToVector3(g.mSpawnPoint);
        bool side = g.mSpawnPoint >= SpawnPoint.LeftHigh && g.mSpawnPoint <= SpawnPoint.RightLow;
        // Side points are shifted along z and top points along x. Example: LeftMid with an offset
        // of 2 moves 2 units up the left edge.
        origin += (side ? Vector3.forward : Vector3.right) * g.mSpawnPointOffset;
        for (int i = 0; i < g.mAircrafts.Count; i++)
        {
            AircraftSpawnSchedule a = g.mAircrafts[i];
            // With mIgnoreOffset every aircraft starts at the group origin; otherwise each
            // relative position is turned by the group's rotation.
            Vector3 pos = g.mIgnoreOffset ? origin : origin + g.mGroupRot * a.mRelPos;
            Aircraft ac = SpawnAircraft(g, a, pos, g.mGroupRot * a.mRot);
            if (ac == null)
            {
                continue;
            }
            // The delay applies once to the whole group. The aircraft is fully set up now but
            // hidden until UpdateSpawns releases it.
            if (g.mSpawnDelay > 0f)
            {
                ac.gameObject.SetActive(false);
                AircraftDelaySpawn d = new AircraftDelaySpawn();
                d.mAC = ac;
                d.mDelay = g.mSpawnDelay;
                mDelaySpawns.Add(d);
            }
            else
            {
                OnAircraftSpawn(ac);
            }
        }
        // A multiplier of 1 leaves the background scroll as it is.
        if (g.mScrollMultiplier != 1f && BGScroller.Singleton != null)
        {
            BGScroller.Singleton.ToScrollSpeed(g.mScrollMultiplier);
        }
        // Once the last group fires nothing calls this again until the schedules are rebuilt, so
        // the event goes out once per round.
        if (AllGroupsPushed())
        {
            SendEvent(new AllWavesSpawnedEvent());
        }
    }

    /// <summary>The recipe of the in-battle spawners (TimingSpawnAircraft, EnemySkill_02).</summary>
    private Aircraft SpawnAircraft(AircraftGroupSpawnSchedule g, AircraftSpawnSchedule a, Vector3 pos, Quaternion rot)
    {
        string name = a.mPrefabName;
        int key;
        // TryParse leaves key at 0 when the suffix is not a number. Example: a name ending in
        // _90012 gives 90012.
        int.TryParse(name.Substring(name.LastIndexOf('_') + 1), out key);
        // Story bosses 90010-90089 were preloaded as the variant of the resolved difficulty.
        if (g.mIsBoss && GameMode is StoryMode && key >= 90010 && key < 90090)
        {
            // The last character is read as a difficulty digit. Below 3 it is replaced with the
            // stage difficulty's numeric value, and 3 or more is kept. Example: _90012 on a stage
            // whose difficulty casts to 1 becomes _90011, but key stays 90012.
            int diff = int.Parse(name.Substring(name.Length - 1));
            name = name.Substring(0, name.Length - 1) + (diff < 3 ? (int)GameMode.GetSDifficulty() : diff);
        }
        AssetsManager.ResType type = g.mIsBoss ? AssetsManager.ResType.Boss : AssetsManager.ResType.Aircraft;
        // loadIfMissing is true, so a prefab that was not preloaded is loaded at once instead of
        // the spawn being skipped.
        GameObject go = PreloadStuff.FetchPreloadedItem(name, type, true);
        Aircraft ac = go != null ? go.GetComponent<Aircraft>() : null;
        if (ac == null)
        {
            KXDebug.LogError("找不到敌机: " + name);
            return null;
        }
        go.SetActive(true);
        go.transform.position = pos;
        go.transform.rotation = rot;

        AircraftInfo info;
        // An id missing from the table still spawns, with a blank AircraftInfo.
        if (!AllAircraftInfo.TryGetValue(key, out info))
        {
            info = new AircraftInfo();
        }
        ac.SetAircraftInfo(info);
        Boss boss = ac as Boss;
        if (boss != null)
        {
            // The skill set a story stage stored with the boss's info, else the boss's own file.
            boss.OnLoadedJSON(key, info.EmitterSchedules ?? BinaryReadNWrite.ReadAsString(Battle.MakeFileName("EnemySkillSet/" + key, "json")));
        }
        // An aircraft without a drop gets an empty ItemDropInfo, so it never carries a previous
        // spawn's drop.
        ac.SetDropInfo(a.mDropInfo != null ? a.mDropInfo : new ItemDropInfo());
        ac.ParameterId = a.mParameterId;
        ac.WaveIndex = a.mWaveIndex;
        ac.CrewId = g.mCrewId;
        ac.Towards2Target = g.mTowards2Target;
        // Faction 1 marks an enemy. NumEnemiesAlive, CheckDeaths and the ram check treat every
        // nonzero faction as hostile.
        ac.SetFaction(1);
        EnemyModel em = GameData.Singleton.EnemyContainer.getEnemyValueFromIndex(ac.ParameterId, GameMode.GetDiffLevel());
        if (em != null)
        {
            // Attack is applied before the emitters and OnGameInitialize, while defence and HP
            // come after OnGameStart, so the table's values are the last ones written.
            ac.BaseForce = em.FinalAtk;
        }
        ac.InitEmittersBySubTransfroms();
        ac.OnGameInitialize();
        // Without a path name the path is null.
        ac.SetPath(string.IsNullOrEmpty(a.mPathName) ? null : PathManager.Singleton.CreatePath(a.mPathName));
        if (ac.Locomotion != null)
        {
            ac.Locomotion.SpeedMultipiler = g.mSpeedMultiplier;
        }
        ac.OnGameStart();
        if (em != null)
        {
            ac.BaseDef = em.FinalDef;
            ac.SetBaseHP(em.FinalHp);
        }
        // Tagged last, after all set-up.
        ac.tag = "Enemy";
        return ac;
    }

    #endregion

    #region Heroes

    /// <summary>
    /// Indexed by armorId - 50001 with clamping, so ids past the last code use the last entry.
    /// </summary>
    private static readonly string[] HeroCodes = { "KXSM", "TXSM", "CXSM", "HXSM", "XXSM" };

    /// <summary>
    /// Creates the hero of this armor. A new hero takes the place, pets and power level of the one
    /// before; the first hero makes its entrance from below the screen.
    /// </summary>
    public void CreateSuperMan(int armorId)
    {
        string name = ResourceNameUtil.BuildResourceName(armorId, ResourceCatelog.ARMOR, ResourceDetail.PREFAB);
        GameObject go = AssetsManager.Singleton.LoadGameObjectByResType(name,
            AssetsManager.RestType2PathName(AssetsManager.ResType.Armor), AssetsManager.ResType.Armor, true, false);
        SuperMan sm = go != null ? go.GetComponent<SuperMan>() : null;
        if (sm == null)
        {
            KXDebug.LogError("创建超人: " + name + "失败！");
            return;
        }
        SuperMan old = mSuperMan;
        go.SetActive(true);
        go.transform.rotation = Quaternion.identity;
        // With no previous hero it starts 2 units below the bottom edge for its entrance. A
        // replacement appears where the old hero was.
        go.transform.position = old != null ? old.transform.position : new Vector3(0f, 0f, Game.SceneZero.y - 2f);
        mSuperMan = sm;

        // Example: armorId 50003 gives 2, which means the Stampede ultimate and code CXSM. 50005
        // gives 4, which means the default XXSM_Clone and code XXSM.
        int hero = armorId - 50001;
        sm.Safeguard = new SM_Safeguard(sm);
        switch (hero)
        {
            case 0: sm.SuperUlt = new SuperTekken(sm); break;
            case 1: sm.SuperUlt = new TXSM_Boom_Pop(sm); break;
            case 2: sm.SuperUlt = new Stampede(sm); break;
            case 3: sm.SuperUlt = new HXSM_Boom_BlackHole(sm); break;
            default: sm.SuperUlt = new XXSM_Clone(sm); break;
        }
        if (Gang != null)
        {
            // Ultimate damage comes from the gang, so with no gang it keeps whatever the ultimate
            // sets itself.
            sm.SuperUlt.SetForce(Gang.BombDamage);
        }
        // Pets follow the hero's attack level through OnHeroAttackState.
        sm.mAttackStateArgs += OnHeroAttackState;
        sm.OnGameInitialize();
        sm.SetFaction(0);
        sm.SetRageDurationTime(5);
        // The shield, a relay or a revive keeps the hero invincible this long.
        sm.SetInvulnerableDurationTime(3f);

        List<AttackStateSchedule> schedules = new List<AttackStateSchedule>();
        string code = HeroCodes[Mathf.Clamp(hero, 0, HeroCodes.Length - 1)];
        // There are four schedules, one per attack level, with emitters L01 to L04. All of them
        // take the gang's final attack as force.
        for (int i = 1; i <= 4; i++)
        {
            AttackStateSchedule s = new AttackStateSchedule();
            s.Emitter = LoadEmitter("Armor/Emitter_" + code + "_L0" + i, sm);
            s.Force = Gang != null ? Gang.FinalAtk : 0f;
            schedules.Add(s);
        }
        sm.SetAttackStateSchedule(schedules);
        sm.OnGameStart();
        if (Gang != null)
        {
            Gang.CountTemp();
        }
        // A new hero always starts on the first attack level; SwitchSuperMan puts the old level
        // back afterwards.
        sm.attackState = SuperMan.AttackState.attack1;

        if (old != null)
        {
            // Pets move to the new hero at its pet points, and the old hero's list is cleared, so
            // they are not hidden along with it.
            for (int i = 0; i < old.Pet.Count; i++)
            {
                Pet pet = old.Pet[i];
                sm.AddPet(pet, Vector3.zero);
                pet.transform.parent = sm.transform;
                pet.transform.localPosition = i == 0 ? sm.PetPoint1 : sm.PetPoint2;
            }
            old.Pet.Clear();
            mPlayerActors.Remove(old);
            old.gameObject.SetActive(false);
            // A replacement skips the entrance and goes straight to fighting; only the first hero
            // plays SPAWN.
            sm.SwitchBehaviorFSM(BasicSuperManBehaviors.MOVE_ATTACK);
        }
        else
        {
            sm.SwitchBehaviorFSM(BasicSuperManBehaviors.SPAWN);
        }
    }

    /// <summary>The relayed hero comes back with full HP and a moment of invincibility.</summary>
    public void SuperManRevive()
    {
        if (mSuperMan == null)
        {
            return;
        }
        mSuperMan.SetHP(mSuperMan.MaxHP);
        mSuperMan.Invincible = true;
        mSuperMan.SetBehavior2Switch(BasicSuperManBehaviors.MOVE_ATTACK);
        // Clearing the death record lets CheckHero count a later death again. mFailTimer restarts,
        // so the fail countdown begins anew.
        mDeadCounted.Remove(mSuperMan);
        mFailTimer = 0f;
        Result.RoundResurrect++;
    }

    /// <summary>Two wingmen of this pet replace the hero's current pets; the first casts the pet skill.</summary>
    public void CreatePet(int petId)
    {
        SuperMan sm = mSuperMan;
        if (sm == null || petId <= 0)
        {
            return;
        }
        // The old pets are hidden, not destroyed, and dropped from the hero.
        for (int i = 0; i < sm.Pet.Count; i++)
        {
            sm.Pet[i].gameObject.SetActive(false);
        }
        sm.Pet.Clear();

        PetModel model = GameData.Singleton.GangContainer.GetPetById(petId);
        string name = ResourceNameUtil.BuildResourceName(petId, ResourceCatelog.PET, ResourceDetail.PREFAB);
        // The same prefab is loaded twice. A failed load returns at once and can leave only the
        // first pet in place.
        for (int i = 0; i < 2; i++)
        {
            GameObject go = AssetsManager.Singleton.LoadGameObjectByResType(name,
                AssetsManager.RestType2PathName(AssetsManager.ResType.Pet), AssetsManager.ResType.Pet, true, false);
            Pet pet = go != null ? go.GetComponent<Pet>() : null;
            if (pet == null)
            {
                KXDebug.LogError("创建宠物: " + name + "失败！");
                return;
            }
            go.SetActive(true);
            List<AttackStateSchedule> schedules = new List<AttackStateSchedule>();
            // Three schedules share the base emitter, and the fourth, for the top level, uses the
            // _PUP emitter. All of them use the pet model's attack.
            for (int j = 0; j < 4; j++)
            {
                AttackStateSchedule s = new AttackStateSchedule();
                s.Emitter = LoadEmitter("Pet/Emitter_Pet_" + petId + (j == 3 ? "_PUP" : string.Empty), pet);
                s.Force = model != null ? model.FinalAtk : 0f;
                schedules.Add(s);
            }
            pet.Id = petId;
            pet.SetAttackStateSchedule(schedules);
            if (i == 1)
            {
                // The second pet mirrors the first, as in the lobby preview.
                pet.Polar.angle = -pet.Polar.angle;
                MirrorPet(pet);
            }
            // Placed around the hero's origin by the pet's polar data. The negated angle puts the
            // second pet on the opposite side.
            Vector3 point = Polar.PolarProjection(Vector3.zero, pet.Polar);
            if (i == 0)
            {
                sm.PetPoint1 = point;
            }
            else
            {
                sm.PetPoint2 = point;
            }
            sm.AddPet(pet, point);
            pet.transform.parent = sm.transform;
            pet.transform.localPosition = point;
            // Casts between the two enums by numeric value, so the pet starts on the hero's
            // current level.
            pet.attackState = (Pet.AttackState)(int)sm.attackState;
            pet.OnGameStart();
            pet.StartRotate();
            if (i == 0 && model != null)
            {
                // Only the first pet casts, so the skill is not applied twice.
                CastPetSkill(pet, model);
            }
        }
    }

    private static void CastPetSkill(Pet pet, PetModel model)
    {
        // Pets not listed here have no skill, and nothing is cast for them.
        Ability skill = null;
        switch (model.Id)
        {
            case PetModel.MEIRENYU: skill = new PetSkill_72001(pet); break;
            case PetModel.ZHIMAHU: skill = new PetSkill_72002(pet); break;
            case PetModel.LELE: skill = new PetSkill_72003(pet); break;
            case PetModel.HUANGJINFEINIAO: skill = new PetSkill_73001(pet); break;
            case PetModel.LVQIUQIU: skill = new PetSkill_73003(pet); break;
        }
        if (skill != null)
        {
            // The skill is capped at the pet model's level before it is cast.
            skill.SetMaxLevel(model.Level);
            skill.Cast();
        }
    }

    private static void MirrorPet(Pet pet)
    {
        // Each bullet emitter and its sub-emitters are mirrored.
        for (int i = 0; i < pet.NumBulletEmitters; i++)
        {
            Emitter e = pet.GetBulletEmitterByIndex(i);
            List<Emitter> all = new List<Emitter>(e.SubEmiters);
            all.Add(e);
            for (int j = 0; j < all.Count; j++)
            {
                BulletEmitter be = all[j] as BulletEmitter;
                if (be == null)
                {
                    continue;
                }
                Quaternion q = be.transform.localRotation;
                be.transform.localRotation = Quaternion.Euler(new Vector3(q.x, -q.eulerAngles.y, q.z));
                // Spread and spin are negated so the pattern turns the other way.
                be.DistributionAngle = -be.DistributionAngle;
                be.RotatingSpeed = -be.RotatingSpeed;
            }
        }
    }

    private static Emitter LoadEmitter(string name, Aircraft owner)
    {
        GameObject go = AssetsManager.Singleton.LoadGameObjectByResType(name,
            AssetsManager.RestType2PathName(AssetsManager.ResType.Projectile), AssetsManager.ResType.Projectile, true, false);
        Emitter e = go != null ? go.GetComponent<Emitter>() : null;
        if (e == null)
        {
            KXDebug.LogError("找不到发射器: " + name);
            return null;
        }
        // Parented to the owner at its origin, registered with it, then left inactive.
        go.transform.parent = owner.transform;
        go.transform.localPosition = Vector3.zero;
        e.SetOwner(owner);
        e.Initialize(true);
        owner.InitialAddEmiter(e);
        // Returned inactive. A missing prefab gives null, and that null still goes into the
        // caller's schedule.
        go.SetActive(false);
        return e;
    }

    private void OnHeroAttackState(SuperMan sm, int index)
    {
        for (int i = 0; i < sm.Pet.Count; i++)
        {
            // Casts the hero's index straight to the pet enum, so both enums must stay in the same
            // order.
            sm.Pet[i].attackState = (Pet.AttackState)index;
        }
    }

    /// <summary>An endless buff fights with another bought gang: it takes over the hero in play.</summary>
    public void SwitchSuperMan(int gangId)
    {
        Gang gang = GameData.Singleton.GangContainer.GetGangById(gangId);
        if (gang == null || mSuperMan == null)
        {
            return;
        }
        // Saved because CreateSuperMan resets the new hero to the first attack level.
        SuperMan.AttackState state = mSuperMan.attackState;
        Gang = gang;
        // CreateSuperMan moves the pets to the new hero and hides the old one. Since a hero
        // exists, the new one skips the entrance.
        CreateSuperMan(gang.ArmorM.Id);
        mSuperMan.attackState = state;
        // The pets were started under the old hero, so they are started again on the new one.
        for (int i = 0; i < mSuperMan.Pet.Count; i++)
        {
            mSuperMan.Pet[i].OnGameStart();
            mSuperMan.Pet[i].StartRotate();
        }
    }

    /// <summary>The tutorial's scripted swap: the new hero arrives without an entrance.</summary>
    public void TutorialSwitchSuperMan(int gangId)
    {
        // Identical to SwitchSuperMan: because a hero already exists, CreateSuperMan takes the
        // path without an entrance.
        SwitchSuperMan(gangId);
    }

    /// <summary>Applies the endless gain chosen before the battle (EiContainer.currentRadGain).</summary>
    public void RealizeRadGain()
    {
        EndlessGlobalGainList rad = GameData.Singleton.EiContainer.currentRadGain;
        // Does nothing without a gain, a hero or the battle UI.
        if (rad == null || mSuperMan == null || mBattle == null)
        {
            return;
        }
        BuffItem buffItem = new BuffItem();
        buffItem.setBuffType(rad.gainList, rad.percent);
        // The energy maximum buff is attached to the hero directly; every other gain goes through
        // the battle's BuyBuff.
        if (buffItem.BuffType == EndlessBuyBuff.BuffType.EnergyMaxBuff)
        {
            EndlessEnergyMaxBuff buff = new EndlessEnergyMaxBuff(mSuperMan);
            buff.Percent = rad.percent;
            buff.AttachTarget(mSuperMan);
            buff.Initializing();
        }
        else if (mBattle.BuyBuff != null)
        {
            mBattle.BuyBuff.RealizeGlobalEndlessBuff(buffItem, rad.percent);
        }
    }

    /// <summary>Endless consumables that act by themselves: death sprint, start invincibility, rad gain.</summary>
    private void StartEndlessItems()
    {
        EndlessItemContainer ei = GameData.Singleton.EiContainer;
        if (ei.DieSprint.Num > 0)
        {
            new ItemSkill_DeathSprint(mSuperMan);
        }
        if (ei.GameStartGod.Num > 0)
        {
            // One start-invincibility item is used up: Num goes down by one.
            ei.GameStartGod = new EndlessItem(ei.GameStartGod.Num - 1, 0);
            // Ten seconds here overrides the three that CreateSuperMan set.
            mSuperMan.SetInvulnerableDurationTime(10f);
            mSuperMan.Invincible = true;
        }
        RealizeRadGain();
    }

    #endregion

    #region HUD

    public void Switch2BombProc(bool on)
    {
        Bombing = on;
    }

    public void ShowLevelInfo()
    {
        if (mBattle != null && mSuperMan != null)
        {
            // Shows the hero's attack level as the enum's value plus one.
            mBattle.ShowLevelInfo((int)mSuperMan.attackState + 1);
        }
    }

    /// <summary>Ready-Go ends the entrance: the hero takes control and the waves start.</summary>
    public void ShowReadyGo()
    {
        if (mBattle != null)
        {
            mBattle.ShowReadyGo();
        }
        mHeroReady = true;
        // The spawn clocks start at Ready-Go, not at OnGameStart, so the entrance takes no time
        // from the first wave.
        mSpawning = true;
    }

    public void SetEndlessBuffInfo(string info)
    {
        if (mBattle != null)
        {
            mBattle.SetBuffInfo(info, false);
        }
    }

    public void SetEndlessGlobalBuffInfo(string info)
    {
        if (mBattle != null)
        {
            mBattle.SetBuffInfo(info, true);
        }
    }

    #endregion

    #region Events, collisions and score

    private void SendEvent(GameEvent e)
    {
        // Events are dropped when there is no current game state.
        if (Game.Singleton != null && Game.Singleton.CurrentState != null)
        {
            Game.Singleton.CurrentState.EventProc.SendEvent(e, this, 0f);
        }
    }

    /// <summary>Game drops every handler at a scene switch, so each battle registers again.</summary>
    private void RegisterEventHandlers()
    {
        Game.Singleton.RegisterEventHandler((int)GameEvent.EventType.ActorCollideWithActor, OnActorCollideWithActor);
        Game.Singleton.RegisterEventHandler((int)GameEvent.EventType.SuperManCollideWithItem, OnSuperManCollideWithItem);
        Game.Singleton.RegisterEventHandler((int)GameEvent.EventType.DoubleClick, OnDoubleClick);
    }

    /// <summary>
    /// True only while the battle is live and not yet decided.
    /// </summary>
    private bool InBattle { get { return mInBattle && !mEnded; } }

    /// <summary>Ramming an enemy hurts the hero as much as that enemy's shot would.</summary>
    private void OnActorCollideWithActor(GameEvent e)
    {
        ActorCollideWithActor c = (ActorCollideWithActor)e;
        // Whichever side of the collision is not the hero. A collision without the hero is
        // filtered out below.
        Aircraft other = (c.mActor == mSuperMan ? c.mOther : c.mActor) as Aircraft;
        if (InBattle && mSuperMan != null && (c.mActor == mSuperMan || c.mOther == mSuperMan)
            && other != null && other.FactionId != 0 && !other.IsDead)
        {
            // Only the hero is hurt here; the rammed enemy takes no damage in this method.
            HitHero(other.Force);
        }
    }

    private void HitHero(float enemyForce)
    {
        // The damage is shaped by the gang's armour against the mode's recommended combat power,
        // not taken raw.
        mSuperMan.OnHit(Gang.ArmorDamaged(enemyForce, GameMode.GetRecommendCombatPower()));
    }

    private void OnSuperManCollideWithItem(GameEvent e)
    {
        SuperManCollideWithItem c = (SuperManCollideWithItem)e;
        SuperMan sm = c.mSuperMan;
        Item item = c.mItem;
        // Drops still fall to the hero while a won battle waits to leave.
        if (!mInBattle || sm == null || item == null || !item.gameObject.activeSelf || sm.IsDead)
        {
            return;
        }
        BattleResultModel brm = Result;
        switch (item.GetItemType())
        {
            case Item.ItemType.Gold:
                // Coins are added to the running total; FillResult adds the coin score on top
                // later.
                brm.RoundTotalCoin += ((Gold)item).goldValue;
                break;
            case Item.ItemType.Gem:
                brm.AddRoundGemScore(((Gem)item).gemValue);
                break;
            case Item.ItemType.HPRecover:
                // Example: MaxHP 200 and percent 25 give +50 HP.
                sm.SetHP(sm.HP + sm.MaxHP * ((HPRecover)item).percent * 0.01f);
                break;
            case Item.ItemType.Power:
                // A max Power item, or any Power item from attack3 upward, jumps to attack4 and
                // counts a berserk. Below that it climbs one level, for example attack2 to
                // attack3.
                if (((Power)item).Max || sm.attackState >= SuperMan.AttackState.attack3)
                {
                    sm.attackState = SuperMan.AttackState.attack4;
                    brm.RoundBerserkCount++;
                }
                else
                {
                    sm.attackState = sm.attackState + 1;
                }
                break;
            case Item.ItemType.Bomb:
                sm.BombNum += 1;
                // The player's stored total rises with the hero's count and falls again when a
                // bomb is cast.
                PlayerInfo.Singleton.TotalBomb++;
                break;
            case Item.ItemType.Safeguard:
                sm.ShieldNum += 1;
                PlayerInfo.Singleton.TotalShield++;
                break;
            case Item.ItemType.Box:
                brm.BoxCount++;
                break;
            case Item.ItemType.Gift:
                if (mBattle != null)
                {
                    mBattle.ShowGift(GameData.Singleton.PopContainer.GetPCById(((FreeGift)item).Pid));
                }
                break;
        }
        // Audio and effect are created before the item is destroyed.
        item.CreateAudio(sm);
        item.CreateDieEffect(sm);
        mItems.Remove(item);
        item.Destroy();
    }

    /// <summary>A double tap casts the hero's bomb.</summary>
    private void OnDoubleClick(GameEvent e)
    {
        // The counters only change when CastBomb reports that the bomb went off.
        if (InBattle && mSuperMan != null && !mSuperMan.IsDead && mSuperMan.BombNum > 0 && mSuperMan.CastBomb())
        {
            PlayerInfo.Singleton.TotalBomb--;
            Result.RoundBombConsumed++;
        }
    }

    /// <summary>Kills are counted once per death: score, exp, combo, drops and the death effect.</summary>
    private void CheckDeaths()
    {
        // Works on a copy, because ItemsDropped and Destroy may change the list.
        List<Aircraft> copy = new List<Aircraft>(mAircrafts);
        for (int i = 0; i < copy.Count; i++)
        {
            Aircraft ac = copy[i];
            // A dead enemy that is invincible is passed over this frame and counted once it is no
            // longer invincible.
            if (ac == null || !ac.IsDead || ac.FactionId == 0 || ac.Invincible || mDeadCounted.Contains(ac))
            {
                continue;
            }
            mDeadCounted.Add(ac);
            BattleResultModel brm = Result;
            AircraftInfo info = ac.AircraftInfo_;
            if (ac is Boss)
            {
                brm.AddRoundBossScore(info != null ? info.mScore : 0);
                brm.RoundBossDeath++;
            }
            else
            {
                brm.AddRoundAircraftScore(info != null ? info.mScore : 0);
            }
            // A Pilot counts as a rescue on top of an ordinary kill.
            if (ac is Pilot)
            {
                brm.RoundRescue++;
            }
            brm.RoundExp += info != null ? info.Exp : 0;
            brm.RoundKill++;
            mCombo++;
            brm.CurrentCombo = mCombo;
            brm.RoundMaxCombo = Mathf.Max(brm.RoundMaxCombo, mCombo);
            if (mBattle != null && mBattle.ContinuousKill != null)
            {
                mBattle.ContinuousKill.UpdateCount(mCombo);
            }
            // Drops only come from aircraft that have info; a blank AircraftInfo still counts.
            if (info != null)
            {
                ac.ItemsDropped();
            }
            // Bosses get no effect and are not destroyed here; they stay active for their own
            // death sequence.
            if (!(ac is Boss))
            {
                ac.CreateDieEffect();
                if (ac.gameObject.activeSelf)
                {
                    ac.Destroy();
                }
            }
        }
    }

    /// <summary>
    /// The hero's death: a relay buff swaps in another hero; a death sprint holds the death off;
    /// otherwise the battle is lost once the hero has stayed down a moment.
    /// </summary>
    private void CheckHero(float dt)
    {
        SuperMan sm = mSuperMan;
        if (sm == null || mEnded)
        {
            return;
        }
        // Projectiles hurt the hero themselves; a drop in HP is how a hit shows here.
        if (sm.HP < mLastHeroHP && sm == mLastHero)
        {
            // Each drop in HP counts one hit and breaks the combo. Example: a combo of 7 goes back
            // to 0, and the UI counter is reset to match.
            Result.RoundHitCount++;
            mCombo = 0;
            if (mBattle != null && mBattle.ContinuousKill != null)
            {
                mBattle.ContinuousKill.UpdateCount(0);
            }
        }
        mLastHero = sm;
        mLastHeroHP = sm.HP;
        if (!sm.IsDead)
        {
            mFailTimer = 0f;
            // Runs once after Ready-Go, if the hero is still idle from its entrance.
            if (mHeroReady && sm.BehaviorFSM != null && sm.BehaviorFSM.CurrentBehavior == BasicSuperManBehaviors.IDLE)
            {
                mHeroReady = false;
                sm.SetBehavior2Switch(BasicSuperManBehaviors.MOVE_ATTACK);
            }
            return;
        }
        if (!mDeadCounted.Contains(sm))
        {
            mDeadCounted.Add(sm);
            Result.RoundDeath++;
            DeathRelayBuff relay = sm.GetBuff<DeathRelayBuff>();
            ItemSkill_DeathRelay relaySkill = sm.GetAbility<ItemSkill_DeathRelay>();
            // A relay needs both the buff and the ability. The buff is removed so the relay is
            // used only once.
            if (relay != null && relaySkill != null)
            {
                sm.RemoveBuff(relay);
                relaySkill.Cast();
            }
        }
        // A death sprint pauses the fail countdown without resetting it.
        if (sm.ContainsBuff<DeathSprintBuff>())
        {
            return;
        }
        mFailTimer += dt;
        // With FailDelay at 2, a downed hero at 60 frames per second ends the battle after about
        // 121 frames.
        if (mFailTimer > FailDelay)
        {
            EndBattle(false);
        }
    }

    private void CheckEnd(float dt)
    {
        if (mEnded)
        {
            // TimeDelta: a pause that the battle's end brings up (the fail packs) holds it already.
            mEndTimer += TimeDelta;
            // A loss only needs mEndTimer above 0, so it leaves on the first unpaused frame; a win
            // waits out WinDelay.
            if (mEndTimer > (mWon ? WinDelay : 0f))
            {
                // The result is filled before mInBattle is cleared, so the pickups during the
                // delay are included.
                FillResult();
                mEnded = false;
                mInBattle = false;
                if (mBattle != null)
                {
                    mBattle.ShowResult();
                }
            }
            return;
        }
        // The round is cleared only when spawning has started, every group has fired, no delayed
        // spawn remains and no enemy is alive.
        if (!mSpawning || mBetweenRounds || mDelaySpawns.Count > 0 || !AllGroupsPushed() || NumEnemiesAlive() > 0)
        {
            return;
        }
        // Sent for every cleared round, including each endless round.
        SendEvent(new AllWavesDieEvent());
        if (GameMode.GetGameType() == GameMode.GameType.Endless)
        {
            mBetweenRounds = true;
            // Endless never ends here; the hero dying is the only way out of it.
            mProcessor.Reset();
        }
        else
        {
            EndBattle(true);
        }
    }

    /// <summary>Endless: award, settlement, buff shop and preloads; then the next round starts.</summary>
    private void UpdateBetweenRounds(float dt)
    {
        mProcessor.OnGameUpdate(dt);
        if (mProcessor.AllFinished)
        {
            mBetweenRounds = false;
            CurrentRound++;
            // Counts completed rounds. Example: when round 1 clears, CurrentRound becomes 2 and
            // EndlessRoundNum becomes 1.
            Result.EndlessRoundNum = CurrentRound - 1;
            // mSpawning stays on and the world is not cleared, so the rebuilt round starts
            // spawning on the next frame.
            StartStage();
        }
    }

    /// <summary>The battle is decided; it leaves after a delay (see CheckEnd).</summary>
    private void EndBattle(bool success)
    {
        mEnded = true;
        mWon = success;
        // The delay is measured from the moment the battle is decided.
        mEndTimer = 0f;
        Result.BattleStatus = success ? BattleResultModel.Status.Success : BattleResultModel.Status.Fail;
        // A lost battle offers the fail packs (PopConfigContainer.GameFailConfig: the free coins by
        // difficulty, then the full-price pack); the battle waits while they show.
        if (!success && mBattle != null)
        {
            mBattle.ShowGift(GameData.Singleton.PopContainer.GameFailConfig);
        }
        // Winning the tutorial stage finishes its tutorial event: the story mode then opens the stage map.
        if (success && Battle.LevelName == TutorialLevel)
        {
            KXTutorial.Singleton.IsEventFinished(TutorialEvent, true);
        }
    }

    /// <summary>The totals the lobby's result panel reads, with what was picked up until leaving.</summary>
    private void FillResult()
    {
        bool success = mWon;
        BattleResultModel brm = Result;
        brm.RoundTime = mBattleTime;
        // Truncated to a whole number. Example: 120.6 + 300 + 45.5 = 466.1, which gives 466.
        brm.RoundTotalScore = (int)(brm.RoundAircraftScore + brm.RoundBossScore + brm.RoundGemScore);
        brm.RoundScore = brm.RoundTotalScore;
        // The coin score is added on top of the coins picked up.
        brm.RoundTotalCoin += brm.RoundCoinScore;
        brm.RoundCoin = brm.RoundTotalCoin;
        brm.MultipleExp = mSuperMan != null ? mSuperMan.MultipleExp : 1f;
        brm.StageTotalEnemy = mTotalEnemies;
        // Example: 40 kills of 50 enemies gives 0.8. A round with no enemies counts as 100%.
        brm.RoundKillPercent = mTotalEnemies > 0 ? (float)brm.RoundKill / mTotalEnemies : 1f;
        if (GameMode.GetGameType() == GameMode.GameType.Endless)
        {
            // Endless reports the round in progress when the battle ended.
            brm.EndlessRoundNum = CurrentRound;
        }
        // One star for the win, one for never dying and one for killing at least 80% of the enemies.
        brm.RoundStars = success ? 1 + (brm.RoundDeath == 0 ? 1 : 0) + (brm.RoundKillPercent >= 0.8f ? 1 : 0) : 0;
    }

    #endregion
}
