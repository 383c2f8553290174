/// <summary>
/// Animation states of enemy aircraft, matching the path behaviours that AircraftAnimator names.
/// </summary>
public static class AnimatorLibrary
{
    public const int ANINUM_MOVE = (int)PathBehavior.MOVE;
    public const int ANINUM_IDLE = (int)PathBehavior.Idle;
    public const int ANINUM_ATTACK = (int)PathBehavior.Attack;
    public const int ANINUM_MOVENATTACK = (int)PathBehavior.MoveNAttack;
}
