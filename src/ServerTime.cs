using System;

/// <summary>
/// The time answered by the time server: milliseconds since 1970-01-01 UTC.
/// </summary>
public class ServerTime
{
    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public long time;

    public ServerTime(long serverTime)
    {
        time = serverTime;
    }

    /// <summary>The server time as local time.</summary>
    public DateTime DateTime
    {
        get { return EPOCH.AddMilliseconds(time).ToLocalTime(); }
    }
}
