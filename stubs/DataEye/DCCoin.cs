// Stand-in for DataEye's virtual currency calls (DCCoin): currency gained or spent, with the balance.
public static class DCCoin
{
    public static void gain(string reason, string coinType, long gain, long total)
    {
        DCAgent.Record("coin.gain", reason, coinType, gain, total);
    }

    public static void lost(string reason, string coinType, long lost, long total)
    {
        DCAgent.Record("coin.lost", reason, coinType, lost, total);
    }
}
