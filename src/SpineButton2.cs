/*
 * Gives a Spine object button feedback by scaling. Pressing tweens the local scale from its
 * current value to scale (0.8 by default) over duration, releasing tweens it back to 1, and a
 * click runs onSpineClick. Start caches the SkeletonAnimation with its loop flag and animation
 * name, creates the TweenScale with UITweener.Begin and adds a UIWidget to this object.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpineButton2 : MonoBehaviour 
{

    [HideInInspector]
    public List<EventDelegate> onSpineClick = new List<EventDelegate>();

    private UIEventListener m_UIEventListener;
    private SkeletonAnimation m_spine_anim;
    private GameObject m_spine_object;
    private bool isSyncPlay;

    private bool isLoop;//动画的循环属性,
    private string animName;//动画名

    public float scale = 0.8f;
    public float duration = 0.2f;

    private TweenScale mTweenScale;
    private Transform thisTtransform;

    private Vector3 vOne = new Vector3(1f, 1f, 1f);
    private Vector3 vTo ;

    void Start () 
    {
        thisTtransform = this.transform;
        // The SkeletonAnimation must be on this same object.
        m_spine_anim = GetComponent<SkeletonAnimation>();
        m_spine_object = m_spine_anim.gameObject;

        isLoop = m_spine_anim.loop;
        animName = m_spine_anim.AnimationName;

        m_UIEventListener = UIEventListener.Get(this.gameObject);
        m_UIEventListener.onPress = onPress; 
        m_UIEventListener.onClick = onClick;





        mTweenScale = UITweener.Begin<TweenScale>(this.gameObject, duration);

        // from and to are both the current scale, so the tween created by Begin leaves the size
        // unchanged until the first press.
        mTweenScale.from = thisTtransform.localScale;
        mTweenScale.to = thisTtransform.localScale;

        this.gameObject.AddComponent<UIWidget>();
        vTo = new Vector3(scale, scale, scale);
    }
 

    void onPress(GameObject gameObject, bool isPressed)
    {
        if (isPressed)
        {
            isSyncPlay = true;
            playAnim(isPressed);
        }
        else
        {
            isSyncPlay = false;
            playAnim(isPressed);
        }
    }

    void playStandBy()
    {
        if (!isSyncPlay)
        {
            // Restores the loop flag and animation name saved in Start, unless the button is held.
            m_spine_anim.loop = isLoop;
            m_spine_anim.AnimationName = animName;
        }
    }

    void onClick(GameObject gameObject)
    {
        EventDelegate.Execute(onSpineClick);
    }

    void playAnim(bool isPressed)
    {  
        // Starting from the current scale makes a release mid-shrink tween smoothly; for example,
        // a release at 0.9 tweens from 0.9 to 1.
        mTweenScale.from = thisTtransform.localScale;
        if (isPressed)
        {
            mTweenScale.to = vTo;
        }
        else
        {
            // A release always returns to scale 1, not to the scale the object had at Start.
            mTweenScale.to = vOne;
        }
        mTweenScale.ResetToBeginning();
        mTweenScale.PlayForward();
        
    }

}
