/*
 * Hooks drag, press and click events on this GameObject in UIStart and caches the transform and
 * TweenPosition of ItemsParentsGo. The three event handlers have empty bodies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KXViewpagerLoop : KXUI
{
    /// <summary>
    /// 自动换张时间
    /// </summary>
    const float ChangeTimeValue = 4f;

    public GameObject ItemsParentsGo;
    private Transform ItemsTransform;
    private TweenPosition ItemsTp;


    private float PressStartTime;
    private float PressEndTime;

    float MaxX;
    float MaxY;

    float OffsetX;

    List<Vector3> v3List = new List<Vector3>();

    int position;

    /// <summary>
    /// Plain wrapper over position with no clamping.
    /// </summary>
    Int32 Position
    {
        get { return position; }
        set { position = value; }
    }

    /// <summary>
    /// 每个页面停留的时间
    /// </summary>
    private float ChangeTime = ChangeTimeValue;
    /// <summary>
    /// 设置有效时间 秒
    /// </summary>
    private float ValidTimeDiff = 0.5f;

    protected override void UIStart()
    {
        // Assigning replaces any handlers that other scripts set on this object's UIEventListener.
        UIEventListener.Get(this.gameObject).onDrag = KXonDrag;
        UIEventListener.Get(this.gameObject).onPress = KXonPress;
        UIEventListener.Get(this.gameObject).onClick = KXonClick;


        if (ItemsTransform == null)
        {
            // ItemsParentsGo must be assigned before UIStart runs; both lookups happen only while
            // the cached values are null.
            ItemsTransform = ItemsParentsGo.transform;
        }

        if (ItemsTp == null)
        {
            ItemsTp = ItemsParentsGo.GetComponent<TweenPosition>();
        }



    }

    private void KXonDrag(GameObject go, Vector2 delta)
    {


    }

    /// <summary>
    /// 当手指按下或抬起时
    /// </summary>
    /// <param name="go"></param>
    /// <param name="state"></param>
    private void KXonPress(GameObject go, bool state)
    {


    }


    private void KXonClick(GameObject go)
    {

    }

}
