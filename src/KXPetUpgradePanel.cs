/*
 * Shows the player's pets as a scrolling row of buttons and lets the player inspect the chosen
 * pet, select it as fighter, buy it and level it up. UIAwake builds one button per available pet
 * and names each after its PetList index. CurrentIndex holds that index for the shown pet, and the
 * buy, upgrade and select handlers read PetList[CurrentIndex]. SetPetParams fills the detail
 * widgets and resets FightStrikeStatus from GameData's current pet; CheckClick then flips that
 * flag to decide whether a click selects or clears the fighter.
 */
using System.Collections.Generic;
using UnityEngine;

public class KXPetUpgradePanel : KXPanel
{
    public const float MaxAtkBaseValue = 2000f;

	public GameObject ItemParent;
    public GameObject mUIDragScrollView;
	public UISprite PetSprite;
    public UISprite PetNameSprite;
    public UILabel PetAttack;
    public UILabel PetLevel;
    public GameObject PetSkillGo;
    public UILabel PetSkillLabel;

	public UILabel PetCombatPowerLabel;

	public GameObject Purchase;
	UISprite mPurchaseUnit;
	UILabel mPriceText;
	UISprite mPurchaseRMB;
	
	public UILabel mUpgradePrice;

	public UILabel mUpgradeMaxPrice;
    public UISprite mUpgradeUnit;
    public UISprite mUpgradeMaxUnit;
	
    public GameObject UpgradePanel;

    public GameObject UpgradeEventGo;

	/// <summary>
	/// Set by OnClickSwitchPet: true only for a click on the pet already shown, the one case in
	/// which CheckClick may clear the fighter.
	/// </summary>
	bool isCancelFightState = false;

	List<GameObject> PetItemList = new List<GameObject>();

	int CurrentIndex = -1;

    /// <summary>
    /// Whether the shown pet is the fighter; SetPetParams sets it from GameData and CheckClick
    /// inverts it.
    /// </summary>
    bool FightStrikeStatus = false;

    protected override void UIAwake()
    {
        base.UIAwake();

        if (Purchase != null)
        {
            Transform purchaseParent = Purchase.transform;
            mPurchaseUnit = purchaseParent.FindChild("Unit").GetComponent<UISprite>();
            mPriceText = purchaseParent.FindChild("PriceText").GetComponent<UILabel>();
        }

        int currentIndex = GameData.Singleton.GangContainer.GetCurrentPetIndexById();
		int petCount = GameData.Singleton.GangContainer.PetList.Count;
		// With no current pet, selection falls back to list index 0.
		if (currentIndex == -1)
		{
			currentIndex = 0;
		}
		for(int i = 0; i < petCount; i++)
		{
 			PetModel pm = GameData.Singleton.GangContainer.PetList[i] as PetModel;
            if (pm.IsAvailability)
            {
                GameObject itemGo = BuildAndAddChild(ItemParent, KXItemUIStruct.PREFAB_UI_ITEM_UPGRADE);
                itemGo.name = i.ToString();
                // x is taken from the PetList index, not from the count of built items, so skipped
                // pets leave a gap: index 0 sits at -252 and index 2 at 18.
                itemGo.transform.localPosition = new Vector2(-252 + 135 * i, 0);

                // The click handler is found by name and receives the item, whose name is its
                // PetList index.
                EventDelegate ed = new EventDelegate(this, "OnClickSwitchPet");
                ed.parameters[0] = new EventDelegate.Parameter(itemGo, "GameObject");
                itemGo.transform.GetComponent<KXButton>().onSpineClick.Add(ed);

                itemGo.AddComponent<UIDragScrollView>().scrollView = ItemParent.GetComponent<UIScrollView>();

                KXArmorListItem ali = itemGo.GetComponent<KXArmorListItem>();
                ali.SetData(pm);
                if (i == currentIndex)
                {
                    ali.IsSelect = true;
                    if (pm.IsBuy)
                    {
                       ali.IsAttack = true;
                    }
                }
                PetItemList.Add(itemGo);
            }
		}
		CurrentIndex = currentIndex;
	}

	protected override void PanelShow()
	{
		mLobby.BackId = Lobby.MAIN;
		ShowUI(Lobby.PLAYER_PROPERTY);
		ShowUI(Lobby.MAIN_MENU);
		ShowUI(Lobby.TITLE, new Title(true, Title.PET_INFO));
        RefreshCombatPower();
        PetModel pm = GameData.Singleton.GangContainer.PetList[CurrentIndex] as PetModel;
        SetPetParams(pm);
        mLobby.ShowCombatPower();
	}

	void RefreshCombatPower()
    {
        mLobby.RefreshCombatPower();
    }

	public void OnClickSwitchPet(GameObject go)
	{
		int index = int.Parse(go.name);
		PetModel pm = GameData.Singleton.GangContainer.PetList[index] as PetModel;
		// Clicking another pet shows it and moves the highlight. If that pet is bought, CheckClick
		// runs with isCancelFightState false, so this path can select the pet but never clear the
		// fighter.
		if(index != CurrentIndex)
		{
			CurrentIndex = index;
			SetPetParams(pm);
			for(int i = 0; i < PetItemList.Count; i++)
				PetItemList[i].GetComponent<KXArmorListItem>().IsSelect = false;
			go.transform.GetComponent<KXArmorListItem>().IsSelect = true;
			if (pm.IsBuy)
			{
				for(int i = 0; i < PetItemList.Count; i++)
					PetItemList[i].GetComponent<KXArmorListItem>().IsAttack = false;
				go.transform.GetComponent<KXArmorListItem>().IsAttack = true;
                isCancelFightState = false;
                CheckClick();
			}
		}
		else
		{
			// A repeat click toggles. If the pet is the fighter, SetPetParams sets
			// FightStrikeStatus to true and CheckClick flips it to false, which clears the
			// fighter; otherwise the flag flips to true and the pet is selected.
			CurrentIndex = index;
			SetPetParams(pm);
			if (pm.IsBuy)
			{
				if (go.transform.GetComponent<KXArmorListItem>().IsAttack)
				{
					go.transform.GetComponent<KXArmorListItem>().IsAttack = false;
				}
				else 
				{
					go.transform.GetComponent<KXArmorListItem>().IsAttack = true;
				}
				isCancelFightState = true;
                CheckClick();
			}
		}
	}

    public void CheckClick()
    {
        PetModel pm = GameData.Singleton.GangContainer.PetList[CurrentIndex] as PetModel;
        // The flag as last set by SetPetParams is inverted: true now means select this pet; false
        // means clear the fighter when isCancelFightState allows, or otherwise leave it as is.
        FightStrikeStatus = !FightStrikeStatus;
        if (FightStrikeStatus)
        {
            GameData.Singleton.GangContainer.SelectPet(pm);
            mLobby.ShowToast("选中了[ffff00]" + pm.Name);
            
            DCEvent.onEvent("点击已出击按钮,选中" + pm.Name);
        }
        else
        {
            if (isCancelFightState)
            {
                GameData.Singleton.GangContainer.SelectPet(null);
                mLobby.ShowToast("取消选中[ffff00]" + pm.Name);
                DCEvent.onEvent("点击已出击按钮,取消选中" + pm.Name);
            }
        }
        SetFightStatus(FightStrikeStatus);
        RefreshCombatPower();
    }

	/// <summary>
	/// After a purchase the bought pet becomes the single selected fighter, and every other item is
	/// cleared. CurrentIndex is a PetList index, the name of its item.
	/// </summary>
	void BuySucSelcetPet(PetModel p)
	{
		GameObject itemGo = ItemParent.transform.FindChild(CurrentIndex.ToString()).gameObject;
		for(int i = 0; i < PetItemList.Count; i++)
		{
			if(PetItemList[i] != itemGo)
			{
				PetItemList[i].GetComponent<KXArmorListItem>().IsSelect = false;
				PetItemList[i].GetComponent<KXArmorListItem>().IsAttack = false;
			}
		}

		itemGo.GetComponent<KXArmorListItem>().IsSelect = true;
		itemGo.GetComponent<KXArmorListItem>().IsAttack = true;

		// Unlike CheckClick, this selects the pet whatever FightStrikeStatus held.
		GameData.Singleton.GangContainer.SelectPet(p);
        mLobby.ShowToast("选中了[ffff00]" + p.Name);
        DCEvent.onEvent("点击已出击按钮,选中" + p.Name);
		SetFightStatus(true);
	}

	private void SetPetParams(PetModel p)
	{
        // Sprite names are built from the pet id, so id 3 gives "petname_3".
        Game.Singleton.SetSpriteName(PetNameSprite, "petname_" + p.Id);
        Game.Singleton.SetSpriteName(PetSprite, ResourceNameUtil.BuildResourceName(p.Id, ResourceCatelog.PET, ResourceDetail.FRONT));
        PetCombatPowerLabel.text = ((int)p.CombatPower).ToString();
        PetLevel.text = p.Level.ToString();
        PetAttack.text = ((int)p.FinalAtk).ToString();
        if (p.GetSkillDesc() != null)
        {
            PetSkillLabel.text = p.GetSkillDesc();
            PetSkillGo.SetActive(true);
        }else{
            PetSkillGo.SetActive(false);
        }

        if(p.Level >= p.MaxLevel)
        {
            UpgradeEventGo.SetActive(false);
        }else{
            UpgradeEventGo.SetActive(true);
        }

		// FightStrikeStatus mirrors whether this pet is GameData's current pet and is false when
		// none is set; CheckClick relies on this reset.
		if (GameData.Singleton.CurrentPetModel != null)
		{
			if(GameData.Singleton.CurrentPetModel.Id == p.Id)
				SetFightStatus(true);
			else 
				SetFightStatus(false);
		}
		else//没有已经选中的宠物时
		{
			SetFightStatus(false);
		}
        mUpgradePrice.text = p.UpgradePrice.ToString();
        mUpgradeMaxPrice.text = p.UpgradeMaxPrice.ToString();
        Game.Singleton.SetSpriteName(mUpgradeUnit, ResourceNameUtil.BuildPurchaseID(p.UpgradeUnitId));
        Game.Singleton.SetSpriteName(mUpgradeMaxUnit, ResourceNameUtil.BuildPurchaseID(p.UpgradeMaxUnitId));
        mPriceText.text = p.Price.ToString();
        // Bought pets show the upgrade controls; others show the purchase controls.
        UpgradePanel.SetActive(p.IsBuy);
        Purchase.SetActive(!p.IsBuy);
        // For unit 10002, the price is shown with a "¥" sign and two decimals, so 6 becomes
        // "¥6.00", and the unit icon is hidden; other units show their icon and the plain price.
        if (p.PurchaseUnitId == 10002)
        {
            mPriceText.text = "¥" + p.Price.ToString("#0.00");
            SetGOActive(mPurchaseUnit.gameObject, false);
        }
        else
        {
            SetGOActive(mPurchaseUnit.gameObject, true);
            Game.Singleton.SetSpriteName(mPurchaseUnit, ResourceNameUtil.BuildPurchaseID(p.PurchaseUnitId));
        }
		mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.Pet, 0, p.Id);
	}

	public void Buy()
	{
        PetModel pm = GameData.Singleton.GangContainer.PetList[CurrentIndex] as PetModel;
        // Unit 10002 goes through GamePurchase with the pet's RmbPurchaseId and completes in the
        // callback only when payResult is 0. Every other unit is charged at once by
        // mLobby.Purchase, whose return value decides success.
        if (pm.PurchaseUnitId == 10002)
        {
            mLobby.GamePurchase(pm.RmbPurchaseId, delegate(int payResult, BigGiftBag b)
            {
                if (payResult == 0)
                {
                    b.Buy();
                    UpgradePanel.SetActive(true);
                    Purchase.SetActive(false);

                    BuySucSelcetPet(pm);

                    DCItem.buy(pm.Name, "宠物", 1, (int)pm.Price, "人民币", "购买宠物");
                }
            });
        }
        else if (mLobby.Purchase(pm.PurchaseUnitId, pm.Price, "购买宠物 : " + pm.Id))
        {
            GameData.Singleton.GangContainer.PurchasePet(pm);
            UpgradePanel.SetActive(pm.IsBuy);
            Purchase.SetActive(!pm.IsBuy);
            BuySucSelcetPet(pm);
            DCItem.buy(pm.Name, "宠物", 1, (int)pm.Price, KXMaterial.GetName(pm.PurchaseUnitId), "购买宠物");
        }
        else
        {
            ShowToast("购买失败!");
        }
    }

	public void Upgrade()
	{
        PetModel p = GameData.Singleton.GangContainer.PetList[CurrentIndex] as PetModel;
        DCEvent.onEvent("点击升级" + p.Name + "按钮");

		if(mLobby.Purchase(p.UpgradeUnitId, p.UpgradePrice, "升级宠物 : " + p.Id))
        {
			UpgradePet(p);
        }

     
	}

    /// <summary>
    /// After a paid level, the gang totals are recounted only when this pet is the current fighter,
    /// and the upgrade button is hidden once MaxLevel is reached.
    /// </summary>
    private void UpgradePet(PetModel p)
    {
        mLobby.ShowLevelUp();
        p.UpgradeLevel();
        p.CountPetValue();
        SetPetParams(p);
        if (GameData.Singleton.CurrentPetModel != null && p.Id == GameData.Singleton.CurrentPetModel.Id)
        {
            GameData.Singleton.CurrentGang.Count();
        }
        if (p.Level >= p.MaxLevel)
        {
            UpgradeEventGo.SetActive(false);
        }
        RefreshCombatPower();
    }

	public void UpgradeMax()
	{
        PetModel p = GameData.Singleton.GangContainer.PetList[CurrentIndex] as PetModel;
        DCEvent.onEvent("点击一键满级" + p.Name + "按钮");
        // A pet already at MaxLevel is not charged; only a toast is shown.
        if (p.Level < p.MaxLevel)
        {
            if (mLobby.Purchase(p.UpgradeMaxUnitId, p.UpgradeMaxPrice, "宠物一键满级 " + p.Id))
            {
                // Taken before SetPetLevel, which would make the difference zero; for example,
                // level 3 of a maximum of 10 adds 7.
                int levelsGained = p.MaxLevel - p.Level;
                p.SetPetLevel(p.MaxLevel);
                p.CountPetValue();
                SetPetParams(p);
                if (GameData.Singleton.CurrentPetModel != null && p.Id == GameData.Singleton.CurrentPetModel.Id)
                {
                    GameData.Singleton.CurrentGang.Count();
                }
                RefreshCombatPower();
                UpgradeEventGo.SetActive(false);

                // The daily counter is raised by the number of levels gained.
                PlayerInfo.Singleton.DailyUpgradePet += levelsGained;
            }
        }
        else
        {
            mLobby.ShowToast("宠物已经满级了");
        }
	}

	private void SetFightStatus(bool s)
    {
        FightStrikeStatus = s;
    }

}
