/*
 * Drives the boss's Spine animations by giving every SkeletonAnimation in SpineAnims the same
 * animation name, loop flag and time scale. SwitchAnimation builds a name from a state number and
 * the boss's attackState. SwitchAttackAnimation plays a name it is given and sets state 6. The
 * Start and End events fire from the main skeleton only while state 6 holds. Initialize must run
 * first, because it assigns mBoss, which name building and error logs read.
 */
using System.Collections.Generic;
using UnityEngine;
using Spine;

public class BossAnimator : ActorAnimator
{
    /// <summary>
    /// Hides the base delegate. Handlers receive the Spine state and the duration of the animation
    /// currently on track 0.
    /// </summary>
    public new delegate void BeginEndDelegate(Spine.AnimationState state, float duration);


    private Boss mBoss;
    /// <summary>
    /// All skeletons in this list are switched and scaled together. The property setter replaces
    /// the whole list.
    /// </summary>
    private List<SkeletonAnimation> mSpineAnims = new List<SkeletonAnimation>();

    public event BeginEndDelegate Start;
    public event BeginEndDelegate End;

    public List<SkeletonAnimation> SpineAnims
    {
        get { return mSpineAnims; }
        set { mSpineAnims = value; }
    }

    /// <summary>
    /// State 0 and any unlisted state give "Idle", and state 2 gives "Transform". SwitchAnimation
    /// appends a number to this base.
    /// </summary>
    public override string GetAnimNameByState(int st)
    {
        switch (st)
        {
            case 0:
                return "Idle";
            case 2:
                return "Transform";
            default:
                return "Idle";
        }
    }

    public override void Initialize(GameObject chrObj)
    {
        base.Initialize(chrObj);
        mBoss = chrObj.GetComponent<Boss>();
        mBoss.FindAllChilds(SpineAnims, mBoss.transform);
        // Forwards only during attack state 6. The duration always comes from track 0, whatever
        // trackIndex fired.
        this.mSpineAnim.state.Start += (state, trackIndex) =>
        {
            if (Start != null && mCurrentState == 6)
            {
                Start(state, state.GetCurrent(0).Animation.Duration);
            }
        };
        this.mSpineAnim.state.End += (state, trackIndex) =>
        {
            if (End != null && mCurrentState == 6)
            {
                End(state, state.GetCurrent(0).Animation.Duration);
            }
        };
        SwitchAnimation(1, 1f);
    }

    public override bool loop
    {
        set
        {
            // Sets the base flag and then copies it to each skeleton, so they all loop alike.
            base.loop = value;
            for (int i = 0; i < SpineAnims.Count; i++)
            {
                SpineAnims[i].loop = value;
            }
        }

        get
        {
            return base.loop;
        }
    }

    public override void SwitchAnimation(int st, float playbackSpeed = 1.0f)
    {
        if (this.mSpineAnim == null) return;
        // A request for the current state does nothing, so a playing animation is not restarted.
        if (mCurrentState != st)
        {
            string animationName = string.Empty;
            switch (st)
            {
                case 0:
                    // With attackState 1, state 0 gives "Idle_2" and state 2 gives "Transform_1".
                    animationName = GetAnimNameByState(st) + "_" + (int)(this.mBoss.attackState + 1);
                    break;
                case 2:
                    animationName = GetAnimNameByState(st) + "_" + (int)(this.mBoss.attackState);
                    break;
            }

            // Any other state yields no name and returns before mCurrentState changes.
            if (animationName == string.Empty) return;
            KXDebug.Log("-->AnimationName1:" + animationName);
            mCurrentState = st;
            try
            {
                for (int i = 0; i < SpineAnims.Count; i++)
                {
                    // When the name is already set, SetAnimation restarts it looping on track 0.
                    if (SpineAnims[i].AnimationName != animationName)
                    {
                        SpineAnims[i].AnimationName = animationName;
                    }
                    else
                    {
                        SpineAnims[i].state.SetAnimation(0, animationName, true);
                    }
                }
            }
            catch
            {
                // An exception stops the loop, so later skeletons keep their old animation, but
                // the speed is still applied below.
                KXDebug.LogError(mBoss.name + "SkeletonAnimation没有动画名： " + animationName);
            }
            // Stored so SyncGameSceneTimeScale can reapply it scaled.
            mPlaybackSpeed = playbackSpeed;
            for (int i = 0; i < SpineAnims.Count; i++)
            {
                SpineAnims[i].timeScale = playbackSpeed;
            }
        }
    }

    public void SwitchAttackAnimation(string AnimationName, float playbackSpeed = 1.0f)
    {
        if (this.mSpineAnim == null) return;
        {
            // No same-state check here, so each call sets or restarts the animation. The loop
            // setter passes true to every skeleton.
            loop = true;
            mCurrentState = 6;
            try
            {
                for (int i = 0; i < SpineAnims.Count; i++)
                {
                    if (SpineAnims[i].AnimationName != AnimationName)
                    {
                        SpineAnims[i].AnimationName = AnimationName;
                    }
                    else
                    {
                        SpineAnims[i].state.SetAnimation(0, AnimationName, true);
                    }
                }
            }
            catch
            {
                KXDebug.LogError(mBoss.name + "SkeletonAnimation没有动画名： " + AnimationName);
            }
            mPlaybackSpeed = playbackSpeed;
            for (int i = 0; i < SpineAnims.Count; i++)
            {
                SpineAnims[i].timeScale = playbackSpeed;
            }
        }
    }

    public override void SyncGameSceneTimeScale()
    {
        for (int i = 0; i < SpineAnims.Count; i++)
        {
            // A playback speed of 1.5 with a scene scale of 0.5 gives 0.75.
            SpineAnims[i].timeScale = mPlaybackSpeed * GameScene.Singleton.GameTimeScale;
        }
    }
}
