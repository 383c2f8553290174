using System;

/// <summary>
/// One pending Timer call.
/// </summary>
public class Schedule
{
    public float Delay;
    public float Elapsed;
    public Action<Schedule> Callback;
}
