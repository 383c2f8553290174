/*
 * Runs weighted reward draws and grants the rewards the player chooses. The constructor takes the
 * reward rows, and Load sorts them by GroupId into low, mid and vip pools, each with a parallel
 * weight list, so Load must run before any draw. Lottery fills LowReward, four mid results and
 * VipReward. A Cache method then moves a subset of these into lotteryList and grants it through
 * Save, and GetString describes that list and clears it.
 */
using System;
using System.Collections;
using CsvHelper;
using UnityEngine;

public class LotteryContainer : DataLoder
{
    private ArrayList RewardList;

    private ArrayList lowRewards;
    private ArrayList lowWeights;
    private ArrayList midRewards;
    private ArrayList midWeights;
    private ArrayList vipRewards;
    private ArrayList vipWeights;
    private ArrayList lotteryList;
    private ArrayList midlotteryRewardResut;
    private RewardModel lowReward;
    private RewardModel vipReward;

    public LotteryContainer(ArrayList list)
    {
        this.RewardList = list;
    }
    public ArrayList MidlotteryRewardResut
    {
        get { return midlotteryRewardResut; }
        set { midlotteryRewardResut = value; }
    }

    public RewardModel LowReward
    {
        get { return lowReward; }
        set { lowReward = value; }
    }

    public RewardModel VipReward
    {
        get { return vipReward; }
        set { vipReward = value; }
    }

    public void Load()
    {
        if (lotteryList == null)
        {
            lotteryList = new ArrayList();
        }

        if (lowRewards == null)
        {
            lowRewards = new ArrayList();
        }
        if (lowWeights == null)
        {
            lowWeights = new ArrayList();
        }
        if (midRewards == null)
        {
            midRewards = new ArrayList();
        }
        if (midWeights == null)
        {
            midWeights = new ArrayList();
        }
        if (vipRewards == null)
        {
            vipRewards = new ArrayList();
        }
        if (vipWeights == null)
        {
            vipWeights = new ArrayList();
        }

        // Group 1001 fills the low pool, 2001 the mid pool and 3001 the vip pool. Rows with any
        // other GroupId are left out.
        for (int all = RewardList.Count, i = 0; i < all; i++)
        {
            RewardModel reward = RewardList[i] as RewardModel;
            if (reward.GroupId == 1001)
            {
                lowRewards.Add(reward);
                lowWeights.Add(reward.Weight);
            }
            else if (reward.GroupId == 2001)
            {
                midRewards.Add(reward);
                midWeights.Add(reward.Weight);
            }
            else if (reward.GroupId == 3001)
            {
                vipRewards.Add(reward);
                vipWeights.Add(reward.Weight);
            }
        }
    }

    /// <summary>
    /// 一次10个 或者 1个
    /// </summary>
    /// <param name="count">Count.</param>
    public ArrayList LuckDraw(int count)
    {
        // Only 1 and 10 are accepted. A count of 1 gives one low reward, and 10 gives nine mid
        // rewards followed by one vip reward. Any other count logs an error and returns an empty
        // list.
        ArrayList list = new ArrayList();
        if (count == 1)
        {
            int lowIndex = LotteryUtil.lottery(lowWeights);
            list.Add(lowRewards[lowIndex]);
        }
        else if (count == 10)
        {
            //随前面9个
            for (int i = 0; i < 9; i++)
            {
                int midIndex = LotteryUtil.lottery(midWeights);
                list.Add(midRewards[midIndex]);
            }

            //抽最后一个大礼
            int vipIndex = LotteryUtil.lottery(vipWeights);
            list.Add(vipRewards[vipIndex]);
        }
        else
        {
            Game.Singleton.LogError("寻宝只有抽一次和抽十次", null);
        }

        return list;
    }

    //抽第一次的时候，有可能为新手，翻牌有固定内容
    public void Lottery(int Level, int Stage)
    {
        lowReward = null;
        vipReward = null;
		if(midlotteryRewardResut == null){
			midlotteryRewardResut = new ArrayList();
		}
		midlotteryRewardResut.Clear();
        if (KXTutorial.Singleton.IsEventFinished(201, true))
        {
            int lowIndex = LotteryUtil.lottery(lowWeights);
            lowReward = lowRewards[lowIndex] as RewardModel;
            // countQtyFormula runs on the pooled row object itself, so its quantity reflects the
            // Level and Stage of the latest call. If the same mid row is drawn twice, the list
            // holds the same object twice.
            lowReward.countQtyFormula(Level, Stage);
            for (int i = 0; i < 4; i++)
            {
                int midIndex = LotteryUtil.lottery(midWeights);
                RewardModel midReward = midRewards[midIndex] as RewardModel;
                midReward.countQtyFormula(Level, Stage);
                midlotteryRewardResut.Add(midReward);
            }

            int vipIndex = LotteryUtil.lottery(vipWeights);
            vipReward = vipRewards[vipIndex] as RewardModel;
            vipReward.countQtyFormula(Level, Stage);
        }
        else
        {
            // Until tutorial event 201 is finished, fixed rewards built here replace the draw, and
            // Level and Stage are ignored.
            lowReward = new RewardModel(1001, KXMaterial.COIN_ID, 1, "金币", 2000);
            midlotteryRewardResut.Add(new RewardModel(1001, KXMaterial.SHIELD_ID, 1, "护盾", 1));
            midlotteryRewardResut.Add(new RewardModel(1001, KXMaterial.DIAMOND_ID, 1, "钻石", 5));
            midlotteryRewardResut.Add(new RewardModel(1001, KXMaterial.BOMB_ID, 1, "必杀技", 1));
            midlotteryRewardResut.Add(new RewardModel(1001, KXMaterial.EXP_SMALL_ID, 1, "初级经验卡", 1));
            vipReward = new RewardModel(3001, KXMaterial.COIN_ID, 1, "金币", 5000);
        }

    }

    /// <summary>
    /// Builds a color-tagged "name x qty" list separated by commas. It then empties lotteryList, so
    /// a second call returns an empty string.
    /// </summary>
    public string GetString()
    {
        String rewardText = string.Empty;
        for (int all = lotteryList.Count, i = 0; i < all; i++)
        {
            RewardModel reward = lotteryList[i] as RewardModel;
            rewardText += "[ffffff]" + reward.Name + "x[ffff00]" + reward.Qty;
            if (i != (all - 1))
            {
                rewardText += "[ffffff],";
            }
        }
        lotteryList.Clear();
        return rewardText;
    }

    /// <summary>
    /// Each Cache method replaces lotteryList with part of the last Lottery result and grants it at
    /// once. CacheAll takes the four mid rewards; the others take the low reward, the vip reward or
    /// both.
    /// </summary>
    public void CacheAll()
    {
        lotteryList.Clear();
        foreach (RewardModel reward in midlotteryRewardResut)
        {
            lotteryList.Add(reward);
        }
        Save();
    }

    public void CacheLow()
    {
        lotteryList.Clear();
        lotteryList.Add(lowReward);
        Save();
    }

    public void CacheVip()
    {
        lotteryList.Clear();
        lotteryList.Add(vipReward);
        Save();
    }

    public void CacheVipAndLow()
    {
        lotteryList.Clear();
        lotteryList.Add(lowReward);
        lotteryList.Add(vipReward);
        Save();
    }

    /// <summary>
    /// Passes every cached reward to MaterialPackage.CheckGoods and refreshes the lobby's player
    /// display when a lobby exists. lotteryList is kept so that GetString can describe what was
    /// granted.
    /// </summary>
    public void Save()
    {
        foreach (RewardModel reward in lotteryList)
        {
            KXDebug.Log(reward.Name + "==" + reward.Qty);
            GameData.Singleton.MaterialPackage.CheckGoods(reward, "翻牌奖励");
        }

        if (GameScene.Singleton.mLobby != null)
        {
            GameScene.Singleton.mLobby.RefreshPlayerProperty();
        }
    }

}
