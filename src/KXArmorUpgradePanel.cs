/*
 * Drives the armor screen. It builds one list button for each available gang and shows the chosen
 * gang's stats, skill, pet, price and experience progress. From there the player can buy the gang,
 * make it current, level it up or upgrade its skill. CurrentIndex holds the GangList index of the
 * gang on display, and every action reads that gang back from GangList through it.
 * OnClickSwitchArmor is the shared entry point: it sets CurrentIndex, redraws through
 * SetGangParams and, for owned gangs, makes the gang current through CheckClick. UpgradeArmror
 * spends one experience card, and ResumeExpToUpgradeGang turns the total into levels using the
 * per-level rows of Base-ArmorUp.csv.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class KXArmorUpgradePanel : KXPanel
{
    public GameObject ItemParent;
    public GameObject mUIDragScrollView;
    /// <summary>
    /// GangList index of the gang on display. It is -1 only until UIAwake copies the current gang's
    /// index into it; Buy, Upgrade, UpgradeMax and the skill dialog all read their gang back
    /// through it.
    /// </summary>
    private int CurrentIndex = -1;

    public GameObject SkillGo;
    public GameObject PetGo;

    public UISprite SuperManSprite;
    public UISprite SmNameSprite;
    public UISprite SkillSprite;
    public UISprite PetSprite;

    public UILabel SmLevel;
    public UILabel SmHp;
    public UILabel SmAttack;
    public UILabel SmDef;
    public UILabel PetName;
    public UILabel PetLevel;
    public UILabel SkillLevel;
    public UILabel SkillName;

    public UIProgressBar ExpProgressBar;
    
    public GameObject ExpCard1;
    public GameObject ExpCard2;
    public GameObject ExpCard3;
    public UILabel ExpCard1Num;
    public UILabel ExpCard2Num;
    public UILabel ExpCard3Num;
    /// <summary>
    /// Filled in UIAwake in SMALL, MEDIUM, LARGE order. RefreshExpSelect reads positions 0, 1 and 2
    /// relying on that order.
    /// </summary>
    List<Exp> ExpList = new List<Exp>();
    public UILabel PetCombatPowerLabel;
    
    public GameObject Purchase;
    private UISprite mPurchaseUnit;
    private UILabel mPriceText;
    private UISprite mPurchaseRMB;

    public GameObject UpgradePanel;
    public GameObject UpgradeEventGo;
    /// <summary>
    /// The card Upgrade spends. It is null when no card had a positive quantity at the last
    /// RefreshExpSelect, and in that case ChoiceExp goes straight to the purchase dialog.
    /// </summary>
    Exp CurrentExp;


    List<GameObject> ArmorItemList = new List<GameObject>();
    /// <summary>
    /// Rows of Base-ArmorUp.csv, indexed by the armor's current level. Each row gives the
    /// experience needed to leave that level.
    /// </summary>
    ArrayList ExpRequirementList;

    int mMove = 0;
    string soundName;

    /// <summary>
    /// True when the gang on display is already the current gang. SetGangParams sets it from that
    /// comparison, and CheckClick only selects a gang while it is false.
    /// </summary>
    bool FightStrikeStatus = false;

    protected override void UIAwake()
    {
        base.UIAwake();
        if (Purchase != null)
        {
            Transform purchaseTransform = Purchase.transform;
            mPurchaseUnit = purchaseTransform.FindChild("Unit").GetComponent<UISprite>();
            mPriceText = purchaseTransform.FindChild("PriceText").GetComponent<UILabel>();
            mPurchaseRMB = purchaseTransform.FindChild("RMB").GetComponent<UISprite>();
        }
        int curSelect = GameData.Singleton.GangContainer.GetCurrentGangIndexById();
        for (int i = 0, len=GameData.Singleton.GangContainer.GangList.Count; i < len; i++)
        {
            Gang gang = GameData.Singleton.GangContainer.GangList[i] as Gang;
            if (gang.IsAvailability)
            {
                // Each item is named after its GangList index and placed 135 units apart starting
                // at x = -252, so index 0 sits at -252 and index 2 at 18. OnClickSwitchArmor
                // parses the name back into the index.
                GameObject go = BuildAndAddChild(ItemParent, KXItemUIStruct.PREFAB_UI_ITEM_UPGRADE);
                go.name = i.ToString();
                go.transform.localPosition = new Vector2(-252 + 135 * i, 0);
                EventDelegate deleArmorItem = new EventDelegate(this, "OnClickSwitchArmor");
                deleArmorItem.parameters[0] = new EventDelegate.Parameter(go, "GameObject");
                go.transform.GetComponent<KXButton>().onSpineClick.Add(deleArmorItem);
                go.AddComponent<UIDragScrollView>().scrollView = ItemParent.GetComponent<UIScrollView>();
                KXArmorListItem item = go.GetComponent<KXArmorListItem>();
                item.SetData(gang.SuperManM);
                // Only the current gang's item starts with both the attack and the select marker.
                if (i == curSelect)
                {
                    item.IsAttack = true;
                    item.IsSelect = true;
                }
                ArmorItemList.Add(go);
            }
        }
        CurrentIndex = curSelect;
        ExpRequirementList = CsvHelper.CsvMgr.GetInstance().CsvParserCollection["Base-ArmorUp.csv"] as ArrayList;

        // The order of these three adds fixes which index RefreshExpSelect treats as the small,
        // medium and large card.
        ExpList.Add(Exp.Build(Exp.Type.SMALL));
        ExpList.Add(Exp.Build(Exp.Type.MEDIUM));
        ExpList.Add(Exp.Build(Exp.Type.LARGE));
        // Sets CurrentExp before the first Upgrade or ChoiceExp can run.
        RefreshExpSelect();
    }

    protected override void PanelShow()
    {
        mLobby.BackId = Lobby.MAIN;
        ShowUI(Lobby.PLAYER_PROPERTY, null);
        ShowUI(Lobby.MAIN_MENU, null);
        ShowUI(Lobby.TITLE, new Title(true, Title.ARMOR_INFO));
        RefreshCombatPower();
        RefreshExpSelect();
        this.mLobby.ShowCombatPower();
        // Redraws the current gang every time the panel opens. When CurrentIndex already matches,
        // this takes the else branch and only reapplies the parameters and the sound.
        OnClickSwitchArmor(ArmorItemList[GameData.Singleton.GangContainer.GetCurrentGangIndexById()]);
        if (KXTutorial.Singleton.IsEventFinished(480, true))
        {
            if (GameData.Singleton.PopContainer.CheckPopup6())
            {
                mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(6));
            }
            // Runs only after the tutorial check passes: first an optional gift popup, then
            // possibly a preview of a random unowned gang.
            RandomShowArmor();
        }
    }

    /// <summary>
    /// 随机展示战机
    /// </summary>
    void RandomShowArmor()
    {
        // Random.Range with int bounds excludes the upper bound, so prate is 0 or 1 and half of
        // the calls return here without changing the view.
        int prate = Random.Range(0, 2);
        if (prate == 0)
        {
            return;
        }
        // Collects the GangList indexes of gangs that have not been bought.
        List<int> nobuysId = new List<int>();
        ArrayList list = GameData.Singleton.GangContainer.GangList;
        for (int i = 0;i < list.Count ;i++ )
        {
            Gang gang = list[i] as Gang;
            if (!gang.IsBuy)
            {
                nobuysId.Add(i);
            }
        }
        if (nobuysId.Count == 0)
        {
            return;
        }
        // The upper bound is exclusive, so every unowned entry in nobuysId may be picked.
        int randomIndex = Random.Range(0,nobuysId.Count);
        GameObject armor = ArmorItemList[nobuysId[randomIndex]];
        OnClickSwitchArmor(armor);
    }

    public void OnClickSwitchArmor(GameObject go)
    {
        int index = int.Parse(go.name);
        Gang gang = GameData.Singleton.GangContainer.GangList[index] as Gang;
        // A new gang moves the select marker to the clicked item alone.
        if (index != CurrentIndex)
        {
            CurrentIndex = index;
            SetGangParams(gang, true);
            for (int i = 0; i < ArmorItemList.Count; i++)
            {
                ArmorItemList[i].GetComponent<KXArmorListItem>().IsSelect = false;
            }
            go.transform.GetComponent<KXArmorListItem>().IsSelect = true;
            // Only an owned gang takes the attack marker and becomes current through CheckClick.
            // An unowned gang is only previewed, with its purchase controls showing.
            if (gang.IsBuy) {
                for (int i = 0; i < ArmorItemList.Count; i++)
                {
                    ArmorItemList[i].GetComponent<KXArmorListItem>().IsAttack = false;
                }
                go.transform.GetComponent<KXArmorListItem>().IsAttack = true;
               
                CheckClick();
            }
        }else
        {
            // Clicking the item already shown reapplies its parameters and replays its sound.
            SetGangParams(gang, true);
        }
    }
    private void RefreshExpSelect()
    {
        // The cards are checked from largest to smallest, and each one in stock overwrites
        // CurrentExp, so CurrentExp ends on the smallest card in stock. With SMALL 0, MEDIUM 2 and
        // LARGE 1, CurrentExp is MEDIUM. ExpCard1 shows the LARGE card and ExpCard3 the SMALL one.
        if (ExpList[2].Qty > 0)
        {
            ExpCard1.SetActive(true);
            ExpCard1Num.text = ExpList[2].Qty.ToString();
            CurrentExp = ExpList[2];
        }
        else
        {
            ExpCard1.SetActive(false);
        }
        if (ExpList[1].Qty > 0)
        {
            ExpCard2.SetActive(true);
            ExpCard2Num.text = ExpList[1].Qty.ToString();
            CurrentExp = ExpList[1];
        }
        else
        {
            ExpCard2.SetActive(false);
        }
        if (ExpList[0].Qty > 0)
        {
            ExpCard3.SetActive(true);
            ExpCard3Num.text = ExpList[0].Qty.ToString();
            CurrentExp = ExpList[0];
        }
        else
        {
            ExpCard3.SetActive(false);
        }
    }

    /// <summary>
    /// 升级战机后EXP刷新
    /// </summary>
    /// <param name="g"></param>
    private void RefreshExpProgress(Gang g)
    {       
        // The bar shows the fraction of the current level filled: 30 left of 120 required gives a
        // value of 0.25.
        ArmorUpgRequirement requirement = ExpRequirementList[g.ArmorM.Level] as ArmorUpgRequirement;
        float expRequired = requirement.ExpRequired;
        float curExpLeft = g.ExpLeft;

        ExpProgressBar.value = curExpLeft / expRequired;
    }
    private void RefreshCombatPower()
    {
        mLobby.RefreshCombatPower();
    }

    /// <summary>
    /// After a purchase, clears both markers on every other item, sets them on the current one and
    /// makes the bought gang current.
    /// </summary>
    private void BuySucSelcetArmor(Gang g)
    {
        for (int i = 0; i < this.ArmorItemList.Count; i++)
        {
            if (i != CurrentIndex)
            {
                ArmorItemList[i].GetComponent<KXArmorListItem>().IsSelect = false;
                ArmorItemList[i].GetComponent<KXArmorListItem>().IsAttack = false;
                
            }
        }
        ArmorItemList[CurrentIndex].GetComponent<KXArmorListItem>().IsSelect = true;
        ArmorItemList[CurrentIndex].GetComponent<KXArmorListItem>().IsAttack = true;
        GameData.Singleton.GangContainer.SelectGang(g);
        mLobby.ShowToast("选中了[ffff00]" + g.ArmorM.Name);
        DCEvent.onEvent("点击已出击按钮,选中" + g.ArmorM.Name);
        SetFightStatus(true);
    }

    public void CheckClick()
    {
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        // SetGangParams has already set FightStrikeStatus to false for any gang other than the
        // current one, so switching to an owned gang reaches the select branch; the else branch is
        // only logged.
        if (g.Id != GameData.Singleton.CurrentGang.Id)
        {
            if (!FightStrikeStatus)
            {
                GameData.Singleton.GangContainer.SelectGang(g);
                mLobby.ShowToast("选中了[ffff00]" + g.ArmorM.Name);
                SetFightStatus(true);
                DCEvent.onEvent("点击已出击按钮,选中" + g.ArmorM.Name);
            }else
            {
                Game.Singleton.LogError("逻辑错误，不应该出现2");
            }
        }
        RefreshCombatPower();
    }



    private void SetGangParams(Gang gang, bool isPlaySound = false)
    {
        RefreshCombatPower();
        PetCombatPowerLabel.text = ((int)gang.CombatPower).ToString();
        Game.Singleton.SetSpriteName(SmNameSprite, "charname_" + gang.SuperManId);
        Game.Singleton.SetSpriteName(SuperManSprite, ResourceNameUtil.BuildResourceName(gang.SuperManM.Id, ResourceCatelog.SUPERMAN, ResourceDetail.FRONT));
        SkillName.text = gang.SkillM.Name;
        SkillLevel.text = "等级 " + gang.SkillM.Level;
        Game.Singleton.SetSpriteName(SkillSprite, ResourceNameUtil.BuildResourceName(gang.SkillId, ResourceDetail.ICON));
        // The pet display follows the player's current pet, not the gang. With no pet, the demo
        // gets pet id 0 and the pet widgets are hidden.
        if (GameData.Singleton.CurrentPetModel != null)
        {
            PetSprite.gameObject.SetActive(true);
            PetName.gameObject.SetActive(true);
            PetLevel.gameObject.SetActive(true);
            Game.Singleton.SetSpriteName(PetSprite, ResourceNameUtil.BuildResourceName(GameData.Singleton.CurrentPetModel.Id, ResourceCatelog.PET, ResourceDetail.FRONT));
            mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, gang.ArmorM.Id, GameData.Singleton.CurrentPetModel.Id);
            PetName.text = GameData.Singleton.CurrentPetModel.Name;
            PetLevel.text = "等级 " + GameData.Singleton.CurrentPetModel.Level;
        }
        else
        {
            PetSprite.gameObject.SetActive(false);
            
            mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperManNPet, gang.ArmorM.Id, 0);
            PetName.gameObject.SetActive(false);
            PetLevel.gameObject.SetActive(false);

        }
        // Marks the screen as showing the current gang, which CheckClick reads.
        if (gang.Id == GameData.Singleton.CurrentGang.Id)
        {
            SetFightStatus(true);
        }
        else
        {
            SetFightStatus(false);
        }

        SmLevel.text = gang.ArmorM.Level.ToString();
        SmHp.text = ((int)gang.FinalHp).ToString();
        SmAttack.text = ((int)gang.FinalAtk).ToString();
        SmDef.text = ((int)gang.FinalDef).ToString();

        // 判断是否已经满级
        if (gang.ArmorM.Level >= gang.ArmorM.MaxLevel)
        {
            UpgradeEventGo.SetActive(false);
        }else
        {
            UpgradeEventGo.SetActive(true);
        }
        // 购买按钮
        mPriceText.text = gang.Price.ToString();
        // Gangs priced in unit 10002 show the price with a ¥ sign and two decimals, so 6 becomes
        // ¥6.00, and hide the unit icon. Buy uses the same id to fall back to GamePurchase.
        if (gang.PurchaseUnitId == 10002)
        {
            mPriceText.text = "¥" + gang.Price.ToString("#0.00");
            SetGOActive(mPurchaseUnit.gameObject,false);
        }
        else
        {
            SetGOActive(mPurchaseUnit.gameObject, true);
            Game.Singleton.SetSpriteName(mPurchaseUnit, ResourceNameUtil.BuildPurchaseID(gang.PurchaseUnitId));
        }

        // Owned gangs show the upgrade, skill and pet controls; unowned gangs show only the
        // purchase block.
        UpgradePanel.SetActive(gang.IsBuy);
        Purchase.SetActive(!gang.IsBuy);
        SkillGo.SetActive(gang.IsBuy);
        PetGo.SetActive(gang.IsBuy);

        // Progress is only redrawn below max level; at max level the bar keeps its last value.
        if (gang.ArmorM.Level < gang.ArmorM.MaxLevel)
        {
            RefreshExpProgress(gang);
        }

        // Runs after the pet-specific demo call above, so it is the last demo switch made on each
        // call.
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.SuperMan, gang.ArmorM.Id, 0);
        if (isPlaySound)
        {
            // Stops the previous gang's presence sound so that only one plays; PanelHide stops the
            // last one as well.
            if (soundName != null)
            {
                SoundEffectManager.Singleton.EndSoundEffect(soundName);
            }
            soundName = "SE_Presence_" + gang.ArmorM.Id;
            SoundEffectManager.Singleton.PlaySoundEffect(soundName);
        }
    }

    private void ArmorAddEffect()
    {
        // Removes any existing stage effect on the current item first, so repeated calls replace
        // the effect rather than stack it.
        ArmorDesEffect();
        GameObject effect = AssetsManager.Singleton.LoadGameObjectByResType("PS_CharacterStage", AssetsManager.RestType2PathName(AssetsManager.ResType.Effect), AssetsManager.ResType.Effect,true,false);
        effect.transform.parent = ArmorItemList[CurrentIndex].transform;
        effect.transform.localScale = new Vector3(0.5f, 0.5f, 0.5f);
        // The effect is attached to the current list item at half scale, 81 units below its
        // center.
        effect.transform.localPosition = new Vector3(-6f, -81, 0f);
    }
    private void ArmorDesEffect()
    {      
        // Finds the effect by this exact child name, so an instance under any other name is not
        // removed.
        Transform effect = ArmorItemList[CurrentIndex].transform.FindChild("PS_CharacterStage(Clone)");
        if (effect != null)
        {
            Destroy(effect.gameObject);
        }
    }
    protected override void PanelHide()
    {
        if (soundName != null)
            SoundEffectManager.Singleton.EndSoundEffect(soundName);
    }

    public void Buy()
    {
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        // mLobby.Purchase decides the payment. On success the gang is marked bought, the purchase
        // block gives way to the upgrade and skill controls, and the gang becomes current.
        if (mLobby.Purchase(g.PurchaseUnitId, g.Price, "购买战机 : " + g.Id))
        {
            GameData.Singleton.GangContainer.PurchaseGang(g);
            UpgradePanel.SetActive(g.IsBuy);
            Purchase.SetActive(!g.IsBuy);
            SkillGo.SetActive(g.IsBuy);
            BuySucSelcetArmor(g);
            DCItem.buy(g.ArmorM.Name, "战机", 1, (int)g.Price, KXMaterial.GetName(g.PurchaseUnitId), "购买战机");
        }else if (g.PurchaseUnitId == 10002)
        {
            mLobby.GamePurchase(g.RmbPurchaseId, delegate(int payResult, BigGiftBag b) {
                if (payResult == 0)
                {
                    b.Buy();
                    Gang g2 = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
                    UpgradePanel.SetActive(true);
                    Purchase.SetActive(false);
                    SkillGo.SetActive(true);
                    ShowToast(b.BuySucString);
                    BuySucSelcetArmor(g);
                    DCItem.buy(g.ArmorM.Name, "战机", 1, (int)g.Price, "人民币", "购买战机");
                }
            });
        }
    }

    private void ResumeExpToUpgradeGang(Gang g,float totalExp)
    {
        ArmorUpgRequirement requirement = ExpRequirementList[g.ArmorM.Level] as ArmorUpgRequirement;
        float expRequired = requirement.ExpRequired;
        // Spends whole levels recursively. At a level needing 100 followed by one needing 150, a
        // total of 280 raises two levels and keeps 30 as ExpLeft. Each pass reads the row for the
        // newly reached level.
        if (totalExp >= expRequired)
        {
            g.UpgradeArmorLevel();
            PlayerInfo.Singleton.QtyUpgradeArmor++;
            totalExp -= expRequired;
            ResumeExpToUpgradeGang(g, totalExp);
        }else
        {
            g.UpdateExpLeft(totalExp);
            return;
        }
    }

    public void Upgrade()
    {
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        DCEvent.onEvent("点击升级" + g.ArmorM.Name + "按钮");
        // Needs the gang below max level and a CurrentExp with stock. Otherwise it shows a toast,
        // and when cards are missing it also opens the purchase dialog.
        if (g.ArmorM.Level < g.ArmorM.MaxLevel)
        {
            if (CurrentExp != null && CurrentExp.Qty > 0)
            {
                UpgradeArmror(g,CurrentExp);
                // DCAccount gets the new level only when this gang is the one GetOwnMaxArmorId
                // returns.
                if (GameData.Singleton.GangContainer.GetOwnMaxArmorId() == g.Id)
                {
                    DCAccount.setLevel(g.ArmorM.Level);
                }
            }else
            {
                mLobby.ShowToast("经验卡不足。");
                ShowPurchaseExpDialog();
            }
        }else
        {
            mLobby.ShowToast("你已经满级了，耶~");
        }
    }

    public void UpgradeMax()
    {
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        DCEvent.onEvent("点击一键满级" + g.ArmorM.Name + "按钮");
        if (g.ArmorM.Level < g.ArmorM.MaxLevel)
        {
            // Only the purchase callback changes state. On payResult 0 the gang jumps to MaxLevel,
            // Count recomputes its stats, and the panel is redrawn without sound.
            mLobby.GamePurchase(7, delegate(int payResult, BigGiftBag b) {
                if (payResult == 0)
                {
                    PlayerInfo.Singleton.DailyUpgradeArmor += g.ArmorM.MaxLevel;
                    g.SetArmorLevel(g.ArmorM.MaxLevel);
                    g.Count();
                    SetGangParams(g);
                    UpgradeEventGo.SetActive(false);
                    RefreshCombatPower();

                    ShowToast(b.BuySucString);
                    if (GameData.Singleton.GangContainer.GetOwnMaxArmorId() == g.Id)
                    {
                        DCAccount.setLevel(g.ArmorM.Level);
                    }
                }
            });
        }else
        {
            mLobby.ShowToast("你已经满级了，耶~");
        }
    }

    public void SkillOnClick()
    {
        DCEvent.onEvent("点击弹出战机必杀技升级对话框按钮");
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        // On REFRESH_UI the callback wires up the skill item, giving it the gang passed as the
        // dialog's parameters and UpgradeSkill as its confirm delegate.
        mLobby.ShowDialog(KXDialog.Style.UPGRADE_SKILL, g, delegate(KXDialog.State s, object d)
        {
            KXDialog kxd = (KXDialog)d;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemUpgradeSkill item = kxd.CurrentChild.GetComponent<KXDialogItemUpgradeSkill>();
                if (item != null)
                {
                    item.SetGang((Gang)kxd.Params);
                    item.KXUIdelegate = UpgradeSkill;
                }
            }
        });
    }

    private void UpgradeSkill(object o)
    {
        Gang g = (Gang)GameData.Singleton.GangContainer.GangList[CurrentIndex];
        // 如果已经满级
        if (g.SkillM.Level >= g.SkillM.MaxLevel)
        {
            g.SetSkillLevel(g.SkillM.MaxLevel);
            Game.Singleton.LogError("必杀技满级了,理论上不会进入这里");
        }
        else if (mLobby.Purchase(g.UpgradeSkillUnit, g.UpgradeSkillPrice, "升级必杀技 : " + g.Id))
        {
            // The skill level only rises after mLobby.Purchase reports success for the skill
            // price.
            UpgradeSkillSaveToDb(g);
        }
    }

    public void ChoiceExp()
    {
        if (CurrentExp != null)
        {
            // Hands the dialog item the full card list and the current choice; ChoiceExpDelegate
            // receives the chosen card, or null.
            mLobby.ShowDialog(KXDialog.Style.CHOICE_EXP, delegate(KXDialog.State s, object d)
            {
                KXDialog kxd = (KXDialog)d;
                if (s == KXDialog.State.REFRESH_UI)
                {
                    KXDialogItemExpCardSelect item = kxd.CurrentChild.GetComponent<KXDialogItemExpCardSelect>();
                    if (item != null)
                    {
                        item.SetExpCardList(ExpList);
                        item.UpdateState(CurrentExp);
                        item.KXUIdelegate = ChoiceExpDelegate;
                    }
                }
            });
        }else
        {
            ShowPurchaseExpDialog();
        }
        
    }
    private void ChoiceExpDelegate(object o)
    {
        if (o == null)
        {
            mLobby.ShowToast("经验卡不足。");
            ShowPurchaseExpDialog();
        }else
        {
            Exp exp = (Exp)o;
            mLobby.ShowToast("选择" + exp.Name);
            // RefreshExpSelect runs first because it overwrites CurrentExp with the smallest card
            // in stock. Setting exp afterwards keeps the player's choice.
            RefreshExpSelect();
            CurrentExp = exp;
            mLobby.DismissDialog();
        }
    }

    private void UpgradeSkillSaveToDb(Gang g)
    {
        PlayerInfo.Singleton.QtyUpgradeBomb ++;
        g.UpgradeSkillLevel();
        g.Count();
        RefreshCombatPower();
        SetGangParams(g);
        mLobby.ShowToast("必杀技升级成功。");
    }

    private void UpgradeArmror(Gang g,Exp exp)
    {
        // The card is spent before its experience is applied. RefreshExpSelect at the end updates
        // the card counts shown.
        exp.Qty--;
        DCItem.consume(exp.Name,"道具",1,"升级战机消耗经验卡");
        ArmorUpgRequirement requirement = ExpRequirementList[g.ArmorM.Level] as ArmorUpgRequirement;
        float curExp = g.ExpLeft;
        float expRequired = requirement.ExpRequired;
        // With ExpLeft 40, a card worth 70 and a requirement of 100, the total of 110 passes: the
        // level-up animation shows and ResumeExpToUpgradeGang carries the extra 10. With a card
        // worth 50, the 90 is only stored as ExpLeft.
        if (curExp + exp.ExpValue >= expRequired)
        {
            mLobby.ShowLevelUp();
            ResumeExpToUpgradeGang(g, curExp + exp.ExpValue);
            // Count recomputes the gang's stats after the level change and before SetGangParams
            // draws them.
            g.Count();
            GameData.Singleton.MissionContainer.CheckUpgradeArmor();
            SetGangParams(g);
            if (g.ArmorM.Level >= g.ArmorM.MaxLevel)
            {
                UpgradeEventGo.SetActive(false);
            }
            RefreshCombatPower();
        }else
        {
            g.UpdateExpLeft(curExp + exp.ExpValue);
        }
        RefreshExpProgress(g);
        RefreshExpSelect();

    }

    /// <summary>
    /// Exp升级直接弹出购买框，不要做限制了
    /// </summary>
    private void ShowPurchaseExpDialog()
    {
        mLobby.ShowDialog(KXDialog.Style.BUTTON_TIPS, delegate(KXDialog.State s, object d)
        {
            KXDialog kxd = (KXDialog)d;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemButtonTips item = kxd.CurrentChild.GetComponent<KXDialogItemButtonTips>();
                if (item != null)
                {
                    item.SetStyle(KXDialogItemButtonTips.Style.LUCKY_DRAW);
                    item.KXUIdelegate = delegate(object o)
                    {
                        mLobby.DismissDialog();
                        int index = (int)o;
                        // Button index 1 opens the lucky draw screen; any other index is logged
                        // and reported with a toast.
                        if (index == 1)
                        {
                            SwitchUI(Lobby.LUCKY_DRAW, null);
                        }else
                        {
                            Game.Singleton.LogError("战机升级界面去寻宝弹出框,逻辑错误 : " + index);
                            mLobby.ShowToast("出错啦~");
                        }
                    };
                }
            }
        });
    }


    private void SetFightStatus(bool s)
    {
        FightStrikeStatus = s;
    }

    public override string GetBackgroundSpriteName()
    {
        return "Background4";
    }
}
