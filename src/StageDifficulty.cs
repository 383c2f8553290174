/// <summary>
/// Story difficulty. The values are the difficulty digits used by boss ids and boss prefab names.
/// </summary>
public enum StageDifficulty
{
    EASY = 1,
    NORMAL = 2,
    HARD = 3
}
