/*
 * Runs a six-card flip lottery whose back action returns to the battle result. UIStart lays out
 * six KXLotteryCardItem cards on a 3 x 2 grid, marks the last as the VIP card and routes their
 * touches to OnTouchCallback. Each PanelShow draws a new lottery through GameData.Lottery and
 * resets the cards. Touch state 0 deals rewards through SetCardData, state 1 opens every card and
 * reveals the collect-all button, and Purchase, paid or free by tutorial progress, caches all
 * rewards through GetAll.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class KXLotteryCardPanel : KXPanel
{
	public GameObject GoItems;

	public UISprite BtnSprite;

	public UILabel Price;

	private LotteryContainer mLotteryContainer;

    /// <summary>
    /// Next index into MidlotteryRewardResut; reset on each show and advanced once per card that
    /// gets a mid reward, four per draw.
    /// </summary>
    private int midIndex;

    /// <summary>
    /// Used only when card 5 is touched, to pick which card shows the low reward opened with a
    /// light effect; it never falls on card 4 or on the touched card.
    /// </summary>
    private int mRanCard; //0-3

    private List<KXLotteryCardItem> LotteryCardItems = new List<KXLotteryCardItem>();

	/// <summary>
	/// Three columns 191 apart in two rows 277 apart; UIStart marks the last slot, index 5, as the
	/// VIP card.
	/// </summary>
	private Vector3[] ItemPositions = new Vector3[]
	{
		new Vector3(-191f, 0f, 0f),
		new Vector3(0f, 0f, 0f),
		new Vector3(191f, 0f, 0f),
		new Vector3(-191f, -277f, 0f),
		new Vector3(0f, -277f, 0f),
		new Vector3(191f, -277f, 0f)
	};

	protected override void UIStart()
	{
        // Until tutorial event 201 finishes the collect-all button shows the free sprite without a
        // price, matching Purchase, which then skips payment.
        if (KXTutorial.Singleton.IsEventFinished(201))
        {
            Game.Singleton.SetSpriteName(BtnSprite, "button_purchaseAll");
            Price.gameObject.SetActive(true);
        }
        else
        {
            Game.Singleton.SetSpriteName(BtnSprite, "button_purchaseAllFree");
            Price.gameObject.SetActive(false);
        }

		mLotteryContainer = GameData.Singleton.LotteryCard;
		// Only cards with a KXLotteryCardItem are listed, and SetCardData and GetAll expect the
		// VIP card at list index 5.
		LotteryCardItems.Clear();
		for (int itemPositionsLength = ItemPositions.Length, i = 0; i < itemPositionsLength; i++)
		{
			GameObject goItem = KXUI.BuildAndAddChild(GoItems, KXItemUIStruct.PREFAB_UI_ITEM_LOTTERY_CARD);
			goItem.transform.localPosition = ItemPositions[i];
			KXLotteryCardItem component = goItem.GetComponent<KXLotteryCardItem>();
			if (component != null)
			{
				bool isVip = false;
				if (i == itemPositionsLength - 1)
				{
					isVip = true;
				}
				component.SetVip(isVip, i);
				component.OnStateCallback = OnTouchCallback;
				LotteryCardItems.Add(component);
			}
		}
	}

	protected override void PanelShow()
	{
		ShowUI(Lobby.TITLE, new Title(false, Title.RESULT_REWARD_CARD));
        mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel);
        SetGOActive(BtnSprite.gameObject, false);

        mLobby.BackId = Lobby.BATTLE_RESULT;
        ShowUI(Lobby.PLAYER_PROPERTY);
        HideUI(Lobby.MAIN_MENU);
		midIndex = 0;
		// A fresh draw is made on each show before the cards reset, and the next touch deals
		// rewards from it.
		GameData.Singleton.Lottery();
		for (int cardCount = LotteryCardItems.Count, k = 0; k < cardCount; k++)
		{
			LotteryCardItems[k].Reset();
		}
        if (KXTutorial.Singleton.IsEventFinished(430) && GameData.Singleton.PopContainer.CheckPopup3())
        {
            mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(3));
        }
	}

    /// <summary>
    /// State 0 locks every card and deals rewards in index order, the order mid rewards are handed
    /// out; state 2 offers the VIP gift config, or a toast when it is missing or disabled.
    /// </summary>
    public void OnTouchCallback(int cardIndex, int state)
    {
        if (state == 0)
        {
            int cardCount = LotteryCardItems.Count;
            //必中卡片位置
            mRanCard = UnityEngine.Random.Range(0, 4);
            for (int i = 0; i < cardCount; i++)
            {
                LotteryCardItems[i].IsCanTouch = false;
                SetCardData(i, cardIndex);
            }
        }
        else if (state == 1)
        {
            for (int cardCount = LotteryCardItems.Count, k = 0; k < cardCount; k++)
            {
                LotteryCardItems[k].OpenCard();
                // The check repeats each iteration until the button is active; when IsDianxin() is
                // true and StageID is odd only the title changes and the button stays hidden.
                if (!BtnSprite.gameObject.activeSelf)
                {
                    if (Game.Singleton.IsDianxin() && GameData.Singleton.CurrentStage.StageID % 2 != 0)
                    {
                        ShowUI(Lobby.TITLE, new Title(false, Title.RESULT_REWARD_CARD, true));
                    }
                    else
                    {
                        SetGOActive(BtnSprite.gameObject, true);
                        ShowUI(Lobby.TITLE, new Title(false, Title.RESULT_GET_ALL_REWARDS, true)); //修改抽奖文字
                    }
                }
            }
        }
        else if (state == 2)
        {
            if (GameData.Singleton.PopContainer.VipConfig == null || !GameData.Singleton.PopContainer.VipConfig.Enabled)
            {
                ShowToast("你还不是月卡用户，请去商店购买月卡礼包。");
            }
            else
            {
                mLobby.ShowGift(GameData.Singleton.PopContainer.VipConfig);
            }
        }
    }

    /// <summary>
    /// For a touched card 0 to 4, it gets LowReward, card 5 gets VipReward and the rest take mid
    /// rewards in order; VIP players also get card 5 opened at once with both rewards cached,
    /// others only the low one. For touched card 5, both are cached, card mRanCard gets LowReward
    /// opened and the other four take mid rewards. Example: a non-VIP touching card 2 gives cards
    /// 0, 1, 3, 4 mid rewards 0 to 3.
    /// </summary>
    private void SetCardData(int i, int cardIndex)
    {
        if (cardIndex != 5)
        {
            if (i == cardIndex)
            {
                LotteryCardItems[i].SetReward(mLotteryContainer.LowReward);
                KXDebug.Log("翻牌 :" + mLotteryContainer.LowReward.Name + "===" + mLotteryContainer.LowReward.Qty);
                if (PlayerInfo.Singleton.IsVip())
                {
                    LotteryCardItems[5].LightEffectEnable = true;
                    LotteryCardItems[5].OpenCard();
                    mLotteryContainer.CacheVipAndLow();
                    mLobby.ShowToast("[ffde00]普通奖励 [ffffff]" + mLotteryContainer.LowReward.Name + " x"
                                     + "[ffff00]" + mLotteryContainer.LowReward.Qty + "\n"
                                     + "[ffde00]月卡专属奖励 [ffffff]" + mLotteryContainer.VipReward.Name + " x"
                                     + "[ffff00]" + mLotteryContainer.VipReward.Qty);
                }
                else
                {
                    mLotteryContainer.CacheLow();
                    mLobby.ShowToast("[00c6ff]普通奖励 [ffffff]" + mLotteryContainer.LowReward.Name + " *"
                                     + "[ffff00]" + mLotteryContainer.LowReward.Qty);
                }
            }
            else if (i == 5)
            {
                LotteryCardItems[i].SetReward(mLotteryContainer.VipReward);
            }
            else
            {
                LotteryCardItems[i].SetReward(mLotteryContainer.MidlotteryRewardResut[midIndex] as RewardModel);
                midIndex++;
            }
        }
        else
        {
            if (i == cardIndex)
            {
                mLotteryContainer.CacheVipAndLow();
                LotteryCardItems[i].SetReward(mLotteryContainer.VipReward);
                KXDebug.Log("翻牌 :" + mLotteryContainer.VipReward.Name + "===" + mLotteryContainer.VipReward.Qty);
                mLobby.ShowToast("[ffde00]普通奖励 [ffffff]" + mLotteryContainer.LowReward.Name + " x"
                                 + "[ffff00]" + mLotteryContainer.LowReward.Qty + "\n"
                                 + "[ffde00]月卡专属奖励 [ffffff]" + mLotteryContainer.VipReward.Name + " x" 
                                 + "[ffff00]" + mLotteryContainer.VipReward.Qty);
            }
            else if (i == mRanCard)
            {
                LotteryCardItems[i].SetReward(mLotteryContainer.LowReward);
                LotteryCardItems[i].LightEffectEnable = true;
                LotteryCardItems[i].OpenCard();
            }
            else
            {
                LotteryCardItems[i].SetReward(mLotteryContainer.MidlotteryRewardResut[midIndex++] as RewardModel);
            }
        }
    }
 
    /// <summary>
    /// After tutorial event 201 rewards are collected only when GamePurchase(6) reports 0; before
    /// it they are collected free.
    /// </summary>
    public void Purchase()
    {
        if (KXTutorial.Singleton.IsEventFinished(201))
        {
            mLobby.GamePurchase(6, delegate (int payResult, BigGiftBag b)
            {
                if (payResult == 0)
                {
                    GetAll();
                }
            });
        }
        else
        {
            GetAll();
        }
    }

    /// <summary>
    /// Caches every reward and shows the summary; for non-VIP players the loop stops before the
    /// last card, leaving the VIP card unmarked.
    /// </summary>
    private void GetAll()
    {
        SetGOActive(BtnSprite.gameObject, false);
        mLotteryContainer.CacheAll();
        mLobby.ShowToast(mLotteryContainer.GetString());
        KXDebug.Log(mLotteryContainer.GetString());
        int cardCount = LotteryCardItems.Count;
        if (!PlayerInfo.Singleton.IsVip())
        {
            --cardCount;
        }
        for (int i = 0; i < cardCount; i++)
        {
            LotteryCardItems[i].SetCardState(true);
        }
    }

	public override string GetBackgroundSpriteName()
	{
		return "BG_LevelScreen";
	}
}
