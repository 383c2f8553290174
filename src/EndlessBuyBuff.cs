/*
 * Runs the timed buy-a-buff panel of endless mode. Initialize builds three BuffItem cards from the
 * first three gains and starts a six-second countdown. Clicking a card calls Action, which charges
 * gold or diamonds and, on success, replaces the single active EndlessBuff with a new one in a
 * shared BuffSlot. When the countdown runs out, the active buff is removed and its slot hidden.
 * Either way, Clear destroys the cards, raises BuyBuffCloseEvent and deactivates the panel, which
 * also stops Update.
 */
using System.Collections.Generic;
using UnityEngine;

public class EndlessBuyBuff : MonoBehaviour {

    [Tooltip("间距")]
    public float ItemSpacing;

    [Tooltip("购买倒计时")]
    public UILabel TimeLimit;

    /// <summary>
    /// Card x offsets of -180, 0 and 180, one per card built in Initialize.
    /// </summary>
    private Vector3[] mPositions = {Vector3.left * 180, Vector3.zero, Vector3.right * 180};

    private List<BuffItem> Items = new List<BuffItem>();

    /// <summary>
    /// The one buff bought on this panel; a new purchase removes it first and reuses its slot.
    /// </summary>
    public EndlessBuff mEndlessBuff;

    public EndlessGlobalBuff mEndlessGlobalBuff;

    public float mTimeDt;

    public delegate void BuyBuffCloseDelegate();
    public event BuyBuffCloseDelegate BuyBuffCloseEvent;

    public void Initialize()
    {
            // Needs at least three gains in the list, each an EndlessGainList.
            var gainList = GameData.Singleton.GlContainer.GetGain();
            for (int i = 0; i < 3; i++)
            {
                var gain = gainList[i] as EndlessGainList;
                Items.Add(BuildItem(gain,mPositions[i]));
            }

            mTimeDt = 6f;       
    }

    void Update()
    {
        mTimeDt -= Time.deltaTime;      

        if (mTimeDt > 0)
        {
            // Shows whole seconds by truncation: 5.7 left displays 5, and 0.4 displays 0.
            TimeLimit.text = string.Empty + (int)mTimeDt;
        }
        else
        {
            // At timeout the active buff ends and its slot is hidden, then the panel closes.
            if (mEndlessBuff != null)
            {
                mEndlessBuff.Remove();//去除BUFF效果
                mEndlessBuff.Slot.gameObject.SetActive(false);
                mEndlessBuff = null;
            }
            Clear();
        }
    }

    public BuffItem BuildItem(EndlessGainList gain, Vector3 position)
    {
        GameObject gmaobj = AssetsManager.Singleton.LoadGameObjectByResType("BuffItem", 
            AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject), AssetsManager.ResType.UIObject, true, false);              

        if (gmaobj != null)
        {
            gmaobj.transform.parent = this.transform;
            gmaobj.transform.localPosition = position;
            gmaobj.transform.localScale = Vector3.one;
            BuffItem bi = gmaobj.GetComponent<BuffItem>(); 
            if (bi != null)
            {
                bi.SetBuff(gain);
                // NGUI binds the click by method name, so this string must keep matching Action.
                // The card itself is passed as the BuffItem argument.
                EventDelegate action = new EventDelegate(this, "Action");
                action.parameters[0] = new EventDelegate.Parameter(bi, "BuffItem");
                bi.Button.onClick.Add(action);
                return bi;
            }
        }
        else
        {
            KXDebug.LogError("找不到BuffItem预制物体");
        }
        // Returns null when the prefab or its BuffItem component is missing.
        return null;
    }

    public void Action(BuffItem bi)
    {
        int Percent = bi.Percent;
        // The price is read back from the label text that setPrice wrote, so that label must hold
        // a plain integer.
        int MoneyValue = int.Parse(bi.MoneyValue.text);
        var MoneyType = bi.moneyType;

        if (Purchase(MoneyType, MoneyValue))
        {
            GameScene.Singleton.mBattle.ShowToast("购买成功！");
           
            // Percent is passed on unchanged; for armor and pet cards it is an id that the buff
            // matches, not a percentage.
            RealizeEndlessBuff(bi, Percent);
            Clear();
        }
        else
        {
            // A failed purchase keeps the panel open and opens the shop for the missing currency.
            if (MoneyType == BuffItem.MoneyType.Diamond)
            {
                GameScene.Singleton.mBattle.ShowToast("钻石不足。");
                GameScene.Singleton.mBattle.BattlePurchase.Show();
            }
            else if (MoneyType == BuffItem.MoneyType.Gold)
            {
                GameScene.Singleton.mBattle.ShowToast("金币不足。");
                GameScene.Singleton.mBattle.BattlePurchaseCoin.Show();
            }
        }
    }

    private void RealizeEndlessBuff(BuffItem bi, int value)
    {
        string str = string.Empty;
        SuperMan superman = GameScene.Singleton.mSuperMan;
        EndlessBuff newBuff = null;

        // Only one buff is kept: the old one is undone before the new one is built, and its slot
        // is reused below.
        if (this.mEndlessBuff != null)
        {
            this.mEndlessBuff.Remove();//去除BUFF效果
            this.mEndlessBuff.Slot.gameObject.SetActive(true);
        }

        switch (bi.BuffType)
        {
            case BuffType.AttackBuff:
                newBuff = new EndlessAttackBuff(superman);
                str = "攻击力加成" + value + "%";
                break;
            case BuffType.DefenseBuff:
                newBuff = new EndlessDefenseBuff(superman);
                str = "防御力加成" + value + "%";
                break;
            case BuffType.HPBuff:
                newBuff = new EndlessHPBuff(superman);
                str = "生命值加成" + value + "%";
                break;
            case BuffType.ScoreBuff:
                newBuff = new EndlessScoreBuff(superman);
                str = "得分加成" + value + "%";
                break;
            case BuffType.GemAdsorbDistanceBuff:
                newBuff = new EndlessGemAdsorbDistanceBuff(superman);
                str = "道具吸附距离加成" + value + "%";
                break;
            case BuffType.EnemyAttackDeBuff:
                newBuff = new EndlessEnemyAttackDeBuff(superman);
                str = "敌机攻击力下降" + value + "%";
                break;
            case BuffType.EnemyDefenseDeBuff:
                newBuff = new EndlessEnemyDefenseDeBuff(superman);
                str = "敌机防御力下降" + value + "%";
                break;
            case BuffType.EnemyHPDeBuff:
                newBuff = new EndlessEnemyHPDeBuff(superman);
                str = "敌机生命值下降" + value + "%";
                break;
            case BuffType.EnergyMaxBuff:
                newBuff = new EndlessEnergyMaxBuff(superman);
                str = "全程暴走";
                break;
            case BuffType.OtherArmorBuff:
                newBuff = new EndlessOtherArmorBuff(superman);
                str = "某某角色参加战斗";
                break;
            case BuffType.OtherPetBuff:
                newBuff = new EndlessOtherPetBuff(superman);
                str = "某某宠物参加战斗";
                break;
            case BuffType.RevertHpBuff:
                newBuff = new EndlessRevertHpDeBuff(superman);
                str = "每秒回复生命" + value + "%";
                break;
        }

        if (this.mEndlessBuff != null && this.mEndlessBuff.Slot != null)
        {
            newBuff.AdapterSlot(this.mEndlessBuff.Slot);
        }
        else
        {
            newBuff.AdapterSlot(CreateSlot());
        }

        this.mEndlessBuff = newBuff;
        this.mEndlessBuff.Slot.SetSprite(bi.Background.spriteName);
        // Percent must be set before AttachTarget, which turns it into the stat factor;
        // Initializing comes last.
        this.mEndlessBuff.Percent = value;
        this.mEndlessBuff.AttachTarget(superman);
        this.mEndlessBuff.Initializing();

        GameScene.Singleton.SetEndlessBuffInfo(str);
    }

    /// <summary>
    /// Follows the same flow for the settlement-style global buffs. These are kept in
    /// mEndlessGlobalBuff and share one slot across calls, but no slot sprite is set.
    /// </summary>
    public void RealizeGlobalEndlessBuff(BuffItem bi, int value)
    {
        string str = string.Empty;
        SuperMan superman = GameScene.Singleton.mSuperMan;
        EndlessGlobalBuff newGlobalBuff = null;

        switch (bi.BuffType)
        {
            case BuffType.HPBuff:
                newGlobalBuff = new EndlessGlobalHPBuff(superman);
                str = "生命值加成" + value + "%";
                break;
           case BuffType.SettleScoreBuff:
                newGlobalBuff = new EndlessGlobalSettleScoreBuff(superman);
                str = "结算得分加成" + value + "%";
                break;
            case BuffType.GoldBuff:
                newGlobalBuff = new EndlessGlobalGoldBuff(superman);
                str = "结算金币加成" + value + "%";
                break;
            case BuffType.SettleExpBuff:
                newGlobalBuff = new EndlessGlobalSettleExpBuff(superman);
                str = "结算经验加成" + value + "%";
                break;
            case BuffType.KillBossScoreBuff:
                newGlobalBuff = new EndlessGlobalKillBossScoreBuff(superman);
                str = "击杀BOSS得分加成" + value + "%";
                break;
            case BuffType.EnergyOnePointBuff:
                newGlobalBuff = new EndlessGlobalEnergyOnePointBuff(superman);
                str = "战机能量+1";
                break;
        }

        if (this.mEndlessGlobalBuff == null)
        {
            newGlobalBuff.AdapterSlot(CreateSlot());
        }
        else
        {
            newGlobalBuff.AdapterSlot(this.mEndlessGlobalBuff.Slot);
        }

        this.mEndlessGlobalBuff = newGlobalBuff;
        this.mEndlessGlobalBuff.Percent = value;
        this.mEndlessGlobalBuff.AttachTarget(superman);
        this.mEndlessGlobalBuff.Initializing();


        GameScene.Singleton.SetEndlessGlobalBuffInfo(str);
    }


    /// <summary>
    /// Deducts and returns true only when the balance covers the price. Equality counts, so 100
    /// coins buy a 100-coin card and leave 0. Nothing changes when it returns false.
    /// </summary>
    private bool Purchase(BuffItem.MoneyType MoneyType, int MoneyValue)
    {
        bool state = false;

        if (MoneyType == BuffItem.MoneyType.Gold)
        {
            if (PlayerInfo.Singleton.TotalCoin >= MoneyValue)
            {
                PlayerInfo.Singleton.TotalCoin -= MoneyValue;
                state = true;
            }
        }
        else
        {
            if (MoneyType == BuffItem.MoneyType.Diamond)
            {
                if (PlayerInfo.Singleton.TotalDiamond >= MoneyValue)
                {
                    PlayerInfo.Singleton.TotalDiamond -= MoneyValue;
                    state = true;
                }
            }
        }

        return state;
    }

    /// <summary>
    /// Places the slot under the NGUI root at (255, 320) with scale 0.8, and returns null if the
    /// prefab fails to load.
    /// </summary>
    private BuffSlot CreateSlot()
    {
        BuffSlot BuffSlot = null;

        GameObject gmaobj = AssetsManager.Singleton.LoadGameObjectByResType("BuffSlot",
            AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject), AssetsManager.ResType.UIObject, true, false);

        if (gmaobj != null)
        {
            BuffSlot = gmaobj.GetComponent<BuffSlot>();
            gmaobj.transform.parent = Game.NGUIRoot.transform;
            gmaobj.transform.localPosition = new Vector3(255, 320, 0);
            gmaobj.transform.localScale = Vector3.one * 0.8f;
        }

        return BuffSlot;
    }

    /// <summary>
    /// Listeners hear BuyBuffCloseEvent before the panel is hidden. With mTimeDt at 0 and the
    /// object inactive, Update does nothing until the panel is reactivated and Initialize resets
    /// the timer.
    /// </summary>
    private void Clear()
    {
        for (int i = 0; i < Items.Count; i++)
            Destroy(Items[i].gameObject);
        mTimeDt = 0;
        Items.Clear();
        if (BuyBuffCloseEvent != null)
        {
            BuyBuffCloseEvent();
        }
        gameObject.SetActive(false);
    }

    /// <summary>
    /// BuffItem.setBuffType produces these values. RealizeEndlessBuff handles the in-battle kinds
    /// and RealizeGlobalEndlessBuff the settlement and energy kinds, with HPBuff in both.
    /// </summary>
    public enum BuffType
    {
        //加成
        AttackBuff,
        DefenseBuff,
        HPBuff,
        ScoreBuff,
        GemAdsorbDistanceBuff,
        GoldBuff,
        
        //减益
        EnemyAttackDeBuff,
        EnemyDefenseDeBuff,
        EnemyHPDeBuff,
        
        //特殊
        EnergyMaxBuff,
        EnergyOnePointBuff,

        //交易
        OtherArmorBuff,
        OtherPetBuff,

        //回复
        RevertHpBuff,

        //结算加成
        SettleScoreBuff,
        SettleExpBuff,
        KillBossScoreBuff
      

    }
}
