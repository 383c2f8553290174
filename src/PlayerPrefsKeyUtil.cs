/// <summary>
/// PlayerPrefs keys and values shared by several screens.
/// </summary>
public static class PlayerPrefsKeyUtil
{
    public const string FAST_PURCHASE_STAMINA_ENABLE = "fast_purchase_stamina_enable";
    public const string FAST_PURCHASE_COIN_ENABLE = "fast_purchase_coin_enable";
    public const string KX_TRUE = "true";
}
