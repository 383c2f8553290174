/*
 * Runs the treasure draw screen, where a single or ten-item draw is paid for, rolled, recorded and
 * revealed slot by slot. OneStep2/TenStep2 and OneMore/TenMore first pass LuckDrawPurchase, then
 * set mCurrentAction, which Step3 reads to pick the One or Ten slot group. Play fills those slots
 * with rolled rewards, records them and starts PlayAnim, whose end brings back the result buttons.
 * Separately, a free-single-draw cooldown counts down once a second from the last free draw time
 * kept in PlayerPrefs. While the single draw is not free, UIUpdate copies the formatted clock into
 * both labels.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 游戏抽奖界面脚本.
/// 2016年5月3日 09:29:29
/// </summary>
public class KXLuckyDrawPanel : KXPanel
{
    public GameObject mScrollArrow;
    private Transform mTop;
    private Transform mBottom;
    private Vector2 mTopStartPosition;
    private Vector2 mBottomStartPosition;
    public float mScrollSpeed = 0.2f;

    public float boundary = 656;
    /// <summary>
    /// Serve both as the action codes stored in mCurrentAction and as the draw sizes that choose
    /// the slot group, the reported price and the event counter step.
    /// </summary>
    private int ONE = 1;
    private int TEN = 10;


    public GameObject mStep1;
    public GameObject mStep2;
    public GameObject mStep3;

    private SkeletonAnimation mTreasureBoxSpine;
    private GameObject mStep3Btns;
    private GameObject mStep3One;
    private GameObject mStep3Ten;

    private int mCurrentAction;

	
    public UILabel mFreeTime;
	public UILabel mFreeTime2;
	
	/// <summary>
	/// Seconds left in the free-draw cooldown, lowered by one on each LuckyDrawTimeRepeating tick
	/// until UIUpdate cancels that invoke.
	/// </summary>
	private int mNeddTime;
	/// <summary>
	/// Cooldown of the free single draw in hours; times 3600 it gives 21600 seconds for a full
	/// cooldown.
	/// </summary>
	private int Luck_Draw_One_NeddTime = 6;
	private string mTimeClock = String.Empty;
	public const string getServerTimeUrl = "http://timeserver.example/HappyRunCoolServer/plane.do?action=A21019";
	
    public UISprite mBtnOne;
    public UISprite mBtnOne2;
    public UILabel mHintText;
    public UILabel mHintText2;
	
    /// <summary>
    /// Step3 moves the shared button row to one of these, so it sits below the single reward or
    /// below the ten-slot grid.
    /// </summary>
    private Vector3 OneBtnPosition = new Vector3(0, -212, 0);
    private Vector3 TenBtnPosition = new Vector3(0, -387, 0);
    private Vector3 OneItemPosition = new Vector3(0, 67);
    /// <summary>
    /// Local positions of the ten reward slots in rows of four, four and two; entry i places the
    /// i-th slot built by the loop in Step3.
    /// </summary>
    private Vector3[] TenitemPositions = new Vector3[] 
    {
        new Vector3(-225, 194), new Vector3(-75, 194), 
        new Vector3(75, 194), new Vector3(225, 194),        
        new Vector3(-225, -15), new Vector3(-75, -15), 
        new Vector3(75, -15), new Vector3(225, -15),
        new Vector3(-75, -223), new Vector3(75, -223)
    };

    /// <summary>
    /// Cleared when a purchase is attempted and set again when it fails, on Reset, and in ShowClose
    /// once the reveal ends.
    /// </summary>
    private bool isCanHander = true;

    /// <summary>
    /// Slot objects of the group being revealed, refilled by ResetAnimation and walked in order by
    /// PlayAnim.
    /// </summary>
    List<GameObject> GoList = new List<GameObject>();

    protected override void UIStart()
    {
        if (mScrollArrow != null)
        {
            Transform tf = mScrollArrow.transform;
            mTop = tf.FindChild("Top");
            mBottom = tf.FindChild("Bottom");
            mTopStartPosition = mTop.localPosition;
            mBottomStartPosition = mBottom.localPosition;
        }
		UpdateEnable = false;
		
		// Online, the cooldown is rebuilt from server time; offline, the single draw is flagged
		// and the stored last-free-draw time is overwritten with the current STime value, so a
		// later online start measures from that moment.
		if (GameData.Singleton.IsNetWork) 
		{
			StartCoroutine(GetServerTimeForSign(getServerTimeUrl));
		}
		else 
		{
            PlayerPrefs.SetInt("lucky_draw_one", 1);			
            PlayerPrefs.SetString("lucky_draw_one_freetime", GameData.Singleton.STime.time.ToString());
		}
    }

    protected override void PanelShow()
    {
        mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel, 0, 0);
        mLobby.BackId = Lobby.MAIN;
        ShowUI(Lobby.PLAYER_PROPERTY);
        HideUI(Lobby.MAIN_MENU);
        ShowUI(Lobby.TITLE, new Title(true, Title.LUCKY_DRAW));

        UpdateEnable = true;

        Reset();
    }

    IEnumerator GetServerTimeForSign(String url)
    {
        // The stored time is read before the request; when it is empty, no countdown starts and
        // only a log line is written.
        string lucky_draw_one_freetime = PlayerPrefs.GetString("lucky_draw_one_freetime");
        WWW www = new WWW(url);
        yield return www;
        if (StringUtil.IsNull(www.error) && www.isDone)
        {
            JsonData timeData = JsonMapper.ToObject(www.text);
            if ((int)timeData["iRet"] == 0)
            {
                JsonData timeList = timeData["list"];
                if (timeList.IsArray && timeList.Count > 0)
                {
                    // Server time replaces GameData's STime before the elapsed time is measured,
                    // so both "now" and later free-draw stamps come from the server clock.
                    GameData.Singleton.STime = new ServerTime((long)timeList[0]["serverTime"]);
					if(!StringUtil.IsNull(lucky_draw_one_freetime))
					{
						DateTime lastFreeDraw = DateUtil.GetTime(lucky_draw_one_freetime.Trim());
						DateTime now = GameData.Singleton.STime.DateTime;
						int hourDiff = DateUtil.DateDiffOfHour(now, lastFreeDraw);
					    mNeddTime = DateUtil.DateDiffOfSecond(now, lastFreeDraw);
						//转化为秒
						mNeddTime = Luck_Draw_One_NeddTime * 3600 - mNeddTime;
						InvokeRepeating("LuckyDrawTimeRepeating", 0, 1.0f);
					}
					else 
					{
						KXDebug.Log("第一次登陆");
					}
                }
            }
        }
    }
	
	private void LuckyDrawTimeRepeating()
	{
		StopCoroutine(GetServerTimeForSign(getServerTimeUrl));
		// Decrements before formatting, so the first tick, run with no delay, already shows one
		// second less than the computed value, e.g. 14399 from 14400.
		mNeddTime = mNeddTime -1 ;
		mTimeClock = DateUtil.TransTimeSecondIntToString(mNeddTime);
		// Mirrors the countdown into the lucky_draw_one preference: 0 once it has run out, 1 while
		// it is still running.
		if(mNeddTime <= 0)
		{
		     PlayerPrefs.SetInt("lucky_draw_one", 0);
		}
		else
		{
			PlayerPrefs.SetInt("lucky_draw_one", 1);
		}
	}
	
	
    protected override void PanelHide()
    {
        UpdateEnable = true;
    }

    /// <summary>
    /// Returns the screen to the choice step and re-enables input; the result groups and buttons
    /// stay hidden until Step3 and ShowClose show them again.
    /// </summary>
    private void Reset()
    {
        isCanHander = true;
        SetGOActive(mStep1, true);
        SetGOActive(mStep2, false);
        SetGOActive(mStep3, false);

        SetGOActive(mStep3One, false);
        SetGOActive(mStep3Ten, false);
        SetGOActive(mStep3Btns, false);
    }


    protected override void UIUpdate()
    {
        // A single-draw price of 0 means the draw is free right now, so the free sprite shows and
        // the countdown stops; any other price shows the paid sprite and the remaining-time clock.
        if (KXPrice.LUCKY_DRAW_ONE == 0)
        {
            Game.Singleton.SetSpriteName(mBtnOne, "btn_DT1_free");
            Game.Singleton.SetSpriteName(mBtnOne2, "btn_DT1_free");
            mHintText.gameObject.SetActive(false);
            mHintText2.gameObject.SetActive(false);
			CancelInvoke("LuckyDrawTimeRepeating");
        }
        else
        {
            Game.Singleton.SetSpriteName(mBtnOne, "btn_DT1more_normal");
            Game.Singleton.SetSpriteName(mBtnOne2, "btn_DT1more_normal");
            mHintText.gameObject.SetActive(true);
            mHintText2.gameObject.SetActive(true);
			
			mFreeTime.text = mTimeClock;
			mFreeTime2.text = mTimeClock;
        }
    }

    public void OneStep2()
    {
        if (LuckDrawPurchase(ONE))
        {
            mCurrentAction = ONE;
            Step2();
        }
    }

    public void TenStep2()
    {
        if (LuckDrawPurchase(TEN))
        {
            mCurrentAction = TEN;
            Step2();
        }
    }

    private void Step2()
    {
        mLobby.BackId = Lobby.BACK_LOCKED;//禁止返回
        HideUI(Lobby.TITLE);

        SetGOActive(mStep1, false);
        Step3();
    }
    ///LuckDraw
    private void Step3()
    {
        mLobby.BackId = Lobby.MAIN;
        if (mStep3 != null)
        {
            mStep3.SetActive(true);
            Transform tf = mStep3.transform;
            // Result objects are looked up, and their reward slots built, only on the first draw
            // of each size; later draws reuse them and only refill them in Play.
            if (mStep3Btns == null)
            {
                mStep3Btns = tf.Find("Btns").gameObject;
            }
            if (mCurrentAction == ONE)
            {
                if (mStep3One == null)
                {
                    mStep3One = tf.Find("One").gameObject;
                    GameObject item = KXUI.BuildAndAddChild(mStep3One, KXItemUIStruct.PREFAB_UI_ITEM_REWARD);
                    item.transform.localPosition = OneItemPosition;
                }
                //播放动画
                Play(mStep3One.transform);
                mStep3Btns.transform.localPosition = OneBtnPosition;
            }
            else if (mCurrentAction == TEN)
            {
                if (mStep3Ten == null)
                {
                    mStep3Ten = tf.Find("Ten").gameObject;

                    // Ten slots are built, one for each entry of TenitemPositions.
                    for (int i = 0; i < 10; i++)
                    {
                        GameObject item = KXUI.BuildAndAddChild(mStep3Ten, KXItemUIStruct.PREFAB_UI_ITEM_REWARD);
                        item.transform.localPosition = TenitemPositions[i];
                    }
                }
                Play(mStep3Ten.transform);
                mStep3Btns.transform.localPosition = TenBtnPosition;
            }

        }
        // Refreshes the shown player resources after the purchase made before this step.
        mLobby.RefreshPlayerProperty();
    }

    /// <summary>
    /// Hides the loading overlay shown by ResetStep3, then replays each slot's alpha and scale
    /// tweens 0.2 seconds apart, so ten slots take about two seconds before ShowClose runs.
    /// </summary>
    IEnumerator PlayAnim()
    {
    	mLobby.HideLoading();
        int count = GoList.Count;

        for (int i = 0; i < count; i++)
        {
            yield return new WaitForSeconds(0.2f);
            GameObject go = GoList[i];
            TweenAlpha ta = go.GetComponent<TweenAlpha>();
            TweenScale ts = go.GetComponent<TweenScale>();
            ResetTweenAnimAndPlay(ta);
            ResetTweenAnimAndPlay(ts);
        }
        ShowClose();
    }

    /// <summary>
    /// 保存抽奖结果
    /// </summary>
    /// <param name="list"></param>
    private void SaveLuckDrawResult(ArrayList list)
    {
        // Each reward other than the gold and diamond currencies is reported through DCItem.buy
        // with the draw's price, the current single price or 98 for ten; every reward, currencies
        // included, goes to MaterialPackage.CheckGoods.
        foreach(RewardModel model in list )
        {
            if (mCurrentAction == ONE)
            {
                if(model.Name != "金币" && model.Name != "钻石"){
                	DCItem.buy(model.Name,"道具",model.Qty,KXPrice.LUCKY_DRAW_ONE,"钻石","寻宝一次");
                }
                
            }
            else if (mCurrentAction == TEN)
            {
                if(model.Name != "金币" && model.Name != "钻石"){
                    DCItem.buy(model.Name, "道具", model.Qty, 98, "钻石", "寻宝十次");
                }
            }
            GameData.Singleton.MaterialPackage.CheckGoods(model, null);
        }
        // The event draw counter grows by the number of draws, 1 or 10, and only while
        // Total_EventTime_JudgeIsAdd returns true.
        if(PlayerInfo.Singleton.Total_EventTime_JudgeIsAdd())
        {
            if (mCurrentAction == ONE)
            {
                PlayerInfo.Singleton.TotalLuckyDrawCountEventTime++;
            }
            if (mCurrentAction == TEN)
            {
                PlayerInfo.Singleton.TotalLuckyDrawCountEventTime += 10;
            }
        }
    }

    private void Play(Transform tf)
    {
        // Rewards are rolled and written into the slots before the group is shown, then recorded,
        // then revealed.
        ArrayList list = ResetAnimation(tf);
        tf.gameObject.SetActive(true);
        
        SaveLuckDrawResult(list);
        StartCoroutine(PlayAnim());
    }

    /// <summary>
    /// 获取抽奖结果并设置奖品显示
    /// </summary>
    /// <param name="tf"></param>
    /// <returns></returns>
    private ArrayList ResetAnimation(Transform tf)
    {
        GoList.Clear();
        int count = tf.childCount;
        // One reward is rolled per child, and list[i] is paired with child i; a child without a
        // KXRewardItem skips its entry but still joins GoList and is animated.
        ArrayList list = GameData.Singleton.LuckDraw.LuckDraw(count);
        for (int i = 0; i < count; i++)
        {
            Transform child = tf.GetChild(i);	
            KXRewardItem rewardItem = child.GetComponent<KXRewardItem>();
            if (rewardItem != null)
            {
                rewardItem.ResetAlpha();
                RewardModel rm = (RewardModel)list[i];
                rewardItem.SetReward(rm);
            }
            GoList.Add(child.gameObject);
        }

        return list;
    }


    /// <summary>
    /// Runs at the end of PlayAnim: shows the result title and the draw-again buttons and allows
    /// input again.
    /// </summary>
    public void ShowClose()
    {
        ShowUI(Lobby.TITLE, new Title(false, Title.LUCKY_DRAW_RESULT, true));
        SetGOActive(mStep3Btns, true);
        isCanHander = true;

    }

    public void Close()
    {
        gameObject.SetActive(false);
        Reset();
    }

    /// <summary>
    /// Hides the previous result using the old mCurrentAction, which is why OneMore and TenMore
    /// change it only after this call; the loading overlay shown here stays up until PlayAnim
    /// starts.
    /// </summary>
    private void ResetStep3()
    {
    	mLobby.ShowLoading();
        HideUI(Lobby.TITLE);
        if (mCurrentAction == ONE)
        {
            SetGOActive(mStep3One, false);
        }
        else if (mCurrentAction == TEN)
        {
            SetGOActive(mStep3Ten, false);
        }
        SetGOActive(mStep3Btns, false);
    }

    public void OneMore()
    {

        if (LuckDrawPurchase(ONE))
        {
            ResetStep3();
            mCurrentAction = ONE;
            // Step3 runs 0.3 seconds later, while the loading overlay from ResetStep3 is on
            // screen.
            Invoke("Step3", 0.3f);
        }
    }

    public void TenMore()
    {
        if (LuckDrawPurchase(TEN))
        {
            ResetStep3();
            mCurrentAction = TEN;
            Invoke("Step3", 0.3f);
        }
    }

    /// <summary>
    /// Returns true only when the action is ONE or TEN and mLobby.Purchase succeeds with its price,
    /// the current single price or 98 for ten; any other action logs an error and is refused.
    /// </summary>
    private bool LuckDrawPurchase(int action)
    {
        isCanHander = false;

        bool isPurchase = false;

        int price = 0;
        if (action == ONE)
        {
            price = KXPrice.LUCKY_DRAW_ONE;
            isPurchase = true;
        }
        else if (action == TEN)
        {
            price = 98;
            isPurchase = true;
        }
        else
        {
            isPurchase = false;
            Game.Singleton.LogError("只有抽一次和抽十次",null);
        }
        if (isPurchase)
        {
            isPurchase = mLobby.Purchase((int)BankReason.LuckyDraw, price, "寻宝");
            // A successful single draw sets the flag; if it was free (price 0), the current server
            // time becomes the last free draw and a full 21600-second countdown starts.
            if (isPurchase && action ==ONE )
            {
                PlayerPrefs.SetInt("lucky_draw_one", 1);
				if(price == 0)
				{
					PlayerPrefs.SetString("lucky_draw_one_freetime", GameData.Singleton.STime.time.ToString());
					mNeddTime = Luck_Draw_One_NeddTime * 3600;
					InvokeRepeating("LuckyDrawTimeRepeating", 0, 1.0f);
				}
            }
        }
        else
        {
            isCanHander = true;
        }

        return isPurchase;

    }
    public override string GetBackgroundSpriteName()
    {
        return "BG_LevelScreen";
    }
}
