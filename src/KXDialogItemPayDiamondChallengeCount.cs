/// <summary>
/// Dialog content that offers one more challenge for diamonds; the listener charges and counts.
/// </summary>
public class KXDialogItemPayDiamondChallengeCount : KXUI
{
    public void Pay()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);
        }
    }
}
