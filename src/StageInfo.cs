/*
 * Turns a CSV row into a stage and keeps that stage's StageResult in Easy Save as a
 * string-to-string dictionary, one entry per result field. Load and Save both reach the record
 * through Table, so ModeName and StageID must be set before either is called. Fractional numbers
 * are read and written in the invariant culture, so a saved record parses back to the same values
 * on any locale. A stage whose Result is null is never written.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// A story stage, a row of Mode00-StageInfo{Easy,Norm,Hard}.csv:
/// StageID, ChapterID, StageBg, StageDiffLv, SuggestCf, RequiredStamina, PortraitID, PosX, PosY,
/// IsAvailable(0/1). Rows are sorted by chapter and StageID runs 1..N. StageContainer sets the
/// difficulty, save table, place in the chapter and chapter-end flag; the result of past clears
/// is kept in Easy Save, one record per StageID in the difficulty's table.
/// </summary>
public class StageInfo : IResolver
{
    public int StageID;
    public int ChapterID;
    public int MinSID;
    public bool IsLastStage;
    public StageDifficulty SDifficulty;
    public string ModeName;
    public string StageBg;
    public int StageDiffLv;
    public float SuggestCf;
    public int RequiredStamina;
    public int PortraitID;
    public float PosX;
    public float PosY;
    public bool IsAvailable;

    private StageResult result;
    /// <summary>Null until the stage has been cleared once.</summary>
    public StageResult Result
    {
        get { return result; }
        set { result = value; }
    }

    /// <summary>
    /// Acts as a factory: it fills and returns a new StageInfo rather than this one, so MinSID,
    /// IsLastStage, SDifficulty and ModeName stay at their defaults. Columns are read in a fixed
    /// order, and fewer than ten values or a non-numeric cell throws.
    /// </summary>
    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        StageInfo s = new StageInfo();
        s.StageID = int.Parse(values[index++]);
        s.ChapterID = int.Parse(values[index++]);
        s.StageBg = values[index++];
        s.StageDiffLv = int.Parse(values[index++]);
        // Invariant culture makes "1.5" parse the same on locales whose decimal separator is a
        // comma.
        s.SuggestCf = float.Parse(values[index++], CultureInfo.InvariantCulture);
        s.RequiredStamina = int.Parse(values[index++]);
        s.PortraitID = int.Parse(values[index++]);
        s.PosX = float.Parse(values[index++], CultureInfo.InvariantCulture);
        s.PosY = float.Parse(values[index++], CultureInfo.InvariantCulture);
        // Any nonzero number counts as available, so "2" is true as well as "1".
        s.IsAvailable = int.Parse(values[index++]) != 0;
        return s;
    }

    private string Table
    {
        // Uses Easy Save's file?tag= form: the file is named from the hashed ModeName and the tag
        // is the stage, so StageID 3 is kept under tag 3 of its mode's file.
        get { return ES2Manager.FileNameHashCode(ModeName) + "?tag=" + StageID; }
    }

    /// <summary>Reads the saved result, or null when the stage was never cleared.</summary>
    public void Load()
    {
        // Cleared first so that a missing record leaves Result null instead of keeping an earlier
        // value.
        result = null;
        if (ES2.Exists(Table, ES2Manager.OPEN_SETTING))
        {
            Dictionary<string, string> d = ES2.LoadDictionary<string, string>(Table, ES2Manager.OPEN_SETTING);
            result = new StageResult();
            result.StageID = StageID;
            // Every key must exist: a record missing any one field throws KeyNotFoundException,
            // and the whole load fails.
            result.StageTotalCoin = int.Parse(d["StageTotalCoin"]);
            result.StageTotalDistance = double.Parse(d["StageTotalDistance"], CultureInfo.InvariantCulture);
            result.StageTotalTime = double.Parse(d["StageTotalTime"], CultureInfo.InvariantCulture);
            result.StageTotalKill = int.Parse(d["StageTotalKill"]);
            result.StageTotalResurrect = int.Parse(d["StageTotalResurrect"]);
            result.StageTotalRescue = int.Parse(d["StageTotalRescue"]);
            result.StageTotalShieldConsumed = int.Parse(d["StageTotalShieldConsumed"]);
            result.StageTotalBombConsumed = int.Parse(d["StageTotalBombConsumed"]);
            result.StageTotalBerserk = int.Parse(d["StageTotalBerserk"]);
            result.StageTotalHit = int.Parse(d["StageTotalHit"]);
            result.StageReplayed = int.Parse(d["StageReplayed"]);
            result.StageBestScore = int.Parse(d["StageBestScore"]);
            result.StageBestTime = double.Parse(d["StageBestTime"], CultureInfo.InvariantCulture);
            result.StageBestMaxCombo = int.Parse(d["StageBestMaxCombo"]);
            result.StageBestStars = int.Parse(d["StageBestStars"]);
        }
    }

    /// <summary>Writes the result; a stage with no result has nothing to save.</summary>
    public void Save()
    {
        if (result == null)
        {
            return;
        }
        Dictionary<string, string> d = new Dictionary<string, string>();
        d["StageTotalCoin"] = result.StageTotalCoin.ToString();
        // The round-trip format "R" keeps enough digits for the double to read back unchanged in
        // Load.
        d["StageTotalDistance"] = result.StageTotalDistance.ToString("R", CultureInfo.InvariantCulture);
        d["StageTotalTime"] = result.StageTotalTime.ToString("R", CultureInfo.InvariantCulture);
        d["StageTotalKill"] = result.StageTotalKill.ToString();
        d["StageTotalResurrect"] = result.StageTotalResurrect.ToString();
        d["StageTotalRescue"] = result.StageTotalRescue.ToString();
        d["StageTotalShieldConsumed"] = result.StageTotalShieldConsumed.ToString();
        d["StageTotalBombConsumed"] = result.StageTotalBombConsumed.ToString();
        d["StageTotalBerserk"] = result.StageTotalBerserk.ToString();
        d["StageTotalHit"] = result.StageTotalHit.ToString();
        d["StageReplayed"] = result.StageReplayed.ToString();
        d["StageBestScore"] = result.StageBestScore.ToString();
        d["StageBestTime"] = result.StageBestTime.ToString("R", CultureInfo.InvariantCulture);
        d["StageBestMaxCombo"] = result.StageBestMaxCombo.ToString();
        d["StageBestStars"] = result.StageBestStars.ToString();
        // Writes the whole dictionary under the tag, replacing the stage's previous record.
        ES2.Save(d, Table, ES2Manager.OPEN_SETTING);
    }
}
