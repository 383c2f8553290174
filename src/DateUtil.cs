using System;

/// <summary>
/// Date parsing, differences and countdown texts.
/// </summary>
public static class DateUtil
{
    private static readonly DateTime EPOCH = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    /// <summary>
    /// Reads a time stored as text by ServerTime.time: milliseconds since 1970-01-01 UTC, as local
    /// time.
    /// </summary>
    public static DateTime GetTime(string s)
    {
        return EPOCH.AddMilliseconds(long.Parse(s)).ToLocalTime();
    }

    public static int DateDiffOfHour(DateTime later, DateTime earlier)
    {
        return (int)(later - earlier).TotalHours;
    }

    public static int DateDiffOfSecond(DateTime later, DateTime earlier)
    {
        return (int)(later - earlier).TotalSeconds;
    }

    /// <summary>Seconds as "HH:mm:ss".</summary>
    public static string TransTimeSecondIntToString(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}:{2:D2}", seconds / 3600, seconds % 3600 / 60, seconds % 60);
    }

    /// <summary>Seconds as "mm:ss".</summary>
    public static string SecondConvertString1(int seconds)
    {
        return string.Format("{0:D2}:{1:D2}", seconds / 60, seconds % 60);
    }
}
