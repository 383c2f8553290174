/// <summary>
/// A weighted reward, a row of Mode00-BattleReward.csv (card flip after a stage) or
/// Base-LuckyDraw.csv: GroupId (1001 low, 2001 mid, 3001 vip), ItemId, Name, Qty, Weight, and
/// the growth of Qty per fighter level and per stage (QtyLevelUp, QtyStageUp).
/// </summary>
public class RewardModel : IResolver
{
    public int GroupId;
    public int ItemId;
    public string Name;
    public int Qty;
    public double Weight;

    /// <summary>Qty as the table gives it; countQtyFormula grows Qty from this.</summary>
    private int baseQty;
    private float qtyLevelUp;
    private float qtyStageUp;

    public RewardModel()
    {
    }

    public RewardModel(int itemId, int qty)
    {
        ItemId = itemId;
        Name = KXMaterial.GetName(itemId);
        Qty = baseQty = qty;
    }

    public RewardModel(int groupId, int itemId, double weight, string name, int qty)
    {
        GroupId = groupId;
        ItemId = itemId;
        Weight = weight;
        Name = name;
        Qty = baseQty = qty;
    }

    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        RewardModel r = new RewardModel();
        r.GroupId = int.Parse(values[index++]);
        r.ItemId = int.Parse(values[index++]);
        r.Name = values[index++];
        r.Qty = r.baseQty = int.Parse(values[index++]);
        r.Weight = double.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
        r.qtyLevelUp = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
        r.qtyStageUp = float.Parse(values[index++], System.Globalization.CultureInfo.InvariantCulture);
        return r;
    }

    /// <summary>
    /// 数量 = 基础数量+等级成长*战机等级+关卡成长*关卡. Always computed from the table's quantity,
    /// since the same row is drawn again and again.
    /// </summary>
    public void countQtyFormula(int armorLevel, int stageId)
    {
        Qty = (int)(baseQty + qtyLevelUp * armorLevel + qtyStageUp * stageId);
    }
}
