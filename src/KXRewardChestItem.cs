/*
 * Chest reward card for endless mode. UIStart resets the card and finds the back card's rotation
 * tween. OpenCard plays that tween once until Reset. SetReward fills the reward item from a chest
 * entry and shows it at once.
 */
using UnityEngine;
using DG.Tweening;

public class KXRewardChestItem : KXItemUI
{
    public UISprite BackCard;
    public UISprite FrontCard;
    public KXRewardItem RewardItem;
    public GameObject Dubble;

    public bool IsCanTouch { get; set; }

    private const string BACK_CARD_NAME = "bonus_card_back";
    private const string BACK_CARD_NAME_VIP = "bonus_card_back_G";
    private const string FRONT_CARD_NAME = "bonus_card_front";
    private const string FRONT_CARD_NAME_VIP = "bonus_card_front_G";

    private int index;
    private RewardModel rewardModel;
    private TweenRotation BackCardTr;
    [HideInInspector]
    private bool isOpen;
    private UIEventListener mUIEventListener;

    public delegate void StateCallback(int cardIndex, int state);

    /// <summary>
    /// UI脚本的start方法
    /// </summary>
    protected override void UIStart()
    {
        Reset();
        if (BackCard != null)
        {
            BackCardTr = BackCard.gameObject.GetComponent<TweenRotation>();
        }

    }

    /// <summary>
    /// Turns the back card flat toward the camera and hides the reward. The front card is not
    /// touched here.
    /// </summary>
    public void Reset()
    {
        IsCanTouch = true;
        isOpen = false;
        BackCard.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
        RewardItem.gameObject.SetActive(false);
    }



    private void OnCardClick(GameObject go)
    {
        OpenCard();

    }

    public void OpenCard()
    {
        if (isOpen)
        {
            return;
        }

        isOpen = true;

        ResetTweenAnimAndPlay(BackCardTr);

    }


    public void SetReward(EndlessChestItemPool chestItem)
    {
        // Looks up the child objects named Reward, RewardInfo and RewardName under the reward
        // item. FindChild returns null for a missing child, and GetComponent on that null then
        // throws.
        UISprite itemImg = RewardItem.transform.FindChild("Reward").GetComponent<UISprite>();
        UILabel itemInfo = RewardItem.transform.FindChild("RewardInfo").GetComponent<UILabel>();
        UILabel itemName = RewardItem.transform.FindChild("RewardName").GetComponent<UILabel>();
        RewardItem.SetItemContent(chestItem.itemID);
        // The quantity is wrapped in a yellow NGUI color tag, so qty 3 gives [ffff00]3.
        RewardItem.SetText("[ffff00]" + chestItem.qty);
        itemName.text = chestItem.name;
        
        ShowRewardRect();
    }

    public void ShowRewardRect()
    {
        RewardItem.gameObject.SetActive(true);
    }
}
