/*
 * Shows one combat unit in a list. SetData stores the unit and picks its sprite from the unit
 * type, while IsAttack and IsSelect show or hide their marker sprites each time they are set.
 */
using UnityEngine;

public class KXArmorListItem : MonoBehaviour
{

    public UISprite UISprite;
    public UISprite IsAttackSprite;
    public UISprite KuangSprite;
    private bool isAttack = false;
    private bool isSelect = false;
    [HideInInspector]
    public CombatantUnit CUnit;

    public bool IsAttack
    {
        get
        {
            return isAttack;
        }
        set
        {
            isAttack = value;
            IsAttackSprite.gameObject.SetActive(isAttack);
        }
    }

    public bool IsSelect
    {
        get
        {
            return isSelect;
        }
        set
        {
            isSelect = value;
            KuangSprite.gameObject.SetActive(isSelect);
        }
    }

    public void SetData(CombatantUnit cu)
    {
        CUnit = cu;
        // The plain Id string stays as the sprite name for any type other than ARMOR, SUPERMAN or
        // PET. Only ARMOR resizes the sprite to 512 by 512, and that size is kept when the item is
        // later reused for another type.
        string spName = cu.Id.ToString();
        CombatantUnitType cut = cu.CombatantUnitType;

        if (cut == CombatantUnitType.ARMOR)
        {
            UISprite.width = 512;
            UISprite.height = 512;
            spName = ResourceNameUtil.BuildResourceName(cu.Id, ResourceCatelog.ARMOR, ResourceDetail.FRONT);
        }
        else if (cut == CombatantUnitType.SUPERMAN)
        {
            spName = "Charicon_" + cu.Id;
        }
        else if (cut == CombatantUnitType.PET)
        {
            spName = "Peticon_" + cu.Id;
        }
        Game.Singleton.SetSpriteName(UISprite, spName);

    }
}
