/// <summary>
/// What a resource name is for: the first part of the name.
/// </summary>
public enum ResourceCatelog
{
    ARMOR,
    ITEM,
    PET,
    SUPERMAN
}
