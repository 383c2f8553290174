/// <summary>
/// Fighters given as special rewards, by gang id.
/// </summary>
public enum SpecialReward
{
    GangMuscle = Gang.XX
}
