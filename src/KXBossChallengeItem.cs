using UnityEngine;

public class KXBossChallengeItem : KXItemUI {
    public UILabel SuggestCFLabel;
    public UISprite RewardIconSprite;
    public UILabel RewardQtyLabel;
    public UISprite ChallengeBtn;

    private BossConfig bossConfig;
    private bool btnState;

    /// <summary>
    /// usable decides whether the button shows open and whether clicks are passed on; it is stored
    /// even when b is null, while the shown content is kept from the previous boss.
    /// </summary>
    public void SetContent(BossConfig b, bool usable) {
        btnState = usable;
        if (b != null) {
            bossConfig = b;
            // White recommended-power text when ChallengeState is true, red otherwise.
            if (b.ChallengeState) {
                SuggestCFLabel.text = "[ffffff]" + b.SuggestCF;
            }
            else {
                SuggestCFLabel.text = "[ff0000]" + b.SuggestCF;
            }

            Game.Singleton.SetSpriteName(RewardIconSprite, ResourceNameUtil.BuildResourceName(b.RewardItem, ResourceDetail.ICON));
            RewardQtyLabel.text = b.RewardQty.ToString();
            Game.Singleton.SetSpriteName(ChallengeBtn, usable ? "btn_ChallengeBoss_" : "btn_ChallengeBoss_locked");
        }
    }

    /// <summary>
    /// Clicks on a locked entry are dropped silently.
    /// </summary>
    public void BtnClick() {
        if (btnState && KXUIdelegate != null) {
            KXUIdelegate(bossConfig);
        }
    }

}
