/// <summary>
/// @Description: 商店面板
/// </summary>

using UnityEngine;
using System.Collections.Generic;

public class KXShopPanel : KXPanel
{
    public GameObject ConfigTouchRectGo;
    public GameObject Action1;
    public GameObject Action2;

    public KXViewPager ViewPager;
    int currentClickIndex;
    List<GameObject> GoList = new List<GameObject>();
    List<GameObject> rootGoList = new List<GameObject>();
    /// <summary>
    /// Builds one gift item for each product that can still be bought, in the order listed. A
    /// product with no gift, or with a buy count of 0, gets no page.
    /// </summary>
    protected override void UIStart()
    {
        GoList.Clear();
        SetGift(BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_9));
        SetGift(BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_10));
        SetGift(BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_14));
        SetGift(BigGiftBag.GetGiftByProductId((int)Game.RMB_GOODS.goods_11));

        ViewPager.KXViewPagerdelegate = ViewPagerClick;
        ViewPager.SetGameObjects(GoList);
        ViewPager.SetUpdateEnable(false);

        // Popup15Enable picks the layout. When true, Action1 shows and the touch rect, Action2 and
        // minimal touch mode are off; when false, the reverse.
        bool changStyle = GameData.Singleton.PopContainer.Popup15Enable;
        ViewPager.MinTouchMode = !changStyle;
        SetGOActive(ConfigTouchRectGo, !changStyle);
        SetGOActive(Action1, changStyle);
        SetGOActive(Action2, !changStyle);
    }

    /// <summary>
    /// Each built item goes into both lists. rootGoList is what PanelShow later uses to refill the
    /// pager's slots.
    /// </summary>
    void SetGift(BigGiftBag b)
    {
        if (b != null && b.CanBuyCount != 0)
        {
            GameObject go = BuildUIPrefab("KXGiftbagitem");
            KXGiftbagitem kx = go.GetComponent<KXGiftbagitem>();
            if (kx != null)
            {
                kx.SetBigGiftBag(b);
            }
            GoList.Add(go);
            rootGoList.Add(go);
        }
    }

    void ViewPagerClick(int index, GameObject o)
    {
        // The purchase callback reads this field, not the index argument, so it removes whichever
        // page was clicked last when the payment result arrives.
        currentClickIndex = index;
        ViewPager.SetUpdateEnable(false);
        KXGiftbagitem kx = o.GetComponent<KXGiftbagitem>();
        if (kx != null)
        {
            DCEvent.onEvent("点击商店banner人民币购买 id : " + kx.GiftData.ProductId + "按钮");
            mLobby.GamePurchase(kx.GiftData.ProductId, delegate(int payResult, BigGiftBag b)
            {
                // Only a result of 0 counts as a completed purchase; any other result changes
                // nothing.
                if (payResult == 0)
                {
                    b.Buy();
                    if (b.CanBuyCount == 0)
                    {
                        ViewPager.RemoveItem(currentClickIndex);
                    }
                    if (b.ProductId == 11)
                    {
                        PlayerInfo.Singleton.PurchaseVipSuc();
                        mLobby.RefreshVipInfo();
                    }
                    mLobby.RefreshPlayerProperty();
                    ShowToast(b.BuySucString);
                }
            });
            // Pager updates are paused while the click is handled. They are turned back on once
            // the purchase request has been issued, not when its result comes back.
            ViewPager.SetUpdateEnable(true);
        }
    }

    protected override void PanelShow()
    {
        //传到viewpage中的go物体被删除时会在viewpage中report错，把被删除了的go删除并更新viewpage中的出错数组
        for (int i = 0; i < rootGoList.Count; i++)
        {
            // Destroyed Unity objects compare equal to null. The i-- re-checks the slot that
            // RemoveAt shifted down, so two neighbouring dead entries are both removed.
            if (rootGoList[i] == null)
            {
                rootGoList.RemoveAt(i);
                i--;
            }
        }
        // Copies the surviving objects into the pager slot by slot. This expects rootGoList to
        // have at least as many entries as ViewPager.GoList.
        for (int i = 0; i < ViewPager.GoList.Count; i++)
        {
            ViewPager.GoList[i] = rootGoList[i];
        }
        // The index only advances when an item is kept; after a removal the same index is checked
        // again. The loop therefore ends only because each removal shortens GoList.
        int index = 0;
        //update UI
        while (index < GoList.Count)
        {
            KXGiftbagitem kx = GoList[index].GetComponent<KXGiftbagitem>();
            BigGiftBag dd = kx.GiftData;
            //已达上限 或已获得的军团小号，则显示不同
            if (dd == null || dd.CanBuyCount == 0
                || (dd.ProductId == (int)Game.RMB_GOODS.goods_10 && GameData.Singleton.GangContainer.IsByGangById((int)Game.SpecialReward.GangAssistant)))
            {
                ViewPager.RemoveItemKeepLayout(index);
            }
            else
            {
                index++;
            }
        }
        ViewPager.Reset();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel);
        mLobby.BackId = Lobby.MAIN;
        ShowUI((int)KXUIStruct.BOTTOM, null);
        HideUI((int)KXUIStruct.TOP, null);
        ShowUI((int)KXUIStruct.MIDDLE, new Title(true, Title.SHOP, false));
        mLobby.HideCombatPower();
        ViewPager.SetUpdateEnable(true);

        // The popup-4 offer appears only after tutorial event 430 is finished. The callback is
        // registered first and cleared again if ShowGift reports that it showed nothing, so no
        // stale callback stays on the shared gift panel.
        if (KXTutorial.Singleton.IsEventFinished(430))
        {
            if (GameData.Singleton.PopContainer.CheckPopup4())
            {
                mLobby.GiftPackagePanel.PurchaseStateCallback = GiftPurchaseCallback;
                if (!mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(4)))
                {
                    mLobby.GiftPackagePanel.PurchaseStateCallback = null;
                }
            }
        }
    }

    void GiftPurchaseCallback(bool f)
    {
        // Cleared first so the shared gift panel does not call back into the shop later. After a
        // successful purchase the same pruning as in PanelShow runs again.
        mLobby.GiftPackagePanel.PurchaseStateCallback = null;
        if (f)
        {
            int index = 0;
            //update UI
            while (index < GoList.Count)
            {
                KXGiftbagitem kx = GoList[index].GetComponent<KXGiftbagitem>();
                BigGiftBag dd = kx.GiftData;
                if (dd == null || dd.CanBuyCount == 0
                    || (dd.ProductId == (int)Game.RMB_GOODS.goods_10 && GameData.Singleton.GangContainer.IsByGangById((int)Game.SpecialReward.GangAssistant)))
                {
                    ViewPager.RemoveItemKeepLayout(index);
                }
                else
                {
                    index++;
                }
            }
            ViewPager.Reset();
        }
    }

    protected override void PanelHide()
    {
        // Stops the pager's per-frame updates while the shop is hidden; PanelShow turns them back
        // on.
        ViewPager.SetUpdateEnable(false);
    }

    void Purchase(int pId)
    {
        DCEvent.onEvent("点击商店人民币购买id : " + pId + "按钮");
        // A successful buy here only runs the gift's Buy step, the toast and the property refresh;
        // no page is removed.
        mLobby.GamePurchase(pId, delegate(int payResult, BigGiftBag b)
        {
            if (payResult == 0)
            {
                b.Buy();
                ShowToast(b.BuySucString);
                mLobby.RefreshPlayerProperty();
            }
        });

    }

    /// <summary>
    /// The three buttons buy goods_2, goods_3 and goods_4 respectively.
    /// </summary>
    public void ASetOnClick()
    {
        Purchase((int)Game.RMB_GOODS.goods_2);
    }

    public void BSetOnClick()
    {
        Purchase((int)Game.RMB_GOODS.goods_3);
    }

    public void CSetOnClick()
    {
        Purchase((int)Game.RMB_GOODS.goods_4);
    }
    public override string GetBackgroundSpriteName()
    {
        return "Background2";
    }
}
