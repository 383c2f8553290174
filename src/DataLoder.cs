/// <summary>
/// A container that GameData.LoadData fills, in the order it adds them, from the parsed tables and
/// the saves.
/// </summary>
public interface DataLoder
{
    void Load();
}
