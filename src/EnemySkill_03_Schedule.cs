/*
 * Holds one level's settings for the EnemySkill_03 emitter skills, filled by SetSchedule.
 */
using UnityEngine;

public class EnemySkill_03_Schedule
{
    /// 怪物id
    [Tooltip("怪物id")]
    public int Id;
    /// 怪物发射器
    [Tooltip("怪物发射器")]
    public string Emitter;
    /// 初始速度
    [Tooltip("初始速度")]
    public float InitVelocity;
}
