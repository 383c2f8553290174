// Stand-in for DataEye's start-up helper (DCUtils): starts the agent for a channel.
public static class DCUtils
{
    public static void Init(string channel)
    {
        DCAgent.Record("init", channel, DCAgent.getUID());
    }
}
