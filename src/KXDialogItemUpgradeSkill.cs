/*
 * Skill-upgrade dialog for one Gang. SetGang stores it and fills the labels with the current and
 * next level, the damage values and the price. CheckMaxLevel then swaps the upgrade controls for
 * the max-level marker. Upgrade calls the delegate first and then redraws from the same Gang, so
 * values the handler changes show at once.
 */
using UnityEngine;

public class KXDialogItemUpgradeSkill : KXUI
{
    public UISprite SkillIconSpirte;
    public UILabel SkillNameLabel;
    public UILabel SKillCurrentLevelLabel;
    public UILabel SKillNextLevelLabel;
    public UILabel SKillCurrentValue;
    public UILabel SkillNextValue;
    public UILabel UpgradeMaterialNumLabel;
    private Gang thisGang;
    public GameObject MaxLevelGo;
    public GameObject UpgradeGo;

    public void SetGang(Gang gang)
    {
        thisGang = gang;
        RefreshParmas();
    }
    private void RefreshParmas()
    {
        Game.Singleton.SetSpriteName(SkillIconSpirte, ResourceNameUtil.BuildResourceName(thisGang.SkillId, ResourceDetail.MICON));
        SkillNameLabel.text = thisGang.SkillM.Name;
        SKillCurrentLevelLabel.text = thisGang.SkillM.Level.ToString();
        // The next level is always shown as current plus one, even at the max level.
        SKillNextLevelLabel.text = (thisGang.SkillM.Level + 1).ToString();
        // Damage values are cast to int, dropping any fraction, so 12.9 shows as 12.
        SKillCurrentValue.text = ((int)thisGang.BombDamage).ToString();
        SkillNextValue.text = ((int)thisGang.NextBombDamage).ToString();
        UpgradeMaterialNumLabel.text = thisGang.UpgradeSkillPrice.ToString();
        CheckMaxLevel();
    }

    public void Upgrade()
    {
        if (thisGang != null)
        {
            if (KXUIdelegate != null)
            {
                KXUIdelegate(null);
            }
            RefreshParmas();
        }
    }

    private void CheckMaxLevel()
    {
        if (thisGang != null)
        {
            if (thisGang.SkillM.Level >= thisGang.SkillM.MaxLevel)
            {
                MaxLevelGo.SetActive(true);
                UpgradeGo.SetActive(false);
            }
            else
            {
                MaxLevelGo.SetActive(false);
                UpgradeGo.SetActive(true);
            }
        }
        else
        {
            KXDebug.LogError("没有设置thisGang");
        }
    }
}
