/// <summary>
/// A story stage's record: totals over every clear, the number of clears, and the best round.
/// </summary>
public class StageResult
{
    public int StageID;
    public int StageTotalCoin;
    public double StageTotalDistance;
    public double StageTotalTime;
    public int StageTotalKill;
    public int StageTotalResurrect;
    public int StageTotalRescue;
    public int StageTotalShieldConsumed;
    public int StageTotalBombConsumed;
    public int StageTotalBerserk;
    public int StageTotalHit;
    public int StageReplayed;
    public int StageBestScore;
    public double StageBestTime;
    public int StageBestMaxCombo;
    public int StageBestStars;
}
