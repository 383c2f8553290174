/// <summary>
/// A fighter's special attack (bomb): its id and name from the gang table, and its upgrade level.
/// </summary>
public class SkillModel
{
    public int Id;
    public string Name;
    public int Level = 1;
    public int MaxLevel = 45;
}
