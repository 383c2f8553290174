/*
 * Purchase card for a diamond or coin pack. SetDiamond and SetCoin store the pack in o and set the
 * icon, button sprite, button name, price label and quantity texts. Purchase hands this card to
 * the delegate, and the handler reads o to learn which pack was chosen.
 */
using UnityEngine;

public class KXPurchaseCardItem : KXItemUI
{
    public UISprite ObjectSprite;
    public UILabel FirstText;
    public UILabel SecondText;
    public UILabel ThirdlyText;
    public UILabel DiamondPriceLabel;
    public UILabel CoinPriceLabel;
    public UISprite PurchaseBtn;
    public GameObject ExpGo;
    public KXButton kxButton;
    private int PurchaseBtnY1;
    private int PurchaseBtnY2 = -21;
    /// <summary>
    /// Holds the last Diamond or Coin passed in and is replaced on each call. It stays null until
    /// one of those setters runs.
    /// </summary>
    public object o;
    public void SetExp(Exp exp)
    {
    }

    public void SetDiamond(Diamond d)
    {
        o = d;
        Game.Singleton.SetSpriteName(ObjectSprite, ResourceNameUtil.BuildResourceName((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG, ResourceDetail.ICON));
        Game.Singleton.SetSpriteName(PurchaseBtn, "btn_Purchase_WS");
        SetGOActive(DiamondPriceLabel.gameObject, true);
        SetGOActive(CoinPriceLabel.gameObject, false);

        kxButton.buttonName = ("购买" + d.AddQty + "钻石");

        // With a bonus, where SubjoinQty is above 0, three lines show: the base amount, a bonus
        // heading and the bonus. Without one, only the middle label shows, holding the base
        // amount.
        if (d.SubjoinQty > 0)
        {
            SetGOActive(FirstText.gameObject, true);
            SetGOActive(ThirdlyText.gameObject, true);
            FirstText.text = "[ffff00]" + d.AddQty + "[ffffff]钻石";
            SecondText.text = "[00c6ff]赠送";
            // The diamond bonus text comes from the Diamond itself, while the coin bonus text is
            // built here.
            ThirdlyText.text = d.SubjoinString();
        }
        else
        {
            SetGOActive(FirstText.gameObject, false);
            SecondText.text = "[ffff00]" + d.AddQty + "[ffffff]钻石";
            SetGOActive(ThirdlyText.gameObject, false);
        }

        // The F format uses the culture's default number of decimals, two in most cultures, so 6
        // shows as ¥6.00.
        DiamondPriceLabel.text = "¥" + string.Format("{0:F}",d.Price);
    }

    public void SetCoin(Coin c)
    {
        o = c;
        Game.Singleton.SetSpriteName(ObjectSprite, ResourceNameUtil.BuildResourceName((int)CardTypeUtil.CardTypeEnum.COIN_BAG, ResourceDetail.ICON));
        Game.Singleton.SetSpriteName(PurchaseBtn, "btn_Exchange_W");
        SetGOActive(DiamondPriceLabel.gameObject, false);
        SetGOActive(CoinPriceLabel.gameObject, true);

        kxButton.buttonName = ("兑换" + c.AddQty + "金币");

        if (c.SubjoinQty > 0)
        {
            SetGOActive(FirstText.gameObject, true);
            SetGOActive(ThirdlyText.gameObject, true);
            FirstText.text = "[ffff00]" + c.AddQty + "[ffffff]金币";
            SecondText.text = "[00c6ff]赠送";
            ThirdlyText.text = "[ffff00]" + c.SubjoinQty + "[ffffff]金币";
        }
        else
        {
            SetGOActive(FirstText.gameObject, false);
            SecondText.text = "[ffff00]" + c.AddQty + "[ffffff]金币";
            SetGOActive(ThirdlyText.gameObject, false);
        }

        // The coin price has no currency sign and no fixed decimals.
        CoinPriceLabel.text = c.Price.ToString();
    }

    /// <summary>
    /// Moves the button on Y only, keeping x and z.
    /// </summary>
    private void SetButtonPosition(float y)
    {
        PurchaseBtn.transform.localPosition = new Vector3(PurchaseBtn.transform.localPosition.x,
                      y, PurchaseBtn.transform.localPosition.z);
    }

    public void Purchase()
    {
        if(KXUIdelegate !=null)
        {
            KXUIdelegate(this);
        }

    }

    public void RefershQtyUI() { }
}
