/*
 * Runs one reusable dialog panel whose frame and content are chosen by a Style. SetStyle sets the
 * size, title, bottom button and visibility flags, then makes a content child current through
 * GetItem, which builds or reuses it. KXDialogdelegate receives REFRESH_UI whenever a child
 * becomes current, CLICK_BTN from the bottom button and CLOSE from Close, with the dialog itself
 * as the object. ShowDialog lays out the frame with Reset and moves only the current child
 * on-screen. PanelShow and PanelHide swap the lobby's BackId to BACK_DIALOG and restore the saved
 * value.
 */
using UnityEngine;
using System.Collections.Generic;

public class KXDialog : KXPanel
{
    /// <summary>
    /// The dialog passes itself as o, so handlers cast o to KXDialog to reach Params and
    /// CurrentChild.
    /// </summary>
    public delegate void Dialogdelegate(State s, object o = null);
    public enum Style
    {
        BBS,
        DIAMOND,
        MAIN_PURCHASE_COIN,
        PURCHASE_COIN,

        MAIN_PURCHASE_STAMINA,
        PURCHASE_STAMINA,

        PURCHASE_MATERIAL,
        PURCHASE_GOODS,

        UPGRADE_ARMOR_PET,
        UPGRADE_BOSSMODE_ARMOR,
        UPGRADE_SKILL,
        LEVEL_DETAIL,
        CHOICE_EXP,

        PURCHASE_EXP,
        PURCHASE_DIAMOND,
        EXCHANGE_COIN,

        BUTTON_TIPS,

        ABOUT,
        BOSS_INFO,
        Tutorial_Second,
        PAYDIAMOND_CHALLENGE
    }

    public enum State
    {
        CLOSE,
        CLICK_BTN,
        REFRESH_UI,
        LEFT,
        /// <summary>
        /// DISMISS has the same value as CLOSE, so a handler cannot tell the two apart.
        /// </summary>
        DISMISS = CLOSE,

    }

    #region pubilc variable
    //Position
    //=================
    /*
     *                  Left
     *    [__________________________]
     *    |           3.8            |
     *    |     _title_              |
     *    |--------29.8--------------| Top
     *    |                          |
     *    |                          |
     *    |      Content Area        |
     *    |                          |
     *    |                          |
     *    |            _bottomButton_|
     *    |           -59.5          |
     *    |--------------------------| Bottom
     */
    //=================
    public Dialogdelegate KXDialogdelegate;
    #endregion

    #region UI component
    [Tooltip("背景")]
    public UISprite DialogBackground;
    /// <summary>
    /// Set by SetWindowsSize and applied by Reset; every offset below is measured from half of
    /// these values.
    /// </summary>
    [Tooltip("背景宽度")]
    public float DialogWidth;
    [Tooltip("背景高度")]
    public float DialogHeight;
    /// <summary>
    /// Shown instead of CloseGo when closeMode is true, and placed 20 units in from the top-right
    /// corner by Reset.
    /// </summary>
    public GameObject CloseCloneGo;
    [Tooltip("关闭按钮")]
    public GameObject CloseGo;

    // 标题
    [Tooltip("标题开关")]
    public bool TitleEnable = false;
    [Tooltip("标题栏背景")]
    public GameObject TitleBgGo;
    [Tooltip("标题")]
    public UISprite TitleUISprite;
    [Tooltip("标题线")]
    public UISprite TitleLineUISprite;
    [Tooltip("标题开关")]
    public bool TitleLineEnable = false;
    //底部按钮
    [Tooltip("底部通用按钮")]
    public UISprite BottomButtonUISprite;
    [Tooltip("底部按钮开关")]
    public bool BottomButtonEnable = false;
    public UISprite BottomButtonAnimationSprite;
    //关闭按钮
    [Tooltip("关闭按钮开关")]
    public bool CloseEnable = true;
    #endregion
    #region private variable
    /// <summary>
    /// CloseGo sits this far in from the top-right corner; a 598x321 frame puts it at (296, 157.5).
    /// </summary>
    private float CloseOffset = 3;
    /// <summary>
    /// The title background sits at DialogHeight/2 - 3.8, which is 320.2 for height 648.
    /// </summary>
    private float TitleOffsetY = 3.8f;

    /// <summary>
    /// The title line sits at y DialogHeight/2 - 29.8 with width DialogWidth - 52; a 558x648 frame
    /// gives y 294.2 and width 506.
    /// </summary>
    private float TitleLineOffsetY = 29.8f;
    private float TitleLineOffsetWidth = 52;

    /// <summary>
    /// The bottom button sits at this offset minus DialogHeight/2; for height 648 that is -383.5,
    /// below the frame's bottom edge at -324.
    /// </summary>
    private float BottomButtonOffsetY = -59.5f;

    /// <summary>
    /// Content children keyed by prefab name. Each one is built once and kept, moved off-screen
    /// while another is current, until RemoveChild destroys it.
    /// </summary>
    private Dictionary<string, GameObject> ChildDict = new Dictionary<string, GameObject>();
    #endregion

    #region Vector2

    /// <summary>
    /// Width and height presets that SetStyle passes to SetWindowsSize; BOSS_INFO reuses
    /// V2_LEVEL_DETAIL, and PAYDIAMOND_CHALLENGE reuses V2_TUTORIAL.
    /// </summary>
    public static Vector2 V2_BBS = new Vector2(558, 743);
    public static Vector2 V2_LEVEL_DETAIL = new Vector2(558, 648);

    public static Vector2 V2_FAST_PURCHASE = new Vector2(598, 321);
    public static Vector2 V2_UPGRADE_ARMOR = new Vector2(598, 391);
    public static Vector2 V2_CHOICE_EXP = new Vector2(598, 401);

    public static Vector2 V2_SKILL_UPGRADE = new Vector2(478, 401);
    public static Vector2 V2_PURCHASE = new Vector2(598, 484);

    public static Vector2 V2_ABOUT = new Vector2(598, 491);
    public static Vector2 V2_TUTORIAL = new Vector2(598, 321);

    #endregion

    #region Button

    /// <summary>
    /// Sprite names applied to the bottom button through SetBottomButtonName.
    /// </summary>
    public const string BUTTON_I_KNOW = "btn_IKnow";
    public const string BUTTON_FIGHT = "btn_Fight_";

    #endregion

    #region Title
    /// <summary>
    /// Sprite names applied to the title through SetTitleName.
    /// </summary>
    public const string TITLE_BBS = "title_Billboard";
    public const string TITLE_LEVEL_DETAIL = "title_LevelDetails";
    public const string TITLE_BOSS_INFO = "title_ChallengeDetails";

    #endregion

    #region Dialog Item Key

    /// <summary>
    /// Prefab names passed to GetItem, which also uses them as ChildDict keys.
    /// </summary>
    public const string PREFAB_DIALOG_ITEM_LEVEL_DETAIL = "KXDialogItemLevelDetail";
    public const string PREFAB_DIALOG_ITEM_BBS = "KXDialogItemBBS";
    public const string PREFAB_DIALOG_ITEM_FAST = "KXDialogItemFast";
    public const string PREFAB_DIALOG_ITEM_UPGRADE_SKILL = "KXDialogItemUpgradeSkill";
    public const string PREFAB_DIALOG_ITEM_CHOICE_EXP = "KXDialogItemExpCardSelect";
    public const string PREFAB_DIALOG_ITEM_PURCHASE = "KXDialogItemPurchase";
    public const string PREFAB_DIALOG_ITEM_BUTTON_TIPS = "KXDialogItemButtonTips";
    public const string PREFAB_DIALOG_ITEM_ABOUT = "KXDialogItemAbout";
    public const string PREFAB_DIALOG_ITEM_BOSS_INFO = "KXDialogItemBossInfo";
    public const string PREFAB_DIALOG_ITEM_UPGRADE_ARMOR = "KXDialogItemBossModeUpgradeArmor";
    public const string PREFAB_DIALOG_ITEM_TUTORIAL_SECOND = "KXDialogItemTutorialSecond";
    public const string PREFAB_DIALOG_ITEM_PAYDIAMOND_CHALLENGE = "KXDialogItemPayDiamondChallengeCount";
    #endregion

    /// <summary>
    /// The caller's data for the current style; handlers read it back, and the boss panel casts it
    /// to BossConfig.
    /// </summary>
    public object Params { get; set; }

    /// <summary>
    /// The child most recently selected by GetItem; REFRESH_UI handlers fetch their item component
    /// from it.
    /// </summary>
    public GameObject CurrentChild { get; set; }

    /// <summary>
    /// Prefab name of the current child; ShowDialog moves only that child on-screen.
    /// </summary>
    private string ShowKey { get; set; }

    protected override void UIStart()
    {
        // Lays out the frame from the inspector values before any style is applied.
        Reset();
    }
    #region logic
    /// <summary>
    /// 是否显示x按钮为关闭按钮 还是返回按钮
    /// </summary>
    /// <param name="b"></param>
    private bool closeMode = true;
    /// <summary>
    /// Lobby BackId saved by PanelShow and restored by PanelHide; it holds BACK_LOCKED until the
    /// first show.
    /// </summary>
    private int cacheId = Lobby.BACK_LOCKED;
    /// <summary>
    /// Only Reset reads this, so a change appears at the next Reset, for example through
    /// ShowDialog.
    /// </summary>
    public void SetCloseMode(bool b) { closeMode = b; }

    /// <summary>
    /// Each case ends by calling GetItem, which raises REFRESH_UI, so KXDialogdelegate and Params
    /// must already be set for handlers to see them. Flag changes reach the screen only at the next
    /// Reset, which ShowDialog performs. PURCHASE_GOODS, and styles with no case such as DIAMOND,
    /// change nothing and leave the previous child current.
    /// </summary>
    public void SetStyle(Style style)
    {
        switch (style)
        {
            case Style.BBS:
                SetWindowsSize(V2_BBS);
                SetBottomButtonName(BUTTON_I_KNOW);
                SetTitleName(TITLE_BBS);
                CloseEnable = false;
                BottomButtonEnable = true;
                TitleEnable = true;
                TitleLineEnable = true;
                GetItem(PREFAB_DIALOG_ITEM_BBS);
                break;
            case Style.MAIN_PURCHASE_COIN:
            case Style.PURCHASE_COIN:
            case Style.MAIN_PURCHASE_STAMINA:
            case Style.PURCHASE_STAMINA:
            case Style.PURCHASE_MATERIAL:
            case Style.UPGRADE_ARMOR_PET:
                SetWindowsSize(V2_FAST_PURCHASE);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                // Several purchase styles share one fast-purchase child, and the child's own
                // SetStyle tells them apart.
                GameObject g = GetItem(PREFAB_DIALOG_ITEM_FAST);
                var fast = g.GetComponent<KXDialogItemFast>();
                if (fast != null)
                {
                    fast.SetStyle(style);
                }
                break;
            case Style.UPGRADE_BOSSMODE_ARMOR:
                SetWindowsSize(V2_UPGRADE_ARMOR);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_UPGRADE_ARMOR);
                break;
            case Style.PURCHASE_GOODS:
                break;
            case Style.UPGRADE_SKILL:
                SetWindowsSize(V2_SKILL_UPGRADE);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_UPGRADE_SKILL);
                break;
            case Style.LEVEL_DETAIL:
                SetWindowsSize(V2_LEVEL_DETAIL);
                SetBottomButtonName(BUTTON_FIGHT);
                SetTitleName(TITLE_LEVEL_DETAIL);
                CloseEnable = true;
                BottomButtonEnable = true;
                TitleEnable = true;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_LEVEL_DETAIL);
                break;
            case Style.CHOICE_EXP:
                SetWindowsSize(V2_CHOICE_EXP);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_CHOICE_EXP);
                break;
            case Style.PURCHASE_EXP:
            case Style.PURCHASE_DIAMOND:
            case Style.EXCHANGE_COIN:
                SetWindowsSize(V2_PURCHASE);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_PURCHASE);
                break;
            case Style.BUTTON_TIPS:
                SetWindowsSize(V2_FAST_PURCHASE);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_BUTTON_TIPS);
                break;
            case Style.ABOUT:
                SetWindowsSize(V2_ABOUT);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_ABOUT);
                break;
            case Style.BOSS_INFO:
                SetWindowsSize(V2_LEVEL_DETAIL);
                SetBottomButtonName(BUTTON_FIGHT);
                SetTitleName(TITLE_BOSS_INFO);
                CloseEnable = true;
                BottomButtonEnable = true;
                TitleEnable = true;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_BOSS_INFO);
                break;
            case Style.Tutorial_Second:
                SetWindowsSize(V2_TUTORIAL);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_TUTORIAL_SECOND);
                break;
            case Style.PAYDIAMOND_CHALLENGE:
                SetWindowsSize(V2_TUTORIAL);
                CloseEnable = true;
                BottomButtonEnable = false;
                TitleEnable = false;
                TitleLineEnable = false;
                GetItem(PREFAB_DIALOG_ITEM_PAYDIAMOND_CHALLENGE);
                break;
        }
    }

    /// <summary>
    /// 重置位置
    /// </summary>
    private void Reset()
    {
        // Positions everything from the frame's center. A 558x648 frame puts the close button at
        // (276, 321), the title at y 320.2 and the bottom button at y -383.5.
        if (DialogBackground != null)
        {
            DialogBackground.width = (int)DialogWidth;
            DialogBackground.height = (int)DialogHeight;
        }

        if (CloseGo != null)
        {
            CloseGo.transform.localPosition = new Vector3(DialogWidth / 2 - CloseOffset, DialogHeight / 2 - CloseOffset, 0);
        }

        if (CloseCloneGo != null)
        {
            CloseCloneGo.transform.localPosition = new Vector3(DialogWidth / 2 - 20, DialogHeight / 2 - 20, 0);
        }

        //显示x按钮为关闭还是返回
        if (CloseEnable)
        {
            // CloseCloneGo shows in close mode and CloseGo otherwise; when CloseEnable is false,
            // both are hidden.
            SetGOActive(CloseCloneGo, closeMode);
            SetGOActive(CloseGo, !closeMode);
        }
        else
        {
            SetGOActive(CloseCloneGo, false);
            SetGOActive(CloseGo, false);
        }

        if (TitleBgGo != null)
        {
            TitleBgGo.SetActive(TitleEnable);
            TitleBgGo.transform.localPosition = new Vector3(0, DialogHeight / 2 - TitleOffsetY, 0);
        }

        if (TitleLineUISprite != null)
        {
            TitleLineUISprite.gameObject.SetActive(TitleLineEnable);
            TitleLineUISprite.width = (int)(DialogWidth - TitleLineOffsetWidth);
            TitleLineUISprite.transform.localPosition = new Vector3(0, DialogHeight / 2 - TitleLineOffsetY, 0);
        }

        if (BottomButtonUISprite != null)
        {
            BottomButtonUISprite.gameObject.SetActive(BottomButtonEnable);
            BottomButtonUISprite.transform.localPosition = new Vector3(0, BottomButtonOffsetY - DialogHeight / 2, 0);
        }
    }

    /// <summary>
    /// 配置对话框的大小
    /// </summary>
    /// <param name="w"></param>
    /// <param name="h"></param>
    public void SetWindowsSize(float w, float h)
    {
        DialogWidth = w;
        DialogHeight = h;
        // Resizes the background's BoxCollider at once, while the sprite takes the new size only
        // at the next Reset.
        DialogBackground.GetComponent<BoxCollider>().size = new Vector3(w, h, 0);
    }

    public void SetWindowsSize(Vector2 v)
    {
        // Works like the float overload, with x as width and y as height.
        DialogWidth = v.x;
        DialogHeight = v.y;
        DialogBackground.GetComponent<BoxCollider>().size = new Vector3(v.x, v.y, 0);
    }

    /// <summary>
    /// 按钮名字
    /// </summary>
    /// <param name="spriteName"></param>
    public void SetBottomButtonName(string spriteName)
    {
        if (BottomButtonUISprite != null)
        {
            BottomButtonUISprite.spriteName = spriteName;
            BottomButtonAnimationSprite.spriteName = spriteName;
            Game.Singleton.SetSpriteName(BottomButtonUISprite, spriteName);
            Game.Singleton.SetSpriteName(BottomButtonAnimationSprite, spriteName);
        }
    }

    /// <summary>
    /// 标题名字
    /// </summary>
    /// <param name="spriteName"></param>
    public void SetTitleName(string spriteName)
    {
        if (TitleUISprite != null)
        {
            Game.Singleton.SetSpriteName(TitleUISprite, spriteName);
        }
    }

    /// <summary>
    /// 根据名字加载item 并全部隐藏
    /// </summary>
    /// <param name="prefabName"></param>
    public GameObject GetItem(string prefabName)
    {
        // Builds the prefab under DialogBackground on the first request and reuses it afterwards;
        // showing BOSS_INFO twice builds KXDialogItemBossInfo once.
        if (!ChildDict.ContainsKey(prefabName))
        {
            //找不到创建
            ChildDict[prefabName] = KXUI.BuildAndAddChild(DialogBackground.gameObject, prefabName);
        }
        ShowKey = prefabName;
        CurrentChild = ChildDict[prefabName];
        // Raises REFRESH_UI whenever a child becomes current, whether it is new or reused.
        if (KXDialogdelegate != null)
        {
            KXDialogdelegate(State.REFRESH_UI, this);
        }
        return CurrentChild;
    }

    public void ShowDialog()
    {
        // Reset comes first so the frame matches the style. Each cached child then gets x =
        // KXUI.ShowV3X if it is ShowKey, or KXUI.HideV3X otherwise, keeping its y; the
        // two-argument Vector3 sets z to 0.
        Reset();
        foreach (var key in ChildDict.Keys)
        {
            if (key.Equals(ShowKey))
            {
                ChildDict[key].transform.localPosition = new Vector3(KXUI.ShowV3X, ChildDict[key].transform.localPosition.y);
            }
            else
            {
                ChildDict[key].transform.localPosition = new Vector3(KXUI.HideV3X, ChildDict[key].transform.localPosition.y);
            }
        }
        Show();
    }

    /// <summary>
    /// 从对话框中 移除一个子视图
    /// </summary>
    /// <param name="prefabName"></param>
    public void RemoveChild(string prefabName)
    {
        // Unknown names are ignored; after a removal, the next GetItem for that name builds a
        // fresh child.
        if (ChildDict.ContainsKey(prefabName))
        {
            Destroy(ChildDict[prefabName]);
            ChildDict.Remove(prefabName);
        }
    }

    public void DismissDialog()
    {
        // Hides without raising CLOSE, unlike Close.
        Hide();
        if (BottomButtonAnimationSprite != null)
        {
            BottomButtonAnimationSprite.gameObject.SetActive(false);
        }
    }

    public void Close()
    {
        if (KXDialogdelegate != null)
        {
            // CLOSE is raised before hiding.
            KXDialogdelegate(State.CLOSE, this);
        }
        Hide();
        if (BottomButtonAnimationSprite != null)
        {
            BottomButtonAnimationSprite.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Mono

    public void ButtonOnClick()
    {
        // Does nothing while the bottom button is disabled. With a delegate it only raises
        // CLICK_BTN and leaves hiding to the handler; without one, it hides itself.
        if (BottomButtonEnable)
        {
            if (KXDialogdelegate != null)
            {
                KXDialogdelegate.Invoke(State.CLICK_BTN, this);
            }
            else
            {
                Hide();
                if (BottomButtonAnimationSprite != null)
                {
                    BottomButtonAnimationSprite.gameObject.SetActive(false);
                }
            }
        }
    }

    protected override void PanelShow()
    {
        // Saves BackId only when it is not already BACK_DIALOG, so showing while a dialog is up
        // keeps the earlier saved value instead of saving BACK_DIALOG.
        if (mLobby.BackId != Lobby.BACK_DIALOG)
        {
            cacheId = mLobby.BackId;
            mLobby.BackId = Lobby.BACK_DIALOG;
        }
    }

    protected override void PanelHide()
    {
        if (KXUIdelegate != null)
        {
            // Notifies KXUIdelegate with null before the saved BackId is restored.
            KXUIdelegate(null);
        }
        if (BottomButtonAnimationSprite != null)
        {
            BottomButtonAnimationSprite.gameObject.SetActive(false);
        }
        // Restores the BackId that PanelShow saved; before the first show, that value is
        // BACK_LOCKED.
        mLobby.BackId = cacheId;
    }

    public void PlayButtonAnimation()
    {
        // DismissDialog, Close and PanelHide turn this off again.
        if (BottomButtonAnimationSprite != null)
        {
            BottomButtonAnimationSprite.gameObject.SetActive(true);
        }
    }
    #endregion
}
