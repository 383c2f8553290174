/*
 * Maps a behaviour state to an animation clip name: idle for Idle, attack for Attack and
 * MoveNAttack, and moving for every other state.
 */
using UnityEngine;

public class AircraftAnimator: ActorAnimator
{
    public AircraftAnimator()
    {
    }

    // 根据状态选择动画名
    public override string GetAnimNameByState(int st)
    {
        switch( (PathBehavior)st )
        {
        case PathBehavior.Idle:
            return "idle";
        case PathBehavior.Attack:
            return "attack";
        case PathBehavior.MoveNAttack:
            return "attack";
        default:
            return "moving";
        }
    }
}
