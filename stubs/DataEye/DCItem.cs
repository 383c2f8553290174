// Stand-in for DataEye's item calls (DCItem): items bought, got and consumed.
public static class DCItem
{
    public static void buy(string itemId, string itemType, int itemCount, long virtualCurrency, string currencyType, string consumePoint)
    {
        DCAgent.Record("item.buy", itemId, itemType, itemCount, virtualCurrency, currencyType, consumePoint);
    }

    public static void get(string itemId, string itemType, int itemCount, string reason)
    {
        DCAgent.Record("item.get", itemId, itemType, itemCount, reason);
    }

    public static void consume(string itemId, string itemType, int itemCount, string reason)
    {
        DCAgent.Record("item.consume", itemId, itemType, itemCount, reason);
    }
}
