using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using static BattleScene;

/// <summary>
/// Unity's part of the lobby scene: the objects the scene and the lobby prefabs would hold. Every
/// public GameObject, Transform and component field of a game script gets a child object named
/// after the field, carrying that component (and, for a game script, its own fields in turn).
/// The tables below add what fields cannot tell: the concrete panel classes, the children the code
/// finds by path, the components a child must also carry, and the methods that buttons and tween
/// ends call (in the editor these were set on the prefabs).
/// </summary>
public static class LobbyScene
{
    const string UIObjectFolder = "Prefabs/UI";
    const string DialogFolder = "Prefabs/UI/Dialog";
    const string EffectFolder = "Prefabs/Effects";

    // A group row of the battle result screen: faded and scaled in one after another.
    const string G = ":UIWidget,TweenAlpha,TweenScale";

    /// <summary>The classes of Lobby's KXPanel slots (the field type is only KXPanel).</summary>
    static readonly Dictionary<string, Type> PanelTypes = new Dictionary<string, Type>
    {
        { "TitlePanel", typeof(KXTitlePanel) }, { "MainMenuPanel", typeof(KXMainMenuPanel) },
        { "RewardShowPanel", typeof(KXRewardShowPanel) }, { "PlayerProperty", typeof(KXPlayerPropertyPanel) },
        { "MainPanel", typeof(KXMainPanel) }, { "SignPanel", typeof(KXSignPanel) },
        { "MissionPanel", typeof(KXMissionPanel) }, { "LuckyDrawPanel", typeof(KXLuckyDrawPanel) },
        { "ShopPanel", typeof(KXShopPanel) }, { "ArmorUpgradePanel", typeof(KXArmorUpgradePanel) },
        { "PetUpgradePanel", typeof(KXPetUpgradePanel) }, { "StagePanel", typeof(KXStageSelectPanel) },
        { "BossSelectPanel", typeof(KXBossSelectPanel) }, { "EndlessPanel", typeof(KXEndlessPanel) },
        { "RoundRewardPanel", typeof(KXLotteryCardPanel) }, { "BattleResultPanel", typeof(KXBattleResultPanel) },
        { "ChestRewardPanel", typeof(KXRewardChestPanel) }
    };

    /// <summary>Array and list fields with other than 3 elements.</summary>
    static readonly Dictionary<string, int> Counts = new Dictionary<string, int>
    {
        { "KXViewPager.GoList", 0 }  // filled by KXShopPanel
    };

    /// <summary>Fields whose object sits at a path the code also finds it by (the others are children named after the field).</summary>
    static readonly Dictionary<string, string> FieldPaths = new Dictionary<string, string>
    {
        { "KXEndlessItem.Price", "Purchase/Price" }, { "KXEndlessItem.diaIcon", "Purchase/PriceIcon" },
        { "KXEndlessItem.OwnNum", "Sprite/OwnNum" }
    };

    /// <summary>
    /// Per script: entries "path[:Type,...][=label text][@button method][~tween end method]". The
    /// path is below the script's object ("" is the object itself); a method runs on the script.
    /// A button on an object with a KXButton goes to its onSpineClick, otherwise to a UIButton.
    /// </summary>
    static readonly Dictionary<Type, string[]> Setups = new Dictionary<Type, string[]>
    {
        { typeof(KXPanel), new[] { ":UIPanel" } },
        { typeof(KXTitlePanel), new[] { "BackBtnGo@Back", "CloaseBtnGo@Close" } },
        { typeof(KXMainMenuPanel), new[] { "FeedBackGo:SendEmailMessage", "SettingGO@ShowSetting", "SettingGO/HideSetting@HideSetting",
            "ComplainGo@ShowComplain", "ComplainGo/HideComplain@HideComplain", "ComplainGo/StartComplain@StartComplain",
            "FeedBackGo/ShowFeedBack@ShowFeedBack", "FeedBackGo/HideFeedBack@HideFeedBack", "SettingGO/ShowRedeemCode@ShowRedeemCode",
            "RedeemCodeGO/HideRedeemCode@HideRedeemCode", "RedeemCodeGO/doExchangeGift@doExchangeGift", "AboutSprite@About",
            "MoreSprite@More", "SoundSprite@ChangeAudio", "ExitSprite@Exit", "GO2Mission@GO2Mission", "Go2Shop@Go2Shop" } },
        { typeof(SendEmailMessage), new[] { "Send@Send" } },
        { typeof(KXPlayerPropertyPanel), new[] { "Stamina/Num:UILabel=0", "Coin/Num:UILabel=0", "Diamond/Num:UILabel=0",
            "Stamina@AddStamina", "Coin@AddCoin", "Diamond@AddDiamond" } },
        { typeof(KXMainPanel), new[] { "Go2StoryMode@Go2StoryMode", "EndlessSprite@Go2EndlessMode", "BossSprite@Go2BossMode",
            "Go2GifiPackage@Go2GifiPackage", "Go2LuckyDraw@Go2LuckyDraw", "SuperManSprite@Go2UpgradeArmor", "PetSprite@Go2UpgradePet",
            "ShowTestUpgrade@ShowTestUpgrade", "VipGroup@ShowVip", "Option@Option", "ExtremeGo@PurchaseExtremeGift" } },
        { typeof(KXSignPanel), new[] { "TakenRewardGo@Taken" } },
        { typeof(KXDialog), new[] { "DialogBackground:BoxCollider", "BottomButtonUISprite@ButtonOnClick", "CloseGo@Close", "CloseCloneGo@Close" } },
        // The tabs are the difficulty sprites (hidden while locked); Select*Go only mark the chosen one.
        { typeof(KXStageSelectPanel), new[] { "StageSprites0@EasyClick", "StageSprites1@NormalClick", "StageSprites2@HardClick",
            "LuckyGiftGo@PurchaseLuckyGift" } },
        { typeof(KXStageItem), new[] { "mAnimationGo:UISprite,TweenScale,TweenAlpha", "kxButton@OnClickListener" } },
        { typeof(KXBossSelectPanel), new[] { "LeftArrow@LeftArrow", "RightArrow@RightArrow" } },
        { typeof(KXBossChallengeItem), new[] { "ChallengeBtn@BtnClick" } },
        { typeof(KXEndlessPanel), new[] { "mUIDragScrollView:BoxCollider", "mUIDragScrollView/Scroll View", "StratBattle@StratBattle" } },
        { typeof(KXEndlessItem), new[] { ":KXButton", "Purchase:KXButton", "Purchase/Price=0", "Sprite:UISprite", "Sprite/OwnNum=0" } },
        { typeof(KXMissionPanel), new[] { "MainGO/Notification:UISprite", "DailyGO:UIToggle", "DailyGO/Notification:UISprite",
            "DailyGO/Select:UISprite", "AchieveGO/Notification:UISprite", "EventGO:UIToggle", "EventGO/Notification:UISprite",
            "EventGO/Select:UISprite" } },
        { typeof(KXMissionItem), new[] { "GoGameObject@Go", "TakenGameObject@Taken" } },
        { typeof(KXLuckyDrawPanel), new[] { "mScrollArrow/Top", "mScrollArrow/Bottom", "mStep3/Btns", "mStep3/One", "mStep3/Ten",
            "mBtnOne@OneStep2", "mStep1/TenStep2@TenStep2", "mBtnOne2@OneMore", "mStep3/Btns/TenMore@TenMore",
            "mStep3/Btns/Close@Close" } },
        { typeof(KXRewardItem), new[] { ":TweenAlpha,TweenScale" } },
        { typeof(KXShopPanel), new[] { "ASetOnClick@ASetOnClick", "BSetOnClick@BSetOnClick", "CSetOnClick@CSetOnClick" } },
        { typeof(KXViewPager), new[] { "ItemsParentsGo:TweenPosition" } },
        { typeof(KXGiftbagitem), new[] { ":UISprite" } },
        { typeof(KXArmorUpgradePanel), new[] { "ItemParent:UIScrollView", "Purchase/Unit:UISprite", "Purchase/PriceText:UILabel",
            "Purchase/RMB:UISprite", "Purchase@Buy", "UpgradePanel/Upgrade@Upgrade", "UpgradePanel/UpgradeMax@UpgradeMax",
            "SkillGo@SkillOnClick", "ExpCard1@ChoiceExp", "ExpCard2@ChoiceExp", "ExpCard3@ChoiceExp", "CheckClick@CheckClick" } },
        { typeof(KXPetUpgradePanel), new[] { "ItemParent:UIScrollView", "Purchase/Unit:UISprite", "Purchase/PriceText:UILabel",
            "Purchase@Buy", "UpgradePanel/Upgrade@Upgrade", "UpgradePanel/UpgradeMax@UpgradeMax", "CheckClick@CheckClick" } },
        { typeof(KXArmorListItem), new[] { ":KXButton" } },
        { typeof(KXGiftPackagePanel), new[] { "getItSprite@Purchase", "closeGo@Close", "closeButtonGo@Close" } },
        { typeof(KXLotteryCardPanel), new[] { "BtnSprite@Purchase" } },
        { typeof(KXLotteryCardItem), new[] { "IsVipGo:TweenRotation", "BackCard:TweenRotation", "FrontCard:TweenRotation~ShowRewardRect" } },
        { typeof(KXRewardChestPanel), new[] { "BtnSprite@continueBtn" } },
        { typeof(KXRewardChestItem), new[] { "BackCard:TweenRotation", "RewardItem/Reward:UISprite", "RewardItem/RewardInfo:UILabel",
            "RewardItem/RewardName:UILabel", "RewardDesc/Eff_ColorPaper:ParticleEffect" } },
        { typeof(KXBattleResultPanel), new[] {
            "mStoryWinCount/Star/1" + G, "mStoryWinCount/Star/1/star", "mStoryWinCount/Star/2" + G, "mStoryWinCount/Star/2/star",
            "mStoryWinCount/Star/3" + G, "mStoryWinCount/Star/3/star",
            "mStoryWinCount/Result/CompleteTime" + G, "mStoryWinCount/Result/CompleteTime/TimeText:UILabel",
            "mStoryWinCount/Result/KillEnemy" + G, "mStoryWinCount/Result/KillEnemy/KillText:UILabel",
            "mStoryWinCount/Result/ScoreAddition" + G, "mStoryWinCount/Result/ScoreAddition/Num:UILabel",
            "mStoryWinCount/Result/CoinAddition" + G, "mStoryWinCount/Result/CoinAddition/Num:UILabel",
            "mStoryWinCount/Result/ExpAddition" + G, "mStoryWinCount/Result/ExpAddition/Num:UILabel",
            "mStoryWinCount/Score/Group" + G, "mStoryWinCount/Score/Group/ScoreText:UILabel",
            "mStoryWinCount/Coin/Group" + G, "mStoryWinCount/Coin/Group/Text:UILabel",
            "mStoryWinCount/Exp/Group" + G, "mStoryWinCount/Exp/Group/Text:UILabel",
            "mStoryWinCount/Buttons/BackHome" + G + "@BackHome", "mStoryWinCount/Buttons/ContinueLevel" + G + "@ContinueLevel",
            "mBossWinCount/Result/CompleteTime" + G, "mBossWinCount/Result/CompleteTime/TimeText:UILabel",
            "mBossWinCount/Buttons/RewardIcon:UISprite,TweenAlpha,TweenScale", "mBossWinCount/Buttons/RewardIcon/RewardName:UILabel",
            "mBossWinCount/Buttons/RewardIcon/RewardQty:UILabel=0", "mBossWinCount/Buttons/BackHome" + G + "@BackHome",
            "mBossWinCount/ChallengeSuccess/Vip", "mBossWinCount/Double",
            "mEndlessWinCount/Vip", "mEndlessWinCount/Result/CompleteTurn" + G, "mEndlessWinCount/Result/CompleteTurn/TimeText:UILabel",
            "mEndlessWinCount/Result/TotalCombo" + G, "mEndlessWinCount/Result/TotalCombo/TimeText:UILabel",
            "mEndlessWinCount/Result/ExpAddition" + G, "mEndlessWinCount/Result/ExpAddition/Num:UILabel",
            "mEndlessWinCount/Result/ScoreAddition" + G, "mEndlessWinCount/Result/ScoreAddition/Num:UILabel",
            "mEndlessWinCount/Result/CoinAddition" + G, "mEndlessWinCount/Result/CoinAddition/Num:UILabel",
            "mEndlessWinCount/Result/ComboAddition" + G, "mEndlessWinCount/Result/ComboAddition/Num:UILabel",
            "mEndlessWinCount/Score/Group" + G, "mEndlessWinCount/Score/Group/ScoreText:UILabel=0",
            "mEndlessWinCount/Coin/Group" + G, "mEndlessWinCount/Coin/Group/ScoreText:UILabel=0",
            "mEndlessWinCount/Exp/Group" + G, "mEndlessWinCount/Exp/Group/ScoreText:UILabel=0",
            "mEndlessWinCount/Buttons/BackHome" + G + "@BackHome", "mEndlessWinCount/DoubleCoin", "mEndlessWinCount/DoubleExp",
            "mFail/BuyFailGift@BuyFailGift", "mFail/FailClose@FailClose" } },
        { typeof(KXPurchaseCardItem), new[] { "kxButton@Purchase" } },
        { typeof(BattlePurchasePanel), new[] { "CloseGo@Close" } },
        { typeof(KXExpCard), new[] { "@Click" } },
        { typeof(KXDialogItemFast), new[] { "PurchaseGo@Purchase", "UpgradeGo/UpgradeArmor@UpgradeArmor", "UpgradePetGo@UpgradePet",
            "UpgradeGo/Left@Left" } },
        { typeof(KXDialogItemButtonTips), new[] { "LeftButtonGo@LeftClick", "MiddleButtonGo@MiddleClick", "RightButtonGo@RightClick" } },
        { typeof(KXDialogItemPayDiamondChallengeCount), new[] { "Pay@Pay" } },
        { typeof(KXDialogItemBossModeUpgradeArmor), new[] { "Upgrade@Upgrade" } },
        { typeof(KXDialogItemUpgradeSkill), new[] { "UpgradeGo@Upgrade" } },
        { typeof(KXDialogItemTutorialSecond), new[] { "Go@Go" } },
        { typeof(DialogueSecondTutorial), new[] { ":UIPanel", "Go@Go", "Close@Close" } },
        { typeof(StaminaEneryCost), new[] { ":UIPanel" } },
        { typeof(Toast), new[] { ":UIPanel,TweenAlpha~AnimationOnFinish" } },
        { typeof(LevelUp), new[] { ":TweenScale~AnimationOnFinish" } },
        { typeof(ToastForTask), new[] { "Bg:UISprite", "Label:UILabel", ":TweenPosition~AnimationOnFinish" } }
    };

    /// <summary>
    /// Inspector values that entries cannot give: tweens the code plays itself are off until played
    /// and fade in from transparent; the result's double badges are saved hidden (DoubleReward
    /// shows them to a VIP).
    /// </summary>
    static readonly Dictionary<Type, Action<Component>> Inspector = new Dictionary<Type, Action<Component>>
    {
        { typeof(KXRewardItem), c => FadeIn(c.gameObject) },
        { typeof(KXBattleResultPanel), c => Array.ForEach(new[] { "mBossWinCount/Double", "mEndlessWinCount/DoubleCoin",
            "mEndlessWinCount/DoubleExp" }, path => c.transform.Find(path).gameObject.SetActive(false)) }
    };

    static void FadeIn(GameObject go)
    {
        go.GetComponent<TweenAlpha>().from = 0f;
        go.GetComponent<TweenAlpha>().enabled = false;
        go.GetComponent<TweenScale>().enabled = false;
    }

    /// <summary>UI prefabs the lobby loads by name, with the script each carries (null: none).</summary>
    static readonly Dictionary<string, Type> UIPrefabs = new Dictionary<string, Type>
    {
        { "KXSignItem", typeof(KXSignItem) }, { "KXRewardItem", typeof(KXRewardItem) }, { "KXMissionItem", typeof(KXMissionItem) },
        { "KXStageItem", typeof(KXStageItem) }, { "KXStagePoint", typeof(UISprite) }, { "KXLotteryCardItem", typeof(KXLotteryCardItem) },
        { "KXArmorListItem", typeof(KXArmorListItem) }, { "KXGiftbagitem", typeof(KXGiftbagitem) },
        { "KXRewardChestItem", typeof(KXRewardChestItem) }, { "KXEndlessItem", typeof(KXEndlessItem) },
        { "BuffItem", typeof(BuffItem) }, { "BuffSlot", typeof(BuffSlot) },
        { "KXDialogItemLevelDetail", typeof(KXDialogItemLevelDetail) }, { "KXDialogItemBBS", null },
        { "KXDialogItemFast", typeof(KXDialogItemFast) }, { "KXDialogItemUpgradeSkill", typeof(KXDialogItemUpgradeSkill) },
        { "KXDialogItemExpCardSelect", typeof(KXDialogItemExpCardSelect) }, { "KXDialogItemPurchase", typeof(KXDialogItemPurchase) },
        { "KXDialogItemButtonTips", typeof(KXDialogItemButtonTips) }, { "KXDialogItemAbout", null },
        { "KXDialogItemBossInfo", typeof(KXDialogItemBossInfo) },
        { "KXDialogItemBossModeUpgradeArmor", typeof(KXDialogItemBossModeUpgradeArmor) },
        { "KXDialogItemTutorialSecond", typeof(KXDialogItemTutorialSecond) },
        { "KXDialogItemPayDiamondChallengeCount", typeof(KXDialogItemPayDiamondChallengeCount) },
        // The overlays set on Lobby in the editor.
        { "Toast", typeof(Toast) }, { "LevelUp", typeof(LevelUp) }, { "ToastForTask", typeof(ToastForTask) }
    };

    static readonly MethodInfo AddComponentMethod = typeof(GameObject).GetMethod("AddComponent", Type.EmptyTypes);

    public static void Build()
    {
        BattleScene.BuildWorld();
        RegisterPrefabs();

        // Awake waits until the builder returns, so the fields below are set before any script runs.
        GameObject root = new GameObject("UI Root");
        UIRoot uiRoot = root.AddComponent<UIRoot>();
        // Game takes NGUIRoot and NGUICamera from "UI Root" and the camera below it.
        Child(root, "Camera").AddComponent<Camera>();

        GameObject lobbyGo = Child(root, "Lobby");
        Lobby lobby = lobbyGo.AddComponent<Lobby>();
        lobby.KXUIRoot = uiRoot;
        lobby.ToastGo = (GameObject)Resources.Load(UIObjectFolder + "/Toast");
        lobby.LevelUpGo = (GameObject)Resources.Load(UIObjectFolder + "/LevelUp");
        lobby.ToastForTaskGo = (GameObject)Resources.Load(UIObjectFolder + "/ToastForTask");
        lobby.TestUpgrade = (KXPanel)Add(Child(root, "TestUpgrade"), typeof(KXPanel));
        lobby.ItemPurchasePanel = (KXPanel)Add(Child(root, "ItemPurchasePanel"), typeof(KXPanel));
        foreach (FieldInfo f in typeof(Lobby).GetFields())
        {
            // The panels, dialog, gift panel and overlays sit under the UI root.
            if (typeof(KXPanel).IsAssignableFrom(f.FieldType) && f.GetValue(lobby) == null)
            {
                Type t;
                f.SetValue(lobby, Add(Child(root, f.Name), PanelTypes.TryGetValue(f.Name, out t) ? t : f.FieldType));
            }
        }
        Fill(lobby);
        lobby.LobbyDialogTrs = lobby.LobbyDialog.transform;

        // The shop's touch rect buys the page on show (the pager itself when popup 15 turns it off).
        KXShopPanel shop = (KXShopPanel)lobby.ShopPanel;
        shop.ConfigTouchRectGo.AddComponent<UIButton>().onClick.Add(new EventDelegate(shop.ViewPager, "ClickCallback"));

        KXMissionPanel missions = (KXMissionPanel)lobby.MissionPanel;
        missions.MainMC.MissionType = MissionContainer.MAIN_MISSION;
        missions.AchieveMC.MissionType = MissionContainer.ACHIEVE_MISSION;
        missions.EventMC.MissionType = MissionContainer.EVENT_MISSION;
        missions.DailyMC.MissionType = MissionContainer.DAILY_MISSION;
        // Saved inactive: the main menu activates it, so that its lists are built once the
        // server time (which the daily and event lists need) is known.
        missions.gameObject.SetActive(false);

        // The feedback form's forbidden words.
        ((KXMainMenuPanel)lobby.MainMenuPanel).FeedBackGo.GetComponent<SendEmailMessage>().Filter.s_filters = new[] { "fuck", "傻逼" };
    }

    static void RegisterPrefabs()
    {
        foreach (KeyValuePair<string, Type> p in UIPrefabs)
        {
            KeyValuePair<string, Type> prefab = p;
            EngineHost.RegisterPrefab(UIObjectFolder + "/" + prefab.Key, () => Template(prefab.Key, prefab.Value));
        }
        EngineHost.RegisterPrefab(DialogFolder + "/Dialog_SecondTutorial", () => Template("Dialog_SecondTutorial", typeof(DialogueSecondTutorial)));
        EngineHost.RegisterPrefab(DialogFolder + "/Dialog_SecondBubble", () => Template("Dialog_SecondBubble", typeof(DialogueSecondTutorial)));
        // The level-up sparkle on the armor list.
        EngineHost.RegisterPrefab(EffectFolder + "/PS_CharacterStage", () => Template("PS_CharacterStage", null));
    }

    /// <summary>A prefab: an object carrying the script (its scripts run only in clones).</summary>
    static GameObject Template(string name, Type script)
    {
        GameObject go = new GameObject(name);
        if (script != null)
        {
            Add(go, script);
        }
        return go;
    }

    /// <summary>Adds the component; a game script gets its fields and its table entries.</summary>
    static Component Add(GameObject go, Type type)
    {
        Component c = (Component)AddComponentMethod.MakeGenericMethod(type).Invoke(go, null);
        if (type.Assembly == typeof(Lobby).Assembly)
        {
            Fill(c);
            Setup(c);
        }
        return c;
    }

    /// <summary>
    /// Applies the script's table entries and inspector values (also to the battle's copies of the
    /// lobby's scripts, once their fields are set).
    /// </summary>
    internal static void Setup(Component c)
    {
        for (Type t = c.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
        {
            string[] entries;
            if (Setups.TryGetValue(t, out entries))
            {
                foreach (string entry in entries)
                {
                    Apply(c, entry);
                }
            }
        }
        Action<Component> inspector;
        if (Inspector.TryGetValue(c.GetType(), out inspector))
        {
            inspector(c);
        }
    }

    /// <summary>Gives every unset widget field of the script an object of its own.</summary>
    static void Fill(Component c)
    {
        foreach (FieldInfo f in c.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
        {
            if (f.DeclaringType.Assembly != typeof(Lobby).Assembly)
            {
                continue;
            }
            Type ft = f.FieldType;
            object value = f.GetValue(c);
            if (ft.IsArray && IsWidget(ft.GetElementType()) && (value == null || ((Array)value).Length == 0))
            {
                int n = Count(c, f);
                Array array = Array.CreateInstance(ft.GetElementType(), n);
                for (int i = 0; i < n; i++)
                {
                    array.SetValue(Widget(Child(c.gameObject, f.Name + i), ft.GetElementType()), i);
                }
                f.SetValue(c, array);
            }
            else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>) && IsWidget(ft.GetGenericArguments()[0])
                     && (value == null || ((IList)value).Count == 0))
            {
                IList list = (IList)Activator.CreateInstance(ft);
                for (int i = 0, n = Count(c, f); i < n; i++)
                {
                    list.Add(Widget(Child(c.gameObject, f.Name + i), ft.GetGenericArguments()[0]));
                }
                f.SetValue(c, list);
            }
            else if (IsWidget(ft) && value == null && !ft.IsAbstract)
            {
                string path;
                GameObject go = FieldPaths.TryGetValue(c.GetType().Name + "." + f.Name, out path) ? ChildAt(c.gameObject, path) : Child(c.gameObject, f.Name);
                f.SetValue(c, Widget(go, ft));
            }
        }
    }

    static bool IsWidget(Type t)
    {
        return t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t);
    }

    static object Widget(GameObject go, Type t)
    {
        if (t == typeof(GameObject))
        {
            return go;
        }
        if (t == typeof(Transform))
        {
            return go.transform;
        }
        return Add(go, t);
    }

    static int Count(Component c, FieldInfo f)
    {
        int n;
        return Counts.TryGetValue(c.GetType().Name + "." + f.Name, out n) ? n : 3;
    }

    /// <summary>One table entry: "path[:Type,...][=text][@button method][~tween end method]".</summary>
    static void Apply(Component script, string entry)
    {
        string[] parts = entry.Split('~');
        string onFinished = parts.Length > 1 ? parts[1] : null;
        parts = parts[0].Split('@');
        string onClick = parts.Length > 1 ? parts[1] : null;
        parts = parts[0].Split('=');
        string text = parts.Length > 1 ? parts[1] : null;
        parts = parts[0].Split(':');
        GameObject go = ChildAt(script.gameObject, parts[0]);
        if (parts.Length > 1)
        {
            foreach (string name in parts[1].Split(','))
            {
                Add(go, FindType(name));
            }
        }
        if (text != null)
        {
            go.GetComponent<UILabel>().text = text;
        }
        if (onClick != null)
        {
            EventDelegate click = new EventDelegate((MonoBehaviour)script, onClick);
            KXButton button = go.GetComponent<KXButton>();
            if (button != null)
            {
                button.onSpineClick.Add(click);
            }
            else
            {
                (go.GetComponent<UIButton>() ?? go.AddComponent<UIButton>()).onClick.Add(click);
            }
        }
        if (onFinished != null)
        {
            go.GetComponent<UITweener>().onFinished.Add(new EventDelegate((MonoBehaviour)script, onFinished));
        }
    }

    static Type FindType(string name)
    {
        return typeof(Lobby).Assembly.GetType(name) ?? typeof(UILabel).Assembly.GetType(name)
            ?? typeof(GameObject).Assembly.GetType("UnityEngine." + name);
    }
}
