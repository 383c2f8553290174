/// <summary>
/// FSM ids of the boss behaviours, ordered so that every attack comes from Attack_Assult upward.
/// </summary>
public enum BossBehaviors
{
    Entering = BasicBossBehaviors.SPAWN,
    Attack_Assult = BasicBossBehaviors.ATTACK,
    Attack_Sweep = BasicBossBehaviors.MOVE_ATTACK,
}
