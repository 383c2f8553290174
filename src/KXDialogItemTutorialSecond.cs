/*
 * Tutorial hint dialog: SetValue shows the hint text, and Go reports a press to the delegate with
 * a null argument.
 */
using DG.Tweening;
using UnityEngine;

public class KXDialogItemTutorialSecond : KXUI
{
    public UILabel HintLabel;
    public void SetValue(string hint)
    {
        HintLabel.text = hint;
    }

    public void Go()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);
        }

    }

}
