/*
 * Lobby is the lobby game state: it registers each lobby panel under an integer id and routes
 * UIParams requests (switch, show, hide, back, close) to those panels. It tracks one current
 * full-screen panel and a LocationName string. Back and Escape handling is driven by BackId. It
 * also hosts the pop-up dialogs for stamina, coin and diamond purchases, the gift pop-ups, toasts
 * and the loading indicator, and spends currency through Purchase. Initialize must run first: it
 * creates the ArmorDemo, registers the panels, sets up loading and then switches to the opening
 * panel, while DoGameUpdate polls Escape every frame.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using System;

public class Lobby : GameState {
	public const int PANEL_NONE = -10000;
	
	/// <summary>
	/// Negative ids mark overlay panels; GetGOById records LocationName only for ids of zero or
	/// more, so showing these overlays leaves the current location unchanged.
	/// </summary>
	public const int TOAST = -1;
	public const int TITLE = -2;
	public const int REWARD_SHOW = -3;
	public const int PLAYER_PROPERTY = -4;
	public const int TEST_UPGRADE = -5;
	public const int MAIN_MENU = -6;
	
	public const int DIALOG = 0;

	public const int MAIN = 1;
	public const int SIGN = 2;
	public const int VIP = 3;
	public const int STORY_MODE = 12;
	public const int ENDLESS_MODE = 13;
	public const int BOSS_MODE = 14;
	public const int MISSION = 15;
	public const int LUCKY_DRAW = 16;
	public const int SHOP = 17;
	
	public const int ARMOR_UPGRADE = 20;
	public const int PET_UPGRADE = 21;
	
	public const int ITEM_PURCHASE = 22;
	
	//stagesSelect
	public const int STAGE_SELECT = 23;
	
	//gang upgrade
	public const int GANG_UPGRADE_SUPERMAN = 24;
	public const int GANG_UPGRADE_ARMOR = 25;
	public const int GANG_UPGRADE_SKILL = 26;
	public const int GANG_UPGRADE_PET = 27;
	
	public const int GIFI_PACKAGE = 28;
	public const int ROUND_REWARD = 29;
	public const int BATTLE_RESULT = 30;
	public const int ChEST_REWARD = 31;
	//UIID
	[HideInInspector]
	public static int UIID = BACK_LOCKED;
	
	public const int BATTLE_IN_GAME = 101;
	public const int BATTLE_RESURRECT = 102;
	
	
	public const string BACKGROUND_STYLE_1 = "BG_LevelScreen";
	public const string BACKGROUND_STYLE_2 = "Background2";
	public const string BACKGROUND_STYLE_3 = "Background3";
	public const string BACKGROUND_STYLE_4 = "Background4";
	
	static string locationName = string.Empty;
	/// <summary>
	/// The location is the id of the last full-screen panel as a string (for example "23" for
	/// STAGE_SELECT), or a dialog or gift tag; Back compares against these strings.
	/// </summary>
	public static string LocationName
	{
		get { return locationName; }
		set {
			locationName = value;
			
			KXDebug.Log("current location :" +locationName);
		}
	}

	/// <summary>
	/// Holds the last panel location so DismissDialogCallback can restore LocationName after a
	/// dialog or gift pop-up, which overwrite LocationName, is closed.
	/// </summary>
	static string locationPanelName = string.Empty;
	//====================================================
	//ui class values
	

	public const int NONE = 0;
	public const int DONE = 1;

	//ui value
	
	public const int BACK_LOCKED = -1000;
	public const int BACK_LAST = -1001;
	public const int BACK_DIALOG = -1002;
	public const int BACK_EXIT_GAME = -1003;
	/// <summary>
	/// BACK_LOCKED makes Back and Close do nothing, BACK_DIALOG dismisses the dialog and
	/// BACK_EXIT_GAME exits from Back; any other value is treated as the panel id to return to.
	/// </summary>
	public int BackId = BACK_LOCKED;
	
	public StaminaEneryCost mStaminaEneryCost;
	
	public GameObject ToastGo;
	public GameObject LevelUpGo;
	
	public GameObject CombatPowerGo;
	
	public UILabel CombatPowerNumLabel;
	public UILabel ArmorNumLabel;
	public UILabel PetNumLabel;
	
	public GameObject KXLoadingGo;
	
	public UIRoot KXUIRoot;
	
	public GameObject ToastForTaskGo;
	public Transform LobbyDialogTrs;
	
	[Tooltip("Vip对话框")]
	public KXGiftPackagePanel GiftPackagePanel;
	
	[Tooltip("标题栏")]
	public KXPanel TitlePanel;
	[Tooltip("主菜单")]
	public KXPanel MainMenuPanel;
	[Tooltip("奖品展示")]
	public KXPanel RewardShowPanel;
	[Tooltip("玩家属性")]
	public KXPanel PlayerProperty;
	[Tooltip("升级测试界面")]
	public KXPanel TestUpgrade;
	
	[Tooltip("各种弹出框")]
	public KXDialog LobbyDialog;
	[Tooltip("主页面")]
	public KXPanel MainPanel;
	[Tooltip("签到")]
	public KXPanel SignPanel;
	[Tooltip("任务")]
	public KXPanel MissionPanel;
	[Tooltip("寻宝")]
	public KXPanel LuckyDrawPanel;
	[Tooltip("商店")]
	public KXPanel ShopPanel;
	[Tooltip("战机选择")]
	public KXPanel ArmorUpgradePanel;
	[Tooltip("宠物选择界面")]
	public KXPanel PetUpgradePanel;
	[Tooltip("购买道具界面")]
	public KXPanel ItemPurchasePanel;
	
	[Tooltip("关卡选择")]
	public KXPanel StagePanel;
	[Tooltip("BOSS选择")]
	public KXPanel BossSelectPanel;
	[Tooltip("无尽模式")]
	public KXPanel EndlessPanel;
	[Tooltip("翻牌")]
	public KXPanel RoundRewardPanel;
	[Tooltip("战斗结算")]
	public KXPanel BattleResultPanel;
	
	[Tooltip("无尽领宝箱")]
	public KXPanel ChestRewardPanel;
	
	//background
	Dictionary<string,Texture> BackgroundDict = new Dictionary<string, Texture>();
	private GameObject mCurrentShowObject;
	[Tooltip("背景")]
	public UITexture Background;
	private AudioSource mAudioSource;
	//====================================================
	//ui class methods
	private void Init()
	{
		GameScene.Singleton.mLobby = this;
		
		// Panels registered without the false flag start active; SIGN, MISSION, the upgrade panels
		// and the stage, boss and endless panels start inactive until switched to.
		RegisterPanelToLobby(TitlePanel,TITLE);
		
		RegisterPanelToLobby(RewardShowPanel,REWARD_SHOW);
		
		RegisterPanelToLobby(PlayerProperty,PLAYER_PROPERTY);
		
		RegisterPanelToLobby(TestUpgrade,TEST_UPGRADE);
		
		RegisterPanelToLobby(MainMenuPanel,MAIN_MENU);
		
		RegisterPanelToLobby(MainPanel,MAIN);
		
		RegisterPanelToLobby(SignPanel,SIGN,false);

		RegisterPanelToLobby(LobbyDialog,DIALOG);
		
		// The dialog and the gift panel report dismissal through DismissDialogCallback, which puts
		// LocationName back to the last panel.
		LobbyDialog.KXUIdelegate = DismissDialogCallback;

		RegisterPanelToLobby(GiftPackagePanel,GIFI_PACKAGE);
		GiftPackagePanel.KXUIdelegate = DismissDialogCallback;

		RegisterPanelToLobby(MissionPanel,MISSION,false);
		
		RegisterPanelToLobby(LuckyDrawPanel,LUCKY_DRAW);
		
		RegisterPanelToLobby(ShopPanel,SHOP);
		
		RegisterPanelToLobby(ArmorUpgradePanel,ARMOR_UPGRADE,false);
		
		RegisterPanelToLobby(PetUpgradePanel,PET_UPGRADE,false);
		
		RegisterPanelToLobby(ItemPurchasePanel,ITEM_PURCHASE);
		
		RegisterPanelToLobby(StagePanel,STAGE_SELECT,false);
		
		RegisterPanelToLobby(BossSelectPanel,BOSS_MODE,false);
		
		RegisterPanelToLobby(EndlessPanel,ENDLESS_MODE,false);
		
		RegisterPanelToLobby(RoundRewardPanel,ROUND_REWARD);
		
		RegisterPanelToLobby(BattleResultPanel,BATTLE_RESULT);
		
		RegisterPanelToLobby(ChestRewardPanel,ChEST_REWARD);

		// InitLoading reads KXLoadingGo's transform directly, so that object must be assigned.
		InitLoading();
	}

	UIParams BuildNull(int id,UICallbackStatus us)
	{
		return new UIParams(id,us,null);
	}
	
	public void RefreshPlayerProperty()
	{
		if(PlayerProperty!=null)
		{
			((KXPlayerPropertyPanel)PlayerProperty).Refresh();
		}
	}
	

	/// <summary>
	/// 刷新总战力显示
	/// </summary>
	public void RefreshCombatPower()
	{
		// Each part is truncated to int before summing: armor 1234.7 and pet 300.9 show 1234, 300
		// and a total of 1534, while GetCombatPower returns 1535.6.
		int armorPower = (int)GameData.Singleton.CurrentGang.CombatPower;
		int petPower = 0;
		int totalPower = 0;
		
		if(GameData.Singleton.CurrentPetModel!=null)
			petPower = (int)GameData.Singleton.CurrentPetModel.CombatPower;
		
		totalPower = armorPower+petPower;
		
		ArmorNumLabel.text = armorPower.ToString();
		PetNumLabel.text = petPower.ToString();
		CombatPowerNumLabel.text = totalPower.ToString();
	}

	/// <summary>
	/// 取得总战力
	/// </summary>
	public float GetCombatPower()
	{
		float petPower = 0;
		if(GameData.Singleton.CurrentPetModel!=null)
			petPower = GameData.Singleton.CurrentPetModel.CombatPower;
		return GameData.Singleton.CurrentGang.CombatPower+petPower;
	}
	//================================panel


	public void ShowCombatPower()
	{

		RefreshCombatPower();

		if(CombatPowerGo != null && !CombatPowerGo.activeSelf)
		{
			CombatPowerGo.SetActive(true);
		}
	}

	public void HideCombatPower()
	{
		if(CombatPowerGo != null && CombatPowerGo.activeSelf)
		{
			CombatPowerGo.SetActive(false);
		}
	}

	private void SwitchUI(GameObject go)
	{
		// A null target or the panel already shown is ignored; on the first switch
		// mCurrentShowObject is null and the hide step does nothing.
		if(go!=null && go!= mCurrentShowObject)
		{
			HideSingleUI(mCurrentShowObject);
			
			ShowSingleUI(go);
			
			mCurrentShowObject = go;
		}
	}
	
	public void Back()
	{
		if(BackId != BACK_LOCKED)
		{
			if(BackId == BACK_DIALOG)
			{
				DismissDialog();
			}
			else if(BackId == BACK_EXIT_GAME)
			{
				Game.Singleton.ExitGame();
			}
			else
			{
				
				// The current location is captured before switching because GetGOById overwrites
				// locationName with the target id.
				string currentLocation = locationName;
				LobbySwitchUI(BuildNull(BackId,UICallbackStatus.BACK));

				if(locationName.Equals(MAIN.ToString()))
				{
					// Once back on MAIN ("1"), the next Back exits the game.
					BackId = BACK_EXIT_GAME;

					// Leaving stage select ("23") or boss mode ("14") for MAIN may offer a gift
					// pop-up, but only after tutorial event 430 is finished.
					if( currentLocation.Equals(STAGE_SELECT.ToString()) ||
					   currentLocation.Equals(BOSS_MODE.ToString()))
					{
						if(KXTutorial.Singleton.IsEventFinished(430))
						{
							if(GameData.Singleton.IsNetWork)
							{
								if(GameData.Singleton.PopContainer.CheckPopup2())
								{
									// The callback is hooked only for pop-up 2 and unhooks itself
									// when it runs.
									GiftPackagePanel.PurchaseStateCallback = ExtremeConfigCallback;
									ShowGift(GameData.Singleton.PopContainer.GetPCById(2));
								}
							}
							else
							{
								// Offline, the TeamConfig pop-up is offered only while gang 1002
								// is not owned.
								if(!GameData.Singleton.GangContainer.IsByGangById(1002))
								ShowGift(GameData.Singleton.PopContainer.TeamConfig);
							}
						}

					}
				}
			}
		}
	}

	/// <summary>
	/// Runs when the gift panel reports a purchase state; it hides the main panel's extreme gift if
	/// gang 1005 is now owned, then clears itself so later gifts do not trigger it.
	/// </summary>
	private void ExtremeConfigCallback(bool f)
	{
		if(GameData.Singleton.GangContainer.IsByGangById(1005))
		{
			((KXMainPanel)MainPanel).HideExtremeGift();
		}
		GiftPackagePanel.PurchaseStateCallback = null;
	}
	
	/// <summary>
	/// Works like Back without the exit and gift logic; with BackId at BACK_EXIT_GAME, GetGOById
	/// finds no panel for -1003 and the negative id leaves the location alone, so nothing happens.
	/// </summary>
	public void Close()
	{
		if(BackId != BACK_LOCKED)
		{
			if(BackId == BACK_DIALOG)
			{
				DismissDialog();
			}
			else
			{
				LobbySwitchUI(BuildNull(BackId,UICallbackStatus.BACK));
			}
		}
	}
	
	/// <summary>
	/// Every show, overlays included, replaces the background with the panel's sprite; the
	/// GameObject is activated before the panel's ShowEnable is set.
	/// </summary>
	public void ShowSingleUI(GameObject go)
	{
		if(go != null)
		{	
			if(go.activeSelf == false)
			{
				go.SetActive(true);
			}
			
			KXPanel kp = go.GetComponent<KXPanel>();
			if(kp !=null)
			{
				SetBackground(kp.GetBackgroundSpriteName());
				kp.ShowEnable = true;
			}
		}
	}
	
	/// <summary>
	/// Only the panel's HideEnable is set here; the GameObject is not deactivated by this method.
	/// </summary>
	public void HideSingleUI(GameObject go)
	{
		if(go != null)
		{
			KXPanel kp = go.GetComponent<KXPanel>();

			if(kp!=null)
			{
				kp.HideEnable = true;
			}
		}
	}
	
	/// <summary>
	/// Maps an id to its panel and passes up.o to that panel through GetPanel. The gang-upgrade
	/// ids, GIFI_PACKAGE and TOAST yield null, so switching to them changes no panel, but a
	/// non-negative id still updates the location.
	/// </summary>
	private GameObject GetGOById(UIParams up)
	{
		int id = up.id;
		GameObject go = null;
		switch(id)
		{
		case SIGN:
			go = GetPanel(SignPanel,up);
			break;
		case SHOP:
			go = GetPanel(ShopPanel,up);
			break;
		case MAIN:
			go = GetPanel(MainPanel,up);
			break;
		case ARMOR_UPGRADE:
			go = GetPanel(ArmorUpgradePanel,up);
			break;
		case PET_UPGRADE:
			go = GetPanel(PetUpgradePanel,up);
			break;
		case GANG_UPGRADE_SUPERMAN:
		case GANG_UPGRADE_ARMOR:
		case GANG_UPGRADE_SKILL:
		case GANG_UPGRADE_PET:
			break;
		case MISSION:
			go = GetPanel(MissionPanel,up);
			break;
		case LUCKY_DRAW:
			go = GetPanel(LuckyDrawPanel,up);
			break;

		case BATTLE_RESULT:
			go = GetPanel(BattleResultPanel,up);
			break;
		case GIFI_PACKAGE:
			break;

		case REWARD_SHOW:
			go = GetPanel(RewardShowPanel,up);
			break;
		case PLAYER_PROPERTY:
			go = GetPanel(PlayerProperty,up);
			break;
		case TITLE:
			go = GetPanel(TitlePanel,up);
			break;
		case MAIN_MENU:
			go = GetPanel(MainMenuPanel,up);
			break;
		case STAGE_SELECT:
			go = GetPanel(StagePanel,up);
			break;
		case ROUND_REWARD:
			go = GetPanel(RoundRewardPanel,up);
			break;
		case TEST_UPGRADE:
			go = GetPanel(TestUpgrade,up);
			break;
		case DIALOG:
			go = GetPanel(LobbyDialog,up);
			break;
		case BOSS_MODE:
			go = GetPanel(BossSelectPanel,up);
			break;
		case ENDLESS_MODE:
			go = GetPanel(EndlessPanel,up);
			break;
		case ChEST_REWARD:
			go = GetPanel(ChestRewardPanel,up);
			break;

		}
		// For example, id 23 sets LocationName and locationPanelName to "23"; negative overlay ids
		// leave both as they were.
		if(id >= 0)
		{
			LocationName = id.ToString();
			locationPanelName = locationName;
		}
		
		return go;
	}
	
	/// <summary>
	/// Passes null params, so the panel keeps whatever params it already has.
	/// </summary>
	private GameObject GetPanel(KXPanel lPanel)
	{
		return GetPanel(lPanel,null);
	}

	private GameObject GetPanel(KXPanel lPanel,UIParams up)
	{
		if(lPanel!=null)
		{
			// SetParams runs only when a request is supplied; the object it carries may itself be
			// null.
			if(up!=null)
			
				lPanel.SetParams(up.o);
			
			return lPanel.gameObject;
		}
		return null;
	}

	private void LobbySwitchUI(UIParams up)
	{
		SwitchUI(GetGOById(up));
	}
	
	private void LobbyShowUI(UIParams up)
	{
		// A TOAST request carries its message in up.o as a string; a null message shows nothing.
		if(up.id == Lobby.TOAST)
		{
			if(up.o!=null)
				ShowToast((string)up.o);
		}
		else
		{
			ShowSingleUI(GetGOById(up));
		}
	}
	
	private void LobbyHideUI(UIParams up)
	{
		HideSingleUI(GetGOById(up));
	}
	
	private  void RegisterPanelToLobby(KXPanel lPanel,int uilId)
	{
		RegisterPanelToLobby(lPanel,uilId,true);
	}
	
	private void RegisterPanelToLobby(KXPanel lPanel,int uilId,bool active)
	{
		if(lPanel!=null)
		{
			lPanel.gameObject.SetActive(active);
			lPanel.RegisterToLobby(this,uilId);
		}
	}

	/// <summary>
	/// Missing Background or an empty name leaves the current texture in place; a new name is
	/// loaded from Resources/Background and cached.
	/// </summary>
	void SetBackground(string spriteName)
	{
		if(Background!=null && !StringUtil.IsNull(spriteName))
		{
			if(BackgroundDict.ContainsKey(spriteName))
			{
				Background.mainTexture = BackgroundDict[spriteName];
			}
			else
			{
				Background.mainTexture = Resources.Load("Background/"+spriteName,typeof(Texture2D)) as Texture2D;
				BackgroundDict.Add(spriteName,Background.mainTexture);
			}
		}
	}
	
	//====================================================
	//================override method
	public void UIInvoke(UIParams up)
	{
		// BACK and CLOSE ignore the request's id and act on BackId; a status matching none of the
		// branches is dropped.
		if(up.us == UICallbackStatus.SWITCH)
		{
			LobbySwitchUI(up);
		}
		else if(up.us == UICallbackStatus.SHOW)
		{
			LobbyShowUI(up);
		}
		else if(up.us == UICallbackStatus.HIDE)
		{
			LobbyHideUI(up);
		}
		else if(up.us == UICallbackStatus.BACK)
		{
			Back();
		}else if(up.us == UICallbackStatus.CLOSE)
		{
			Close();
		}
		
		
	}
		
	public override	GameState.States GetStateEnum() 
	{
		return GameState.States.Lobby;
	}
	
	/// <summary>
	/// The ArmorDemo is created before Init so SwitchArmorDemoEnum works once panels start calling
	/// in.
	/// </summary>
	public override void Initialize() 
	{

		mArmorDemo = new ArmorDemo();
		mArmorDemo.Initialize(gameObject);
		Init();
		if(UIID != BACK_LOCKED)
		{
			LobbySwitchUI(BuildNull(UIID,UICallbackStatus.SWITCH));
		}
		else if(GameData.Singleton.BattleResultModel.BattleStatus == BattleResultModel.Status.Normal)
		{
			// A missing key reads as 1 and opens MAIN; only a stored 0 opens the sign panel.
			int isSign = PlayerPrefs.GetInt("isSign",1);
			if(isSign == 0)
			{
				LobbySwitchUI(BuildNull(SIGN,UICallbackStatus.SWITCH));
			}
			else
			{
				LobbySwitchUI(BuildNull(MAIN,UICallbackStatus.SWITCH));
				
			}
		}
		
		
	}
	
	public override void PostInitialize() 
	{

	}
	
	public override bool DoGameUpdate() 
	{
		//返回按钮
		if(Input.GetKeyDown(KeyCode.Escape) && !KXTutorial.Singleton.HasEvent)
		{
			Back();
		}

		if(mArmorDemo != null)
		{
			mArmorDemo.OnGameUpdate(GameScene.Singleton.TimeDelta);
		}
		
		// mInitialized is set only by Initialized, so this returns true until that method runs.
		return !mInitialized;
	}
	
	public override void Uninitialize() 
	{

	}
	
	public override void PostUninitialize() 
	{
	
	}

	//====================================================
	//====================================================
	//other methods
	private void Initialized()
	{
		mInitialized = true;
	}

	bool mInitialized;

	public void ShowDialog(KXDialog.Style style,KXDialog.Dialogdelegate Dialogdelegate = null)
	{
		if(LobbyDialog !=null)
		{

			// MainMenuPanel is dereferenced without a check, so it must be assigned whenever
			// LobbyDialog is.
			MainMenuPanel.GetComponent<KXMainMenuPanel>().DoMoveYAnimation(LobbyDialogTrs,LobbyDialog.gameObject,true);
			//需要标记弹出的窗口的场景
			LocationName = DIALOG.ToString()+style.ToString();
			
			// The delegate is assigned before SetStyle and ShowDialog so it is in place if either
			// invokes it.
			LobbyDialog.KXDialogdelegate = Dialogdelegate;
			
			LobbyDialog.SetStyle(style);

			LobbyDialog.ShowDialog();



		}
	}


	/// <summary>
	/// Same as the other overload, but also hands o to the dialog as Params before the style is
	/// applied.
	/// </summary>
	public void ShowDialog(KXDialog.Style style,object o,KXDialog.Dialogdelegate Dialogdelegate = null)
	{
		if(LobbyDialog !=null)
		{
			
			MainMenuPanel.GetComponent<KXMainMenuPanel>().DoMoveYAnimation(LobbyDialogTrs,LobbyDialog.gameObject,true);
			//需要标记弹出的窗口的场景
			LocationName = DIALOG.ToString()+style.ToString();
			
			LobbyDialog.KXDialogdelegate = Dialogdelegate;
			
			LobbyDialog.Params = o;

			LobbyDialog.SetStyle(style);
			
			LobbyDialog.ShowDialog();
			
			
			
		}
	}
	#region 链接弹窗发布 购买钻石  直接在弹窗里面购买 。购买金币  直接在弹窗里面购买   这种是快速购买
	/// <summary>
	/// When fast purchase is on, 10 diamonds are spent at once with no dialog; otherwise a dialog
	/// opens and its button performs the same purchase. If diamonds run short, Purchase shows a
	/// toast and the diamond store and returns false, so no stamina is granted.
	/// </summary>
	public void ShowPurchaseStaminaDialog()
	{
		string isOn = PlayerPrefs.GetString(PlayerPrefsKeyUtil.FAST_PURCHASE_STAMINA_ENABLE);
		if(isOn.Equals(PlayerPrefsKeyUtil.KX_TRUE))
		{
			if(Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG,10,"体力不足被动购买"))
			{
				GameData.Singleton.ResumeStamina(Lobby.BATTLE_RESULT);
				DCItem.buy("体力","道具",Lobby.BATTLE_RESULT,10,"钻石","10钻石兑换120体力");
				RefreshPlayerProperty();
				DismissDialog();
				ShowToast("购买成功,尽情的享受打飞机吧...");
			}
		}
		else
		{
			ShowDialog(KXDialog.Style.PURCHASE_STAMINA,(KXDialog.State s,object d)=>{
				KXDialog kx = (KXDialog)d;
				if(s == KXDialog.State.REFRESH_UI)
				{
					// The purchase handler is attached when the dialog reports REFRESH_UI, because
					// the button lives on the dialog's current child.
					KXDialogItemFast kf = kx.CurrentChild.GetComponent<KXDialogItemFast>();
					kf.KXUIdelegate = (o)=>
					{
						if(Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG,10,"体力不足被动购买"))
						{
							GameData.Singleton.ResumeStamina(Lobby.BATTLE_RESULT);
							DCItem.buy("体力","道具",Lobby.BATTLE_RESULT,10,"钻石","10钻石兑换120体力");

							RefreshPlayerProperty();
							DismissDialog();
							ShowToast("购买成功,尽情的享受打飞机吧...");
						}

					};
				}

			});
		}


	}
	/// <summary>
	/// Always opens the dialog, whatever the fast-purchase setting; the purchase itself matches
	/// ShowPurchaseStaminaDialog.
	/// </summary>
	public void ShowMainPurchaseStaminaDialog()
	{
		ShowDialog(KXDialog.Style.MAIN_PURCHASE_STAMINA,(KXDialog.State s,object d)=>{

			KXDialog kx = (KXDialog)d;
			if(s == KXDialog.State.REFRESH_UI)
			{
				KXDialogItemFast kf = kx.CurrentChild.GetComponent<KXDialogItemFast>();
				kf.KXUIdelegate = (o)=>
				{
					if(Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG,10,"购买体力"))
					{
						GameData.Singleton.ResumeStamina(Lobby.BATTLE_RESULT);
						DCItem.buy("体力","道具",Lobby.BATTLE_RESULT,10,"钻石","10钻石兑换120体力");
						RefreshPlayerProperty();
						ShowToast("购买成功,尽情的享受打飞机吧...");
						DismissDialog();
					}

				};
			}
		});
	}
	/// <summary>
	/// With fast purchase on, the coin exchange list opens; otherwise a fixed offer trades 10
	/// diamonds for 1000 coins.
	/// </summary>
	public void ShowPurchaseCoinDialog()
	{

		string isOn = PlayerPrefs.GetString(PlayerPrefsKeyUtil.FAST_PURCHASE_COIN_ENABLE);
		if(isOn.Equals(PlayerPrefsKeyUtil.KX_TRUE))
		{
			ShowMainPurchaseCoinDialog();
		}
		else
		{
			ShowDialog(KXDialog.Style.PURCHASE_COIN,(KXDialog.State s,object d)=>{KXDialog kx = (KXDialog)d;
				if(s == KXDialog.State.REFRESH_UI)
				{
					KXDialogItemFast kf = kx.CurrentChild.GetComponent<KXDialogItemFast>();
					kf.KXUIdelegate = (o)=>
					{
						if(Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG,10,"金币不足被动购买"))
						{
							GameData.Singleton.MaterialPackage.CheckGoods((int)CardTypeUtil.CardTypeEnum.COIN_BAG,1000,"10钻石兑换1000金币");
							RefreshPlayerProperty();
							DismissDialog();
							ShowToast("购买成功,尽情的享受打飞机吧...");
						}

					};
				}
			});


		}
	}
	/// <summary>
	/// Lists GameData.Singleton.CoinList; each pick costs c.Price diamonds and grants AddQty plus
	/// SubjoinQty coins (100 + 20 gives 120). The dialog stays open, so several buys can be made in
	/// a row.
	/// </summary>
	public void ShowMainPurchaseCoinDialog()
	{
		ShowDialog(KXDialog.Style.EXCHANGE_COIN,(KXDialog.State s,object d)=>
		           {
						KXDialog kx = (KXDialog)d;
		           		if(s == KXDialog.State.REFRESH_UI)
		           		{
							KXDialogItemPurchase kp = kx.CurrentChild.GetComponent<KXDialogItemPurchase>();
							if(kp!=null)
							{
								kp.SetItems(GameData.Singleton.CoinList);
									
								kp.KXUIdelegate = (o)=>
								{
								KXPurchaseCardItem k = (KXPurchaseCardItem)o;
									Coin c = (Coin)k.o;
									
								    if(Purchase((int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG,c.Price,"主界面兑换金币"))
								    {
										int qty = c.AddQty+c.SubjoinQty;
										GameData.Singleton.MaterialPackage.CheckGoods((int)CardTypeUtil.CardTypeEnum.COIN_BAG,qty,c.Price+"钻石兑换"+qty+"金币");
										RefreshPlayerProperty();
								    	ShowToast("购买成功!\n金币*[ffff00]"+qty);
								    }
						
									};



								}

						 	}
		           });
	}

	/// <summary>
	/// Diamonds are bought with real money: each listed Diamond passes its PId to RMBPurchase.
	/// </summary>
	public void ShowMainPurchaseDiamondDialog()
	{
		ShowDialog(KXDialog.Style.PURCHASE_DIAMOND,(KXDialog.State s,object d)=>{
			KXDialog kx = (KXDialog)d;
			if(s == KXDialog.State.REFRESH_UI)
			{
				KXDialogItemPurchase kp = kx.CurrentChild.GetComponent<KXDialogItemPurchase>();
				if(kp!=null)
				{
					kp.SetItems(GameData.Singleton.DiamondList);
					
					kp.KXUIdelegate = (o)=>
					{
						KXPurchaseCardItem k = (KXPurchaseCardItem)o;
						Diamond dm = (Diamond)k.o;

						RMBPurchase(dm.PId);

					};
					
					
					
				}
				
			}
		});
	}
	
	/// <summary>
	/// Only a payResult of 0 grants the goods through b.Buy, shows its success text and refreshes
	/// the player and mission lists; any other result changes nothing.
	/// </summary>
	private void RMBPurchase(int pId)
	{	
		
		GamePurchase(pId,(payResult,b)=>{
			if(payResult == 0)
			{
				b.Buy();
				ShowToast(b.BuySucString);
				RefreshPlayerProperty();
				((KXMissionPanel)MissionPanel).UpdateList();
			}
		});
	}

	/// <summary>
	/// 应用商店支付
	/// </summary>
	/// <param name="productId">指定商品的Id</param>
	/// <param name="response">购买结束回调</param>
	public void GamePurchase(int productId,Game.RMBResponse response)
	{
		// RMBPay returning false is reported as another order still settling, together with the
		// purchase cooldown time.
		if(!Game.Singleton.RMBPay(productId,response))
		{
			ShowToast("其他订单还在结算中,"+Game.Singleton.PurchaseCDTime);
		}
	}


	#endregion

	public void DismissDialog()
	{
		if(LobbyDialog != null)
			LobbyDialog.DismissDialog();
	}

	/// <summary>
	/// Receives the dismissal notice from LobbyDialog and GiftPackagePanel and puts the location
	/// back to the last panel.
	/// </summary>
	private void DismissDialogCallback(System.Object o) 
	{
		LocationName = locationPanelName;
	}






	/// <summary>
	/// Returns false, showing nothing, for a null config, during a tutorial event, or when the
	/// config is not Enabled after Filter runs. A shown pop-up sets the location to "28_" plus its
	/// id, for example "28_2".
	/// </summary>
	public bool ShowGift(PopupConfig p)
	{
		if(p!=null && !KXTutorial.Singleton.HasEvent)
		{
			p.Filter();
			if(p.Enabled)
			{
				LocationName = GIFI_PACKAGE+"_"+p.Id;
				KXDebug.Log("弹窗ID : "+p.Id);
				GiftPackagePanel.SetParams(p);
				GiftPackagePanel.GiftShow();
				return true;
			}
		}
		return false;
	}

	public void CloseVip()
	{
		GiftPackagePanel.GiftClose();
	}


	
	
	/// <summary>
	/// Spends price of the given unit and returns true on success. The balance check uses the float
	/// price but the deduction truncates it: with 9 diamonds a price of 9.5 fails although only 9
	/// would be taken. Short coins open the coin exchange, short diamonds show a toast and the
	/// diamond store, and short stamina shows only a toast; an unknown unit returns false with
	/// nothing changed.
	/// </summary>
	public bool Purchase( int unit,float price,string reason)
	{

		bool flag = false;
		//如果是金币
		if(unit == (int)CardTypeUtil.CardTypeEnum.COIN_BAG)
		{
			if(PlayerInfo.Singleton.TotalCoin < price)
			{
					ShowMainPurchaseCoinDialog();
				return flag;
			}
			PlayerInfo.Singleton.TotalCoin-=(int)price;
			DCCoin.lost(reason,"金币",(int)price,PlayerInfo.Singleton.TotalCoin);
			RefreshPlayerProperty();
			flag = true;

		}else
		//如果是钻石
		if(unit == (int)CardTypeUtil.CardTypeEnum.DIAMOND_BAG)
		{
			if(PlayerInfo.Singleton.TotalDiamond < price)
			{
					ShowToast("钻石不足。");
					ShowMainPurchaseDiamondDialog();
				return flag;
			}
			PlayerInfo.Singleton.TotalDiamond-=(int)price;
			DCCoin.lost(reason,"钻石",(int)price,PlayerInfo.Singleton.TotalDiamond);
			RefreshPlayerProperty();
			flag = true;

		//如果是体力
		}else if(unit == (int)CardTypeUtil.CardTypeEnum.STAMINA_BOTTLE)
		{
			if(PlayerInfo.Singleton.CurStamina < price)
			{
				ShowToast("体力不足。");
				return flag;
			}
			GameData.Singleton.ConsumeStamina((int)price);
			DCItem.consume("体力","道具",(int)price,reason);
			RefreshPlayerProperty();
			flag = true;
		}
		else
		{
			flag = false;
		}
		return flag;
		
		
	}

	private void InitLoading()
	{
		// Show and hide positions differ only in x; y and z are kept from the object's starting
		// position.
		LoadingHideV3 = new Vector3(KXUI.HideV3X,KXLoadingGo.transform.localPosition.y,KXLoadingGo.transform.localPosition.z);

		LoadingShowV3 = new Vector3(KXUI.ShowV3X,KXLoadingGo.transform.localPosition.y,KXLoadingGo.transform.localPosition.z);
		// The flag is set to true first so HideLoading's guard passes and actually moves the
		// object to the hidden position.
		loadingIsShow = true;
		HideLoading();
		KXLoadingGo.gameObject.SetActive(true);
	}
	private bool loadingIsShow = true;
	private Vector3 LoadingShowV3;
	private Vector3 LoadingHideV3;
	/// <summary>
	/// Loading is shown and hidden by moving the object, not by toggling it; the flag skips moves
	/// that would change nothing.
	/// </summary>
	public void ShowLoading()
	{
		if(!loadingIsShow && KXLoadingGo!=null)
		{
			loadingIsShow = true;
			KXLoadingGo.transform.localPosition = LoadingShowV3;
		}
	}

	public void HideLoading()
	{
		if(loadingIsShow && KXLoadingGo!=null)
		{
			loadingIsShow = false;
			KXLoadingGo.transform.localPosition = LoadingHideV3;
		}

	}

	public ArmorDemo mArmorDemo;
	
	/// <summary>
	/// mArmorDemo is created in Initialize, so this must not be called before it.
	/// </summary>
	public void SwitchArmorDemoEnum(ArmorDemo.DemoType type, int SuperManID = 0, int PetId = 0)
	{
		mArmorDemo.ChangeArmor(type, SuperManID, PetId);
	}



	public void RefreshVipInfo()
	{
		((KXMainPanel)MainPanel).RefreshVipInfo();
	}



	/// <summary>
	/// Each call instantiates a new copy under the UI root with its local position, rotation and
	/// scale reset.
	/// </summary>
	public void ShowLevelUp()
	{
		GameObject go = Instantiate(LevelUpGo);
		
		if(go != null)
		{
			Transform tt = go.transform;
			tt.parent = KXUIRoot.transform;
			tt.localPosition = Vector3.zero;
			tt.localRotation = Quaternion.identity;
			tt.localScale = Vector3.one;
			go.SetActive(true);
		}
		
	}

	public void ShowToast(string text)
	{
		 GameObject go = Instantiate(ToastGo);
		if(go != null)
		{
			Transform tt = go.transform;
			tt.parent = KXUIRoot.transform;
			tt.localPosition = Vector3.zero;
			tt.localRotation = Quaternion.identity;
			tt.localScale = Vector3.one;

			UIPanel panel = go.GetComponent<UIPanel>();
			// Each toast draws above earlier ones: the first gets depth 99, the next 100, because
			// the scene counter rises after each toast.
			panel.depth = 99+GameScene.Singleton.SceneToastNum;
			Toast toast = go.GetComponent<Toast>();
			if(toast != null)
			{
				toast.ShowText(text);
				
			}
			go.SetActive(true);
			GameScene.Singleton.SceneToastNum++;
		}
	}


	public void ShowToastForTask(string text)
	{
		// The mission container's flag allows one toast; it is cleared before showing, so later
		// calls do nothing until it is set again.
		if(GameData.Singleton.MissionContainer.IsShowToast)
		{
			GameData.Singleton.MissionContainer.IsShowToast = false;

			GameObject go = Instantiate(ToastForTaskGo);
			if(go != null)
			{
				go.transform.parent = Game.NGUICamera.transform.parent;
				go.transform.localScale = Vector3.one;
				
				ToastForTask toast = go.GetComponent<ToastForTask>();
				if(toast != null)
				{
					toast.ShowText(text);
					
				}
				go.SetActive(true);
			}
		}
	}

	
}
