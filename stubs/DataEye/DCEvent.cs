// Stand-in for DataEye's custom event call (DCEvent).
public static class DCEvent
{
    public static void onEvent(string eventId)
    {
        DCAgent.Record("event", eventId);
    }
}
