/*
 * Shows a unit's front image in one sprite, sized by unit type: 512×512 for armor, 160×204 for
 * superman and 256×256 for pet.
 */
using UnityEngine;
using CsvHelper;

public class KXUpgradeItem : MonoBehaviour {
    public UISprite UISprite;
    
    [HideInInspector]
    public CombatantUnit CUnit;

    public void SetData(CombatantUnit cu)
    {
        CUnit = cu;
        // For any other type, the sprite name stays the plain id and the sprite size is left
        // unchanged.
        string sprite = cu.Id.ToString();
        CombatantUnitType type = cu.CombatantUnitType;
        if (type == CombatantUnitType.ARMOR)
        {
            UISprite.width = 512;
            UISprite.height = 512;
            sprite = ResourceNameUtil.BuildResourceName(cu.Id, ResourceCatelog.ARMOR, ResourceDetail.FRONT);
        }
        else if (type == CombatantUnitType.SUPERMAN)
        {
            UISprite.width = 160;
            UISprite.height = 204;
            sprite = ResourceNameUtil.BuildResourceName(cu.Id, ResourceCatelog.SUPERMAN, ResourceDetail.FRONT);
        }
        else if (type == CombatantUnitType.PET)
        {
            UISprite.width = 256;
            UISprite.height = 256;
            sprite = ResourceNameUtil.BuildResourceName(cu.Id, ResourceCatelog.PET, ResourceDetail.FRONT);
        }
        Game.Singleton.SetSpriteName(UISprite, sprite);
    }
}
