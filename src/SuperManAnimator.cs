using UnityEngine;

/// <summary>
/// Plays the hero's clips by state.
/// </summary>
public class SuperManAnimator : ActorAnimator
{
    public enum AnimationName
    {
        Idle,
        Attack,
        Rage,
        Transform,
    }

    public override string GetAnimNameByState(int st)
    {
        switch ((AnimationName)st)
        {
            case AnimationName.Attack:
                return "attack";
            case AnimationName.Rage:
                return "rage";
            case AnimationName.Transform:
                return "transform";
            default:
                return "idle";
        }
    }

    /// <summary>
    /// Changes the clip only when the state changes, keeping the loop flag already set on the Spine
    /// component.
    /// </summary>
    public override void SwitchAnimation(int st, float playbackSpeed = 1.0f)
    {
        if (mSpineAnim == null || mCurrentState == st)
        {
            return;
        }
        mCurrentState = st;
        PlayAnimation(GetAnimNameByState(st), mSpineAnim.loop);
        SetPlaybackSpeed(playbackSpeed);
    }
}
