using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests : IDisposable
{
    readonly GameServer mServer = new GameServer();
    readonly List<string> mExceptions = new List<string>();

    public void Dispose()
    {
        EngineHost.Log = Console.WriteLine;
        mServer.Stop();
    }

    /// <summary>Starts online against the server stand-in; exceptions logged from then on are kept.</summary>
    Lobby StartOnline()
    {
        mServer.Start(Path.Combine(TestGame.AssetsFolder, "StreamingAssets/CSV"), 0);
        Lobby lobby = TestGame.StartToLobby(proxy: "http://127.0.0.1:" + mServer.Port);
        EngineHost.Log = line =>
        {
            Console.WriteLine(line);
            if (line.StartsWith("[Exception]"))
            {
                mExceptions.Add(line);
            }
        };
        return lobby;
    }

    static bool Shown(KXUI ui)
    {
        return ui.transform.localPosition.x == KXUI.ShowV3X;
    }

    static void Tap(Component c)
    {
        Assert.True(UITap.Tap(c.gameObject), c.name);
        TestGame.Run(1);
    }

    static void Tap(GameObject go)
    {
        Assert.True(UITap.Tap(go), go.name);
        TestGame.Run(1);
    }

    /// <summary>What the player holds of an item.</summary>
    static int Holding(int itemId)
    {
        switch (itemId)
        {
            case 10003: return PlayerInfo.Singleton.TotalCoin;
            case 10004: return PlayerInfo.Singleton.TotalShield;
            case 10006: return PlayerInfo.Singleton.TotalBomb;
            case 10007: return PlayerInfo.Singleton.TotalDiamond;
            default: return GameData.Singleton.MaterialPackage.GetQtyById(itemId);
        }
    }

    static readonly int[] Items = { 10003, 10004, 10006, 10007, 30301, 30302, 30303 };

    static Dictionary<int, int> Holdings()
    {
        return Items.ToDictionary(id => id, Holding);
    }

    /// <summary>The rewards the draw's tiles show: item id from the icon, quantity from the text.</summary>
    static List<KeyValuePair<int, int>> Tiles(GameObject group)
    {
        return group.GetComponentsInChildren<KXRewardItem>().Select(r => new KeyValuePair<int, int>(
            int.Parse(r.RewardUISprite.spriteName.Substring(r.RewardUISprite.spriteName.LastIndexOf('_') + 1)),
            int.Parse(r.RewardInfo.text.Replace("[ffff00]", "")))).ToList();
    }

    /// <summary>The holdings after the draw: before, less the price, plus what the tiles show.</summary>
    static Dictionary<int, int> After(Dictionary<int, int> before, int diamonds, IEnumerable<KeyValuePair<int, int>> rewards)
    {
        Dictionary<int, int> after = new Dictionary<int, int>(before);
        after[10007] -= diamonds;
        foreach (KeyValuePair<int, int> r in rewards)
        {
            after[r.Key] += r.Value;
        }
        return after;
    }

    /// <summary>Reads the player and the material package back from the save.</summary>
    static Dictionary<int, int> Saved()
    {
        PlayerInfo.Singleton.Load();
        GameData.Singleton.MaterialPackage.Load();
        return Holdings();
    }

    static int AlphaShown(GameObject group)
    {
        return group.GetComponentsInChildren<KXRewardItem>().Count(r => r.UP.alpha > 0f);
    }

    [Fact]
    public void LuckyDrawOneFreeThenPaidAndTenForNinetyEightDiamonds()
    {
        Lobby lobby = StartOnline();
        KXLuckyDrawPanel draw = (KXLuckyDrawPanel)lobby.LuckyDrawPanel;
        Tap(lobby.MainPanel.transform.Find("Go2LuckyDraw"));
        TestGame.RunUntil(() => Shown(draw) && GameData.Singleton.STime != null);
        TestGame.Run(1);
        Assert.Equal("btn_DT1_free", draw.mBtnOne.spriteName);

        // The free draw: nothing charged, one reward granted and shown, the next one free in 6 hours.
        Dictionary<int, int> before = Holdings();
        Tap(draw.mBtnOne);
        GameObject one = draw.mStep3.transform.Find("One").gameObject;
        List<KeyValuePair<int, int>> shown = Tiles(one);
        Assert.Single(shown);
        Assert.Equal(After(before, 0, shown), Holdings());
        Assert.Equal(GameData.Singleton.STime.time.ToString(), PlayerPrefs.GetString("lucky_draw_one_freetime"));
        TestGame.Run(45);
        Assert.Equal(1, AlphaShown(one));
        Assert.True(draw.mStep3.transform.Find("Btns").gameObject.activeSelf);
        Assert.Equal("btn_DT1more_normal", draw.mBtnOne2.spriteName);
        Assert.StartsWith("05:59:5", draw.mFreeTime2.text);

        // One more costs 10 diamonds: with none, a toast and the diamond shop instead.
        Tap(draw.mBtnOne2);
        Assert.Equal(After(before, 0, shown), Holdings());
        Assert.True(Shown(lobby.LobbyDialog));
        Assert.NotNull(lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemPurchase>());
        Tap(lobby.LobbyDialog.CloseCloneGo);

        PlayerInfo.Singleton.TotalDiamond = 200;
        before = Holdings();
        Tap(draw.mStep3.transform.Find("Btns/TenMore"));
        TestGame.Run(20);
        GameObject ten = draw.mStep3.transform.Find("Ten").gameObject;
        shown = Tiles(ten);
        Assert.Equal(10, shown.Count);
        Assert.Equal(After(before, 98, shown), Holdings());
        Assert.InRange(AlphaShown(ten), 1, 3);
        TestGame.Run(90);
        Assert.Equal(10, AlphaShown(ten));

        before = Holdings();
        Tap(draw.mBtnOne2);
        TestGame.Run(30);
        shown = Tiles(one);
        Assert.Equal(After(before, 10, shown), Holdings());
        Assert.Equal(After(before, 10, shown), Saved());
        Assert.Empty(mExceptions);
    }

    static string[] Toasts()
    {
        return UnityEngine.Object.FindObjectsOfType<Toast>().Select(t => t.u.text).ToArray();
    }

    static BigGiftBag Page(KXShopPanel shop)
    {
        return shop.ViewPager.GoList[shop.ViewPager.Position].GetComponent<KXGiftbagitem>().GiftData;
    }

    /// <summary>Waits for the page on show to be the bag and the last order's cooldown to end, and taps it.</summary>
    static void BuyPage(KXShopPanel shop, int productId)
    {
        TestGame.RunUntil(() => Page(shop).ProductId == productId && Game.Singleton.PurchaseCDTime == "0秒", 1200);
        Tap(shop.ConfigTouchRectGo);
    }

    static void Cooldown()
    {
        TestGame.RunUntil(() => Game.Singleton.PurchaseCDTime == "0秒", 400);
    }

    [Fact]
    public void ShopSellsTheBagsLeftAndDiamondPacksOnlyWhenPaid()
    {
        Lobby lobby = StartOnline();
        KXShopPanel shop = (KXShopPanel)lobby.ShopPanel;
        Tap(lobby.MainMenuPanel.transform.Find("Go2Shop"));
        TestGame.RunUntil(() => Shown(shop));
        Assert.Equal(new[] { 9, 10, 14, 11 }, shop.ViewPager.GoList.Select(g => g.GetComponent<KXGiftbagitem>().GiftData.ProductId));
        Assert.Equal("¥1.00", shop.ViewPager.GoList[0].GetComponent<KXGiftbagitem>().PriceLable.text);

        // Unpaid: nothing granted, the novice bag stays on sale.
        Dictionary<int, int> before = Holdings();
        BuyPage(shop, 9);
        Assert.Equal(before, Holdings());
        Assert.Equal(4, shop.ViewPager.GoList.Count);

        Billing.AnswerPaidOnce();
        BuyPage(shop, 9);
        Dictionary<int, int> after = new Dictionary<int, int>(before);
        after[10004] += 1;
        after[10006] += 1;
        after[30302] += 1;
        Assert.Equal(after, Holdings());
        Assert.Contains(BigGiftBag.GetGiftByProductId(9).BuySucString, Toasts());
        Assert.Equal(0, PlayerPrefs.GetInt("banner_Package_09"));
        Assert.Equal(new[] { 10, 14, 11 }, shop.ViewPager.GoList.Select(g => g.GetComponent<KXGiftbagitem>().GiftData.ProductId).OrderBy(i => i == 11 ? 99 : i));

        // The monthly card starts VIP, shown on the main panel.
        Billing.AnswerPaidOnce();
        BuyPage(shop, 11);
        Assert.True(PlayerInfo.Singleton.IsVip());
        Assert.Equal(30, PlayerInfo.Singleton.VipDueDate);
        Assert.Equal(2, shop.ViewPager.GoList.Count);
        Assert.Contains("30", ((KXMainPanel)lobby.MainPanel).VipLabel.text);

        // A diamond pack: unpaid nothing, paid 150 diamonds with 3 shields and 3 bombs.
        before = Holdings();
        Cooldown();
        Tap(shop.transform.Find("BSetOnClick"));
        Assert.Equal(before, Holdings());
        Cooldown();
        Billing.AnswerPaidOnce();
        Tap(shop.transform.Find("BSetOnClick"));
        after = new Dictionary<int, int>(before);
        after[10007] += 150;
        after[10004] += 3;
        after[10006] += 3;
        Assert.Equal(after, Holdings());
        Assert.Equal(after, Saved());
        Assert.Equal("150", shop.transform.root.GetComponentsInChildren<KXPlayerPropertyPanel>()[0].Diamond.transform.Find("Num").GetComponent<UILabel>().text);
        Assert.Empty(mExceptions);
    }
}
