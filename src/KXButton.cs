using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Button that shrinks while pressed and runs onSpineClick on click, logging the click under
/// buttonName. While buttonEnable is false (the stamina animation is playing) every KXButton
/// ignores presses and clicks.
/// </summary>
public class KXButton : MonoBehaviour
{
    public static bool buttonEnable = true;

    [HideInInspector]
    public List<EventDelegate> onSpineClick = new List<EventDelegate>();
    public string buttonName;

    public float scale = 0.9f;
    public float duration = 0.1f;

    private TweenScale mTweenScale;

    void Start()
    {
        UIEventListener listener = UIEventListener.Get(gameObject);
        listener.onPress = OnButtonPress;
        listener.onClick = OnButtonClick;

        // Begin starts the tween at once, so from and to are the current scale.
        mTweenScale = UITweener.Begin<TweenScale>(gameObject, duration);
        mTweenScale.from = transform.localScale;
        mTweenScale.to = transform.localScale;
    }

    void OnButtonPress(GameObject go, bool isPressed)
    {
        if (buttonEnable)
        {
            mTweenScale.from = transform.localScale;
            mTweenScale.to = isPressed ? new Vector3(scale, scale, scale) : Vector3.one;
            mTweenScale.ResetToBeginning();
            mTweenScale.PlayForward();
        }
    }

    void OnButtonClick(GameObject go)
    {
        if (buttonEnable)
        {
            DCEvent.onEvent("点击" + buttonName + "按钮");
            EventDelegate.Execute(onSpineClick);
        }
    }
}
