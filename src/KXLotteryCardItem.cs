/*
 * Flip card in a lottery draw. UIStart resets the card, hooks clicks and finds the rotation
 * tweens. SetVip and SetReward pick the normal or VIP sprites. A click opens the card unless it is
 * a VIP card and the player is not VIP. OnStateCallback reports by card index: 0 when a click
 * opens the card, 2 when a VIP card is refused, and 1 from ShowRewardRect.
 */
using UnityEngine;
using DG.Tweening;

public class KXLotteryCardItem : KXItemUI
{
    public GameObject IsVipGo;
    public UISprite BackCard;
    public UISprite FrontCard;
    public GameObject LightGo;
    public GameObject VipLightGo;
    public GameObject GetTipsGo;
    public GameObject DontGetTipsGo;
    public KXRewardItem RewardItem;
    /// <summary>
    /// Set only by an accepted click. A card opened by calling OpenCard directly therefore shows
    /// the not-got tips when ShowRewardRect runs.
    /// </summary>
    [HideInInspector]
    public bool LightEffectEnable = false;
    private bool isVipCard = false;
    private bool isOpen = false;

    public StateCallback OnStateCallback;
    public delegate void StateCallback(int cardIndex,int state);

    private const string BACK_CARD_NAME     = "bonus_card_back";
    private const string BACK_CARD_NAME_VIP = "bonus_card_back_G";
    private const string FRONT_CARD_NAME = "bonus_card_front";
    private const string FRONT_CARD_NAME_VIP = "bonus_card_front_G";

    private int index;
    private RewardModel rewardModel;

    private TweenRotation IsVipTr;
    private TweenRotation BackCardTr;
    private TweenRotation FrontCardTr;
    private UIEventListener mUIEventListener;

    /// <summary>
    /// Cleared after an accepted click, so the card takes only one accepted click until Reset. A
    /// refused VIP click leaves it set, so the player can tap again.
    /// </summary>
    public bool IsCanTouch { get; set; }

    /// <summary>
    /// UI脚本的start方法
    /// </summary>
    protected override void UIStart()
    {
        Reset();
        mUIEventListener = UIEventListener.Get(gameObject);
        mUIEventListener.onClick = OnCardClick;

        if (IsVipGo != null)
        {
            IsVipTr = IsVipGo.gameObject.GetComponent<TweenRotation>();
        }

        if (BackCard != null)
        {
            BackCardTr = BackCard.gameObject.GetComponent<TweenRotation>();
        }

        if (FrontCard != null)
        {
            FrontCardTr = FrontCard.gameObject.GetComponent<TweenRotation>();
        }

    }

    /// <summary>
    /// Turns the back face flat toward the camera and turns the front 90 degrees on Y, edge-on, so
    /// the tweens can rotate them. Also hides the lights and the reward. Call this before reusing
    /// the card for a new draw.
    /// </summary>
    public void Reset()
    {
        LightEffectEnable = false;
        IsCanTouch = true;
        isOpen = false;
        BackCard.transform.localRotation  = Quaternion.Euler(new Vector3(0, 0, 0));
        FrontCard.transform.localRotation = Quaternion.Euler(new Vector3(0, -90, 0));
        LightGo.SetActive(false);
        VipLightGo.SetActive(false);
        RewardItem.gameObject.SetActive(false);
    }

    public void SetVip(bool isVip,int index)
    {
        isVipCard = isVip;
        this.index = index;
        SetCard();

    }

    private void OnCardClick(GameObject go)
    {
        if (IsCanTouch)
        {
            bool canClick = false;
            if (isVipCard)
            {
                canClick = PlayerInfo.Singleton.IsVip();
                KXDebug.Log("VIP卡");
                DCEvent.onEvent("点击VIP卡按钮");

            }
            else
            {
                canClick = true;
                DCEvent.onEvent("点击普通卡按钮");
            }
            if (canClick)
            {
                LightEffectEnable = true;
                IsCanTouch = false;
                if (OnStateCallback!=null)
                {
                    OnStateCallback(index, 0);
                }
                OpenCard();
            }
            else
            {
                if (OnStateCallback != null)
                {
                    OnStateCallback(index, 2);
                }
            }
        }

    }

    /// <summary>
    /// isOpen stops the flip from replaying. The VIP overlay tween plays only while the VIP object
    /// is active, which SetCard sets from isVipCard. The tween fields are filled in UIStart.
    /// </summary>
    public void OpenCard()
    {
        if (isOpen)
        {
            return;
        }

        isOpen = true;

        if (IsVipGo.activeSelf)
        {
            ResetTweenAnimAndPlay(IsVipTr);
        }

        ResetTweenAnimAndPlay(BackCardTr);

        ResetTweenAnimAndPlay(FrontCardTr);

    }

    public void SetReward(RewardModel reward)
    {
        rewardModel = reward;
        RewardItem.SetReward(reward);
        SetCard();
    }

    /// <summary>
    /// Both SetVip and SetReward call this, so the sprites follow isVipCard whichever of them runs
    /// last.
    /// </summary>
    private void SetCard()
    {
        IsVipGo.SetActive(isVipCard);
        if (isVipCard)
        {
            BackCard.spriteName = BACK_CARD_NAME_VIP;
            FrontCard.spriteName = FRONT_CARD_NAME_VIP;
            Game.Singleton.SetSpriteName(BackCard, BACK_CARD_NAME_VIP);
            Game.Singleton.SetSpriteName(FrontCard, FRONT_CARD_NAME_VIP);
        }
        else
        {
            Game.Singleton.SetSpriteName(BackCard,BACK_CARD_NAME);
            Game.Singleton.SetSpriteName(FrontCard,FRONT_CARD_NAME);
        }
    }

    public void ShowRewardRect()
    {
        SetCardState(LightEffectEnable);
        RewardItem.gameObject.SetActive(true);
        if (OnStateCallback!=null)
        {
            OnStateCallback(index, 1);
        }

    }

    /// <summary>
    /// When state is true, the got-tips show along with the light for the card's kind: VipLightGo
    /// for a VIP card, LightGo otherwise. When false, the not-got tips show and both lights are
    /// off.
    /// </summary>
    public void SetCardState(bool state)
    {

        GetTipsGo.SetActive(state);
        DontGetTipsGo.SetActive(!state);
        if (state)
        {
            LightGo.SetActive(!isVipCard);
            VipLightGo.SetActive(isVipCard);
        }
        else
        {
            LightGo.SetActive(false);
            VipLightGo.SetActive(false);
        }
    }

}
