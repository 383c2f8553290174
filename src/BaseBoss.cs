/// <summary>
/// Boss state names as FSM ids: a boss released from a trap is stunned into its sweep again.
/// </summary>
public class BaseBoss
{
    public enum StateName
    {
        StateName_Die = BasicBossBehaviors.DIE,
        StateName_Stun = BasicBossBehaviors.MOVE_ATTACK,
    }
}
