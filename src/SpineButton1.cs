/*
 * Uses a Spine SkeletonAnimation as a button. Pressing plays clickAnimName once; releasing plays
 * releaseAnimName once and, 0.2 s later, the looping standbyAnimName. A click runs the
 * EventDelegates in onSpineClick. isSyncPlay is true while the finger is down, so a delayed
 * standby does not replace the press animation if the button is pressed again within 0.2 s.
 */
using UnityEngine;
using System.Collections.Generic;
using Spine;
 

/// <summary>
/// clickAnimName点击的动画
/// releaseAnimName释放时的动画
/// standbyAnimName待机动画
/// </summary>
public class SpineButton1 : MonoBehaviour {
    [HideInInspector]
    public List<EventDelegate> onSpineClick = new List<EventDelegate>();
    private UIEventListener m_UIEventListener;
    public SkeletonAnimation m_spine_anim;
    public string clickAnimName;
    public string releaseAnimName;
    public string standbyAnimName;
    private bool isSyncPlay;
      
	// Use this for initialization
	void Start () {

        // Assigning replaces any onPress and onClick handlers set by other scripts on this
        // object's listener.
        m_UIEventListener = UIEventListener.Get(gameObject);
        m_UIEventListener.onPress = onPress; 
        m_UIEventListener.onClick = onClick;
      
	}

	
	void onPress(GameObject gameObject, bool isPressed)
    {
        if (isPressed)
        {
            isSyncPlay = true;
            playAnim(clickAnimName, false);
        }
        else
        {
            isSyncPlay = false;
            playAnim(releaseAnimName, false);//releaseAnimName通常都为不循环动画
            // Invoke finds playStandBy by name, so the string and the method name must stay in
            // step.
            Invoke("playStandBy", 0.2f);
        }
    }

    void playStandBy()
    {
        if (!isSyncPlay)
        {
            playAnim(standbyAnimName, true);
        }
    }

    void playAnim(string animName, bool isLoop)
    {
        // m_spine_anim must be assigned; this overload has no null check.
        m_spine_anim.loop = isLoop;
        m_spine_anim.AnimationName = animName;
    }

    void onClick(GameObject gameObject)
    {
        EventDelegate.Execute(onSpineClick);
    }

    /// <summary>
    /// 播放动画,并指定播放回调
    /// </summary>
    /// <param name="animName">该动画名字</param>
    /// <param name="isLoop">该动画是不是循环动画</param>
    /// <param name="callback">播放完的回调</param>
    private void playAnim(string animName, bool isLoop, System.Action callback)
    {
        if (m_spine_anim != null)
        {
            m_spine_anim.loop = isLoop;
            m_spine_anim.AnimationName = animName;
            if (callback != null)
            {
                // Handlers build up on state.End across calls, and each one runs its callback
                // whenever any animation on that state ends.
                m_spine_anim.state.End += delegate(Spine.AnimationState state, int trackIndex)
                {               
                    callback();
                };
            }
        }
    }
}
