/*
 * Drives the main menu overlay: the mission reward hint, the sound toggle, the slide-in settings,
 * complaint and feedback windows, and redeem code exchange. All these windows share
 * DoMoveYAnimation, which either activates a window and slides it down, or slides it up and
 * deactivates it after the same 0.3 seconds. The redeem code window takes turns with the settings
 * window. Its code is sent by the ExchangeGift coroutine, which shows loading, reads the server's
 * JSON status and ends with a toast.
 */
using UnityEngine;
using System;
using System.Collections;
using DG.Tweening;
using LitJson;

public class KXMainMenuPanel : KXPanel
{
    /// <summary>
    /// Duration in seconds of each window slide, and also the delay before a hidden window is
    /// deactivated.
    /// </summary>
    private const float ShowTime = 0.3f;
    /// <summary>
    /// 用于任务面板是否有可领取红点提示
    /// </summary>
    [Tooltip("任务红点")]
    public GameObject MissionNotification;
    public GameObject MissionAnimationGo;

    //设置对应的gameObject 位移Y轴位移
    public GameObject SettingGO;
    public GameObject RedeemCodeGO;//兑换礼品
    public GameObject ComplainGo;//投诉重启
    public GameObject FeedBackGo;//帮助反馈

    //设置对应的位置信息
    public Transform SettingTrf;
    public Transform ComplainTrf;
    public Transform FeedBackTrf;

    public UISprite SoundSprite;
    public UISprite AboutSprite;
    public UISprite MoreSprite;
    public UISprite ExitSprite;
    public UILabel RedeemCodeLabel;

    /// <summary>
    /// Window that the most recent hide slid out, deactivated later by DelaySetActive.
    /// </summary>
    private GameObject CurrentGo;

    protected override void UIStart()
    {

        // The About and More entries show only when Game.Singleton.IsDianxin() is true.
        SetGOActive(AboutSprite.gameObject, Game.Singleton.IsDianxin());
        SetGOActive(MoreSprite.gameObject, Game.Singleton.IsDianxin());

        // The sound sprite starts from AudioListener.pause: paused shows the off sprite.
        SetSoundState(AudioListener.pause);
    }


    protected override void PanelShow()
    {
        bool hasReward = GameData.Singleton.MissionContainer.CheckNotication();
        // The toast waits until tutorial event 430 is finished, but the red dot and its animation
        // follow the reward check alone.
        if (KXTutorial.Singleton.IsEventFinished(430) && hasReward)
        {
            ShowToast("[ffff00]你有新的任务奖励可领取！");
        }
        MissionNotification.SetActive(hasReward);
        MissionAnimationGo.SetActive(hasReward);
        SetGOActive(mLobby.MissionPanel.gameObject, true);
    }

    public void ShowSetting()
    {
        DoMoveYAnimation(SettingTrf, SettingGO);
    }

    public void HideSetting()
    {
        Vector3 orgPosition = SettingGO.transform.localPosition;
        DoMoveYAnimation(SettingTrf, SettingGO, false);
    }

    public void ShowComplain()
    {
        DoMoveYAnimation(ComplainTrf, ComplainGo);
    }

    public void HideComplain()
    {
        DoMoveYAnimation(ComplainTrf, ComplainGo, false);
    }

    public void StartComplain()
    {
        Game.Singleton.ComplaintTel();
    }

    public void ShowFeedBack()
    {
        DoMoveYAnimation(FeedBackTrf, FeedBackGo);
    }

    public void HideFeedBack()
    {
        DoMoveYAnimation(FeedBackTrf, FeedBackGo, false);
        SendEmailMessage sem = FeedBackGo.GetComponent<SendEmailMessage>();
        sem.InitUi();
    }

    /// <summary>
    /// Hides settings first so the redeem window takes its place, and clears any code entered
    /// before.
    /// </summary>
    public void ShowRedeemCode()
    {
        HideSetting();
        if (RedeemCodeLabel != null)
        {
            RedeemCodeLabel.text = String.Empty;
        }
        SetGOActive(RedeemCodeGO, true);
    }

    public void HideRedeemCode()
    {
        SetGOActive(RedeemCodeGO, false);
        ShowSetting();
    }

    public void About()
    {
        mLobby.ShowDialog(KXDialog.Style.ABOUT);
    }

    public void More()
    {
        Game.Singleton.MoreGame();
    }

    public void ChangeAudio()
    {
        // The returned flag is taken as the new paused state, and true shows the off sprite.
        bool setPause = Game.Singleton.ChangeAudio();
        SetSoundState(setPause);
    }

    private void SetSoundState(bool state)
    {
        string spriteName = state ? "Subtn_Sound_Off" : "Subtn_Sound_On";
        Game.Singleton.SetSpriteName(SoundSprite, spriteName);
    }

    public void Exit()
    {
        Game.Singleton.ExitGame();
    }

    public void GO2Mission()
    {
        SwitchUI(Lobby.MISSION);
    }

    public void Go2Shop()
    {
        Game.Singleton.toStore();
        Game.Singleton.CurrentPanelID = PanelID.Shop;
        SwitchUI(Lobby.SHOP);
    }

    public void doExchangeGift()
    {
        // Checks run in order: network reachable, label present, code not empty; each failure
        // gives its own red toast and sends no request.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (RedeemCodeLabel != null)
            {
                if (!StringUtil.IsNull(RedeemCodeLabel.text))
                {
                    StartCoroutine(ExchangeGift(RedeemCodeLabel.text));
                }
                else
                {
                    ShowToast("[ff0000]兑换码不能为空！");
                }
            }
            else
            {
                ShowToast("[ff0000]兑换失败，客户端异常！");
            }
        }
        else
        {
            ShowToast("[ff0000]兑换失败，网络异常！");
        }

    }

    IEnumerator ExchangeGift(String giftCode)
    {
        mLobby.ShowLoading();
        String url = ServerConfig.GiftCodeUrl(giftCode, DCAgent.getUID());
        WWW www = new WWW(url);
        yield return www;
        String resultTips = null;
        // Only a finished request without an error is parsed; otherwise the network failure text
        // is used.
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            int giftId = 0;
            int status = -1;
            try
            {
                JsonData giftData = JsonMapper.ToObject(www.text);
                String cdk = (String)giftData["cdk"];
                giftId = (int)giftData["giftId"];
                String mark = (String)giftData["mark"];
                status = (int)giftData["status"];
            }
            catch (Exception)
            {
                // A reply that is not this JSON, or lacks a field, keeps status -1 and is told as
                // a wrong code, so the loading overlay still closes below.
            }
            //status 1 表示可用，0表示错误，2表示不可重复使用，3表示已使用
            if (status == 1)
            {
                // Status 1 still counts as a wrong code unless GcContainer knows the returned
                // giftId; when it does, its RewardTips text is shown and player resources refresh.
                if (GameData.Singleton.GcContainer.IsExist(giftId))
                {
                    resultTips = GameData.Singleton.GcContainer.RewardTips;
                    mLobby.RefreshPlayerProperty();
                }
                else
                {
                    resultTips = "[ff0000]该兑换码错误！";
                }
            }
            else if (status == 0)
            {
                resultTips = "[ff0000]该兑换码错误！";
            }
            else if (status == 2)
            {
                resultTips = "[ff0000]该兑换码不可重复使用！";
            }
            else if (status == 3)
            {
                resultTips = "[ff0000]该兑换码已被使用！";
            }
            else
            {
                resultTips = "[ff0000]该兑换码错误！";
            }
        }
        else
        {
            resultTips = "[ff0000]兑换失败，网络异常！";
        }
        // On every path the request is disposed before a 0.5 second pause, after which the toast
        // appears and the loading overlay closes.
        www.Dispose();
        yield return new WaitForSeconds(0.5f);
        ShowToast(resultTips);
        mLobby.HideLoading();

    }
    /// <summary>
    /// 执行移动动画
    /// </summary>
    /// <param name="trs">物体位置</param>
    /// <param name="isPositive">isPositive为true时显示并向下移动，false时向上移动后隐藏</param>
    public void DoMoveYAnimation(Transform trs, GameObject go, bool isPositive = true)
    {
        if (isPositive)
        {
            go.SetActive(true);
            Vector3 orgPos = trs.localPosition;
            // Example: showing puts the window at y 1050, keeping its x, and tweens it to 1050 -
            // 1000 = 50 over 0.3 seconds.
            trs.localPosition = new Vector2(orgPos.x, 1050f);
            trs.DOLocalMoveY(trs.localPosition.y - 1000f, ShowTime);
        }
        else
        {
            // Only the object moving out is kept, so one shown meanwhile is not deactivated.
            CurrentGo = go;
            // Hiding moves up by 1000 from wherever the window is, so a window at 50 ends at 1050
            // when DelaySetActive runs.
            trs.DOLocalMoveY(trs.localPosition.y + 1000f, ShowTime);
            Invoke("DelaySetActive", ShowTime);
        }
    }

    //window hide anim sef no active
    private void DelaySetActive()
    {
        if (CurrentGo != null)
        {
            CurrentGo.SetActive(false);
        }
    }

}
