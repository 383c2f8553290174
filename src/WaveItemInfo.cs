/// <summary>
/// The items dropped in one wave, a row of Mode00-ItemDrop{Easy,Norm,Hard}.csv (stageID is the
/// story stage) or Mode02-ItemDropList.csv (stageID is the endless round):
/// stageID, waveIndex, then up to three item id and count pairs.
/// </summary>
public class WaveItemInfo : IResolver
{
    public int stageID;
    public int mWaveIndex;
    public ItemDropInfo mDropInfo = new ItemDropInfo();

    public IResolver onLoadCsvToObject(string[] values)
    {
        int index = 0;
        WaveItemInfo w = new WaveItemInfo();
        w.stageID = int.Parse(values[index++]);
        w.mWaveIndex = int.Parse(values[index++]);
        w.mDropInfo.mBonusItem01 = int.Parse(values[index++]);
        w.mDropInfo.mItemQty01 = int.Parse(values[index++]);
        w.mDropInfo.mBonusItem02 = int.Parse(values[index++]);
        w.mDropInfo.mItemQty02 = int.Parse(values[index++]);
        w.mDropInfo.mBonusItem03 = int.Parse(values[index++]);
        w.mDropInfo.mItemQty03 = int.Parse(values[index++]);
        return w;
    }
}
