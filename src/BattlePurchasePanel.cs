using UnityEngine;

/// <summary>
/// Top-up prompt the battle shows when diamonds or coins run short (Battle.BattlePurchase and
/// Battle.BattlePurchaseCoin), with the packs of the lobby's purchase dialogs. The battle is
/// paused while it is open.
/// </summary>
public class BattlePurchasePanel : MonoBehaviour
{
    [Tooltip("兑换金币（花钻石）；否则购买钻石")]
    public bool ForCoins;
    public KXDialogItemPurchase Items;

    public void Show()
    {
        gameObject.SetActive(true);
        GameScene.Singleton.SetGameTimeScale(0f);
        if (ForCoins)
        {
            Items.SetItems(GameData.Singleton.CoinList);
        }
        else
        {
            Items.SetItems(GameData.Singleton.DiamondList);
        }
        Items.KXUIdelegate = Buy;
    }

    /// <summary>The close button.</summary>
    public void Close()
    {
        gameObject.SetActive(false);
        GameScene.Singleton.SetGameTimeScale(1f);
    }

    /// <summary>
    /// A card's buy button: diamonds are paid with money (Game.RMBPay), coins with diamonds. A
    /// pack bought closes the prompt.
    /// </summary>
    void Buy(object o)
    {
        Battle battle = GameScene.Singleton.mBattle;
        Diamond diamond = ((KXPurchaseCardItem)o).o as Diamond;
        if (diamond != null)
        {
            if (!Game.Singleton.RMBPay(diamond.PId, (payResult, b) =>
            {
                if (payResult == 0)
                {
                    b.Buy();
                    battle.ShowToast(b.BuySucString);
                    Close();
                }
            }))
            {
                battle.ShowToast("其他订单还在结算中," + Game.Singleton.PurchaseCDTime);
            }
            return;
        }
        Coin coin = (Coin)((KXPurchaseCardItem)o).o;
        if (PlayerInfo.Singleton.TotalDiamond < coin.Price)
        {
            battle.ShowToast("钻石不足。");
            Close();
            battle.BattlePurchase.Show();
            return;
        }
        PlayerInfo.Singleton.TotalDiamond -= coin.Price;
        int qty = coin.AddQty + coin.SubjoinQty;
        GameData.Singleton.MaterialPackage.CheckGoods((int)CardTypeUtil.CardTypeEnum.COIN_BAG, qty, coin.Price + "钻石兑换" + qty + "金币");
        battle.ShowToast("购买成功!\n金币*[ffff00]" + qty);
        Close();
    }
}
