/*
 * Shows one gift bag. The background, item graphics and hot tag follow the bag's free and hot
 * flags. The price is stored in hundredths and is shown on two labels with two decimals.
 */
using UnityEngine;

public class KXGiftbagitem : KXItemUI {

    public UISprite BgSprite;
    public GameObject HotTag;
    public UISprite ItemSprite;
    public UILabel ItemText;
    public UISprite QtySprite;
    public UISprite GetIt;
    public UILabel PriceLable;
    public UILabel PriceButtonLable;
    private BigGiftBag giftData;
    public BigGiftBag GiftData {
        get {
            return giftData;
        }
    }
    public void SetBigGiftBag(BigGiftBag b) {
        // b.IsFree is read before the null checks below, so b must not be null.
        if (b.IsFree) {
            if (BgSprite != null && b != null) {
                Game.Singleton.SetSpriteName(BgSprite, "FreeGift_BG");
            }
        }
        else {
            if (BgSprite != null && b != null) {
                Game.Singleton.SetSpriteName(BgSprite, b.SpriteName);
            }
        }
        // Item graphics show only for a free bag. ItemText and QtySprite are expected to be set
        // whenever ItemSprite is.
        if (ItemSprite != null) {
            SetGOActive(ItemSprite.gameObject, b.IsFree);
            SetGOActive(ItemText.gameObject, b.IsFree);
            SetGOActive(QtySprite.gameObject, b.IsFree);
        }
        SetGOActive(HotTag, b.IsHot);
        giftData = b;
        // A price of 1299 shows as ¥12.99. The #0.00 format keeps the leading zero, so 50 shows as
        // ¥0.50.
        float price = b.Price / 100f;
        PriceLable.text = "¥" + price.ToString("#0.00");
        PriceButtonLable.text = "¥" + price.ToString("#0.00");
    }
}
