// Stand-in for DataEye's player account calls (DCAccount).
public static class DCAccount
{
    public static void setLevel(int level)
    {
        DCAgent.Record("account.setLevel", level);
    }
}
