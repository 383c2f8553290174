/*
 * Draws one stage button on a stage map. SetStageInfo stores the stage, builds its padded id and
 * labels, and decides whether it is open and how many stars it earned. It then passes that to
 * setStage, which caches the tween components and draws the status sprite and the stars. Clicks
 * reach the registered callback only while the stage is open.
 */
using UnityEngine;
using System;

public class KXStageItem : KXUI
{
    public UISprite mStageStatus;
    public GameObject mStarGroup;
	public UISprite mStar1;
	public UISprite mStar2;
	public UISprite mStar3;
    public UILabel mNum;
    public GameObject mAnimationGo;
    public GameObject mBossEffect;

    public KXButton kxButton;

    private UISprite mAnimationSprite;
    private TweenScale mAnimationTs;
    private TweenAlpha mAnimationTa;

    /// <summary>
    /// Zero-padded stage id built by setStageId.
    /// </summary>
    [HideInInspector]
    public string stageString = string.Empty;

    private bool mStatus = false;
    /// <summary>
    /// Set by setOnClickListener; OnClickListener passes this item to it.
    /// </summary>
    private Action<KXStageItem> mClickCallback;
    private StageInfo stageInfo;
    public StageInfo StageInfo
    {
        get
        {
            return stageInfo;
        }
    }

    public void SetStageInfo(StageInfo si,int maxStage)
    {
        stageInfo = si;
        setStageId(si.StageID);
        if (mNum != null)
        {
            mNum.text = si.ChapterID + "-" + si.MinSID;
        }
        kxButton.buttonName = "关卡" + stageInfo.ChapterID + "-" + stageInfo.MinSID;

        bool status = false;
        int star = 0;
        // Stages beyond maxStage + 1 stay locked with zero stars whatever their availability. With
        // maxStage 5, stage 6 can open but stage 7 cannot.
        if (stageInfo.StageID <= maxStage + 1)
        {
            // A saved result supplies the best star count; availability alone still decides
            // whether the stage is open.
            if (si.Result != null)
            {
                status = true;
                status = stageInfo.IsAvailable;
                star = si.Result.StageBestStars;
            }
            else
            {
                status = stageInfo.IsAvailable;
            }
        }
        
        setStage(star, status, stageInfo.SDifficulty);
    }
    
    /// <summary>
    /// Left-pads the id with zeros to three digits, e.g. 7 becomes "007" and 42 becomes "042". Ids
    /// with three or more digits are kept as they are, e.g. 120 gives "120".
    /// </summary>
    private void setStageId(int stage)
    {
        int stagelength = stage.ToString().Length;
        // Starts over on each call, so an item given a second stage holds only that stage's id.
        stageString = string.Empty;
        if (stagelength < 3)
        {
            for (int i = 0; i < 3-stagelength; i++)
            {
                stageString += "0";
            }
        }
        stageString += stage;
    }

    private void setStage(int star, bool status,StageDifficulty difficulty)
    {
        this.mStatus = status;
        // Each tween and sprite is fetched from mAnimationGo once, on the first call, and reused
        // on later calls.
        if (mAnimationTs == null)
        {
            this.mAnimationTs = this.mAnimationGo.GetComponent<TweenScale>();
        }
        if (mAnimationTa == null)
        {
            this.mAnimationTa = this.mAnimationGo.GetComponent<TweenAlpha>();
        }
        if (mAnimationSprite == null)
        {
            this.mAnimationSprite = this.mAnimationGo.GetComponent<UISprite>();
        }
        setStageStatus(status,difficulty);
        setStar(star, status);
    }

    public void setOnClickListener(Action<KXStageItem> callback)
    {
        this.mClickCallback = callback;
    }

    private void setStar(int star, bool status)
    {
        if (mStarGroup != null)
        {
            mStarGroup.SetActive(status);
            if (status)
            {
                // Star counts outside 0 to 3 are treated as 0.
                if (star < 0 || star > 3)
                {
                    star = 0;
                }
                // An open stage with no stars plays the scale and alpha tweens and hides the star
                // group that was just shown above.
                if (star == 0)
                {
                    this.mAnimationGo.SetActive(true);
                    ResetTweenAnimAndPlay(mAnimationTs);
                    ResetTweenAnimAndPlay(mAnimationTa);
                    mStarGroup.SetActive(false);
                }
                else
                {
                    this.mAnimationGo.SetActive(false);
                    // Filled stars come first: 2 stars gives two filled sprites and one empty
                    // sprite.
                    if (star == 1)
                    {
                        Game.Singleton.SetSpriteName(mStar1, "result_star_");
                        Game.Singleton.SetSpriteName(mStar2, "result_star_empty");
                        Game.Singleton.SetSpriteName(mStar3, "result_star_empty");
                    }
                    else if (star == 2)
                    {
                        Game.Singleton.SetSpriteName(mStar1, "result_star_");
                        Game.Singleton.SetSpriteName(mStar2, "result_star_");
                        Game.Singleton.SetSpriteName(mStar3, "result_star_empty");
                    }
                    else if (star == 3)
                    {
                        Game.Singleton.SetSpriteName(mStar1, "result_star_");
                        Game.Singleton.SetSpriteName(mStar2, "result_star_");
                        Game.Singleton.SetSpriteName(mStar3, "result_star_");
                    }
                }
            }
            else
            {
                this.mAnimationGo.SetActive(false);
            }


        }
    }


    private void setStageStatus(bool status,StageDifficulty difficulty)
    {
        if (mStageStatus != null)
        {
            if (status)
            {
                mNum.gameObject.SetActive(true);
                // A PortraitID above 0 marks the stage with the boss sprites and turns on the boss
                // effect.
                if (stageInfo.PortraitID > 0)
                {
                    Game.Singleton.SetSpriteName(mStageStatus, "LevelMark_BOSS_active");
                    Game.Singleton.SetSpriteName(mAnimationSprite, "LevelMark_BOSS_active");
                    this.SetGOActive(this.mBossEffect, true);
                }
                else
                {
                    SetGOActive(this.mBossEffect, false);
                    // The difficulty chooses the active sprite; any other value leaves both
                    // sprites unchanged.
                    if (difficulty == StageDifficulty.EASY)
                    {
                        Game.Singleton.SetSpriteName(mStageStatus, "LevelMark_Normal_active");
                        Game.Singleton.SetSpriteName(mAnimationSprite, "LevelMark_Normal_active");
                    }
                    else if (difficulty == StageDifficulty.NORMAL)
                    {
                        Game.Singleton.SetSpriteName(mStageStatus, "LevelMark_Elite_active");
                        Game.Singleton.SetSpriteName(mAnimationSprite, "LevelMark_Elite_active");
                    }
                    else if (difficulty == StageDifficulty.HARD)
                    {
                        Game.Singleton.SetSpriteName(mStageStatus, "LevelMark_Master_active");
                        Game.Singleton.SetSpriteName(mAnimationSprite, "LevelMark_Master_active");
                    }
                }
            }
            else
            {
                this.SetGOActive(this.mBossEffect, false);
                // Locked stages hide the number label and the boss effect.
                mNum.gameObject.SetActive(false);
                if (stageInfo.PortraitID > 0)
                {
                    Game.Singleton.SetSpriteName(mStageStatus, "BOSSLevelMark_locked");
                }
                else
                {
                    Game.Singleton.SetSpriteName(mStageStatus, "LevelMark_locked");
                }
            }
        }
    }


    public void OnClickListener()
    {
        // Locked stages, and items with no callback registered, ignore clicks.
        if (this.mStatus && this.mClickCallback != null)
        {
            this.mClickCallback(this);
            return;
        }
    }
}
