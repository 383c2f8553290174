/*
 * Purchase dialog that relays clicks from its cards. UIAwake points each card's delegate at
 * ItemClick, which forwards the clicked object to this dialog's own delegate. SetItems fills the
 * cards from a list, matched by index.
 */
using System.Collections.Generic;

public class KXDialogItemPurchase : KXUI
{
    public List<KXPurchaseCardItem> CardItems;

    protected override void UIAwake()
    {
        foreach (KXPurchaseCardItem item in CardItems)
        {
            item.KXUIdelegate = new KXUI.UIdelegate(ItemClick);
        }
    }

    void ItemClick(object o)
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(o);
        }
    }

    public void SetItems(List<Exp> expList)
    {
        int length = CardItems.Count;
        // The loop runs over the card count, not the list. The list must hold at least as many
        // entries as there are cards, and any extra entries are ignored.
        for (int i = 0; i < length; i++)
        {
            CardItems[i].SetExp(expList[i]);
        }
    }
    public void SetItems(List<Diamond> diamondList)
    {
        int length = CardItems.Count;
        for (int i = 0; i < length; i++)
        {
            CardItems[i].SetDiamond(diamondList[i]);
        }
    }
    public void SetItems(List<Coin> coinList)
    {
        int length = CardItems.Count;
        for (int i = 0; i < length; i++)
        {
            CardItems[i].SetCoin(coinList[i]);
        }
    }

}
