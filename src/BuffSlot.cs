/*
 * UI slot that shows a buff's sprite, name, level and hint. The level is clamped between 1 and the
 * max level, and every update hides the name, level and hint labels.
 */
using UnityEngine;

public class BuffSlot : MonoBehaviour
{
    public UISprite Sprite;
    public UILabel Name;
    public UILabel Level;
    public UILabel Hint;

    private int mLevel = 1;
    private int mMaxLevel = 1;
    public int GetLevel()
    {
        return mLevel;
    }

    public int MaxLevel
    {
        get { return mMaxLevel; }
    }
    public void SetLevel(int level)
    {
        // The value is clamped into 1..mMaxLevel, so the maximum must be set first.
        mLevel = Mathf.Clamp(level, 1, mMaxLevel);
        Level.text = "等级： " + level;
    }

    public void SetSprite(string spriteName)
    {
        Game.Singleton.SetSpriteName(Sprite, spriteName);
    }
    public void SetName(string name)
    {
        Name.text = name;
    }
    public void SetHint(string hint)
    {
        Hint.text = hint;
    }

    public void SetMaxLevel(int maxLevel)
    {
        mMaxLevel = Mathf.Clamp(maxLevel, 1, maxLevel);
    }

    public virtual void OnGameUpdate(float dt)
    {
        bool show = false;
        // show is always false, so each update hides these three labels while Sprite stays
        // visible.
        Name.gameObject.SetActive(show);
        Level.gameObject.SetActive(show);
        Hint.gameObject.SetActive(show);
    }
}
