using UnityEngine;

/// <summary>
/// Content of the small dialog: a one-tap purchase (stamina, coins, material) or, after a lost
/// battle, the shortcuts to the armor and pet upgrade screens.
/// </summary>
public class KXDialogItemFast : KXUI
{
    public enum Click
    {
        ARMOR,
        PET
    }

    public UILabel HintLabel;
    [Tooltip("购买确认按钮")]
    public GameObject PurchaseGo;
    [Tooltip("战机/宠物升级和继续按钮")]
    public GameObject UpgradeGo;
    public GameObject UpgradePetGo;

    public void SetStyle(KXDialog.Style style)
    {
        bool upgrade = style == KXDialog.Style.UPGRADE_ARMOR_PET;
        SetGOActive(PurchaseGo, !upgrade);
        SetGOActive(UpgradeGo, upgrade);
        switch (style)
        {
            case KXDialog.Style.MAIN_PURCHASE_STAMINA:
                HintLabel.text = "是否花费[ffff00]10[ffffff]钻石购买体力？";
                break;
            case KXDialog.Style.PURCHASE_STAMINA:
                HintLabel.text = "体力不足，是否花费[ffff00]10[ffffff]钻石购买体力？";
                break;
            case KXDialog.Style.MAIN_PURCHASE_COIN:
                HintLabel.text = "是否花费[ffff00]10[ffffff]钻石兑换[ffff00]1000[ffffff]金币？";
                break;
            case KXDialog.Style.PURCHASE_COIN:
                HintLabel.text = "金币不足，是否花费[ffff00]10[ffffff]钻石兑换[ffff00]1000[ffffff]金币？";
                break;
            case KXDialog.Style.PURCHASE_MATERIAL:
                HintLabel.text = "材料不足，是否花费钻石购买？";
                break;
            case KXDialog.Style.UPGRADE_ARMOR_PET:
                HintLabel.text = "挑战失败，升级战机或宠物可以提升战力哦！";
                break;
        }
    }

    public void SetUpgradePetActive(bool active)
    {
        SetGOActive(UpgradePetGo, active);
    }

    /// <summary>
    /// The confirm button; the listener makes the purchase, so the payload is empty.
    /// </summary>
    public void Purchase()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate(null);
        }
    }

    public void UpgradeArmor()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate((int)Click.ARMOR);
        }
    }

    public void UpgradePet()
    {
        if (KXUIdelegate != null)
        {
            KXUIdelegate((int)Click.PET);
        }
    }

    /// <summary>
    /// The left button: tells the owning dialog's listener LEFT, then takes the dialog down.
    /// </summary>
    public void Left()
    {
        Transform t = transform.parent;
        while (t != null && t.GetComponent<KXDialog>() == null)
        {
            t = t.parent;
        }
        if (t != null)
        {
            KXDialog dialog = t.GetComponent<KXDialog>();
            if (dialog.KXDialogdelegate != null)
            {
                dialog.KXDialogdelegate(KXDialog.State.LEFT, dialog);
            }
            dialog.DismissDialog();
        }
    }
}
