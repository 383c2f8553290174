using System.Collections.Generic;

/// <summary>
/// Exp card choice: one KXExpCard per card type (small, medium, large). A tap hands the card's Exp
/// to the listener, or null when none of that card is left.
/// </summary>
public class KXDialogItemExpCardSelect : KXUI
{
    public List<KXExpCard> ExpCards;

    public void SetExpCardList(List<Exp> expList)
    {
        for (int i = 0; i < ExpCards.Count; i++)
        {
            ExpCards[i].setExp(expList[i]);
            ExpCards[i].KXUIdelegate = CardClick;
        }
    }

    /// <summary>
    /// Marks the card holding current as selected.
    /// </summary>
    public void UpdateState(Exp current)
    {
        foreach (KXExpCard card in ExpCards)
        {
            card.SetState(card.mExp == current);
        }
    }

    private void CardClick(object o)
    {
        Exp exp = (Exp)o;
        UpdateState(exp);
        if (KXUIdelegate != null)
        {
            KXUIdelegate(exp.Qty > 0 ? exp : null);
        }
    }
}
