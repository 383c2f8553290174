/*
 * Shows one day of a sign-in reward. setGift stores the model, and UpdateStatus draws the item,
 * quantity, day number and taken mark from that model, so setGift must come first.
 */
using UnityEngine;

public class KXSignItem : KXUI
{
    public const string ACTIVE = "_active";
    public const string LOCKED = "_locked";
    public const string TAKEN = "_taken";

    public KXRewardItem KXRewardItemUI;
    int Day;
    public UILabel DayNum;
    public GameObject MarkReward;
    public UISprite RewardBg;

    public SignModel SignModel;

    public void UpdateStatus(string status)
	{
        KXRewardItemUI.SetItemContent(SignModel.itemId);
		// Only the ACTIVE status shows the quantity in yellow.
		KXRewardItemUI.SetText((status.Equals(ACTIVE) ? "[ffff00]" : "[ffffff]") + SignModel.qty);
		MarkReward.SetActive(status.Equals(TAKEN));
        DayNum.text = SignModel.day.ToString();
        // Day 7 gets its own card background.
        if (SignModel.day == 7)
        {
            Game.Singleton.SetSpriteName(RewardBg, "bonus_card_front_G");
        }
	}

    public void setGift(SignModel signModel)
    {
        SignModel = signModel;
    }

    public void Taken()
    {
        UpdateStatus(TAKEN);
        // Marking a day taken also records the sign-in in PlayerPrefs.
        PlayerPrefs.SetInt("isSign", 1);
    }
}
