/*
 * Shows one purchasable endless-mode gain as a UI card and classifies it. SetBuff puts the gain
 * text in the hint label and turns the currency unit into a money type, price label and currency
 * icon. It then derives BuffType, and for some types an icon name, from the percent and the text,
 * and stores the percent. EndlessBuyBuff reads Percent, moneyType, BuffType, the Background sprite
 * and the MoneyValue text when the card's button is clicked. EndlessEnergyMaxBuff also calls
 * setBuffType directly to classify a gain.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuffItem : MonoBehaviour {

    private static Dictionary<string, int> hi;

    public UISprite Background;
    public UIButton Button;
    public UILabel Hint;
    public UISprite Price;
    public UILabel MoneyValue;
    /// <summary>
    /// Holds either a bonus percentage or, for the two special ranges in setBuffType, an armor or
    /// pet id that the matching buff compares against.
    /// </summary>
    public int Percent;
    public EndlessBuyBuff.BuffType BuffType;
    public MoneyType moneyType;

    public enum MoneyType
    {
        Diamond,
        Gold
    }

    

    /// <summary>
    /// Set by setBuffType. It stays empty for the two id ranges and for cases that set no icon.
    /// </summary>
    private string spriteName = string.Empty;

    public void SetBuff(EndlessGainList gain)
    {
        setHint(gain.gainList);
        setPrice(gain.unit,gain.price);
        setBuffType(gain.gainList,gain.percent);
        setPercent(gain.percent);

        // This comes after setBuffType because setBuffType is what fills spriteName.
        Game.Singleton.SetSpriteName(Background, spriteName);

    }

    public void setBuffType(string type,int percent)
    {
        // Percents strictly between 50000 and 60000, or between 70000 and 80000, skip the text
        // check. For example, 50012 gives OtherArmorBuff whatever the text says. The bounds 50000
        // and 60000 themselves fall through to the text.
        if (percent > 50000 && percent < 60000)
        {
            BuffType = EndlessBuyBuff.BuffType.OtherArmorBuff;
            return;
        }
        if (percent > 70000 && percent < 80000)
        {
            BuffType = EndlessBuyBuff.BuffType.OtherPetBuff;
            return;
        }

        // Only the first four characters of the gain text pick the type, so the text must be at
        // least four characters long.
        type = type.Substring(0, 4);
        switch (type)
        {          
            case "结算金币":
                BuffType = EndlessBuyBuff.BuffType.GoldBuff;
                break;
            case "结算得分":
                BuffType = EndlessBuyBuff.BuffType.SettleScoreBuff;
                break;
            case "结算经验":
                BuffType = EndlessBuyBuff.BuffType.SettleExpBuff;
                break;
            case "击杀Bo":
                BuffType = EndlessBuyBuff.BuffType.KillBossScoreBuff;
                break;
            case "得分加成":
                BuffType = EndlessBuyBuff.BuffType.ScoreBuff;
                spriteName = "icon_SCORE-increase";
                break;
            case "战机攻击":
                BuffType = EndlessBuyBuff.BuffType.AttackBuff;
                spriteName = "icon_ATK-increase";
                break;
           
            case "战机防御":
                BuffType = EndlessBuyBuff.BuffType.DefenseBuff;
                spriteName = "icon_DEF-increase";
                break;
           
            case "战机生命":
                BuffType = EndlessBuyBuff.BuffType.HPBuff;
                spriteName = "icon_HP-increase";
                break;
           
            case "敌机攻击":
                BuffType = EndlessBuyBuff.BuffType.EnemyAttackDeBuff;
                spriteName = "icon_ATK-decrease";
                break;
           
            case "敌机防御":
                BuffType = EndlessBuyBuff.BuffType.EnemyDefenseDeBuff;
                spriteName = "icon_DEF-decrease";
                break;
           
            case "敌机生命":
                BuffType = EndlessBuyBuff.BuffType.EnemyHPDeBuff;
                spriteName = "icon_HP-decrease";
                break;
           
            case "道具吸附":
                BuffType = EndlessBuyBuff.BuffType.GemAdsorbDistanceBuff;
                spriteName = "icon_FORCE-increase";
                break;
           
            case "全程暴走":
                BuffType = EndlessBuyBuff.BuffType.EnergyMaxBuff;
                break;
           
            case "战机初始":
                BuffType = EndlessBuyBuff.BuffType.EnergyOnePointBuff;
                break;
           
            case "每秒回复":
                BuffType = EndlessBuyBuff.BuffType.RevertHpBuff;
                break;
           
            // An unmatched prefix becomes AttackBuff but leaves spriteName as it was.
            default:
                BuffType = EndlessBuyBuff.BuffType.AttackBuff;
                break;
        }
    }

    private void setHint(string hint)
    {
        Hint.text = hint;
    }

    private void setPrice(int unit, int price)
    {
        // Unit 10003 prices the card in gold and 10007 in diamonds. Any other unit leaves
        // moneyType, the price label and the icon unchanged.
        if (unit == 10003)
        {
            moneyType = MoneyType.Gold;
            MoneyValue.text = price.ToString();
            Game.Singleton.SetSpriteName(Price, "icon_Coin");

        }

        if (unit == 10007)
        {
            moneyType = MoneyType.Diamond;
            MoneyValue.text = price.ToString();
            Game.Singleton.SetSpriteName(Price, "icon_Diamond");

        }
    }

    private void setPercent(int percent)
    {
        Percent = percent;
    }
}
