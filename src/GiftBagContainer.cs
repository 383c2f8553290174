/// <summary>
/// Names for BigGiftBag product ids.
/// </summary>
public class GiftBagContainer
{
    public enum Index
    {
        /// <summary>The pack offered after a lost battle (GameFailConfig), at full price.</summary>
        战败购买原价礼包 = BigGiftBag.XXSuperMan_GIFT
    }
}
