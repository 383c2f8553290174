/*
 * Shows a timed popup for one of two skills: SetAndShowSkillUi resets the countdown, fills in the
 * text, count and icon, records the skill in state and activates the panel. Update ticks the
 * seconds label down and drains the front fill, then hides the panel and raises that skill's exit
 * event. SkillUseClick raises its click event instead.
 */
using UnityEngine;


public class SkillUseUi : MonoBehaviour {

    public delegate void OnClickDelegate();
    public event OnClickDelegate OnClickRelay;//点击战机接力
    public event OnClickDelegate OnExitRelay;//战机接力退出
    public event OnClickDelegate OnClickSprint;//点击开场冲锋
    public event OnClickDelegate OnExitSprint;//开场冲锋退出
    public GameObject SkillUseUI;
    public UILabel TimeLimit;//倒计时3秒
    public UISprite front;//倒计时图片
    public float countTime=3;
    public UILabel content;//使用提示
    public UISprite icon;
    public UILabel num;

    private float mCurrentTime;

    /// <summary>
    /// 0 selects the opening-sprint events and 1 the relay events; it starts at 0 and keeps its old
    /// value if SetAndShowSkillUi gets any other name.
    /// </summary>
    private float state;

	// Use this for initialization
	void Start () {
        mCurrentTime = GameScene.Singleton.Elapsed;
        TimeLimit.text = countTime.ToString();
	}
	
	// Update is called once per frame
	void Update () {
        // Once at least one second of game time has passed, the label's own text is parsed and
        // decremented, so 3 shows 2, then 1.
        if (GameScene.Singleton.Elapsed - mCurrentTime >= 1.0f)
        {
            mCurrentTime = GameScene.Singleton.Elapsed;
            float secondsLeft=float.Parse(TimeLimit.text);
            TimeLimit.text = (secondsLeft-1).ToString();
        }
        float frontAmount = front.fillAmount;
        if (frontAmount > 0) {
            // Subtracting TimeDelta/countTime each frame empties the fill in countTime seconds:
            // with 3 and 0.02 s frames, that is 150 frames.
            front.fillAmount = frontAmount - (GameScene.Singleton.TimeDelta / countTime);
        } else {
            TimeLimit.text = "0";
            SkillUseUI.SetActive(false);
            // Raises only the exit event of the skill last shown.
            if (state == 0)
            {
                OnExitSprint();
            }
            else if (state == 1)
            {
                OnExitRelay();
            }
        }
	}
    /// <summary>
    /// 设置并显示技能按键的ui
    /// </summary>
    /// <param name="SkillName"></param>
    public void SetAndShowSkillUi(string SkillName) {
        InitializeUi();
        if (SkillName == "开场冲锋")
        {
            content.text = "点击使用[ffff00]开场冲锋";
            num.text = GameData.Singleton.EiContainer.GameStartSprint.Num.ToString();
            Game.Singleton.SetSpriteName(icon, "Item_Icon_20002"); 
            state = 0;
        }
        else if (SkillName == "战机接力")
        {
            content.text = "点击使用[ffff00]战机接力";
            num.text = GameData.Singleton.EiContainer.AircraftRelay.Num.ToString();
            Game.Singleton.SetSpriteName(icon, "Item_Icon_20004"); 
            state = 1;
        }
        SkillUseUI.SetActive(true);
    }
    /// <summary>
    /// 将其初始化
    /// </summary>
    private void InitializeUi() {
        mCurrentTime = GameScene.Singleton.Elapsed;
        countTime = 3;
        TimeLimit.text = countTime.ToString();
        front.fillAmount = 1;
    }

    /// <summary>
    /// 使用按下事件
    /// </summary>
    public void SkillUseClick(){
        if (state == 0)
        {
            if(OnClickSprint!=null)
                OnClickSprint();
        }
        else if (state == 1)
        {
            if (OnClickRelay != null) 
                OnClickRelay();
        }        
    }
}
