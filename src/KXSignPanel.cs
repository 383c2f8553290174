/*
 * Runs the sign-in reward panel. UIStart lays out seven sign items at fixed positions and marks
 * each as taken, active or locked from the continuous sign count. Taken opens the reward popup
 * with TakenReward as its callback, and 1.5 seconds later TakenDestory switches to the special UI
 * and destroys this panel. The popup closes after one second, so its callback runs before the
 * panel is destroyed.
 */
using System.Collections;
using UnityEngine;

//签到奖励
public class KXSignPanel : KXPanel
{

    /// <summary>
    /// The seven positions fix the item count, so signList must hold at least that many SignModel
    /// entries.
    /// </summary>
    private Vector3[] itemPositions = 
		{
		new Vector3 (-235, 119),
		new Vector3 (-79, 119),
		new Vector3 (79, 119),
		new Vector3 (234, 119),
		new Vector3 (-157, -102),
		new Vector3 (0, -102),
		new Vector3 (156, -102)
	};
    public GameObject ItemTotal;
    public GameObject TakenRewardGo;
    KXSignItem TodaySign;
    public override string GetBackgroundSpriteName()
    {
        return "Background2";
    }
    protected override void UIStart()
    {       
        int continuousSign = PlayerInfo.Singleton.ContinuousSign;
        int listLength = this.itemPositions.Length;
        ArrayList signList = GameData.Singleton.SignContainer.SignList;
        for (int i = 0; i < listLength; i++)
        {
            GameObject signGo = KXUI.BuildAndAddChild(ItemTotal, KXItemUIStruct.PREFAB_UI_ITEM_SIGN);
            signGo.transform.localPosition = this.itemPositions[i];
            KXSignItem nextSignItem = signGo.GetComponent<KXSignItem>();
            nextSignItem.KXUIdelegate = ItemTakenCallback;
            if (signGo == null)
            {
                nextSignItem = signGo.AddComponent<KXSignItem>();
            }
            nextSignItem.setGift((SignModel)signList[i]);
            // Example: a count of 9 gives (9-1)%7 = 1, so item 0 is taken, item 1 is active and
            // items 2 to 6 are locked. A count of 0 gives -1 in C#, so every item is locked and
            // TodaySign stays null.
            int dayIndex = (continuousSign - 1) % 7;
            if (i == dayIndex)
            {
                nextSignItem.UpdateStatus(KXSignItem.ACTIVE);
                TodaySign = nextSignItem;
            }
            else
            {
                if (i < (dayIndex))
                {
                    nextSignItem.UpdateStatus(KXSignItem.TAKEN);
                }
                else
                {
                    if (i > dayIndex)
                    {
                        nextSignItem.UpdateStatus(KXSignItem.LOCKED);
                    }
                }
            }
        }
    }

    protected override void PanelShow()
    {
        mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.Null);
        mLobby.BackId = Lobby.BACK_LOCKED;
        ShowUI((int)KXUIStruct.MIDDLE, new Title(false, Title.LOGIN, false));
    }

    public void Taken()
    {
        if (TakenRewardGo != null)
        {
            TakenRewardGo.SetActive(false);
        }
        ((KXRewardShowPanel)mLobby.RewardShowPanel).ShowContent(TodaySign.SignModel, TakenReward);
        Invoke("TakenDestory", 1.5f);
    }

    void TakenReward(object o)
    {
        if (TodaySign != null)
        {
            TodaySign.Taken();
        }
        if (PlayerInfo.Singleton.GetVipReward())
        {
            // The diamond amount in this toast is a fixed 80, not read from the reward data.
            ShowToast("你已经获得今天的月卡福利：钻石[ffff00]x" + 80 + "\n[ffffff]还可以领取：[ffff00]" + PlayerInfo.Singleton.VipDueDate + "[ffffff]天");
        }
        GameData.Singleton.MaterialPackage.CheckGoods(TodaySign.SignModel, "签到奖励");
    }

    void ItemTakenCallback(object o)
    {
        // Sign items pass their toast text as a string.
        mLobby.ShowToast((string)o);
    }


    void TakenDestory()
    {
        SwitchUI((int)KXUIStruct.SPECIAL, null);
        Destroy(gameObject);
    }


}
