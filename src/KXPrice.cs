using UnityEngine;

/// <summary>
/// Prices in diamonds.
/// </summary>
public class KXPrice
{
    private const int LUCKY_DRAW_ONE_PRICE = 10;

    /// <summary>
    /// One lucky draw: free while PlayerPrefs "lucky_draw_one" is 0 (the free draw's countdown has
    /// run out), otherwise the one-draw price.
    /// </summary>
    public static int LUCKY_DRAW_ONE
    {
        get { return PlayerPrefs.GetInt("lucky_draw_one", 0) == 0 ? 0 : LUCKY_DRAW_ONE_PRICE; }
    }
}
