/*
 * Shows a short reward popup for either a sign-in reward or a general reward. Each ShowContent
 * overload fills the label and icon, restarts the three tweens and schedules UIHide one second
 * later. UIHide hides the panel and calls the stored delegate with null.
 */
using UnityEngine;
public class KXRewardShowPanel : KXPanel
{
    public UISprite RewardIcon;
    public UILabel RewardInfo;
    public TweenAlpha BgTa;
    public TweenScale RewardTa;
    public TweenAlpha TitleTa;
    public void ShowContent(SignModel signModel, KXUI.UIdelegate ud)
    {
        Show();
        // BackId is locked, so the back action cannot close this popup while it is showing.
        mLobby.BackId = Lobby.BACK_LOCKED;
        KXUIdelegate = ud;
        // With a null model the label and icon keep whatever the previous popup set.
        if (signModel != null)
        {
            RewardInfo.text = "[ffffff]" + signModel.name + "[ffff00]+" + signModel.qty;
            Game.Singleton.SetSpriteName(RewardIcon, ResourceNameUtil.BuildResourceName(signModel.itemId, ResourceDetail.ICON));
        }
        ResetTweenAnimAndPlay(BgTa);
        ResetTweenAnimAndPlay(RewardTa);
        ResetTweenAnimAndPlay(TitleTa);
        // Unity's Invoke finds UIHide by its name, so renaming that method silently breaks the
        // timed close.
        Invoke("UIHide", 1);
    }

    public void ShowContent(RewardModel rewardModel, KXUI.UIdelegate ud)
    {
        Show();
        mLobby.BackId = Lobby.BACK_LOCKED;
        KXUIdelegate = ud;
        if (rewardModel != null)
        {
            RewardInfo.text = "[ffffff]" + rewardModel.Name + "[ffff00]+" + rewardModel.Qty;
            Game.Singleton.SetSpriteName(RewardIcon, ResourceNameUtil.BuildResourceName(rewardModel.ItemId, ResourceDetail.ICON));
        }
        ResetTweenAnimAndPlay(BgTa);
        ResetTweenAnimAndPlay(RewardTa);
        ResetTweenAnimAndPlay(TitleTa);
        Invoke("UIHide", 1);
    }

    public void UIHide()
    {
        Hide();
        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);

        }
    }
}
