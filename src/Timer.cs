using System;
using System.Collections.Generic;

/// <summary>
/// Calls back after a delay in seconds. Game advances it every frame.
/// </summary>
public class Timer
{
    private static Timer msSingleton;

    public static Timer Singleton
    {
        get
        {
            if (msSingleton == null)
            {
                msSingleton = new Timer();
            }
            return msSingleton;
        }
    }

    private List<Schedule> mSchedules = new List<Schedule>();

    public void SetSchedule(float delay, Action<Schedule> callback)
    {
        Schedule schedule = new Schedule();
        schedule.Delay = delay;
        schedule.Callback = callback;
        mSchedules.Add(schedule);
    }

    public void Update(float dt)
    {
        // A callback may set new schedules, so the due ones are taken out first.
        List<Schedule> due = new List<Schedule>();
        foreach (Schedule schedule in mSchedules)
        {
            schedule.Elapsed += dt;
            if (schedule.Elapsed >= schedule.Delay)
            {
                due.Add(schedule);
            }
        }
        foreach (Schedule schedule in due)
        {
            mSchedules.Remove(schedule);
            schedule.Callback(schedule);
        }
    }
}
