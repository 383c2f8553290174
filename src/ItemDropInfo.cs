/// <summary>
/// Up to three kinds of bonus item an aircraft drops when it dies, with their counts.
/// </summary>
public class ItemDropInfo
{
    public int mBonusItem01;
    public int mBonusItem02;
    public int mBonusItem03;
    public int mItemQty01;
    public int mItemQty02;
    public int mItemQty03;
}
