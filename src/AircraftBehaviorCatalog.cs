/// <summary>
/// Ids of the enemy aircraft behaviours. Null is no behaviour: returning it ends a timed node
/// and the FSM goes back to Move.
/// </summary>
public enum AircraftBehaviorCatalog
{
    Move = PathBehavior.MOVE,
    Idle = PathBehavior.Idle,
    Attack = PathBehavior.Attack,
    MoveAndAttack = PathBehavior.MoveNAttack,
    Null,
}
