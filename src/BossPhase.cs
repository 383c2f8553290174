/*
 * Data containers for boss emitters: each phase holds order schedules, and each order schedule
 * holds emitter schedules.
 */
using System.Collections.Generic;

public class PhaseSchedule
{
    public List<OrderSchedule> OrderSchedules;
}

public class OrderSchedule
{
    public List<BossEmitterSchedule> EmitterSchedules;
}
