/// <summary>
/// The currencies Lobby.Purchase charges in. The values are their material ids, so they can be
/// passed to MaterialPackageContainer.CheckGoods.
/// </summary>
public class CardTypeUtil
{
    public enum CardTypeEnum
    {
        COIN_BAG = 10003,
        STAMINA_BOTTLE = 10005,
        DIAMOND_BAG = 10007
    }
}
