// Stand-in for NGUI's input controls: UIButton, UIToggle, UIProgressBar, UISlider and
// UIEventListener. They react to the OnPress/OnClick/OnDrag messages that UITap sends, as
// UICamera sends them in NGUI.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public List<EventDelegate> onClick = new List<EventDelegate>();

    void OnClick()
    {
        if (enabled)
        {
            EventDelegate.Execute(onClick);
        }
    }
}

/// <summary>
/// A check box; toggles of the same non-zero group act as radio buttons, one of them on.
/// </summary>
public class UIToggle : MonoBehaviour
{
    private static List<UIToggle> msList = new List<UIToggle>();

    public int group;
    public bool startsActive;

    private bool mIsActive;
    private bool mStartDone;

    public bool value
    {
        get { return mStartDone ? mIsActive : startsActive; }
        set
        {
            if (!mStartDone)
            {
                startsActive = value;
            }
            else if (group == 0 || value)
            {
                Set(value);
            }
        }
    }

    void OnEnable()
    {
        msList.Add(this);
    }

    void OnDisable()
    {
        msList.Remove(this);
    }

    void Start()
    {
        mIsActive = !startsActive;
        mStartDone = true;
        Set(startsActive);
    }

    void OnClick()
    {
        if (enabled)
        {
            value = !value;
        }
    }

    private void Set(bool state)
    {
        if (mIsActive == state)
        {
            return;
        }
        if (group != 0 && state)
        {
            for (int i = 0; i < msList.Count; ++i)
            {
                UIToggle other = msList[i];
                if (other != this && other != null && other.group == group)
                {
                    other.Set(false);
                }
            }
        }
        mIsActive = state;
    }
}

public class UIProgressBar : MonoBehaviour
{
    private float mValue = 1f;

    public float value
    {
        get { return mValue; }
        set { mValue = Mathf.Clamp01(value); }
    }
}

public class UISlider : UIProgressBar
{
}

/// <summary>
/// Passes the input messages of its object to the delegates set on it.
/// </summary>
public class UIEventListener : MonoBehaviour
{
    public delegate void VoidDelegate(GameObject go);
    public delegate void BoolDelegate(GameObject go, bool state);
    public delegate void VectorDelegate(GameObject go, Vector2 delta);

    public VoidDelegate onClick;
    public BoolDelegate onPress;
    public VectorDelegate onDrag;

    void OnClick()
    {
        if (onClick != null)
        {
            onClick(gameObject);
        }
    }

    void OnPress(bool isPressed)
    {
        if (onPress != null)
        {
            onPress(gameObject, isPressed);
        }
    }

    void OnDrag(Vector2 delta)
    {
        if (onDrag != null)
        {
            onDrag(gameObject, delta);
        }
    }

    public static UIEventListener Get(GameObject go)
    {
        UIEventListener listener = go.GetComponent<UIEventListener>();
        if (listener == null)
        {
            listener = go.AddComponent<UIEventListener>();
        }
        return listener;
    }
}
