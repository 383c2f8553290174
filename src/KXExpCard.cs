/*
 * Card for one experience item. setExp stores the item and shows its icon, quantity, name and
 * value. Click passes the stored Exp to the delegate, and SetState swaps the background between
 * the normal and selected sprites.
 */
using UnityEngine;

public class KXExpCard : KXItemUI 
{
    private const string NORMAL_BG = "UpgradeCard_info_BG_";
    private const string SELECT_BG = "UpgradeCard_info_BG_selected";
    public UISprite BgSprite;
    public UISprite ExpCardIconSprite;
    public UILabel ExpCardQtyLabel;
    public UILabel ExpCardNameLabel;
    public UILabel ExpValueLabel;
    private Exp exp;
    public Exp mExp
    {
        get
        {
            return exp;
        }
    }
    public void setExp(Exp exp)
    {
        this.exp = exp;
        Game.Singleton.SetSpriteName(ExpCardIconSprite, ResourceNameUtil.BuildResourceName(exp.Id, ResourceDetail.ICON));
        ExpCardQtyLabel.text = exp.Qty.ToString();
        ExpCardNameLabel.text = exp.Name;
        // The value is cast to int and given a plus sign, so 25.7 shows as +25.
        ExpValueLabel.text = "+" + (int)exp.ExpValue;
    }

    public void Click()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(exp);
        }

    }

    public void SetState(bool state)
    {
        if (state)
        {
            Game.Singleton.SetSpriteName(BgSprite, SELECT_BG);
        }
        else
        {
            Game.Singleton.SetSpriteName(BgSprite, NORMAL_BG);
        }

    }
}
