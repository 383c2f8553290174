/*
 * Shows the packages of a PopupConfig, passed as panel parameters, one at a time. PanelShow saves
 * the lobby BackId, locks back navigation and sizes the click collider, then UpdateGift steps
 * through PackageList, skipping missing or sold-out packages and arranging close controls and
 * button art by PopType and CloseStyle. Purchase pays for the current package through RMBPay and,
 * on success, grants a product-specific reward and either advances through Close or ends the
 * sequence with GiftClose. PanelHide restores the saved BackId and calls KXUIdelegate; GiftClose
 * resumes a game paused at time scale 0 and raises GiftCloseEvent.
 */
using System;

public class KXGiftPackagePanel : KXPanel
{
	public delegate void GiftCloseDelegate();

	public KXGiftbagitem gItem;

	public UnityEngine.GameObject closeGo;

	public UnityEngine.GameObject closeCloseGo;

	public UnityEngine.GameObject closeButtonGo;

	public UnityEngine.GameObject fingerGo;

	public UISprite getItSprite;

	public UnityEngine.BoxCollider bCollider;

	public UILabel priceButtonLabel;

	public UILabel priceLabel;

	/// <summary>
	/// Config cast from PanelParams in PanelShow; UpdateGift reads it without a null check, so it
	/// must run only after PanelShow has set it.
	/// </summary>
	private PopupConfig p;

	/// <summary>
	/// Next PackageList entry to try; reset on each show and incremented before the gift is
	/// checked, so skipped entries count too.
	/// </summary>
	private int giftIndex;

	/// <summary>
	/// Called with true only from the product 11 and generic success paths, and with false when
	/// UpdateGift runs out of packages.
	/// </summary>
	public System.Action<bool> PurchaseStateCallback;

	/// <summary>
	/// BackId saved on show and restored in PanelHide, since PanelShow overwrites it with
	/// BACK_LOCKED.
	/// </summary>
	private int cacheId;

	public event KXGiftPackagePanel.GiftCloseDelegate GiftCloseEvent;

    protected override void PanelShow()
    {
        giftIndex = 0;
        if (mLobby != null)
        {
            cacheId = mLobby.BackId;
        }

        if (PanelParams != null)
        {
            p = (PanelParams as PopupConfig);
            if (p != null)
            {
                if (mLobby != null)
                {
                    mLobby.BackId = Lobby.BACK_LOCKED;
                }

                // ClickRect 0 matches the collider to the get-it sprite and 1 scales it by 1.5,
                // e.g. a 200 x 80 sprite gives 300 x 120; other values keep the existing size.
                if (p.ClickRect == 0)
                {
                    bCollider.size = getItSprite.localSize;
                }
                else
                if (p.ClickRect == 1)
                {
                    bCollider.size = new UnityEngine.Vector2(1.5f * getItSprite.localSize.x, 1.5f * getItSprite.localSize.y);
                }
                SetGOActive(fingerGo, p.IsFinger);
                UpdateGift();
            }
            else
            {
                // A missing or non-PopupConfig parameter closes the popup at once and logs which
                // check failed.
                GiftClose();
                Game.Singleton.LogError("弹窗错误2 : 参数为空", null);
            }
        }
        else
        {
            GiftClose();
            Game.Singleton.LogError("弹窗错误1 : 参数为空", null);
        }
    }

	private void ShowClose()
	{
		SetGOActive(closeGo, true);
	}

	private void ShowCloseButton()
	{
		SetGOActive(closeButtonGo, true);
	}

    /// <summary>
    /// Ends the sequence when PopSequence is 0 and the first entry has been tried, or when every
    /// entry has been tried; otherwise it takes the next product id and recurses past gifts that
    /// are null or have CanBuyCount 0. Example: PackageList [5, 7, 9], PopSequence 1, 7 sold out: 5
    /// shows, Close skips 7 and shows 9, and the next Close hides the panel and reports false. A
    /// null gItem makes it do nothing.
    /// </summary>
    public void UpdateGift()
    {
        if (gItem != null)
        {
            if ((p.PopSequence == 0 && giftIndex == 1) || p.PackageList.Count == giftIndex)
            {
                GiftClose();
                if (PurchaseStateCallback != null)
                {
                    PurchaseStateCallback(false);
                }
            }
            else
            {
                BigGiftBag giftByProductId = BigGiftBag.GetGiftByProductId(p.PackageList[giftIndex]);
                giftIndex++;
                if (giftByProductId != null && giftByProductId.CanBuyCount != 0)
                {
                    gItem.SetBigGiftBag(giftByProductId);

                    // PopType 0 uses the purchase-all button with its own price text and the close
                    // button; types 1 and 2 use the close object and the separate price label and
                    // differ only in button sprite. Under CloseStyle 1 the close control appears
                    // after 3 seconds for paid gifts and is never scheduled for free ones; any
                    // other style shows it at once.
                    if (p.PopType == 0)
                    {
                        SetGOActive(closeGo, false);
                        if (p.CloseStyle == 1)
                        {
                            SetGOActive(closeButtonGo, false);
                            if (!giftByProductId.IsFree)
                            {
                                Invoke("ShowCloseButton", 3f);
                            }
                        }
                        else
                        {
                            ShowCloseButton();
                        }

                        getItSprite.gameObject.transform.localPosition = new UnityEngine.Vector2(80f, getItSprite.gameObject.transform.localPosition.y);
                        Game.Singleton.SetSpriteName(getItSprite, "button_purchaseAll");
                        SetGOActive(priceButtonLabel.gameObject, true);
                        SetGOActive(priceLabel.gameObject, false);
                    }
                    else
                    if (p.PopType == 1)
                    {
                        SetGOActive(closeButtonGo, false);
                        if (p.CloseStyle == 1)
                        {
                            SetGOActive(closeGo, false);
                            if (!giftByProductId.IsFree)
                            {
                                Invoke("ShowClose", 3f);
                            }
                        }
                        else
                        {
                            ShowClose();
                        }

                        getItSprite.gameObject.transform.localPosition = new UnityEngine.Vector2(-10f, getItSprite.gameObject.transform.localPosition.y);
                        Game.Singleton.SetSpriteName(getItSprite, "btn_Confirm_s");
                        SetGOActive(priceButtonLabel.gameObject, false);
                        SetGOActive(priceLabel.gameObject, true);

                    }
                    else
                    if (p.PopType == 2)
                    {
                        SetGOActive(closeButtonGo, false);
                        if (p.CloseStyle == 1)
                        {
                            SetGOActive(closeGo, false);
                            if (!giftByProductId.IsFree)
                            {
                                Invoke("ShowClose", 3f);
                            }
                        }
                        else
                        {
                            ShowClose();
                        }

                        getItSprite.gameObject.transform.localPosition = new UnityEngine.Vector2(-10f, getItSprite.gameObject.transform.localPosition.y);
                        Game.Singleton.SetSpriteName(getItSprite, "button_TakeReward");
                        SetGOActive(priceButtonLabel.gameObject, false);
                        SetGOActive(priceLabel.gameObject, true);
                    }

                    // Free gifts then swap in difficulty-based art and hide both close controls
                    // and the price label, whatever PopType showed above.
                    if (giftByProductId.IsFree)
                    {
                        DynamicReplaceFreeSprite(giftByProductId);
                        SetGOActive(closeGo, false);
                        SetGOActive(closeButtonGo, false); 
                        SetGOActive(priceLabel.gameObject, false); 
                    }
                }
                else
                {
                    UpdateGift();
                }
            }
        }
    }

    /// <summary>
    /// 动态根据关卡难度替换当前免费礼包
    /// </summary>
    private void DynamicReplaceFreeSprite(BigGiftBag b)
    {
        // Sprite names follow the current game mode's difficulty, and a difficulty outside EASY,
        // NORMAL and HARD leaves the matching strings empty. Product 100 varies only the quantity
        // sprite and leaves the text empty, 101 varies the item sprite and text, and any other id
        // logs an error and clears all three.
        string qtySprite = string.Empty;
        string itemSprite = string.Empty;
        string itemPrice = string.Empty;

        if (b.ProductId == 100)
        {
            itemSprite = "FreeGift_100";
            itemPrice = string.Empty;

            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.EASY) qtySprite = "FreeGift_amount_100_1";
            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.NORMAL) qtySprite = "FreeGift_amount_100_2";
            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.HARD) qtySprite = "FreeGift_amount_100_3";

        }
        else if (b.ProductId == 101)
        {
            qtySprite = "FreeGift_amount_101";

            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.EASY)
            {
                itemSprite = "FreeGift_101_1";
                itemPrice = "初级经验卡";
            }
            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.NORMAL)
            {
                itemSprite = "FreeGift_101_2";
                itemPrice = "中级经验卡";
            }
            if (GameScene.Singleton.GameMode.GetSDifficulty() == StageDifficulty.HARD)
            {
                itemSprite = "FreeGift_101_3";
                itemPrice = "高级经验卡";
            }
        }
        else
        {
            Game.Singleton.LogError("FreeGift PID错误！PID只能为100和101！", null);
        }

        gItem.ItemSprite.spriteName = itemSprite;
        gItem.QtySprite.spriteName = qtySprite;
        gItem.ItemText.text = itemPrice;

        // MakePixelPerfect resizes each widget to its new sprite or text.
        gItem.ItemSprite.MakePixelPerfect();
        gItem.QtySprite.MakePixelPerfect();
        gItem.ItemText.MakePixelPerfect();
    }

	/// <summary>
	/// Logs the click, then hands the current gift's product id to RMBPay; the callback acts only
	/// on payResult 0. If RMBPay returns false while a lobby exists, a toast with PurchaseCDTime
	/// appears; with no lobby nothing is shown.
	/// </summary>
	public void Purchase()
	{
        DCEvent.onEvent("点击购买弹窗礼包 : " + this.gItem.GiftData.ProductId + "按钮");       
        if (!Game.Singleton.RMBPay(gItem.GiftData.ProductId, delegate (int payResult, BigGiftBag b)
        {
            if (payResult == 0)
            {
                // Pending close-control reveals scheduled by UpdateGift are cancelled so they do
                // not appear over the next package or after closing.
                CancelInvoke("ShowClose");
                CancelInvoke("ShowCloseButton");

                if (b.ProductId == 11) //月卡
                {
                    b.Buy();
                    PlayerInfo.Singleton.PurchaseVipSuc();
                    if (mLobby == null)
                    {
                        GameScene.Singleton.mBattle.ShowToast("[ffff00]恭喜你成为月卡用户，耶^_^");
                    }
                    else
                    {
                        mLobby.RefreshVipInfo();
                        mLobby.ShowToast("[ffff00]恭喜你成为月卡用户，耶^_^");
                    }
                }
                else if (b.ProductId == 100) //金币礼包
                {               
                    // Coins follow the current stage difficulty: EASY 100, NORMAL 200, HARD 500,
                    // and 500 for anything else, added as goods 10003 without calling b.Buy. Close
                    // moves on to the next package, and the early return skips the lobby refresh,
                    // GiftClose and the true callback; with no current stage nothing is granted
                    // and the popup stays open.
                    StageInfo stageInfo = GameData.Singleton.CurrentStage;
                    if (stageInfo != null)
                    {
                        StageDifficulty difficulty = stageInfo.SDifficulty;
                        int coinNum = 500;
                        if (difficulty == StageDifficulty.EASY)//简单
                            coinNum = 100;
                        if (difficulty == StageDifficulty.NORMAL)//普通
                            coinNum = 200;
                        if (difficulty == StageDifficulty.HARD)//困难
                            coinNum = 500;
                        GameData.Singleton.MaterialPackage.CheckGoods(10003, coinNum, "免费金币礼包");
                        Close();
                        b.BuySucString = "购买成功！\n获得金币[ffff00]*" + coinNum + "[ffffff]";
                        GameScene.Singleton.mBattle.ShowToast(b.BuySucString);
                        return;
                    }
                    else
                    {
                        KXDebug.Log("购买失败！");
                    }
                }
                else if (b.ProductId == 101) //经验升级礼包
                {
                    StageInfo stageInfo = GameData.Singleton.CurrentStage;
                    if (stageInfo != null)
                    {
                        StageDifficulty difficulty = stageInfo.SDifficulty;
                        // Card id follows difficulty as 30301, 30302 or 30303, defaulting to
                        // 30301; for another difficulty BuySucString keeps whatever value it had.
                        int upgradeCardID = 30301;
                        if (difficulty == StageDifficulty.EASY)
                        {
                            upgradeCardID = 30301;
                            b.BuySucString = "购买成功！\n获得 初级经验卡[ffff00]*1[ffffff]";
                        }
                        if (difficulty == StageDifficulty.NORMAL)
                        {
                            upgradeCardID = 30302;
                            b.BuySucString = "购买成功！\n获得 中级经验卡[ffff00]*1[ffffff]";
                        }
                        if (difficulty == StageDifficulty.HARD)
                        {
                            upgradeCardID = 30303;
                            b.BuySucString = "购买成功！\n获得 高级经验卡[ffff00]*1[ffffff]";
                        }
                        GameData.Singleton.MaterialPackage.CheckGoods(upgradeCardID, 1, "免费升级礼包");
                        Close();
                        GameScene.Singleton.mBattle.ShowToast(b.BuySucString);
                        return;
                    }
                    else
                    {
                        KXDebug.Log("购买失败！");
                    }
                }
                else if (b.ProductId == 102)//道具礼包
                {
                    // Besides the payment this deducts 10 diamonds and adds one bomb and one
                    // shield to the current SuperMan; short of diamonds it opens the battle
                    // purchase panel and keeps the popup. It returns in every case, so without a
                    // SuperMan nothing changes.
                    SuperMan superMan = GameScene.Singleton.mSuperMan;
                    if (superMan != null )
                    {
                        if (PlayerInfo.Singleton.TotalDiamond >= 10)
                        {
                            PlayerInfo.Singleton.TotalDiamond -= 10;
                            superMan.BombNum = superMan.BombNum + 1;
                            superMan.ShieldNum = superMan.ShieldNum + 1;
                            GameScene.Singleton.mBattle.ShowToast(b.BuySucString);
                            Close();
                        }
                       else
                        {
                            GameScene.Singleton.mBattle.BattlePurchase.Show();
                        }
                    }
                    return;
                }
                else                {
                    b.Buy();
                    // The toast goes to the battle UI when the panel has no lobby.
                    if (mLobby == null)
                    {
                        GameScene.Singleton.mBattle.ShowToast(b.BuySucString);
                    }                 
                    else
                    {
                        ShowToast(b.BuySucString);                    
                    }
                }

                // Only the product 11 and generic branches reach here; they end the whole sequence
                // rather than advancing to the next package.
                if (mLobby != null)
                {
                    mLobby.RefreshCombatPower();
                    mLobby.RefreshPlayerProperty();                  
                }
                GiftClose();
                
                if (PurchaseStateCallback != null)
                {
                    PurchaseStateCallback(true);
                }
            }
        })
        && mLobby != null)
        {
            ShowToast("其他订单还在结算中，" + Game.Singleton.PurchaseCDTime);
        }

        return;
	}

	/// <summary>
	/// Advances to the next package; the panel hides only when UpdateGift runs out.
	/// </summary>
	public void Close()
	{
		UpdateGift();
	}

	protected override void PanelHide()
	{
        // Restores the BackId saved in PanelShow; KXUIdelegate, when set, then receives null on
        // every hide.
        if (mLobby != null)
        {
            mLobby.BackId = cacheId;
        }

        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);
        }
	}

	/// <summary>
	/// Hides the panel, then treats a time scale of exactly 0 as paused and resumes it at 1 with
	/// behaviour parameters restored, before GiftCloseEvent listeners run.
	/// </summary>
	public void GiftClose()
	{
        Hide();
		if (GameScene.Singleton.GameTimeScale == 0f)
		{
			GameScene.Singleton.SetGameTimeScale(1f);
			BasicSuperManBehaviors.RestoreGlobalBehaviorParams(true);
		}
		if (GiftCloseEvent != null)
		{
			GiftCloseEvent();
		}
	}

	public void GiftShow()
	{
		Show();
	}
}
