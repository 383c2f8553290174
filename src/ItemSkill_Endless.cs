/*
 * Supports endless mode with three parts: buffs that scale enemy or player stats or set settlement
 * bonus rates from a Percent value; a singleton EndlessManager that loads difficulty, enemy-tier,
 * round-wave and gem-layout tables and answers spawn queries; and EndlessProcessor, a timed stage
 * machine that runs between rounds. OnGameInitialized clears every table and rereads it, so it
 * must run before any Get* query or Shuffle. LoadBonusGemSetup stacks a set of gem layouts and
 * installs LoadWaveBonusGem as the per-frame action, and Update keeps calling that action until
 * every layout has spawned. EndlessProcessor's Award stage calls LoadBonusGemSetup and uses the
 * time it returns to decide how long to wait before settlement.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Enemy defence debuff carried by a DefHalo that is created on the owner. Each enemy it attaches
/// to has its DefIncrease divided by 1 + Percent/100.
/// </summary>
public class EndlessEnemyDefenseDeBuff : EndlessBuff
{
    /// <summary>
    /// Creates the halo on the given actor and registers this buff as the halo's effect, so the
    /// halo is what spreads it to targets.
    /// </summary>
    public EndlessEnemyDefenseDeBuff(Actor a) : base(a)
    {
        DefHalo halo = new DefHalo(a);
        halo.AddBuffEffect(this);
    }

    public override void AttachTarget(Actor target)
    {
        // Targets that already carry this buff are skipped, so the division is applied at most
        // once per target. Actors in the owner's own faction are skipped too. Example: Percent 25
        // gives mIncrease 1.25, so a DefIncrease of 1 becomes 0.8.
        if (target.ContainsBuff(this) || target.FactionId == this.Owner.FactionId)
            return;
        Aircraft aircaraft = target as Aircraft;
        mIncrease = 1 + Percent * 0.01f;
        aircaraft.DefIncrease /= mIncrease;

        base.AttachTarget(target);
    }

    public override bool Remove()
    {
        // Treats the owner as a SuperMan, looks up its DefHalo ability and removes it, then does
        // the base removal.
        SuperMan superMan = this.Owner as SuperMan;
        DefHalo halo = superMan.GetAbility<DefHalo>();
        superMan.RemoveAbility(halo);

        return base.Remove();
    }
}

/// <summary>
/// Enemy HP debuff carried by an HpHalo; it works the same way as the defence debuff, but on
/// HpIncrease.
/// </summary>
public class EndlessEnemyHPDeBuff : EndlessBuff
{
    public EndlessEnemyHPDeBuff(Actor a) : base(a)
    {
        HpHalo halo = new HpHalo(a);
        halo.AddBuffEffect(this);
    }

    public override void AttachTarget(Actor target)
    {
        // Same guard as the defence debuff. Example: Percent 50 gives mIncrease 1.5, so an
        // HpIncrease of 3 becomes 2.
        if (target.ContainsBuff(this) || target.FactionId == this.Owner.FactionId)
            return;
        Aircraft aircaraft = target as Aircraft;
        mIncrease = 1 + Percent * 0.01f;
        aircaraft.HpIncrease /= mIncrease;

        base.AttachTarget(target);
    }

    public override bool Remove()
    {
        SuperMan superMan = this.Owner as SuperMan;
        HpHalo halo = superMan.GetAbility<HpHalo>();
        superMan.RemoveAbility(halo);

        return base.Remove();
    }
}

/// <summary>
/// Regeneration buff that works on the scene's SuperMan whatever the target is. It adds Percent/100
/// to RegenHP on attach and takes it away on Remove.
/// </summary>
public class EndlessRevertHpDeBuff : EndlessBuff
{
    public EndlessRevertHpDeBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        SuperMan superMan = GameScene.Singleton.mSuperMan;
        // Example: Percent 5 adds 0.05 to RegenHP. Remove recomputes the amount from Percent, so
        // Percent has to stay the same between attach and remove for the two steps to cancel.
        mIncrease = Percent * 0.01f;
        superMan.RegenHP += mIncrease;
        base.AttachTarget(target);
    }

    public override bool Remove()
    {
        SuperMan superMan = GameScene.Singleton.mSuperMan;
        mIncrease = Percent * 0.01f;
        superMan.RegenHP -= mIncrease;
        return base.Remove();
    }
}

/// <summary>
/// Player HP buff that multiplies the target SuperMan's HpIncrease by 1 + Percent/100.
/// </summary>
public class EndlessGlobalHPBuff : EndlessGlobalBuff
{
    public EndlessGlobalHPBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        // Unlike the enemy debuffs, the base attach runs first here; the target is then taken as a
        // SuperMan.
        base.AttachTarget(target);
        SuperMan superMan = target as SuperMan;
        // Example: Percent 20 multiplies HpIncrease by 1.2. Remove divides by the stored
        // mIncrease, so the factor is undone exactly even if Percent changes afterwards.
        mIncrease = 1 + Percent * 0.01f;
        superMan.HpIncrease *= mIncrease;
    }

    public override bool Remove()
    {
        SuperMan superMan = Target as SuperMan;
        superMan.HpIncrease /= mIncrease;
        return base.Remove();
    }
}

/// <summary>
/// Sets the settlement score bonus rate on brm.
/// </summary>
public class EndlessGlobalSettleScoreBuff : EndlessGlobalBuff
{
    public EndlessGlobalSettleScoreBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        // Assigns Percent/100, so 15 gives 0.15. A second attach replaces the rate instead of
        // stacking on it.
        brm.SettleScoreIncrease = Percent / 100f;
    }
}

/// <summary>
/// Sets the settlement coin bonus rate on brm to Percent/100, replacing any earlier value.
/// </summary>
public class EndlessGlobalGoldBuff : EndlessGlobalBuff
{
    public EndlessGlobalGoldBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        brm.SettleCoinIncrease = Percent / 100f;
    }
}

/// <summary>
/// Sets the settlement experience bonus rate on brm to Percent/100, replacing any earlier value.
/// </summary>
public class EndlessGlobalSettleExpBuff : EndlessGlobalBuff
{
    public EndlessGlobalSettleExpBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        brm.SettleExpIncrease = Percent / 100f;
    }
}

/// <summary>
/// Sets the boss-kill score bonus rate on brm to Percent/100; for example, 30 gives 0.3.
/// </summary>
public class EndlessGlobalKillBossScoreBuff : EndlessGlobalBuff
{
    public EndlessGlobalKillBossScoreBuff(Actor a) : base(a)
    {
    }

    public override void AttachTarget(Actor target)
    {
        base.AttachTarget(target);
        brm.KillBossScoreIncrease = Percent * 0.01f;
    }
}

/// <summary>
/// On attach, sets the SuperMan's mAttackStateIncrease to 1 and forces attackState to attack1.
/// Remove sets the increase back to 0 but leaves attackState as it is.
/// </summary>
public class EndlessGlobalEnergyOnePointBuff:EndlessGlobalBuff{
    public EndlessGlobalEnergyOnePointBuff(Actor a):base(a){
    }
    public override void AttachTarget(Actor target){
        base.AttachTarget(target);
        SuperMan superMan=Target as SuperMan;
        superMan.mAttackStateIncrease=1;
        superMan.attackState=SuperMan.AttackState.attack1;
    }

    public override bool Remove(){
        SuperMan superMan=Target as SuperMan;
        superMan.mAttackStateIncrease=0;
        return base.Remove();
    }


}




/// <summary>
/// Singleton that owns the endless-mode tables and the bonus-gem spawning sequence. Round, wave and
/// crew numbers passed into its queries are 1-based.
/// </summary>
public class EndlessManager
{

    public const string JsonFileName = "json";
    public const string EnemySetupFileName = "es";
    public const string BonusSetupFileName = "bm";
    /// <summary>
    /// Number of enemy setup files that are read. ReadEnemySetup indexes a table of 20 names, so
    /// this value can be at most 20, and GetEnemySetup clamps to index 16, the last of 17.
    /// </summary>
    public const int EnemySetupFileQuantity = 17;
    /// <summary>
    /// Number of bonus layout files that are read; LoadBonusGemSetup draws only from the first half
    /// of them.
    /// </summary>
    public const int BonusSetupFileQuantity = 10;
    /// <summary>
    /// Per-frame callback run by Update. LoadBonusGemSetup sets it, and LoadWaveBonusGem clears it
    /// once all layouts have spawned.
    /// </summary>
    System.Action<float> mCurAction = null;

    static readonly EndlessManager msSingleton = new EndlessManager();

    public static EndlessManager Singleton
    {
        get
        {
            return msSingleton;
        }
    }

    /// <summary>
    /// Rows of the RoundDiff table, keyed by round number.
    /// </summary>
    private Dictionary<int, EndlessCF> mEndlessCF = new Dictionary<int, EndlessCF>();
    /// <summary>
    /// One entry per Aircraft.Tiers value, indexed by the enum's integer value.
    /// </summary>
    private List<EnemyTierSchedule> mEnemyTierSchedules = new List<EnemyTierSchedule>();
    private List<LibPathSchedule> mLibPaths = new List<LibPathSchedule>();
    private Dictionary<string, FormationSchedule> mFormations = new Dictionary<string, FormationSchedule>();
    private List<BonusGemSchedule> mEnemySetups = new List<BonusGemSchedule>();
    private List<BonusGemSchedule> mBonusGemSetups = new List<BonusGemSchedule>();
    /// <summary>
    /// Per-slot copies for the current gem wave, each holding a cumulative height;
    /// LoadBonusGemSetup rebuilds this list.
    /// </summary>
    private List<BonusGemSchedule> mCurWaveBonusGemSetups = new List<BonusGemSchedule>();
    private List<RoundSchedule> mRoundSchedules = new List<RoundSchedule>();
    /// <summary>
    /// Rounds in the order read from the file. Shuffle reorders them and can drop the entry at
    /// index 0.
    /// </summary>
    private List<NewRoundSchedule> mNewRoundSchedules = new List<NewRoundSchedule>();

    /// <summary>
    /// Seconds between one gem layout spawn and the next.
    /// </summary>
    private float mWaveTime = 0.1f;
    /// <summary>
    /// Number of gem layouts stacked in one wave.
    /// </summary>
    private float mMaxBonusGemCount = 6;
    /// <summary>
    /// Index of the next layout LoadWaveBonusGem will spawn; it goes back to 0 when the sequence
    /// ends.
    /// </summary>
    private int mWaveIndex = 0;
    private float mTime = 0;
    private Vector3 mSpawnPosition;
    /// <summary>
    /// Number of rounds Shuffle has dropped from the front of mNewRoundSchedules. Round numbers are
    /// shifted back by this amount before they index the list.
    /// </summary>
    private int mShuffleIndex = 0;

    /// <summary>
    /// For a round with no row, returns the entry keyed by the table's count, which is the last row
    /// when the keys run 1..N. Example: with rows 1..40, round 55 gets row 40.
    /// </summary>
    public EndlessCF GetRoundDiff(int curRound)
    {
        EndlessCF results = null;
        bool exists = mEndlessCF.TryGetValue(curRound, out results);
        if (!exists)
        {
            return mEndlessCF[mEndlessCF.Count];
        }
        return results;
    }

    /// <summary>
    /// Picks a random enemy of the given tier and replaces the last decimal digit of its Id with a
    /// variant chosen from the round. Rounds up to 20 get 1 or 2 (Random.Range excludes its int
    /// maximum), 21 to 25 get 2, 26 to 30 get 2 or 3, and later rounds get 3.
    /// </summary>
    public EnemyIdSchedule GetEnemyID(Aircraft.Tiers tier, int curRound)
    {
        int index = 0;
        if (curRound <= -5)
        {
            index = 0;
        }
        else if (curRound <= -10)
        {
            index = UnityEngine.Random.Range(0, 2);
        }
        else if (curRound <= -15)
        {
            index = 1;
        }
        else if (curRound <= 20)
        {
            index = UnityEngine.Random.Range(1, 3);
        }
        else if (curRound <= 25)
        {
            index = 2;
        }
        else if (curRound <= 30)
        {
            index = UnityEngine.Random.Range(2, 4);
        }
        else
        {
            index = 3;
        }
        // Example: Id 10231 at round 27 becomes 10232 or 10233. The new Id is written back onto
        // the stored schedule object, so that entry keeps the new digit for later calls.
        int tIndex = ((int)tier);
        List<EnemyIdSchedule> enemyIds = mEnemyTierSchedules[tIndex].EnemyIdSchedules;
        EnemyIdSchedule result = enemyIds[UnityEngine.Random.Range(0, enemyIds.Count)];
        string idStr = result.Id.ToString();
        idStr = idStr.Substring(0, idStr.Length - 1) + index;
        result.Id = int.Parse(idStr);
        return result;
    }

    /// <summary>
    /// Undoes the 1-based numbering and the shuffle offset, then returns the requested crew from
    /// the current order of mNewRoundSchedules.
    /// </summary>
    public NewCrewSchedule GetRoundSchedule(int curRound, int curWave, int curCrew)
    {
        curRound--;
        curWave--;
        curCrew--;
        // Rounds are counted past the shuffle offset, as Shuffle counts them, and past the end of
        // the table they wrap around. For example, with 10 rounds and no offset, round 23 (index
        // 22) maps to index 2.
        curRound -= mShuffleIndex;
        if (curRound >= mNewRoundSchedules.Count)
        {
            int count = curRound / mNewRoundSchedules.Count;
            curRound -= mNewRoundSchedules.Count * count;
        }
        NewRoundSchedule round = mNewRoundSchedules[curRound];

        // Wave and crew indexes are not wrapped, so they must fall within the round as it was read
        // from the file.
        NewWaveSchedule wave = round.Waves[curWave];


        //具体每小兵数量
        return wave.Crews[curCrew];
    }

    /// <summary>
    /// Reads from mRoundSchedules, where rounds past the end clamp to the last round. A wave past
    /// the end logs an error, and every path that finds no tier returns tier C.
    /// </summary>
    public Aircraft.Tiers GetWaveTier(int curRound, int curWave)
    {
        curRound--;
        curWave--;
        if (curRound >= mRoundSchedules.Count)
        {
            curRound = mRoundSchedules.Count - 1;
        }
        RoundSchedule round = mRoundSchedules[curRound];
        if (round != null)
        {
            if (curWave < round.Waves.Count)
            {
                WaveSchedule wave = round.Waves[curWave];
                if (wave != null)
                {
                    List<Aircraft.Tiers> tiers = wave.Tiers;
                    if (tiers != null)
                    {
                        // Chooses uniformly at random among the tiers listed for the wave.
                        return tiers[UnityEngine.Random.Range(0, tiers.Count)];
                    }
                }
            }
            else
            {
                KXDebug.LogError("curWave: " + curWave + ",没有配置Tier!");
            }
        }
        return Aircraft.Tiers.C;
    }

    /// <summary>
    /// Returns a random path from the tier's list, indexed by the tier's integer value.
    /// </summary>
    public PathSchedule GetPathName(Aircraft.Tiers tier)
    {
        int tIndex = ((int)tier);
        LibPathSchedule libPath = mLibPaths[tIndex];
        List<PathSchedule> paths = libPath.Paths;
        return paths[UnityEngine.Random.Range(0, paths.Count)];
    }

    public FormationSchedule GetFormation(string pathName)
    {
        // The dictionary indexer throws KeyNotFoundException for a path name that has no formation
        // row.
        return mFormations[pathName];
    }

    /// <summary>
    /// Sets Formation on the PathSchedule taken from the shared list, so later picks of the same
    /// entry already carry it.
    /// </summary>
    public PathSchedule GetWaveEnemySetup(Aircraft.Tiers tier)
    {
        PathSchedule pathSchedule = GetPathName(tier);
        pathSchedule.Formation = GetFormation(pathSchedule.PathName);
        return pathSchedule;
    }

    /// <summary>
    /// Takes a 1-based number, and numbers above 17 all map to index 16. A number of 0 or less
    /// gives a negative index, which throws.
    /// </summary>
    public BonusGemSchedule GetEnemySetup(int index)
    {
        index--;
        if (index >= EnemySetupFileQuantity)
        {
            index = 16;
        }
        return mEnemySetups[index];
    }

    /// <summary>
    /// Clears every table and the shuffle offset before rereading, so calling it again for a new
    /// game does not append duplicate rows.
    /// </summary>
    public void OnGameInitialized()
    {
        mEndlessCF.Clear();
        mEnemyTierSchedules.Clear();
        mLibPaths.Clear();
        mFormations.Clear();
        mEnemySetups.Clear();
        mBonusGemSetups.Clear();
        mCurWaveBonusGemSetups.Clear();
        mRoundSchedules.Clear();
        mNewRoundSchedules.Clear();
        mShuffleIndex = 0;

        ReadEndlessCF();
        ReadEnemyId();
        ReadEnemySetup();
        ReadBonusGemSetup();
        ReadNewRoundWave();
    }

    /// <summary>
    /// Runs the current per-frame action, if there is one; gem waves only spawn while the owner
    /// calls this every frame.
    /// </summary>
    public void Update(float dt)
    {
        if (mCurAction != null)
        {
            mCurAction(dt);
        }
    }

    /// <summary>
    /// Reads RoundDiff as a JSON array with one object per line, skipping the bracket lines and
    /// parsing each row on its own. Fields are strings parsed with int.Parse. A later row with the
    /// same round overwrites the earlier one.
    /// </summary>
    private void ReadEndlessCF()
    {
        string path = Battle.MakeFileName("RoundDiff", JsonFileName);

        string txt = BinaryReadNWrite.ReadAsString(path);
        if (null == txt)
        {
            Game.Singleton.LogError("找不到RoundDiff配置文件", null);
            return;
        }

        // Splitting on Environment.NewLine means the file's line endings must match the
        // platform's, or the whole text arrives as a single line.
        string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(lines[i]);
            int round = int.Parse((string)jd["round"]);
            int diffLevel = int.Parse((string)jd["diffLevel"]);
            int suggestCF = int.Parse((string)jd["suggestCF"]);
            EndlessCF aEndlessCF = new EndlessCF();
            aEndlessCF.DiffLevel = diffLevel;
            aEndlessCF.SuggestCF = suggestCF;
            mEndlessCF[round] = aEndlessCF;

        }
    }

    private void ReadEnemyId()
    {
        string path = Battle.MakeFileName("EnemyDiff", JsonFileName);

        string txt = BinaryReadNWrite.ReadAsString(path);
        if (null == txt)
        {
            Game.Singleton.LogError("找不到EnemyDiff配置文件", null);
            return;
        }
        // Creates an empty list for every Tiers value first, so rows can be added by tier index in
        // any order.
        int tierQty = Enum.GetNames(typeof(Aircraft.Tiers)).Length;
        for (int i = 0; i < tierQty; i++)
        {
            var aEnemyDiff = new EnemyTierSchedule();
            aEnemyDiff.EnemyIdSchedules = new List<EnemyIdSchedule>();
            mEnemyTierSchedules.Add(aEnemyDiff);
        }

        string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(lines[i]);
            string cat = (string)jd["Cat"];
            int id = int.Parse((string)jd["ID"]);
            int diffParam = int.Parse((string)jd["DiffParam"]);
            EnemyIdSchedule aEnemyId = new EnemyIdSchedule();
            aEnemyId.Id = id;
            aEnemyId.DiffParam = diffParam;
            // A Cat string that stringToTier does not recognise falls back to tier D.
            int realTier = (int)stringToTier(cat);
            mEnemyTierSchedules[realTier].EnemyIdSchedules.Add(aEnemyId);
        }
    }

    /// <summary>
    /// Groups consecutive rows into rounds and waves: a change of Round opens a new round, a change
    /// of Wave opens a new wave, and each row becomes one crew. A round number that reappears later
    /// in the file opens a second round with the same index.
    /// </summary>
    private void ReadNewRoundWave()
    {
        string path = Battle.MakeFileName("RoundWave", JsonFileName);

        string txt = BinaryReadNWrite.ReadAsString(path);
        if (null == txt)
        {
            Game.Singleton.LogError("找不到RoundWave配置文件", null);
            return;
        }
        string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        NewRoundSchedule aNewRound = null;
        NewWaveSchedule aNewWave = null;
        int lastWave = 0;
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(lines[i]);
            int round = int.Parse((string)jd["Round"]);
            int wave = int.Parse((string)jd["Wave"]);
            Aircraft.Tiers tier = stringToTier((string)jd["Tiers"]);
            int formation = int.Parse((string)jd["Formation"]);
            string spawnPoints = (string)jd["SpawnPoints"];
            string path0 = (string)jd["Path"];
            // Parses with the invariant culture so decimal points read the same whatever the
            // device's locale.
            float speed = float.Parse((string)jd["Speed"], System.Globalization.CultureInfo.InvariantCulture);
            float offsetZ = float.Parse((string)jd["OffsetZ"], System.Globalization.CultureInfo.InvariantCulture);

            NewCrewSchedule aNewCrew = new NewCrewSchedule();
            aNewCrew.Tier = tier;
            aNewCrew.Formation = formation;
            aNewCrew.SpawnPoint = stringToSpawnPoint(spawnPoints);
            aNewCrew.PathName = path0;
            aNewCrew.Speed = speed;
            aNewCrew.OffsetZ = offsetZ;

            if (aNewRound == null || aNewRound.RoundIndex != round)
            {
                aNewRound = new NewRoundSchedule();
                aNewRound.Waves = new List<NewWaveSchedule>();
                aNewRound.RoundIndex = round;
                mNewRoundSchedules.Add(aNewRound);
                // A new round always starts a new wave, whatever its first wave number.
                lastWave = 0;
            }
            // Example: rows with waves 1, 1, 1, 2 produce wave 1 with CrewQty 3 and three crews,
            // followed by wave 2.
            if (lastWave == wave)
            {
                aNewWave.CrewQty++;
            }
            else
            {
                // CrewQty is copied onto the crews of the finished wave when the next wave
                // starts; the final wave in the file gets it after the last row.
                if (aNewWave != null && aNewWave.Crews != null)
                {
                    for (int j = 0; j < aNewWave.Crews.Count; ++j)
                    {
                        aNewWave.Crews[j].CrewQty = aNewWave.CrewQty;
                    }
                }
                aNewWave = new NewWaveSchedule();
                aNewWave.Crews = new List<NewCrewSchedule>();
                aNewWave.CrewQty = 1;
                aNewRound.Waves.Add(aNewWave);
                lastWave = wave;
            }
            aNewWave.Crews.Add(aNewCrew);
        }
        if (aNewWave != null)
        {
            for (int j = 0; j < aNewWave.Crews.Count; ++j)
            {
                aNewWave.Crews[j].CrewQty = aNewWave.CrewQty;
            }
        }
    }

    /// <summary>
    /// Builds per-tier path lists, turning each row into one PathSchedule for every pair of tier
    /// and spawn point. Example: Tiers "C|B" with SpawnPoints "TopLeft|TopRight" adds two paths to
    /// C and two to B.
    /// </summary>
    private void ReadLibPath()
    {
        string path = Battle.MakeFileName("EnemySetup/LibPath", JsonFileName);

        string txt = BinaryReadNWrite.ReadAsString(path);
        if (null == txt)
        {
            Game.Singleton.LogError("找不到LibPath配置文件", null);
            return;
        }

        int tierQty = Enum.GetNames(typeof(Aircraft.Tiers)).Length;
        for (int i = 0; i < tierQty; i++)
        {
            var libPath = new LibPathSchedule();
            libPath.Paths = new List<PathSchedule>();
            mLibPaths.Add(libPath);
        }

        string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(lines[i]);

            string[] tiers = ((string)jd["Tiers"]).Split('|');
            string[] spawnPoints = ((string)jd["SpawnPoints"]).Split('|');
            string path0 = ((string)jd["Path"]);
            float speed = float.Parse((string)jd["Speed"], System.Globalization.CultureInfo.InvariantCulture);
            for (int j = 0; j < tiers.Length; j++)
            {
                string tierStr = tiers[j];
                for (int k = 0; k < spawnPoints.Length; k++)
                {
                    PathSchedule aPath = new PathSchedule();
                    aPath.PathName = path0;
                    aPath.SpawnPoint = stringToSpawnPoint(spawnPoints[k]);
                    aPath.Speed = speed;


                    int tIndex = ((int)stringToTier(tierStr));
                    mLibPaths[tIndex].Paths.Add(aPath);
                }
            }
        }
    }
    /// <summary>
    /// Maps each path name to its formation indexes, split on '|', and its count; a later row for
    /// the same path replaces the earlier one.
    /// </summary>
    private void ReadLibFormation()
    {
        string path = Battle.MakeFileName("LibFormation", JsonFileName);

        // The "EnemySetup/" folder is prefixed to the name built by MakeFileName here, while
        // ReadLibPath puts the folder inside the name it passes in.
        string txt = BinaryReadNWrite.ReadAsString("EnemySetup/" + path);
        if (null == txt)
        {
            Game.Singleton.LogError("找不到LibFormation配置文件", null);
            return;
        }
        string[] lines = txt.Split(new string[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries);
        for (int i = 0; i < lines.Length; ++i)
        {
            if (lines[i].Trim() == "[" || lines[i].Trim() == "]")
            {
                continue;
            }
            LitJson.JsonData jd = LitJson.JsonMapper.ToObject(lines[i]);
            string path0 = (string)jd["Path"];
            string[] indexs = ((string)jd["Formation"]).Split('|');
            int count = int.Parse((string)jd["Count"]);

            FormationSchedule aFormation = new FormationSchedule();
            aFormation.Index = new List<int>();
            for (int j = 0; j < indexs.Length; j++)
            {
                aFormation.Index.Add(int.Parse(indexs[j]));
            }
            aFormation.Count = count;
            mFormations[path0] = aFormation;
        }
    }

    /// <summary>
    /// Loads setups 01 to 17 in order, so list index i holds the file setup_ numbered i+1.
    /// </summary>
    private void ReadEnemySetup()
    {
        string[] enemySetupNames = new string[] { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10", "11", "12", "13", "14", "15", "16", "17", "18", "19", "20" };

        for (int i = 0; i < EnemySetupFileQuantity; ++i)
        {
            string path = Battle.MakeFileName("EnemySetup/setup_" + enemySetupNames[i], EnemySetupFileName);
            BonusGemSchedule schedule = new BonusGemSchedule();
            schedule.mGemCells = BonusMapImport.ReadFromFile(path);
            schedule.mName = "setup_" + enemySetupNames[i];
            mEnemySetups.Add(schedule);
        }
    }

    /// <summary>
    /// Loads bonus layouts 01 to 10 in order; mHeight is left at 0 for LoadBonusGemSetup to fill
    /// in.
    /// </summary>
    private void ReadBonusGemSetup()
    {

        string[] bonusGemSetupNames = new string[] { "01", "02", "03", "04", "05", "06", "07", "08", "09", "10" };

        for (int i = 0; i < BonusSetupFileQuantity; ++i)
        {
            string path = Battle.MakeFileName("BonusSetup/bonus_set_" + bonusGemSetupNames[i], BonusSetupFileName);
            BonusGemSchedule schedule = new BonusGemSchedule();
            schedule.mGemCells = BonusMapImport.ReadFromFile(path);
            mBonusGemSetups.Add(schedule);
        }
    }

    /// <summary>
    /// Queues a preload task for the prefab of every cell in every bonus layout, so
    /// LoadWaveBonusGem can fetch the prefabs from the preload pool.
    /// </summary>
    public void PreloadLoadBonusGemSetup()
    {
        for (int i = 0; i < mBonusGemSetups.Count; i++)
        {
            var cells = mBonusGemSetups[i].mGemCells;
            for (int j = 0; j < cells.Count; j++)
            {
                var aCell = BonusMapImport.WGemCellMatch(cells[j]);
                GameScene.Singleton.PreloadStuff.AddLoadTask(aCell.mPrefab, AssetsManager.ResType.Item);
            }
        }
    }
    /// <summary>
    /// Stacks mMaxBonusGemCount layouts vertically, starts the spawning action, and returns an
    /// estimated travel time in seconds for the whole stack.
    /// </summary>
    public float LoadBonusGemSetup(UnityEngine.Vector3 p)
    {
        mCurWaveBonusGemSetups.Clear();
        // The spawn origin lies on world forward, 30 units past the given point's z, with x and y
        // set to 0.
        mSpawnPosition = (p.z + 30) * Vector3.forward;
        Misc.Permute<BonusGemSchedule>(mBonusGemSetups);
        List<BonusMapImport.WGemCell> setupCells = null;
        for (int i = 0; i < mMaxBonusGemCount; i++)
        {
            // Draws from indexes 0 to 4 only, the first half of the 10 files. The same layout can
            // be drawn more than once.
            int index = UnityEngine.Random.Range(0, BonusSetupFileQuantity/2);
            // Each slot gets a new schedule, so its mHeight can differ while the cell list stays
            // shared with the loaded layout.
            BonusGemSchedule aBonusGemSchedule = new BonusGemSchedule();
            aBonusGemSchedule.mGemCells = mBonusGemSetups[index].mGemCells;
            aBonusGemSchedule.mHeight = mBonusGemSetups[index].mHeight;
            mCurWaveBonusGemSetups.Add(aBonusGemSchedule);
            setupCells = mCurWaveBonusGemSetups[i].mGemCells;
            // A slot's height is the previous slot's height plus a 100-unit gap plus its own last
            // cell's y, which gives a running top. Example: layouts whose last cells sit at y 300
            // and 250 get heights 400 and 750. The layout's cell list must not be empty.
            float setupHeight = i == 0 ? 0 : mCurWaveBonusGemSetups[i - 1].mHeight ;
            setupHeight += 100;

            mCurWaveBonusGemSetups[i].mHeight = setupHeight + setupCells[setupCells.Count - 1].mPos.y;
        }
        mCurAction = LoadWaveBonusGem;
        // Scales the last slot's last cell from layout units (BonusMapImport.ScreenWidth and
        // ScreenHeight) to screen pixels, adds the scaled stack height, and converts the point to
        // world space at the near clip plane.
        float y = mCurWaveBonusGemSetups[mCurWaveBonusGemSetups.Count - 1].mHeight * Screen.height / BonusMapImport.ScreenHeight;
        Vector3 pos = setupCells[setupCells.Count - 1].mPos;
        pos.x = pos.x * Screen.width / BonusMapImport.ScreenWidth;
        pos.y = pos.y * Screen.height / BonusMapImport.ScreenHeight;
        pos.y += y;
        pos.z = Camera.main.nearClipPlane;
        Vector3 screenPos = Camera.main.ScreenToWorldPoint(pos);
        // The returned time is that point's world z, plus the spawn offset and |SceneZero.y|,
        // divided by 20. Example: a total of 400 gives 20 seconds.
        float time = (screenPos + mSpawnPosition).z + Mathf.Abs(Game.SceneZero.y);
        time /= 20f;
        return time;
    }

    /// <summary>
    /// Spawns one layout each time mWaveTime has passed. On the first tick after the last layout
    /// has spawned, it resets its counters and clears mCurAction.
    /// </summary>
    void LoadWaveBonusGem(float dt)
    {
        mTime += dt;
        if (mTime < mWaveTime)
        {
            return;
        }
        if (mWaveIndex >= mMaxBonusGemCount)
        {
            mTime = 0;
            mWaveIndex = 0;

            mCurAction = null;

            return;
        }
        List<BonusMapImport.WGemCell> setupCells = mCurWaveBonusGemSetups[mWaveIndex].mGemCells;
        // Shifts each layout up by the previous slot's cumulative height; the first layout sits at
        // its own coordinates.
        float setupHeight = mWaveIndex == 0 ? 0 : mCurWaveBonusGemSetups[mWaveIndex - 1].mHeight ;
        float y = setupHeight * Screen.height / BonusMapImport.ScreenHeight;
        for (int i = 0; i < setupCells.Count; i++)
        {
            Vector3 pos = setupCells[i].mPos;
            pos.x = pos.x * Screen.width / BonusMapImport.ScreenWidth;
            pos.y = pos.y * Screen.height / BonusMapImport.ScreenHeight;
            pos.y += y;
            pos.z = Camera.main.nearClipPlane;
            Vector3 screenPos = Camera.main.ScreenToWorldPoint(pos);
            // Makes x relative to the camera and sets y to 0, so the gems lie on the ground plane
            // around mSpawnPosition.
            screenPos.x -= Camera.main.transform.position.x;
            screenPos.y = 0;
            
            BonusMapImport.GemCell aCell = BonusMapImport.WGemCellMatch(setupCells[i]);
            // Fetches from the pool that PreloadLoadBonusGemSetup filled; a cell whose fetch
            // returns null is skipped.
            var go = GameScene.Singleton.PreloadStuff.FetchPreloadedItem(aCell.mPrefab, AssetsManager.ResType.Item, true);

            if (go != null)
            {
                go.SetActive(true);
                go.transform.position = screenPos + mSpawnPosition;
                Item item = go.GetComponent<Item>();
                if (item != null)
                {
                    // The scene registers the item before its drop speed, name and Initialize call
                    // are set.
                    GameScene.Singleton.OnItemSpawn(item);
                    item.DropInitialVeloc = 20f;
                    item.name = aCell.mPrefab;
                    item.Initialize();
                }
            }
        }
        mTime = 0;
        mWaveIndex++;
    }

    /// <summary>
    /// Takes a 1-based round. When the 0-based round minus the offset is a positive multiple of the
    /// table size, the round order is permuted; when the round also equals the table size, the
    /// entry at index 0 is dropped first and the offset goes up by one. It then wraps the index the
    /// same way GetRoundSchedule does and permutes the crews in each wave of that round.
    /// </summary>
    public void Shuffle(int curRound)
    {
        curRound--;
        int round = curRound;
        // Example with 10 rounds: round 11 gives 10, and 10 % 10 is 0, so one round is dropped (9
        // remain), the offset becomes 1, and the order is permuted. Index 10-1=9 then wraps to 0,
        // which matches GetRoundSchedule(11).
        if (curRound > 0 && (curRound - mShuffleIndex) % mNewRoundSchedules.Count == 0)
        {
            if (curRound == mNewRoundSchedules.Count)
            {
                mNewRoundSchedules.RemoveAt(0);
                mShuffleIndex++;
            }
            mNewRoundSchedules = Misc.Permute<NewRoundSchedule>(mNewRoundSchedules);
        }
        // Call this once per round, before GetRoundSchedule for that round; otherwise the offset
        // and order the two use differ, and a dropped round could be served.
        if (curRound - mShuffleIndex >= mNewRoundSchedules.Count)
        {
            int count = (curRound - mShuffleIndex) / mNewRoundSchedules.Count;
            round = (curRound - mShuffleIndex) - (mNewRoundSchedules.Count * count);
        }
        curRound = round;
        // Logs the current round order for debugging.
        for (int i = 0; i < mNewRoundSchedules.Count; i++)
        {
            NewRoundSchedule schedule = mNewRoundSchedules[i];
            Debug.Log("--> round: " + schedule.RoundIndex);
        }
        // The round chosen here is the one whose crews are reshuffled; below the table size it is
        // the list entry at that index as it stands.
        NewRoundSchedule roundN = mNewRoundSchedules[curRound];
        for (int i = 0; i < roundN.Waves.Count; i++)
        {
            roundN.Waves[i].Crews = Misc.Permute<NewCrewSchedule>(roundN.Waves[i].Crews);
        }

        for (int i = 0; i < roundN.Waves.Count; ++i)
        {
            var crews = roundN.Waves[i].Crews;
            for (int j = 0; j < crews.Count; ++j)
            {
                Debug.Log("--> round: " + roundN.RoundIndex + ", Wave: " + (i + 1) + ", Tier: " + crews[j].Tier);
            }
        }
    }

    /// <summary>
    /// Unrecognised strings map to tier D.
    /// </summary>
    Aircraft.Tiers stringToTier(string value)
    {
        switch (value)
        {
            case "D": return Aircraft.Tiers.D;
            case "C": return Aircraft.Tiers.C;
            case "B": return Aircraft.Tiers.B;
            case "A": return Aircraft.Tiers.A;
            case "S": return Aircraft.Tiers.S;
            case "Boss": return Aircraft.Tiers.Boss;
            default: break;
        }
        return Aircraft.Tiers.D;
    }
    /// <summary>
    /// Unrecognised strings map to NumSpawnPoints.
    /// </summary>
    GameScene.SpawnPoint stringToSpawnPoint(string value)
    {
        switch (value)
        {
            case "TopLeft": return GameScene.SpawnPoint.TopLeft;
            case "TopCenter": return GameScene.SpawnPoint.TopCenter;
            case "TopRight": return GameScene.SpawnPoint.TopRight;
            case "LeftHigh": return GameScene.SpawnPoint.LeftHigh;
            case "LeftMid": return GameScene.SpawnPoint.LeftMid;
            case "LeftLow": return GameScene.SpawnPoint.LeftLow;
            case "RightHigh": return GameScene.SpawnPoint.RightHigh;
            case "RightMid": return GameScene.SpawnPoint.RightMid;
            case "RightLow": return GameScene.SpawnPoint.RightLow;
            default: break;
        }
        return GameScene.SpawnPoint.NumSpawnPoints;
    }
}

/// <summary>
/// One RoundDiff row; the round number is the dictionary key, not a field.
/// </summary>
public class EndlessCF
{
    public int DiffLevel;
    public int SuggestCF;
}

public class EnemyTierSchedule
{
    public List<EnemyIdSchedule> EnemyIdSchedules;
}

/// <summary>
/// GetEnemyID rewrites the last decimal digit of Id.
/// </summary>
public class EnemyIdSchedule
{
    public int Id;
    public int DiffParam;
}

/// <summary>
/// mHeight is the cumulative top that LoadBonusGemSetup sets; mName is set only for enemy setups.
/// </summary>
public class BonusGemSchedule
{
    public List<BonusMapImport.WGemCell> mGemCells;
    public float mHeight;
    public string mName;
}

public class RoundSchedule
{
    public List<WaveSchedule> Waves;
}

public class WaveSchedule
{
    public List<Aircraft.Tiers> Tiers;
}

public class LibPathSchedule
{
    public List<PathSchedule> Paths;
}

public class PathSchedule
{
    public string PathName;
    public GameScene.SpawnPoint SpawnPoint;
    public FormationSchedule Formation;
    public float Speed;
}

/// <summary>
/// Index holds the integers from the formation's '|' list, and Count comes from the same row.
/// </summary>
public class FormationSchedule
{
    public List<int> Index;
    public int Count;
}

/// <summary>
/// RoundIndex keeps the Round value from the file after the list has been shuffled.
/// </summary>
public class NewRoundSchedule
{
    public int RoundIndex;
    public List<NewWaveSchedule> Waves;
}

/// <summary>
/// CrewQty counts the rows in the wave and is copied onto every crew in it.
/// </summary>
public class NewWaveSchedule
{
    public int CrewQty;
    public List<NewCrewSchedule> Crews;
}

public class NewCrewSchedule
{
    public int CrewQty;
    public Aircraft.Tiers Tier;
    public int Formation;
    public GameScene.SpawnPoint SpawnPoint;
    public string PathName;
    public float Speed;
    public float OffsetZ;
}


/// <summary>
/// Stage machine run between rounds. Award waits 2 s and then starts the cloud wall and gem run,
/// Settlement counts down the gem travel time, BuyBuff waits 2 s and shows the buy-buff UI,
/// SignalCheck waits for a signal and picks a new background, and WaitRestart waits 4 s before
/// Ended.
/// </summary>
public class EndlessProcessor
{
    public enum eStage
    {
        None, Award, BuyBuff, Settlement, SignalCheck, WaitRestart, Ended
    };
    /// <summary>
    /// True once the sequence has reached Ended; Reset is the only way back to Award.
    /// </summary>
    public bool AllFinished { get { return mCurStage == eStage.Ended; } }

    eStage mCurStage = eStage.None;
    float mTimeDt = 0f;

    /// <summary>
    /// Advances at most one stage per call. In None it does nothing until Reset is called.
    /// </summary>
    public void OnGameUpdate(float dt)
    {
        if (mCurStage == eStage.Award)
        {
            mTimeDt += dt;
            if (mTimeDt > 2f)
            {
                BGScroller.Singleton.SwitchBackgroundAsync("BG_LevelScreen");
                BGScroller.Singleton.SetScrollSpeed(20.0f);
                // mTimeDt is set inside the cloud-wall callback, but the stage switches right
                // away. Until the callback runs, Settlement counts down the value left over from
                // Award, which is just above 2.
                BGScroller.Singleton.ShowCloudWall((Vector3 p) =>
                {
                    // The countdown is the gem travel time plus 2 s; for example, 19 s gives 21 s
                    // before the settlement screen.
                    mTimeDt = EndlessManager.Singleton.LoadBonusGemSetup(p) + 2.0f;
                    SuperMan superMan = GameScene.Singleton.mSuperMan;
                    // Reuses the SuperMan's sprint ability, or creates one if it has none, then
                    // casts it for the gem run.
                    ItemSkill_Sprint sprint = superMan.GetAbility<ItemSkill_Sprint>();
                    if (sprint == null)
                    {
                        sprint = new ItemSkill_Sprint(superMan);
                    }
                    sprint.Cast();
                });
                mCurStage = eStage.Settlement;
            }
        }
        else if (mCurStage == eStage.Settlement)
        {
            mTimeDt -= dt;
            if (mTimeDt < 0f)
            {
                GameScene.Singleton.mBattle.ShowGameSettlement();
                mCurStage = eStage.BuyBuff;
            }
        }
        else if (mCurStage == eStage.BuyBuff)
        {
            // mTimeDt starts slightly below zero after Settlement, so this waits a little over 2
            // s.
            mTimeDt += dt;
            if (mTimeDt > 2f)
            {
                mTimeDt = 0f;
                GameScene.Singleton.mBattle.ShowBuyBuffUI();
                // Stops the sprint once the cloud wall has finished hiding.
                BGScroller.Singleton.HideCloudWall(() =>
                {
                    SuperMan superMan = GameScene.Singleton.mSuperMan;
                    ItemSkill_Sprint sprint = superMan.GetAbility<ItemSkill_Sprint>();
                    if (sprint != null)
                    {
                        sprint.Stop();
                    }
                });
                mCurStage = eStage.SignalCheck;
            }
        }
        else if (mCurStage == eStage.SignalCheck)
        {
            // Waits, with no timer, until SignalCheck with an empty name returns true.
            if (GameScene.Singleton.SignalCheck(string.Empty))
            {
                mTimeDt = 0f;
                string[] bgs = { "Scene_City_Day", "Scene_City_Night", "Scene_ControlRoom", "Scene_Desert_Day",
                "Scene_Desert_Night", "Scene_DevilTower"};
                var sbgs = bgs[UnityEngine.Random.Range(0, bgs.Length)];
                // Redraws until the choice differs from the current background, so the new scene
                // never repeats the old one.
                while (sbgs == BGScroller.Singleton.BackgroundName)
                {
                    sbgs = bgs[UnityEngine.Random.Range(0, bgs.Length)];
                }
                var bg = BGScroller.Singleton;
                BGScroller.Singleton.SwitchBackgroundAsync(sbgs);
                BGScroller.Singleton.ShowCloudWall(null);
                if (bg != null)
                {
                    bg.ToScrollSpeed(1f);
                }
                mCurStage = eStage.WaitRestart;
            }
        }
        else if (mCurStage == eStage.WaitRestart)
        {
            mTimeDt += dt;
            if (mTimeDt > 4f)
            {
                mTimeDt = 0f;
                mCurStage = eStage.Ended;
            }
        }
        // Logs on every call made while the stage is Ended.
        if (mCurStage == eStage.Ended)
        {
            KXDebug.Log("All pre-load tasks accomplished!");
        }
    }

    /// <summary>
    /// Restarts the sequence at Award with a zeroed timer.
    /// </summary>
    public void Reset()
    {
        mTimeDt = 0f;
        mCurStage = eStage.Award;
    }
}
