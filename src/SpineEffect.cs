/*
 * A special effect backed by the Spine skeleton animations found under its transform. Initialize
 * collects them before the base setup. Replay resets each one, recomputes the duration from them,
 * then hands over to the base replay.
 */
using Spine.Unity;
using System.Collections.Generic;
using UnityEngine;

public class SpineEffect : SpecialEffect {
    private List<SkeletonAnimation> mSkeletonAnimations = new List<SkeletonAnimation>();
    public List<SkeletonAnimation> SkeletonAnimations {
        get { return mSkeletonAnimations; }
    }

    public override void Initialize() {
        AddAllChilds<SkeletonAnimation>(mSkeletonAnimations, this.transform);
        base.Initialize();
    }

    public override EffectType GetActorType() {
        return EffectType.SpineAnimation;
    }

    public override void Replay() {
        for (int i = 0; i < mSkeletonAnimations.Count; ++i) {
            mSkeletonAnimations[i].Reset();
        }
        ComputeMaxDuration();
        base.Replay();
    }

    public override void SetSize(float size) {
        
    }

    public override void Destroy() {
        mSkeletonAnimations.Clear();
        base.Destroy();
    }

    /// <summary>
    /// A looping animation sets -1 and ends the search; otherwise the longest track-0 duration
    /// wins. Each non-looping animation before it needs a current entry on track 0.
    /// </summary>
    private void ComputeMaxDuration() {
        foreach (SkeletonAnimation anim in mSkeletonAnimations) {
            if (anim.loop) {
                mDuration = -1;
                break;
            }
            else {
                float dur = anim.state.GetCurrent(0).Animation.Duration;
                // mDuration is not cleared beforehand, so without a looping animation the result
                // is the larger of its earlier value and the longest track-0 duration.
                if (dur > mDuration) {
                    mDuration = dur;
                }
            }
        }
    }
}
