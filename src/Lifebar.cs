/*
 * Shows health as stacked colour layers: the foreground takes the current layer's colour and the
 * background the next lower one, and the background is hidden once the last layer is reached.
 * SetValue only stores the value, leaving display to subclasses.
 */
using UnityEngine;

public class Lifebar : MonoBehaviour {
    public UISprite Background;
    public UISprite Foreground;
    public Color[] colors = { Color.red, Color.yellow, Color.cyan, Color.blue, Color.magenta };
    protected int mIndex;
    protected int mMaxIndex;
    private float mValue;

    public virtual void OnGameInitialize()
    {
        if (Background == null)
        {
            KXDebug.LogError(name + "丢失Background组件！");
            return;
        }
        if (Foreground == null)
        {
            KXDebug.LogError(name + "丢失Foreground组件！");
            return;
        }
        Foreground.color = colors[0];
        SetMaxIndex(1);
    }

    public float value { get { return mValue; } }
    public int Index { get { return mIndex; } }
    public int MaxIndex { get { return mMaxIndex; } }

    public virtual void SetValue(float value)
    {
        mValue = value;
    }

    /// <summary>
    /// Clamps to the colour count, then steps down once through ChangeColor: SetMaxIndex(3) leaves
    /// index 2, background colors[1], foreground colors[2]; SetMaxIndex(1) leaves index 0 with the
    /// background hidden.
    /// </summary>
    public void SetMaxIndex(int index)
    {
        mMaxIndex = index <= colors.Length ? index : colors.Length;
        mIndex = mMaxIndex;
        ChangeColor();
        if (mIndex >= 1 && !Background.enabled)
            Background.enabled = true;
    }

    public virtual bool ChangeColor()
    {
        if (mIndex <= 0)
            return false;

        mIndex--;
        if (mIndex >= 1)
        {
            Background.color = colors[mIndex - 1];
            Foreground.color = colors[mIndex];
        }
        else
        {
            Background.enabled = false;
            Foreground.color = colors[0];
        }

        return true;
    }
}
