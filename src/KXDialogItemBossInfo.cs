/// <summary>
/// Boss challenge dialog content: reward, cost, suggested and current combat power, and the best
/// score and time. The fight button is the dialog's bottom button.
/// </summary>
public class KXDialogItemBossInfo : KXUI
{
    public UISprite RewardIconSprite;
    public UILabel RewardLabel;
    public UISprite ExpenseIconSprite;
    public UILabel ExpenseLabel;
    public UILabel SuggestCFLabel;
    public UILabel ArmorNameLabel;
    public UILabel CombatPowerLabel;
    public UILabel BestScoreLabel;
    public UILabel BestTimeLabel;

    public void SetBossInfo(BossConfig bc, string armorName, string combatPower)
    {
        Game.Singleton.SetSpriteName(RewardIconSprite, ResourceNameUtil.BuildResourceName(bc.RewardItem, ResourceDetail.ICON));
        RewardLabel.text = KXMaterial.GetName(bc.RewardItem) + " x" + bc.RewardQty;
        Game.Singleton.SetSpriteName(ExpenseIconSprite, ResourceNameUtil.BuildResourceName(bc.ExpenseType, ResourceDetail.ICON));
        ExpenseLabel.text = bc.ExpenseCost.ToString();
        SuggestCFLabel.text = bc.SuggestCF.ToString();
        ArmorNameLabel.text = armorName;
        CombatPowerLabel.text = combatPower;
        BestScoreLabel.text = bc.BestScore.ToString();
        BestTimeLabel.text = DateUtil.SecondConvertString1((int)System.Math.Ceiling(bc.BestTime));
    }
}
