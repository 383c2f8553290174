/*
 * Shows the chests won in a battle, reveals a reward on each, and grants all of them when the
 * player continues. PanelShow runs the lottery, resets chest items kept from an earlier show, and
 * caps the count at the nine grid positions. CreateChest builds any missing chests; after
 * delayTime, SetCardData fills them and records each reward in lotteryList, which continueBtn
 * grants before going back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class KXRewardChestPanel : KXPanel
{
	List<KXRewardChestItem> LotteryCardItems = new List<KXRewardChestItem>();
    List<EndlessChestItemPool> lotteryList = new List<EndlessChestItemPool>();
    const float delayTime = 1f;
	private int isGetReward = 0;

	public GameObject GoItems;
    public UISprite BtnSprite;

    LotteryContainer mLotteryContainer = null;
	/// <summary>
	/// Three columns 191 apart and three rows 200 apart; index i holds chest i, so at most nine
	/// fit, the cap that PanelShow applies.
	/// </summary>
	Vector3[] ItemPositions = new Vector3[]{new Vector3(-191, 0), new Vector3(0, 0), new Vector3(191, 0),
	    new Vector3(-191, -200), new Vector3(0, -200), new Vector3(191, -200),
	    new Vector3(-191, -400), new Vector3(0, -400), new Vector3(191, -400)};

    int mChestCount = 0;

	protected override void UIStart()
	{
        mLotteryContainer = GameData.Singleton.LotteryCard;
		LotteryCardItems.Clear();

        BtnSprite.gameObject.SetActive(false);
	}

	protected override void PanelShow()
	{
		mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel);
		mLobby.BackId = Lobby.BATTLE_RESULT;
		ShowUI(Lobby.PLAYER_PROPERTY);

		GameData.Singleton.Lottery();
		int count = LotteryCardItems.Count;
		for (int i = 0; i < count; i++)
		{
			LotteryCardItems[i].Reset();
		}

		
		mChestCount = GameData.Singleton.BattleResultModel.BoxCount;
        mChestCount = (mChestCount > 9 ? 9 : mChestCount);
        // With no chests, the panel goes straight back through continueBtn without building or
        // revealing anything.
        if (mChestCount == 0)
        {
            continueBtn();
        }
        else
        {
            createChest();
        }
	}

    void createChest()
    {
        StartCoroutine(CreateChest());
    }

    IEnumerator CreateChest()
    {
        // Chests of an earlier show, reset in PanelShow, are used again; only the missing ones are
        // built.
        for (int i = LotteryCardItems.Count; i < mChestCount; i++)
        {
            GameObject go = BuildAndAddChild(GoItems, "KXRewardChestItem");
            go.transform.localPosition = ItemPositions[i];
            KXRewardChestItem item = go.GetComponent<KXRewardChestItem>();
            if (item != null)
            {
                LotteryCardItems.Add(item);
            }
            // The 0.05 second wait makes the chests appear one by one.
            yield return new WaitForSeconds(0.05f);
        }

        trunChest();
        StopCoroutine(CreateChest());
    }

    void trunChest()
    {
        // Waits delayTime, one second, after the last chest is built before revealing.
        Timer.Singleton.SetSchedule(delayTime, delegate(Schedule schedule)
        {
            StartCoroutine(SetCardData());
        });
    }

	public void continueBtn()
	{
        // Rewards are granted before going back; lotteryList is then cleared, so a later show
        // grants only its own chests.
        GetReward();
        lotteryList.Clear();
        mLobby.Back();
        isGetReward = 0;
	}

    void GetReward()
    {
        foreach (EndlessChestItemPool ncp in lotteryList)
        {
            KXDebug.Log(ncp.name + "==" + ncp.qty);
            GameData.Singleton.MaterialPackage.CheckGoods(ncp, "宝箱奖励");
        }
    }

    IEnumerator SetCardData()
    {
        for (int i = 0; i < mChestCount; i++)
        {
            ArrayList chestItemList = GameData.Singleton.CiContainer.GetChestItem();
            // Chest i gets entry i of the container's chest list, which must hold at least
            // mChestCount entries.
            EndlessChestItemPool chestItem = chestItemList[i] as EndlessChestItemPool;

            LotteryCardItems[i].FrontCard.gameObject.SetActive(false);

            LotteryCardItems[i].SetReward(chestItem);
            lotteryList.Add(chestItem);

            ParticleEffect effect = LotteryCardItems[i].transform.FindChild("RewardDesc/Eff_ColorPaper").GetComponent<ParticleEffect>();
            if (effect != null)
            {
                effect.Initialize();
            }
            SetGOActive(LotteryCardItems[i].Dubble, true);
            // Yielding zero seconds spaces the reveals one frame apart.
            yield return new WaitForSeconds(0);
        }
        // The continue button appears only after every chest is revealed.
        BtnSprite.gameObject.SetActive(true);
        StopCoroutine(SetCardData());
    }

	public override string GetBackgroundSpriteName()
	{
		return "Background2";
	}
}
