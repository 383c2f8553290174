// Stand-in for NGUI's tweens: UITweener and TweenPosition, TweenScale, TweenRotation, TweenAlpha,
// TweenColor. Each enabled tween advances every frame by Time.deltaTime, samples from -> to
// linearly and applies the value; a Once tween then disables itself and runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
    public enum Style
    {
        Once,
        Loop,
    }

    public Style style = Style.Once;
    public float duration = 1f;
    public List<EventDelegate> onFinished = new List<EventDelegate>();

    private float mFactor;

    protected virtual void Start()
    {
        Update();
    }

    protected void Update()
    {
        float delta = (duration > 0f) ? Time.deltaTime / duration : 1000f;
        mFactor += delta;
        if (style == Style.Loop && mFactor > 1f)
        {
            mFactor -= Mathf.Floor(mFactor);
        }

        if (style == Style.Once && (duration == 0f || mFactor > 1f))
        {
            mFactor = Mathf.Clamp01(mFactor);
            Sample(mFactor, true);
            enabled = false;
            // The callbacks run from a fresh list; the ones they did not replace stay for next time.
            List<EventDelegate> finished = onFinished;
            onFinished = new List<EventDelegate>();
            EventDelegate.Execute(finished);
            for (int i = 0; i < finished.Count; ++i)
            {
                if (finished[i] != null)
                {
                    EventDelegate.Add(onFinished, finished[i]);
                }
            }
        }
        else
        {
            Sample(mFactor, false);
        }
    }

    private void Sample(float factor, bool isFinished)
    {
        OnUpdate(Mathf.Clamp01(factor), isFinished);
    }

    protected abstract void OnUpdate(float factor, bool isFinished);

    public void SetOnFinished(EventDelegate.Callback del)
    {
        EventDelegate.Set(onFinished, del);
    }

    public void PlayForward()
    {
        enabled = true;
        Update();
    }

    /// <summary>
    /// Back to the start, applied at once.
    /// </summary>
    public void ResetToBeginning()
    {
        mFactor = 0f;
        Sample(mFactor, false);
    }

    /// <summary>
    /// Adds the tween to go if it has none, and starts it forward from the beginning, once.
    /// </summary>
    public static T Begin<T>(GameObject go, float duration) where T : UITweener
    {
        T comp = go.GetComponent<T>();
        if (comp == null)
        {
            comp = go.AddComponent<T>();
        }
        comp.duration = duration;
        comp.mFactor = 0f;
        comp.style = Style.Once;
        comp.enabled = true;
        return comp;
    }
}

public class TweenPosition : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localPosition = from * (1f - factor) + to * factor;
    }
}

public class TweenScale : UITweener
{
    public Vector3 from = Vector3.one;
    public Vector3 to = Vector3.one;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localScale = from * (1f - factor) + to * factor;
    }
}

public class TweenRotation : UITweener
{
    public Vector3 from;
    public Vector3 to;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        transform.localRotation = Quaternion.Euler(new Vector3(
            Mathf.Lerp(from.x, to.x, factor),
            Mathf.Lerp(from.y, to.y, factor),
            Mathf.Lerp(from.z, to.z, factor)));
    }
}

/// <summary>
/// Fades the UIRect on its object (widget or panel); else the colour of its renderer's material;
/// else the first UIRect below it.
/// </summary>
public class TweenAlpha : UITweener
{
    public float from = 1f;
    public float to = 1f;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        float value = Mathf.Lerp(from, to, factor);
        UIRect rect = GetComponent<UIRect>();
        Renderer ren = (rect == null) ? GetComponent<Renderer>() : null;
        if (ren != null)
        {
            Color c = ren.material.color;
            c.a = value;
            ren.material.color = c;
            return;
        }
        if (rect == null)
        {
            rect = GetComponentInChildren<UIRect>();
        }
        if (rect != null)
        {
            rect.alpha = value;
        }
    }
}

/// <summary>
/// Colours the widget on its object; else its renderer's material; else the first widget below it.
/// </summary>
public class TweenColor : UITweener
{
    public Color from = Color.white;
    public Color to = Color.white;

    protected override void OnUpdate(float factor, bool isFinished)
    {
        Color value = Color.Lerp(from, to, factor);
        UIWidget widget = GetComponent<UIWidget>();
        Renderer ren = (widget == null) ? GetComponent<Renderer>() : null;
        if (ren != null)
        {
            ren.material.color = value;
            return;
        }
        if (widget == null)
        {
            widget = GetComponentInChildren<UIWidget>();
        }
        if (widget != null)
        {
            widget.color = value;
        }
    }
}
