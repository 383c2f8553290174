/*
 * Redeems a gift card number against the Base-GiftCardList.csv table. IsExist finds the matching
 * card, grants each listed reward and builds RewardTips, a color-tagged summary of names and
 * quantities. It returns false, leaving RewardTips as it was, when the table is missing or no card
 * matches.
 */
using UnityEngine;
using System.Collections;
using CsvHelper;
public class GiftCardContainer : DataLoder
{
    public string RewardTips
    {
        get { return rewardTips; }
    }
    private ArrayList giftCardList;
    private string rewardTips;

    public void Load()
    {
        giftCardList = CsvMgr.GetInstance().CsvParserCollection["Base-GiftCardList.csv"] as ArrayList;
    }

    public bool IsExist(int giftId)
    {
        if (giftCardList == null)
        {
            return false;
        }

        foreach (GiftCard gift in giftCardList)
        {
            if (gift.GiftCardNo == giftId)
            {
                rewardTips = "[ffff00]兑换成功!\n";
                for (int i = 0, all = gift.RewardList.Count; i < all; i++)
                {
                    RewardModel reward = gift.RewardList[i];
					string giftName = KXMaterial.GetName(reward.ItemId);
					if(string.IsNullOrEmpty(giftName)){
						// A reward with no material name is handled by the first digit of its id.
						// Ids starting with 1 are bought as gangsters and ids starting with 7 as
						// pets, and the name is read from the bought model.
						if(reward.ItemId.ToString().StartsWith("1")){
							GameData.Singleton.GangContainer.PurchaseGang(reward.ItemId);
							giftName = GameData.Singleton.GangContainer.GetGangById(reward.ItemId).ArmorM.Name;
						}else if(reward.ItemId.ToString().StartsWith("7")){
							GameData.Singleton.GangContainer.PurchasePet(reward.ItemId);
							giftName = GameData.Singleton.GangContainer.GetPetById(reward.ItemId).Name;
						}
					}else{
						GameData.Singleton.MaterialPackage.CheckGoods(reward, "兑换码 : " + giftId + "获得");
					}
					// The last reward gets no trailing comma. Two rewards give "A x5,B x1" between
					// the color tags.
					if (i == all - 1)
					{
						rewardTips += "[ffffff]" + giftName + "[ffff00] x" + reward.Qty;
					}
					else
					{
						rewardTips += "[ffffff]" + giftName + "[ffff00] x" + reward.Qty + ",";
					}
                }

                return true;
            }
        }
        return false;
    }
}
