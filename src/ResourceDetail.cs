/// <summary>
/// Which resource of an id: the middle part of the name.
/// </summary>
public enum ResourceDetail
{
    FRONT,
    ICON,
    MICON,
    PREFAB
}
