/*
 * Drives the game's purchase flows end to end against a local server: the lucky draw, shop bags,
 * diamond packs, gift popups, currency exchanges and fast-purchase settings. Each test starts
 * online through StartOnline, which also hooks the engine log, and ends by asserting that no
 * exception line was collected. Holdings snapshots coin, shield, bomb, diamond and material
 * counts, After computes the expected totals and Saved re-reads them from the save, so each
 * purchase is checked both live and as stored. Billing.AnswerPaidOnce before a tap makes the next
 * order answer paid, and the tests treat orders without it as unpaid. BuyPage and Cooldown wait
 * for the purchase cooldown text to read "0秒" before placing another order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// xUnit builds a new instance for each test and disposes it afterwards, so every test gets its own
/// server and its own exception list.
/// </summary>
public class PurchaseTests : IDisposable
{
    readonly GameServer mServer = new GameServer();
    /// <summary>
    /// Filled by the log hook set in StartOnline.
    /// </summary>
    readonly List<string> mExceptions = new List<string>();

    public void Dispose()
    {
        // Puts back plain console logging, so later tests' log lines no longer go into this
        // instance's list.
        EngineHost.Log = Console.WriteLine;
        mServer.Stop();
    }

    /// <summary>
    /// Starts online against the server stand-in, with the given Assets or the repository's;
    /// exceptions logged from then on are kept.
    /// </summary>
    Lobby StartOnline(string assets = null)
    {
        assets = assets ?? TestGame.AssetsFolder;
        // The server reads the same CSV folder as the game, so a test's changed copy of Assets
        // reaches both. The proxy on the next line is built from mServer.Port after Start, so the
        // server must be started first.
        mServer.Start(Path.Combine(assets, "StreamingAssets/CSV"), 0);
        Lobby lobby = TestGame.StartToLobby(dataFolder: assets, proxy: "http://127.0.0.1:" + mServer.Port);
        // Set only after StartToLobby, so lines logged during start are printed but not collected.
        EngineHost.Log = line =>
        {
            Console.WriteLine(line);
            // Thrown in a frame ([Exception]) or in a button's or tween's call ([Error]).
            if (line.StartsWith("[Exception]") || line.StartsWith("[Error]") && line.Contains("Exception"))
            {
                mExceptions.Add(line);
            }
        };
        // The day's sign-in reward taken, the main screen is up.
        Tap(lobby.SignPanel.transform.Find("TakenRewardGo"));
        TestGame.RunUntil(() => Shown(lobby.MainPanel));
        return lobby;
    }

    static bool Shown(KXUI ui)
    {
        // An exact float comparison, so a panel still tweening in or out counts as not shown.
        return ui.transform.localPosition.x == KXUI.ShowV3X;
    }

    static void Tap(Component c)
    {
        Tap(c.gameObject);
    }

    static void Tap(GameObject go)
    {
        // Fails naming the object when the tap finds nothing to hit, then runs one frame so that
        // effects deferred to the next frame are visible to the caller.
        Assert.True(UITap.Tap(go), go.name);
        TestGame.Run(1);
    }

    /// <summary>What the player holds of an item.</summary>
    static int Holding(int itemId)
    {
        // The four currency ids read PlayerInfo totals (coin, shield, bomb, diamond); any other id
        // is looked up in the material package.
        switch (itemId)
        {
            case 10003: return PlayerInfo.Singleton.TotalCoin;
            case 10004: return PlayerInfo.Singleton.TotalShield;
            case 10006: return PlayerInfo.Singleton.TotalBomb;
            case 10007: return PlayerInfo.Singleton.TotalDiamond;
            default: return GameData.Singleton.MaterialPackage.GetQtyById(itemId);
        }
    }

    /// <summary>
    /// The ids that Holdings compares. A reward whose id is not listed here makes After throw,
    /// because += reads the missing key first.
    /// </summary>
    static readonly int[] Items = { 10003, 10004, 10006, 10007, 30301, 30302, 30303 };

    static Dictionary<int, int> Holdings()
    {
        return Items.ToDictionary(id => id, Holding);
    }

    /// <summary>The rewards the draw's tiles show: item id from the icon, quantity from the text.</summary>
    static List<KeyValuePair<int, int>> Tiles(GameObject group)
    {
        // The id is the sprite name after its last underscore, for example "x_30302" gives 30302.
        // The quantity is the label with its yellow colour tag removed; int.Parse throws if any
        // other markup remains.
        return group.GetComponentsInChildren<KXRewardItem>().Select(r => new KeyValuePair<int, int>(
            int.Parse(r.RewardUISprite.spriteName.Substring(r.RewardUISprite.spriteName.LastIndexOf('_') + 1)),
            int.Parse(r.RewardInfo.text.Replace("[ffff00]", "")))).ToList();
    }

    /// <summary>The holdings after the draw: before, less the price, plus what the tiles show.</summary>
    static Dictionary<int, int> After(Dictionary<int, int> before, int diamonds, IEnumerable<KeyValuePair<int, int>> rewards)
    {
        // Works on a copy, so the caller's snapshot stays usable. Example: 200 diamonds before,
        // price 98, and tiles showing 5 diamonds give 200 - 98 + 5 = 107.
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
        // Comparing these reloaded values with the expected totals shows that the purchase reached
        // the save, not only memory.
        PlayerInfo.Singleton.Load();
        GameData.Singleton.MaterialPackage.Load();
        return Holdings();
    }

    static int AlphaShown(GameObject group)
    {
        // Counts the tiles that have started to fade in, which shows how far the reveal has got.
        return group.GetComponentsInChildren<KXRewardItem>().Count(r => r.UP.alpha > 0f);
    }

    [Fact]
    public void LuckyDrawOneFreeThenPaidAndTenForNinetyEightDiamonds()
    {
        Lobby lobby = StartOnline();
        KXLuckyDrawPanel draw = (KXLuckyDrawPanel)lobby.LuckyDrawPanel;
        Tap(lobby.MainPanel.transform.Find("Go2LuckyDraw"));
        // The free draw's time is stored from the server time, so the panel is not used until
        // STime has arrived.
        TestGame.RunUntil(() => Shown(draw) && GameData.Singleton.STime != null);
        TestGame.Run(1);
        Assert.Equal("btn_DT1_free", draw.mBtnOne.spriteName);

        // The free draw: nothing charged, one reward granted and shown, the next one free in 6 hours.
        Dictionary<int, int> before = Holdings();
        Tap(draw.mBtnOne);
        GameObject one = draw.mStep3.transform.Find("One").gameObject;
        List<KeyValuePair<int, int>> shown = Tiles(one);
        Assert.Single(shown);
        // The free draw costs nothing, so the expected holdings are the old ones plus the single
        // tile.
        Assert.Equal(After(before, 0, shown), Holdings());
        // The last free draw is stored as the server time in text; the six-hour test below writes
        // this key directly.
        Assert.Equal(GameData.Singleton.STime.time.ToString(), PlayerPrefs.GetString("lucky_draw_one_freetime"));
        TestGame.Run(45);
        Assert.Equal(1, AlphaShown(one));
        Assert.True(draw.mStep3.transform.Find("Btns").gameObject.activeSelf);
        Assert.Equal("btn_DT1more_normal", draw.mBtnOne2.spriteName);
        // 45 frames at 1/30 s each is 1.5 s of frame time. The prefix leaves the last seconds
        // digit open.
        Assert.StartsWith("05:59:5", draw.mFreeTime2.text);

        // One more costs 10 diamonds: with none, a toast and the diamond shop instead.
        Tap(draw.mBtnOne2);
        // The player holds no diamonds at this point, so nothing is charged.
        Assert.Equal(After(before, 0, shown), Holdings());
        Assert.True(Shown(lobby.LobbyDialog));
        Assert.NotNull(lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemPurchase>());
        Tap(lobby.LobbyDialog.CloseCloneGo);

        // 200 covers the ten-draw at 98 and one more at 10.
        PlayerInfo.Singleton.TotalDiamond = 200;
        before = Holdings();
        Tap(draw.mStep3.transform.Find("Btns/TenMore"));
        TestGame.Run(20);
        GameObject ten = draw.mStep3.transform.Find("Ten").gameObject;
        shown = Tiles(ten);
        Assert.Equal(10, shown.Count);
        Assert.Equal(After(before, 98, shown), Holdings());
        // Tiles are revealed one after another: only the first few are visible after 20 frames,
        // and all ten after 90 more.
        Assert.InRange(AlphaShown(ten), 1, 3);
        TestGame.Run(90);
        Assert.Equal(10, AlphaShown(ten));

        before = Holdings();
        Tap(draw.mBtnOne2);
        TestGame.Run(30);
        shown = Tiles(one);
        Assert.Equal(After(before, 10, shown), Holdings());
        // Reloaded from the save last, after the live check on the line before.
        Assert.Equal(After(before, 10, shown), Saved());
        Assert.Empty(mExceptions);
    }

    static string[] Toasts()
    {
        return UnityEngine.Object.FindObjectsOfType<Toast>().Select(t => t.u.text).ToArray();
    }

    static BigGiftBag Page(KXShopPanel shop)
    {
        // The gift data of the page the pager currently shows.
        return shop.ViewPager.GoList[shop.ViewPager.Position].GetComponent<KXGiftbagitem>().GiftData;
    }

    /// <summary>Waits for the page on show to be the bag and the last order's cooldown to end, and taps it.</summary>
    static void BuyPage(KXShopPanel shop, int productId)
    {
        // Waits up to 1200 frames for the pager to come round to the bag and for any earlier
        // order's cooldown to run out; the tap then orders whatever page is shown.
        TestGame.RunUntil(() => Page(shop).ProductId == productId && Game.Singleton.PurchaseCDTime == "0秒", 1200);
        Tap(shop.ConfigTouchRectGo);
    }

    static void Cooldown()
    {
        // 400 frames at 1/30 s is about 13 s of frame time, longer than the "10秒" cooldown an
        // order starts.
        TestGame.RunUntil(() => Game.Singleton.PurchaseCDTime == "0秒", 400);
    }

    [Fact]
    public void ShopSellsTheBagsLeftAndDiamondPacksOnlyWhenPaid()
    {
        Lobby lobby = StartOnline();
        KXShopPanel shop = (KXShopPanel)lobby.ShopPanel;
        Tap(lobby.MainMenuPanel.transform.Find("Go2Shop"));
        TestGame.RunUntil(() => Shown(shop));
        // Bags 9, 10, 14 and 11 are on sale at first, in that order.
        Assert.Equal(new[] { 9, 10, 14, 11 }, shop.ViewPager.GoList.Select(g => g.GetComponent<KXGiftbagitem>().GiftData.ProductId));
        Assert.Equal("¥1.00", shop.ViewPager.GoList[0].GetComponent<KXGiftbagitem>().PriceLable.text);

        // Unpaid: nothing granted, the novice bag stays on sale.
        Dictionary<int, int> before = Holdings();
        // The unpaid order still starts a cooldown, so the next BuyPage waits it out before
        // ordering again.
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
        // Sorted, because removing a bag may change the order of the pages left.
        Assert.Equal(new[] { 10, 11, 14 }, shop.ViewPager.GoList.Select(g => g.GetComponent<KXGiftbagitem>().GiftData.ProductId).OrderBy(i => i));

        // The monthly card starts VIP, shown on the main panel.
        Billing.AnswerPaidOnce();
        BuyPage(shop, 11);
        Assert.True(PlayerInfo.Singleton.IsVip());
        Assert.Equal(30, PlayerInfo.Singleton.VipDueDate);
        // Two of the four bags are left after 9 and 11 are bought.
        Assert.Equal(2, shop.ViewPager.GoList.Count);
        Assert.Contains("30", ((KXMainPanel)lobby.MainPanel).VipLabel.text);

        // A diamond pack: unpaid nothing, paid 150 diamonds with 3 shields and 3 bombs.
        before = Holdings();
        // Tapping the pack directly does not wait the way BuyPage does, so each order here waits
        // for the cooldown first.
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
        // The player had no diamonds before, so the bar shows exactly the 150 the pack granted.
        Assert.Equal("150", Label(lobby.PlayerProperty, "Diamond/Num"));

        // Back in the shop later: the two bags left, laid out alone.
        Tap(lobby.TitlePanel.transform.Find("BackBtnGo"));
        Tap(lobby.MainMenuPanel.transform.Find("Go2Shop"));
        TestGame.Run(1);
        Assert.Equal(new[] { 10, 14 }, shop.ViewPager.GoList.Select(g => g.GetComponent<KXGiftbagitem>().GiftData.ProductId).OrderBy(i => i));
        // The pager holds only two page objects, so the sold bags' pages were not left behind.
        Assert.Equal(2, shop.ViewPager.ItemsParentsGo.transform.childCount);
        Assert.Empty(mExceptions);
    }

    static int Bag(KXGiftPackagePanel gift)
    {
        // 0 stands for no offer on screen, which keeps it apart from any bag id.
        return Shown(gift) ? gift.gItem.GiftData.ProductId : 0;
    }

    [Fact]
    public void GiftOffersWalkTheirBagsAndGrantOnlyWhenPaid()
    {
        Lobby lobby = StartOnline();
        KXGiftPackagePanel gift = lobby.GiftPackagePanel;
        KXMainPanel main = (KXMainPanel)lobby.MainPanel;
        PlayerPrefs.SetInt("tutorial_event_430", 1);

        // Back on the main screen after the tutorial: popup 1 offers bag 9, then bag 10.
        Tap(main.transform.Find("Go2LuckyDraw"));
        TestGame.Run(2);
        Tap(lobby.TitlePanel.transform.Find("BackBtnGo"));
        TestGame.Run(2);
        Assert.Equal(9, Bag(gift));
        // While bag 9 is offered, back is locked and the close button stays hidden; after 95
        // frames it shows, and tapping it moves on to bag 10 instead of closing the offer.
        Assert.True(gift.fingerGo.activeSelf);
        Assert.Equal(Lobby.BACK_LOCKED, lobby.BackId);
        Assert.False(gift.closeButtonGo.activeSelf);
        TestGame.Run(95);
        Tap(gift.closeButtonGo);
        TestGame.Run(1);
        Assert.Equal(10, Bag(gift));

        Dictionary<int, int> before = Holdings();
        Billing.AnswerPaidOnce();
        Tap(gift.getItSprite);
        TestGame.Run(1);
        Assert.False(Shown(gift));
        // With the offer closed, back goes back to exiting the game.
        Assert.Equal(Lobby.BACK_EXIT_GAME, lobby.BackId);
        Assert.True(GameData.Singleton.GangContainer.IsByGangById(1002));
        Assert.Equal(before[10004] + 3, Holding(10004));

        // The VIP offer: unpaid, nothing; closed by its close button.
        Cooldown();
        Tap(main.VipGroup);
        TestGame.Run(1);
        Assert.Equal(11, Bag(gift));
        Tap(gift.getItSprite);
        // The order was unpaid, so VIP is not granted.
        Assert.False(PlayerInfo.Singleton.IsVip());
        TestGame.Run(95);
        Tap(gift.closeButtonGo);
        TestGame.Run(1);
        Assert.False(Shown(gift));

        // The extreme offer: paid, the fighter 1005 is owned and the offer leaves the main screen.
        Assert.True(main.ExtremeGo.activeSelf);
        Cooldown();
        Tap(main.ExtremeGo);
        TestGame.Run(1);
        Assert.Equal(13, Bag(gift));
        Billing.AnswerPaidOnce();
        Tap(gift.getItSprite);
        TestGame.Run(1);
        Assert.True(GameData.Singleton.GangContainer.IsByGangById(1005));
        Assert.False(main.ExtremeGo.activeSelf);
        Assert.Empty(mExceptions);
    }

    static KXPurchaseCardItem Card(Lobby lobby, int index)
    {
        Assert.True(Shown(lobby.LobbyDialog));
        // Checks that the dialog is up first, so a failure points here and not at a null
        // reference.
        return lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemPurchase>().CardItems[index];
    }

    static string Label(Component panel, string path)
    {
        return panel.transform.Find(path).GetComponent<UILabel>().text;
    }

    [Fact]
    public void ExchangesChargeDiamondsAndOpenTheDiamondShopWhenShort()
    {
        Lobby lobby = StartOnline();
        KXPanel property = (KXPanel)lobby.PlayerProperty;
        int coins = PlayerInfo.Singleton.TotalCoin;
        Tap(property.transform.Find("Coin"));
        TestGame.Run(1);
        Assert.Equal("10", Card(lobby, 2).CoinPriceLabel.text);

        // 10 diamonds for 1000 coins, with none: a toast and the diamond shop in its place.
        Tap(Card(lobby, 2).kxButton);
        // With no diamonds, a toast appears and, one frame later, card 2 of the same dialog is the
        // diamond shop's card priced ¥6.00.
        Assert.Contains("钻石不足。", Toasts());
        TestGame.Run(1);
        Assert.Equal("¥6.00", Card(lobby, 2).DiamondPriceLabel.text);
        Assert.Equal(coins, PlayerInfo.Singleton.TotalCoin);

        // The diamond shop goes through the billing: unpaid nothing, paid 60 diamonds.
        Tap(Card(lobby, 2).kxButton);
        Assert.Equal(0, PlayerInfo.Singleton.TotalDiamond);
        Cooldown();
        Billing.AnswerPaidOnce();
        Tap(Card(lobby, 2).kxButton);
        Assert.Equal(60, PlayerInfo.Singleton.TotalDiamond);
        Assert.Contains("购买成功!\n钻石[ffff00]*60", Toasts());
        Assert.Equal("60", Label(property, "Diamond/Num"));

        // 50 diamonds for 5000 coins and 150 more; the dialog stays for another exchange.
        Tap(property.transform.Find("Coin"));
        TestGame.Run(1);
        Tap(Card(lobby, 1).kxButton);
        // Card 1 spends 50 of the 60 diamonds for 5000 coins plus 150 more, which leaves 10
        // diamonds for the stamina purchase below.
        Assert.Equal(coins + 5150, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal((coins + 5150).ToString(), Label(property, "Coin/Num"));
        Assert.True(Shown(lobby.LobbyDialog));

        // Stamina for 10 diamonds.
        int stamina = PlayerInfo.Singleton.CurStamina;
        Tap(property.transform.Find("Stamina"));
        TestGame.Run(1);
        Tap(lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemFast>().PurchaseGo);
        Assert.Equal(stamina + Lobby.BATTLE_RESULT, PlayerInfo.Singleton.CurStamina);
        Assert.Equal(0, PlayerInfo.Singleton.TotalDiamond);
        TestGame.Run(1);
        Assert.False(Shown(lobby.LobbyDialog));
        PlayerInfo.Singleton.Load();
        Assert.Equal(new[] { coins + 5150, 0, stamina + 30 }, new[] { PlayerInfo.Singleton.TotalCoin, PlayerInfo.Singleton.TotalDiamond, PlayerInfo.Singleton.CurStamina });
        Assert.Empty(mExceptions);
    }

    /// <summary>Comes back to the lobby (as from a battle) and opens the lucky draw.</summary>
    static KXLuckyDrawPanel BackToLuckyDraw()
    {
        Lobby old = UnityEngine.Object.FindObjectOfType<Lobby>();
        // Switching scenes builds a new Lobby. The wait ends on a different instance whose main
        // panel is shown; the lambda assigns lobby as it checks.
        Game.Singleton.SwitchScene("Logo");
        Lobby lobby = null;
        TestGame.RunUntil(() => (lobby = UnityEngine.Object.FindObjectOfType<Lobby>()) != old && lobby != null && Shown(lobby.MainPanel));
        Tap(lobby.MainPanel.transform.Find("Go2LuckyDraw"));
        TestGame.Run(2);
        return (KXLuckyDrawPanel)lobby.LuckyDrawPanel;
    }

    [Fact]
    public void TheFreeDrawComesBackSixHoursAfterTheLastByServerTime()
    {
        StartOnline();
        PlayerPrefs.SetInt("lucky_draw_one", 1);
        // 6 * 3600 * 1000 = 21,600,000 ms, six hours before the server time; the L suffix keeps
        // the product long.
        PlayerPrefs.SetString("lucky_draw_one_freetime", (GameData.Singleton.STime.time - 6 * 3600 * 1000L).ToString());
        KXLuckyDrawPanel draw = BackToLuckyDraw();
        Assert.Equal("btn_DT1_free", draw.mBtnOne.spriteName);
        // While the draw is free, its price constant reads 0.
        Assert.Equal(0, KXPrice.LUCKY_DRAW_ONE);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void AnOrderInsideTheCooldownIsRefusedAndLeavesThePaidAnswerForTheNext()
    {
        Lobby lobby = StartOnline();
        Tap(lobby.MainMenuPanel.transform.Find("Go2Shop"));
        Transform pack = lobby.ShopPanel.transform.Find("ASetOnClick");
        // The first tap answers unpaid and starts the cooldown; the paid answer set next is
        // refused with a toast but not used up, so the third tap, after the cooldown, is paid 60
        // diamonds.
        Tap(pack);
        Billing.AnswerPaidOnce();
        Tap(pack);
        Assert.Contains("其他订单还在结算中,10秒", Toasts());
        Assert.Equal(0, PlayerInfo.Singleton.TotalDiamond);
        Cooldown();
        Tap(pack);
        Assert.Equal(60, PlayerInfo.Singleton.TotalDiamond);
    }

    [Fact]
    public void OffersOfBagsSoldOutOrOwnedStayAwayAndAOneBagOfferClosesAfterIt()
    {
        Lobby lobby = StartOnline();
        KXGiftPackagePanel gift = lobby.GiftPackagePanel;
        KXMainPanel main = (KXMainPanel)lobby.MainPanel;
        PlayerPrefs.SetInt("tutorial_event_430", 1);

        // Popup 4 on the shop shows only its first bag.
        Tap(lobby.MainMenuPanel.transform.Find("Go2Shop"));
        TestGame.Run(95);
        Assert.Equal(14, Bag(gift));
        Tap(gift.closeButtonGo);
        Assert.False(Shown(gift));

        // Popup 1 is not offered once bag 9 is sold out and fighter 1002 is owned.
        BigGiftBag.GetGiftByProductId(9).Buy();
        GameData.Singleton.GangContainer.PurchaseGang(1002);
        Tap(lobby.TitlePanel.transform.Find("BackBtnGo"));
        TestGame.Run(2);
        Assert.True(Shown(main));
        Assert.False(Shown(gift));

        // A VIP player gets a toast instead of the VIP offer.
        PlayerInfo.Singleton.PurchaseVipSuc();
        Tap(main.VipGroup);
        Assert.False(Shown(gift));
        Assert.Contains("[ffff00]你已经是月卡用户了", Toasts());
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void FastPurchaseSettingsSkipTheSmallDialogs()
    {
        Lobby lobby = StartOnline();
        // 20 diamonds: 10 go on stamina and 10 on coins, leaving 0.
        PlayerInfo.Singleton.TotalDiamond = 20;
        int stamina = PlayerInfo.Singleton.CurStamina;
        int coins = PlayerInfo.Singleton.TotalCoin;

        // Short of stamina: a dialog asks, unless the fast setting is on.
        lobby.ShowPurchaseStaminaDialog();
        TestGame.Run(1);
        Assert.StartsWith("体力不足", lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemFast>().HintLabel.text);
        Tap(lobby.LobbyDialog.CloseCloneGo);
        Assert.Equal(stamina, PlayerInfo.Singleton.CurStamina);
        PlayerPrefs.SetString(PlayerPrefsKeyUtil.FAST_PURCHASE_STAMINA_ENABLE, PlayerPrefsKeyUtil.KX_TRUE);
        // With the fast setting on, the stamina is bought at once and no dialog opens.
        lobby.ShowPurchaseStaminaDialog();
        Assert.Equal(stamina + Lobby.BATTLE_RESULT, PlayerInfo.Singleton.CurStamina);
        Assert.Equal(10, PlayerInfo.Singleton.TotalDiamond);
        Assert.False(Shown(lobby.LobbyDialog));

        // Coins for 10 diamonds from the small dialog; with fast coins on, the coin exchange instead.
        lobby.ShowPurchaseCoinDialog();
        TestGame.Run(1);
        Tap(lobby.LobbyDialog.CurrentChild.GetComponent<KXDialogItemFast>().PurchaseGo);
        Assert.Equal(coins + 1000, PlayerInfo.Singleton.TotalCoin);
        Assert.Equal(0, PlayerInfo.Singleton.TotalDiamond);
        PlayerPrefs.SetString(PlayerPrefsKeyUtil.FAST_PURCHASE_COIN_ENABLE, PlayerPrefsKeyUtil.KX_TRUE);
        lobby.ShowPurchaseCoinDialog();
        TestGame.Run(1);
        // With fast coins on, the coin exchange dialog opens instead, and its first card holds a
        // Coin.
        Assert.NotNull(Card(lobby, 0).o as Coin);
        Assert.Empty(mExceptions);
    }

    [Fact]
    public void AFreePackageStartsNoCooldownSoAPaidOrderRightAfterGoesToBilling()
    {
        // A popup table of the test's own: the fighter screen offers the free coins.
        string assets = TestGame.CopyOfAssets();
        string table = Path.Combine(assets, "StreamingAssets/CSV/KXCR_0_1.0.0_0.csv");
        // The \n and \r anchors match only the whole row, assuming CRLF line endings. If the row
        // is not there, Replace changes nothing and the check on bag 100 fails.
        File.WriteAllText(table, File.ReadAllText(table).Replace("\n6,1,0,0,1,0,0,0,10\r", "\n6,1,0,0,1,0,0,0,100\r"));
        Lobby lobby = StartOnline(assets);
        KXGiftPackagePanel gift = lobby.GiftPackagePanel;
        KXArmorUpgradePanel armor = (KXArmorUpgradePanel)lobby.ArmorUpgradePanel;
        PlayerPrefs.SetInt("tutorial_event_480", 1);
        Tap(lobby.MainPanel.transform.Find("SuperManSprite"));
        TestGame.Run(95);
        Assert.Equal(100, Bag(gift));
        // Neither close control is shown, so taking the bag is the only way out of the offer.
        Assert.False(gift.closeGo.activeSelf || gift.closeButtonGo.activeSelf);
        Tap(gift.getItSprite);
        Assert.False(Shown(gift));
        Assert.Equal("0秒", Game.Singleton.PurchaseCDTime);

        // The fighter sold for ¥10 right after: the order goes to billing, which answers unpaid.
        Tap(armor.ItemParent.transform.Find("1"));
        Tap(armor.Purchase);
        Assert.DoesNotContain(Toasts(), t => t.StartsWith("其他订单还在结算中"));
        // "10秒" shows that the order went to billing and started a cooldown; the unpaid answer
        // leaves fighter 1002 not owned.
        Assert.Equal("10秒", Game.Singleton.PurchaseCDTime);
        Assert.False(GameData.Singleton.GangContainer.IsByGangById(1002));
        Assert.Empty(mExceptions);
    }
}
