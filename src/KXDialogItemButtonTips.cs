using UnityEngine;

/// <summary>
/// Tips dialog content with a row of buttons; the listener gets the index of the pressed button
/// (0 left, 1 middle, 2 right) as a boxed int.
/// </summary>
public class KXDialogItemButtonTips : KXUI
{
    public enum Style
    {
        SUGGEST_CF,
        LUCKY_DRAW
    }

    public UILabel TipsLabel;
    public GameObject LeftButtonGo;
    public GameObject MiddleButtonGo;
    public GameObject RightButtonGo;

    /// <summary>
    /// SUGGEST_CF offers fight anyway (left) or upgrade (right); LUCKY_DRAW offers treasure
    /// hunting (middle).
    /// </summary>
    public void SetStyle(Style style)
    {
        bool suggest = style == Style.SUGGEST_CF;
        SetGOActive(LeftButtonGo, suggest);
        SetGOActive(RightButtonGo, suggest);
        SetGOActive(MiddleButtonGo, !suggest);
        if (suggest)
        {
            TipsLabel.text = "当前战力低于推荐战力，建议升级战机后再来挑战！";
        }
        else
        {
            TipsLabel.text = "经验卡不足，去寻宝可以获得更多经验卡哦！";
        }
    }

    public void LeftClick()
    {
        ButtonClick(0);
    }

    public void MiddleClick()
    {
        ButtonClick(1);
    }

    public void RightClick()
    {
        ButtonClick(2);
    }

    private void ButtonClick(int index)
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(index);
        }
    }
}
