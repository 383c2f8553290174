/// <summary>
/// Level detail dialog content: the stage, its suggested combat power and stamina cost, the
/// player's combat power and the pet skill. The fight button is the dialog's bottom button.
/// </summary>
public class KXDialogItemLevelDetail : KXUI
{
    public UILabel StageNameLabel;
    public UILabel SuggestCFLabel;
    public UILabel CombatPowerLabel;
    public UILabel StaminaLabel;
    public UILabel PetSkillLabel;

    public void SetStage(StageInfo si, float currentCombatPower, string petSkillDesc)
    {
        StageNameLabel.text = "第" + si.ChapterID + "-" + si.MinSID + "关";
        SuggestCFLabel.text = ((int)si.SuggestCf).ToString();
        // The player's combat power shows red while it is below the suggestion.
        CombatPowerLabel.text = (currentCombatPower < si.SuggestCf ? "[ff0000]" : "[00ff00]") + (int)currentCombatPower;
        StaminaLabel.text = si.RequiredStamina.ToString();
        PetSkillLabel.text = petSkillDesc;
    }
}
