/// <summary>
/// Builds sprite and prefab names as Catelog_Detail_Id, e.g. Armor_Prefab_50001, Item_Icon_20002.
/// </summary>
public static class ResourceNameUtil
{
    public static string BuildResourceName(int id, ResourceCatelog catelog, ResourceDetail detail)
    {
        return CatelogName(catelog) + "_" + DetailName(detail) + "_" + id;
    }

    /// <summary>Item resources: ICON and MICON sprites of items and skills.</summary>
    public static string BuildResourceName(int id, ResourceDetail detail)
    {
        return BuildResourceName(id, ResourceCatelog.ITEM, detail);
    }

    /// <summary>The small icon of the currency a price is paid in.</summary>
    public static string BuildPurchaseID(int unitId)
    {
        return BuildResourceName(unitId, ResourceDetail.MICON);
    }

    private static string CatelogName(ResourceCatelog catelog)
    {
        switch (catelog)
        {
            case ResourceCatelog.ARMOR: return "Armor";
            case ResourceCatelog.ITEM: return "Item";
            case ResourceCatelog.PET: return "Pet";
            default: return "SuperMan";
        }
    }

    private static string DetailName(ResourceDetail detail)
    {
        switch (detail)
        {
            case ResourceDetail.FRONT: return "Front";
            case ResourceDetail.ICON: return "Icon";
            case ResourceDetail.MICON: return "MIcon";
            default: return "Prefab";
        }
    }
}
