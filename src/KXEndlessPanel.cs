/*
 * Builds the endless-mode panel and handles its purchases. At awake it loads the shop list, sorts
 * it by descending priority and creates one KXEndlessItem row per entry, wiring each row's
 * Purchase button to SetOnClick. SetOnClick charges coins or diamonds by the row's price icon and,
 * on success, raises the matching EiContainer counter or picks a global gain. StratBattle spends a
 * challenge and stamina and loads the Battle scene, or offers extra challenges for diamonds when
 * none remain.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class KXEndlessPanel : KXPanel
{
	private List<KXEndlessItem> itemList = new List<KXEndlessItem>();
	public UIDragScrollView mUIDragScrollView;

	public UILabel RadGain;

	/// <summary>
	/// Local Y of the first row; row i sits 145 units lower per step, e.g. i = 2 gives 220 - 290 =
	/// -70.
	/// </summary>
	private const float posY = 220f;

	public UILabel ChallengeCountLabel;

	protected override void UIAwake()
	{
		base.UIAwake();
		// Rows are built once at awake, not on each PanelShow, so they reflect the shop list as
		// loaded at that moment.
		EasyRefresh();
	}

	protected override void PanelShow()
	{
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel);
        mLobby.RefreshPlayerProperty();
        mLobby.HideCombatPower();
        mLobby.BackId = Lobby.MAIN;
        ShowUI(Lobby.PLAYER_PROPERTY);
        HideUI(Lobby.MAIN_MENU);
        ShowUI(Lobby.TITLE, new Title(true, "title_ChallengeDetails"));
        ChallengeCountLabel.text = "今日剩余挑战次数：" + "[ffff00]" + GameData.Singleton.EndlessChallengeCount + "/3";
        // The gift popup with id 11 shows only after tutorial event 470, while IsFirstInEndless is
        // set and for non-VIP players; the flag is cleared first, so later shows skip it.
        if (KXTutorial.Singleton.IsEventFinished(470)&&GameData.Singleton.PopContainer.IsFirstInEndless&&!PlayerInfo.Singleton.IsVip())
        {
            GameData.Singleton.PopContainer.IsFirstInEndless = false;
            mLobby.ShowGift(GameData.Singleton.PopContainer.GetPCById(11));
        }
    }

	public void EasyRefresh()
	{
		ArrayList shopList = GameData.Singleton.SlContainer.GetShopList();
		shopList = StickJuge(shopList);
		for (int i = 0; i < shopList.Count; i++)
		{
			GameObject itemGo = AssetsManager.Singleton.LoadGameObjectByResType("KXEndlessItem", AssetsManager.RestType2PathName(AssetsManager.ResType.UIObject), AssetsManager.ResType.UIObject);
			KXEndlessItem shopItem = itemGo.GetComponent<KXEndlessItem>();
			EndlessShoplist slist = shopList[i] as EndlessShoplist;
			shopItem.CreateItem(itemGo, slist);
			// SetOnClick is resolved by name on this panel, and parameter 0 is bound to the row
			// root, which is where SetOnClick looks for buttonName, Price and PriceIcon.
			EventDelegate clickDelegate = new EventDelegate(this, "SetOnClick");
			clickDelegate.parameters[0] = new EventDelegate.Parameter(itemGo, "GameObject");
			itemGo.transform.FindChild("Purchase").GetComponent<KXButton>().onSpineClick.Add(clickDelegate);
			GameObject scrollViewGo = mUIDragScrollView.transform.FindChild("Scroll View").gameObject;
			itemGo.transform.parent = scrollViewGo.transform;
			itemGo.transform.localScale = new Vector3(1f, 1f, 1f);
			itemGo.transform.localPosition = Vector3.zero;

            itemGo.transform.localPosition = new Vector3(0f, posY - (float)(145 * i), 0f);

            itemList.Add(shopItem);
		}
		mUIDragScrollView.GetComponent<BoxCollider>().enabled = true;
	}

	/// <summary>
	/// Bubble sort by descending priority that swaps only on strict less-than, so equal priorities
	/// keep their order; e.g. priorities [1, 3, 2] end as [3, 2, 1]. Lists of zero or one entry
	/// skip the loops, and a non-EndlessShoplist entry casts to null and throws at .priority.
	/// </summary>
	private ArrayList StickJuge(ArrayList slist)
	{
		for (int i = 0; i < slist.Count - 1; i++)
		{
			for (int j = 0; j < slist.Count - i - 1; j++)
			{
				EndlessShoplist current = slist[j] as EndlessShoplist;
				EndlessShoplist next = slist[j + 1] as EndlessShoplist;
				if (current.priority < next.priority)
				{
					EndlessShoplist moved = slist[j + 1] as EndlessShoplist;
					slist[j + 1] = slist[j];
					slist[j] = moved;
				}
			}
		}
		return slist;
	}

	private void ShowPayDiamond()
	{
        // The listener is attached on REFRESH_UI, once the dialog's current child exists, and only
        // if that child is a KXDialogItemPayDiamondChallengeCount.
        mLobby.ShowDialog(KXDialog.Style.PAYDIAMOND_CHALLENGE, delegate (KXDialog.State s, object d)
        {
            KXDialog dialog = (KXDialog)d;
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemPayDiamondChallengeCount item = dialog.CurrentChild.GetComponent<KXDialogItemPayDiamondChallengeCount>();
                if (item != null)
                {
                    item.KXUIdelegate = new KXUI.UIdelegate(PayDiamondListener);
                }
            }
        }
      );
    }

    private void PayDiamondListener(object o)
    {
        // Ten diamonds buy one extra challenge with no upper cap, so the label can exceed /3; the
        // dialog is dismissed only on success, otherwise the diamond shop opens.
        if (PlayerInfo.Singleton.TotalDiamond >= 10)
        {
            PlayerInfo.Singleton.TotalDiamond -= 10;
            mLobby.RefreshPlayerProperty();
            GameData.Singleton.EndlessChallengeCount++;

            ChallengeCountLabel.text = "今日剩余挑战次数：" + "[ffff00]" + GameData.Singleton.EndlessChallengeCount + "/3";

            mLobby.DismissDialog();
        }
        else
        {
           AddDiamond();
        }
    }

    private const int NeedStamina = 10;
    private const int NeddDiamond = 10;

    /// <summary>
    /// A challenge is spent only when one is left and stamina is at least NeedStamina; short on
    /// stamina, the count is kept and the stamina shop opens. The new stage uses chapter 0,
    /// difficulty 1 and suggested power 250, and becomes CurrentStage before GameScene is
    /// uninitialised and the scene switch starts.
    /// </summary>
    public void StratBattle()
	{
		if (GameData.Singleton.EndlessChallengeCount > 0)
		{
			if (PlayerInfo.Singleton.CurStamina < NeedStamina)
            {
				ShowToast("体力不足。");
                AddStamina();
			}
			else
			{
                GameData.Singleton.EndlessChallengeCount--;
                GameData.Singleton.ConsumeStamina(NeedStamina); //体力
                DCItem.consume("体力", "道具", NeedStamina, "无尽模式消耗体力"); //体力
				StageInfo stageInfo = new StageInfo();
				stageInfo.ChapterID = 0;
				stageInfo.StageBg = "Scene_ControlRoom";
				stageInfo.StageDiffLv = 1;
				stageInfo.SuggestCf = 250f;
				GameData.Singleton.CurrentStage = stageInfo;
				GameScene.Singleton.OnGameUninitialize();
				Game.Singleton.SwitchSceneAsyncWaitSignal("Battle", GameScene.Singleton.ResetSignal, GameScene.Singleton.SignalCheck, true);
			}
		}
		else
		{
            ShowPayDiamond();
        }
	}

	/// <summary>
	/// Price is parsed from the Price label text, so a non-integer text throws; the currency comes
	/// from the PriceIcon sprite. Any other sprite charges nothing and leaves r false, and a
	/// buttonName outside the switch only deducts the price.
	/// </summary>
	public void SetOnClick(GameObject go)
	{
		string buttonName = go.GetComponent<KXButton>().buttonName;
		int num = int.Parse(go.transform.FindChild("Purchase").FindChild("Price").GetComponent<UILabel>().text.ToString());
		string spriteName = go.transform.FindChild("Purchase").FindChild("PriceIcon").GetComponent<UISprite>().spriteName;
		bool r = false;
		if (spriteName == "icon_Coin")
		{
			if (PlayerInfo.Singleton.TotalCoin >= num)
			{
				PlayerInfo.Singleton.TotalCoin -= num;
				r = true;
				ShowToast("购买成功，让我们继续战斗吧！");
				mLobby.RefreshPlayerProperty();
			}
			else
			{
				ShowToast("金币不足。");
                AddCoin();
			}
		}
		else if (spriteName == "icon_Diamond")
		{
			if (PlayerInfo.Singleton.TotalDiamond >= num)
			{
				PlayerInfo.Singleton.TotalDiamond -= num;
				r = true;
				ShowToast("购买成功，让我们继续战斗吧！");
				mLobby.RefreshPlayerProperty();
			}
			else
			{
				ShowToast("钻石不足。");
                AddDiamond();
            }
		}
		if (r)
		{
			string text = buttonName;
			switch (text)
			{
			case "全程增益":
				GetRandomGain();
				break;
			case "开场冲锋":
				// The counter is replaced by a new EndlessItem of Num + 1 and 0, then OwnNum shows
				// the new count; the other cases do the same for their own counter.
				GameData.Singleton.EiContainer.GameStartSprint = new EndlessItem(GameData.Singleton.EiContainer.GameStartSprint.Num + 1, 0);
				go.transform.FindChild("Sprite/OwnNum").GetComponent<UILabel>().text = GameData.Singleton.EiContainer.GameStartSprint.Num.ToString();
				break;
			case "死亡冲刺":
				GameData.Singleton.EiContainer.DieSprint = new EndlessItem(GameData.Singleton.EiContainer.DieSprint.Num + 1, 0);
				go.transform.FindChild("Sprite/OwnNum").GetComponent<UILabel>().text = GameData.Singleton.EiContainer.DieSprint.Num.ToString();
				break;
			case "战机接力":
				GameData.Singleton.EiContainer.AircraftRelay = new EndlessItem(GameData.Singleton.EiContainer.AircraftRelay.Num + 1, 0);
				go.transform.FindChild("Sprite/OwnNum").GetComponent<UILabel>().text = GameData.Singleton.EiContainer.AircraftRelay.Num.ToString();
				break;
			case "开场无敌":
				GameData.Singleton.EiContainer.GameStartGod = new EndlessItem(GameData.Singleton.EiContainer.GameStartGod.Num + 1, 0);
				go.transform.FindChild("Sprite/OwnNum").GetComponent<UILabel>().text = GameData.Singleton.EiContainer.GameStartGod.Num.ToString();
				break;
			}
		}
	}

	public override string GetBackgroundSpriteName()
	{
		return "Background2";
	}

	/// <summary>
	/// Takes the first entry of GetGain's list, stores it as currentRadGain and shows its gainList
	/// text; an empty list throws at gain[0].
	/// </summary>
	private void GetRandomGain()
	{
		ArrayList gain = GameData.Singleton.GgContainer.GetGain();
        EndlessGlobalGainList endlessGlobalGainList = gain[0] as EndlessGlobalGainList;
        GameData.Singleton.EiContainer.currentRadGain = endlessGlobalGainList;
        RadGain.gameObject.SetActive(true);
		RadGain.text = endlessGlobalGainList.gainList;
	}

    /// <summary>
    /// Each Add helper opens the matching lobby purchase dialog and does nothing when the panel has
    /// no lobby.
    /// </summary>
    private void AddCoin()
    {
        if (mLobby != null)
        {
            mLobby.ShowMainPurchaseCoinDialog();
        }
    }
    private void AddDiamond()
    {
        if (mLobby != null)
        {
            mLobby.ShowMainPurchaseDiamondDialog();
        }
    }
    private void AddStamina()
    {
        if (mLobby != null)
        {
            mLobby.ShowMainPurchaseStaminaDialog();
        }
    }
}
