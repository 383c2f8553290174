using UnityEngine;

/// <summary>
/// Top-up prompt the battle shows when diamonds or coins run short (Battle.BattlePurchase and
/// Battle.BattlePurchaseCoin). The battle is paused while it is open.
/// </summary>
public class BattlePurchasePanel : MonoBehaviour
{
    public void Show()
    {
        gameObject.SetActive(true);
        GameScene.Singleton.SetGameTimeScale(0f);
    }

    /// <summary>The close button.</summary>
    public void Close()
    {
        gameObject.SetActive(false);
        GameScene.Singleton.SetGameTimeScale(1f);
    }
}
