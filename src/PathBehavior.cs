/// <summary>
/// Behaviour set on a path node; the values are the FSM ids of BasicAircraftBehaviors.
/// </summary>
public enum PathBehavior
{
    MOVE = 0,
    Idle = 1,
    Attack = 2,
    MoveNAttack = 3,
}
