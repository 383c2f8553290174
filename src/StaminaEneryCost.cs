/*
 * Plays a three-stage Spine sequence while KXButton.buttonEnable is off. StartAniamtion stores the
 * callback and plays energy_state1. Its end starts mTweenPosition together with energy_state2, the
 * tween's finish plays energy_state3, and the end of that stage calls the callback with null,
 * clears isPlay and turns buttons back on. The callback also receives each state's name as that
 * stage starts.
 */
using UnityEngine;
using System;

public class StaminaEneryCost : MonoBehaviour
{

    public const string STATE_1 = "energy_state1";
    public const string STATE_2 = "energy_state2";
    public const string STATE_3 = "energy_state3";

    public SkeletonAnimation mSkeletonAnimation;

    public TweenPosition mTweenPosition;

    private Action<string> mAnimationEndCallback;

    /// <summary>
    /// 动画播放的时候不允许产生任何按钮点击
    /// </summary>
    private bool isPlay = false;
    /// <summary>
    /// 设置动画结束回调
    /// </summary>
    /// <param name="action"></param>
    public void SetAnimationEndCallback(Action<string> action)
    {
        mAnimationEndCallback = action;
    }


    /// <summary>
    /// 执行动画的入口
    /// </summary>
    public void StartAniamtion(Action<string> action)
    {
        // The callback is replaced even while a sequence runs, so the running sequence reports its
        // remaining stages to the newest caller.
        SetAnimationEndCallback(action);

        if (isPlay)
        {
            KXButton.buttonEnable = false;
            return;
        }

        isPlay = true;

        KXButton.buttonEnable = false;

        PlaySkeletonAnimation(false, STATE_1, State1EndCallback);
    }

    /// <summary>
    /// State1执行完成的回调
    /// </summary>
    private void State1EndCallback()
    {
        mTweenPosition.SetOnFinished(State2EndCallback);
        ResetTweenAnimAndPlay(mTweenPosition);
        // STATE_2 has no end callback; the next stage waits for mTweenPosition to finish instead.
        PlaySkeletonAnimation(false, STATE_2);
    }

    private void State2EndCallback()
    {
        PlaySkeletonAnimation(false, STATE_3, State3EndCallback);
    }

    private void State3EndCallback()
    {
        if (mAnimationEndCallback != null)
        {
            // null marks the end, as opposed to the state names passed at the start of each stage.
            mAnimationEndCallback(null);
        }
        else
        {
            KXDebug.LogError("动画结束但是没有设置回调 : SetAnimationEndCallback");


        }

        isPlay = false;

 
        KXButton.buttonEnable = true;
    }


    /// <summary>
    /// 重置动画，并且播放动画
    /// </summary>
    protected void ResetTweenAnimAndPlay(UITweener ut)
    {
        if (ut != null)
        {
            ut.ResetToBeginning();
            ut.PlayForward();
        }
    }


    /// <summary>
    /// 播放数字骨骼动画
    /// </summary>
    private void PlaySkeletonAnimation(bool loop, string animationName, Action callback = null)
    {
        if (mAnimationEndCallback != null)
        {
            mAnimationEndCallback(animationName);
        }
        mSkeletonAnimation.Reset();
        mSkeletonAnimation.loop = loop;
        mSkeletonAnimation.AnimationName = animationName;
        // Handlers added here stay on state.End, and every later end event on this state runs all
        // handlers added so far.
        mSkeletonAnimation.state.End += delegate(Spine.AnimationState state, int trackIndex)
        {
            if (callback != null)
            {
                callback();
            }
        };
    }
}
