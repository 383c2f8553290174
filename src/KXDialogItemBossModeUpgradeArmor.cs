/// <summary>
/// Dialog content shown when the combat power is below the boss's suggestion; its upgrade button
/// tells the listener, which opens the armor upgrade screen.
/// </summary>
public class KXDialogItemBossModeUpgradeArmor : KXUI
{
    public UILabel CurrentCFLabel;
    public UILabel SuggestCFLabel;

    public void SetValue(string currentCF, string suggestCF)
    {
        CurrentCFLabel.text = currentCF;
        SuggestCFLabel.text = suggestCF;
    }

    public void Upgrade()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);
        }
    }
}
