/*
 * Reward cell. It shows an item icon, chosen by id or by sprite name, plus a quantity or other
 * text and an optional level label. It can also fade its panel out.
 */
using UnityEngine;

public class KXRewardItem : KXItemUI
{
    public UIPanel UP;
    public UILabel Level;
    public UISprite RewardBg;
    public UILabel RewardInfo;
    public UISprite RewardUISprite;
    public void SetLevel(string level)
    {
        // Level is optional. When present, it is switched on before its text is set. When absent,
        // the call does nothing.
        if (Level != null)
        {
            if (!Level.gameObject.activeSelf)
            {
                Level.gameObject.SetActive(true);
            }
            Level.text = level;
        }

    }

    public void SetReward(RewardModel r) {
        SetItemContent(r.ItemId);
        // The quantity is shown in yellow, so Qty 5 becomes [ffff00]5.
        SetText("[ffff00]" + r.Qty);
    }

    public void SetText(string text)
    {
        RewardInfo.text = text;
    }

    public void SetItemContent(int itemID)
    {
        Game.Singleton.SetSpriteName(RewardUISprite,ResourceNameUtil.BuildResourceName(itemID,ResourceDetail.ICON));
    }
    public void SetItemContent(string spriteName)
    {
        Game.Singleton.SetSpriteName(RewardUISprite, spriteName);
    }

    /// <summary>
    /// Setting the panel alpha to 0 hides everything under the panel. Nothing in this class sets it
    /// back.
    /// </summary>
    public void ResetAlpha()
    {
        if (UP != null)
        {
            UP.alpha = 0.0f;
        }
    }
}
