/*
 * Shows the end-of-battle result screen and applies its rewards. PanelShow reads the shared
 * BattleResultModel and the game mode, then fills one of three result groups: a story win, a boss
 * win, or an Endless result (shown on Fail status). Failed story and boss battles go to an upgrade
 * dialog instead. Each mode hides its widgets, queues them in GoList through GroupReset, and has
 * PlayAnim fade them in one by one. Boss and Endless rewards are granted as soon as the panel
 * shows, and VIP players get them doubled. Story rewards are saved only when the player leaves
 * through BackHome or ContinueLevel.
 */
using UnityEngine;
using System;
using CsvHelper;
using System.Collections;
using System.Collections.Generic;
using LitJson;

/// <summary>
/// 战斗结算
/// </summary>
public class KXBattleResultPanel : KXPanel
{
    /// <summary>
    /// Root of the story-win layout. PanelShow activates at most one of the three result roots at a
    /// time, and FailClose hides all of them.
    /// </summary>
    public GameObject mStoryWinCount;
    public GameObject mBossWinCount;
    public GameObject mEndlessWinCount;

    /// <summary>
    /// Every path in the shown code sets this object inactive.
    /// </summary>
    public GameObject mFail;

    /// <summary>
    /// Queue of widgets that PlayAnim reveals in list order. Each result method clears it and then
    /// fills it group by group, so the order of the GroupReset calls is the order on screen.
    /// </summary>
    private List<GameObject> GoList = new List<GameObject>();
    /// <summary>
    /// Set in PanelShow before any mode method runs. The result and save methods all read from it.
    /// </summary>
    BattleResultModel currentBattleResult;

    /// <summary>
    /// Rows of the armor-upgrade table, where the row at index N gives the exp needed to leave
    /// level N. Only StoryModeWin and EndlessResult load it, and CountExp depends on it being
    /// loaded.
    /// </summary>
    ArrayList ExpRequirementList;

    /// <summary>
    /// Stars earned this round, set by CountAndSaveResult. PlayAnim treats the first Star queued
    /// items as star slots.
    /// </summary>
    int Star;

    /// <summary>
    /// Starts true. CountAndSaveResult clears it when the stored best score beats this round's
    /// score, and BossModeWin sets it back to true on a new record. When it is false, only the
    /// first child of the Score group is queued and the rest stay invisible.
    /// </summary>
    bool isBestScore = true;

    /// <summary>
    /// Target UI for SaveData and HideLoading. BackHome and ContinueLevel set it before switching.
    /// </summary>
    private int switchID = 0; //0 初始值

    private float animiationDelay = 0.5f;

    //除去自定义组之后的GameObject的重置，除去的是星星
    private void GroupReset(Transform Group, int Condition = -1)
    {
        // The default of -1 means every child gets queued. For example, with a Star group of 5
        // children and Condition 2, all 5 are set to alpha 0 but only the first 2 join GoList, so
        // the other 3 are never shown.
        if (Condition == -1)
        {
            Condition = Group.childCount;
        }

        for (int i = 0; i < Group.childCount; i++)
        {
            GameObject GO = Group.GetChild(i).gameObject;
            UIWidget Widget = GO.GetComponent<UIWidget>();
            if (Widget != null)
            {
                // Every child with a widget is hidden, including children that will not be queued.
                // That is how the unqueued children stay invisible.
                Widget.alpha = 0.0f;
            }
            if (i <= Condition - 1)
            {
                GoList.Add(GO);
            }
        }
    }
    IEnumerator PlayAnim(bool s = true)
    {
        // The count is taken once, because the list is not changed while the coroutine runs.
        int count = GoList.Count;
        int times = 0;
        while (times < count)
        {
            GameObject go = GoList[times];
            // Inactive objects are skipped with no wait, so they add nothing to the total
            // animation time.
            if (go.activeSelf)
            {
                TweenAlpha ta = go.GetComponent<TweenAlpha>();
                TweenScale ts = go.GetComponent<TweenScale>();
                // With s false, each tween keeps its own configured duration.
                if (s)
                {
                    float duration = 0.1f;
                    // Star slots get a slower 0.3 s tween, and everything else gets 0.1 s. This
                    // relies on the star group being queued first.
                    if (times < Star)
                    {
                        duration = 0.3f;
                    }
                    if (ta != null)
                    {
                        ta.duration = duration;
                    }
                    if (ts != null)
                    {
                        ts.duration = duration;
                    }
                }
                ResetTweenAnimAndPlay(ta);
                ResetTweenAnimAndPlay(ts);
                // For a star slot, the coroutine waits 0.2 s after the slot's tween starts before
                // turning on its "star" child, which gives the stars their staggered pop.
                if (s && times < Star)
                {
                    GameObject starGo = go.transform.FindChild("star").gameObject;
                    if (starGo != null)
                    {
                        yield return new WaitForSeconds(0.2f);
                        starGo.SetActive(true);
                    }
                }
                // A short pause between visible items so each tween starts on a separate frame.
                yield return new WaitForSeconds(0.01f);
            }
            times++;
        }
    }
    /// <summary>
    /// Star timing only where s is true (the story win); Boss and Endless pass false.
    /// </summary>
    void Play(bool s = true)
    {
        StartCoroutine(PlayAnim(s));
    }

    public void SkipAnimation()
    {

    }
    public override string GetBackgroundSpriteName()
    {
        return "Background2";
    }

    private void StoryModeWin()
    {
        // The table is loaded here so that CountExp, called later from SaveBattleResult, can index
        // it.
        ExpRequirementList = CsvMgr.GetInstance().CsvParserCollection["Base-ArmorUp.csv"] as ArrayList;
        // This must run before the GroupReset of the Star group, because it sets the Star field
        // that decides how many star slots are queued.
        CountAndSaveResult();
        Transform StoryWin = mStoryWinCount.transform;//StoryWin
        GameObject Star = StoryWin.FindChild("Star").gameObject;

        GameObject Result = StoryWin.FindChild("Result").gameObject;

        GameObject Score = StoryWin.FindChild("Score").gameObject;
        GameObject Coin = StoryWin.FindChild("Coin").gameObject;
        GameObject Exp = StoryWin.FindChild("Exp").gameObject;

        GameObject Buttons = StoryWin.FindChild("Buttons").gameObject;
        // The queue order is stars, result rows, score, coin, exp, then buttons. PlayAnim's star
        // handling depends on the stars coming first.
        GoList.Clear();
        GroupReset(Star.transform, this.Star);
        GroupReset(Result.transform, -1);
        if (!isBestScore)
        {
            GroupReset(Score.transform, 1);
        }
        else
        {
            GroupReset(Score.transform, -1);
        }

        GroupReset(Coin.transform, -1);
        GroupReset(Exp.transform, -1);
        GroupReset(Buttons.transform, -1);

        if (Score != null)
        {
            UILabel ScoreText = Score.transform.FindChild("Group/ScoreText").GetComponent<UILabel>();
            if (currentBattleResult != null)
            {
                ScoreText.text = "" + currentBattleResult.RoundTotalScore;
            }
        }

        if (Result != null)
        {
            Transform ResultTT = Result.transform;
            UILabel TimeText = ResultTT.Find("CompleteTime/TimeText").GetComponent<UILabel>();
            UILabel KillText = ResultTT.Find("KillEnemy/KillText").GetComponent<UILabel>();
            UILabel ScoreNum = ResultTT.Find("ScoreAddition/Num").GetComponent<UILabel>();
            UILabel CoinNum = ResultTT.Find("CoinAddition/Num").GetComponent<UILabel>();
            UILabel ExpNum = ResultTT.Find("ExpAddition/Num").GetComponent<UILabel>();

            UILabel CoinText = Coin.transform.Find("Group/Text").GetComponent<UILabel>();
            UILabel ExpText = Exp.transform.Find("Group/Text").GetComponent<UILabel>();

            if (currentBattleResult != null)
            {

                // Round time is rounded up to whole seconds before formatting, so 61.2 s is shown
                // as 62 s.
                TimeText.text = (DateUtil.SecondConvertString1((int)System.Math.Ceiling(currentBattleResult.RoundTime)));
                KillText.text = currentBattleResult.RoundKill + "/" + currentBattleResult.StageTotalEnemy;
                CoinText.text = "" + currentBattleResult.RoundTotalCoin;

                // The shown exp is the base round exp times the multiplier, cut to an integer. For
                // example, 45 × 1.5 = 67.5 is shown as 67. This matches what CountExp later
                // grants.
                ExpText.text = "" + (int)(currentBattleResult.RoundExp * currentBattleResult.MultipleExp);
                // Bonus fractions are shown as percentages, so an increase of 0.25 shows "25%".
                ScoreNum.text = (currentBattleResult.ScoreIncrease * 100) + "%";
                CoinNum.text = (currentBattleResult.CoinIncrease * 100) + "%";
                ExpNum.text = (currentBattleResult.ExpIncrease * 100) + "%";
            }
        }

        Play(true);
    }

    private void BossModeWin()
    {

        // Tracks whether either record changed, so the boss config is saved only when needed.
        bool saveBossResult = false;

        BossConfig currentBossConfig = GameData.Singleton.CurrentBC;

        float score = currentBattleResult.RoundTotalScore;

        // A score equal to the stored best is not a new record.
        if (currentBossConfig.BestScore < score)
        {
            isBestScore = true;
            currentBossConfig.BestScore = (int)score;
            saveBossResult = true;
        }

        //挑战最高纪录
        if (currentBossConfig.BestTime < currentBattleResult.RoundTime)
        {
            currentBossConfig.BestTime = currentBattleResult.RoundTime;
            saveBossResult = true;
        }

        if (saveBossResult)
        {
            GameData.Singleton.BcContainer.ChallengeBossSuccess(currentBossConfig);
        }

        // The reward is granted right away on show, doubled for VIP players. The label below still
        // shows the base quantity until DoubleRewardNum rewrites it.
        GameData.Singleton.MaterialPackage.CheckGoods(currentBossConfig.RewardItem,
        PlayerInfo.Singleton.IsVip() ? currentBossConfig.RewardQty * 2 : currentBossConfig.RewardQty,
        "Boss模式战斗奖励");
        Transform BossWinT = mBossWinCount.transform; //Boss模式赢了

        GameObject Result = BossWinT.FindChild("Result").gameObject;

        GameObject Buttons = BossWinT.FindChild("Buttons").gameObject;

        GameObject Vip = BossWinT.Find("ChallengeSuccess/Vip").gameObject;

        SetGOActive(Vip, PlayerInfo.Singleton.IsVip());
        GoList.Clear();
        // Only the Result and Buttons groups are animated in boss mode.
        GroupReset(Result.transform, -1);

        GroupReset(Buttons.transform, -1);

        if (Result != null)
        {
            Transform Results = Result.transform;
            UILabel TimeText = Results.Find("CompleteTime/TimeText").GetComponent<UILabel>();

            if (currentBattleResult != null)
            {
                TimeText.text = (DateUtil.SecondConvertString1((int)System.Math.Ceiling(currentBattleResult.RoundTime)));
            }
        }

        if (Buttons != null)
        {
            Transform ButtonsTransform = Buttons.transform;
            UISprite Sprite = ButtonsTransform.FindChild("RewardIcon").GetComponent<UISprite>();
            UILabel Name = ButtonsTransform.FindChild("RewardIcon/RewardName").GetComponent<UILabel>();
            UILabel Qty = ButtonsTransform.FindChild("RewardIcon/RewardQty").GetComponent<UILabel>();
            Game.Singleton.SetSpriteName(Sprite, ResourceNameUtil.BuildResourceName(GameData.Singleton.CurrentBC.RewardItem, ResourceDetail.ICON));
            Name.text = KXMaterial.GetName(GameData.Singleton.CurrentBC.RewardItem);
            Qty.text = "+" + GameData.Singleton.CurrentBC.RewardQty;
        }

        // Uses s = false, so there is no star timing and each tween keeps its own duration.
        Play(false);

        if (PlayerInfo.Singleton.IsVip())
        {
            // The call is made by method name through Unity's Invoke, so renaming DoubleReward
            // would silently stop it. The 0.6 s delay lets the reveal animation start first.
            Invoke("DoubleReward", 0.6f);
        }
    }

    /// <summary>
    /// Endless mode reaches this method on Fail status, because an Endless run ends in failure.
    /// Like boss mode, it grants its coin and exp immediately rather than on leaving the panel.
    /// </summary>
    private void EndlessResult()
    {
        ExpRequirementList = CsvMgr.GetInstance().CsvParserCollection["Base-ArmorUp.csv"] as ArrayList;

        Transform MutipleWin = mEndlessWinCount.transform;
        
        GameObject Vip = MutipleWin.FindChild("Vip").gameObject;
        GameObject Result = MutipleWin.FindChild("Result").gameObject;

        GameObject Score = MutipleWin.FindChild("Score").gameObject;
        GameObject Coin = MutipleWin.FindChild("Coin").gameObject;
        GameObject Exp = MutipleWin.FindChild("Exp").gameObject;

        GameObject Buttons = MutipleWin.FindChild("Buttons").gameObject;
        SetGOActive(Vip, PlayerInfo.Singleton.IsVip());

        GoList.Clear();
        GroupReset(Result.transform, -1);

        // Same best-score rule as story mode. Note that only CountAndSaveResult and BossModeWin
        // change isBestScore, and neither runs on this path.
        if (!isBestScore)
        {
            GroupReset(Score.transform, 1);
        }
        else
        {
            GroupReset(Score.transform, -1);
        }

        GroupReset(Coin.transform, -1);
        GroupReset(Exp.transform, -1);
        GroupReset(Buttons.transform, -1);

        if (Score != null)
        {
            UILabel ScoreText = Score.transform.FindChild("Group/ScoreText").GetComponent<UILabel>();
            if (currentBattleResult != null)
            {
                ScoreText.text = "" + currentBattleResult.FinalSettleScore;
            }
        }

        if (Coin != null)
        {
            UILabel ScoreText = Coin.transform.FindChild("Group/ScoreText").GetComponent<UILabel>();
            if (currentBattleResult != null)
            {
                ScoreText.text = "" + currentBattleResult.FinalSettleCoin;
            }
        }

        if (Exp != null)
        {
            UILabel ScoreText = Exp.transform.FindChild("Group/ScoreText").GetComponent<UILabel>();
            if (currentBattleResult != null)
            {
                // The shown exp is the settled exp times the multiplier, cut to an integer. For
                // example, 40 × 1.5 shows 60.
                ScoreText.text = "" + (int)(currentBattleResult.FinalSettleExp * currentBattleResult.MultipleExp);
            }
        }

        if (Result != null)
        {
            Transform ResultTT = Result.transform;

            UILabel TimeText = ResultTT.Find("CompleteTurn/TimeText").GetComponent<UILabel>();
            UILabel MaxComboText = ResultTT.Find("TotalCombo/TimeText").GetComponent<UILabel>();

            UILabel ExpNum = ResultTT.Find("ExpAddition/Num").GetComponent<UILabel>();
            UILabel ScoreNum = ResultTT.Find("ScoreAddition/Num").GetComponent<UILabel>();
            UILabel CoinNum = ResultTT.Find("CoinAddition/Num").GetComponent<UILabel>();
            UILabel Combo = ResultTT.Find("ComboAddition/Num").GetComponent<UILabel>();


            if (currentBattleResult != null)
            {
                TimeText.text = "" + currentBattleResult.EndlessRoundNum;
                MaxComboText.text = "" + currentBattleResult.RoundMaxCombo;

                //加成做特殊处理
                if (currentBattleResult.SettleExpIncrease == 0)
                {
                    ResultTT.FindChild("ExpAddition").gameObject.SetActive(false);
                }
                else
                {
                    ResultTT.FindChild("ExpAddition").gameObject.SetActive(true);
                    ExpNum.text = (currentBattleResult.SettleExpIncrease * 100) + "%";
                }

                if (currentBattleResult.SettleScoreIncrease == 0)
                {
                    ResultTT.FindChild("ScoreAddition").gameObject.SetActive(false);
                }
                else
                {
                    ResultTT.FindChild("ScoreAddition").gameObject.SetActive(true);
                    ScoreNum.text = (currentBattleResult.SettleScoreIncrease * 100) + "%";
                }

                if (currentBattleResult.SettleCoinIncrease == 0)
                {
                    ResultTT.FindChild("CoinAddition").gameObject.SetActive(false);
                }
                else
                {
                    ResultTT.FindChild("CoinAddition").gameObject.SetActive(true);
                    CoinNum.text = (currentBattleResult.SettleCoinIncrease * 100) + "%";
                }

                Combo.text = currentBattleResult.SettleCoinIncrease.ToString();
                // The combo addition row is always hidden, whatever text was written into it.
                ResultTT.FindChild("ComboAddition").gameObject.SetActive(false);
            }
        }

        // The coin grant is the settled coin cast to int, then doubled for VIP players.
        GameData.Singleton.MaterialPackage.CheckGoods(KXMaterial.COIN_ID,
       PlayerInfo.Singleton.IsVip() ? (int)currentBattleResult.FinalSettleCoin * 2 : (int)currentBattleResult.FinalSettleCoin,
       "无尽模式战斗奖励");
        // For example, 40 settled exp with a 1.5 multiplier gives 60, and 120 for a VIP. CountExp
        // turns this into levels using the table loaded at the top of this method.
        int settleExp = (int)(currentBattleResult.FinalSettleExp * currentBattleResult.MultipleExp);
        CountExp(PlayerInfo.Singleton.IsVip() ? settleExp * 2 : settleExp);

        Play(false);

        if (PlayerInfo.Singleton.IsVip())
        {
            Invoke("DoubleReward", 0.6f);
        }
    }

    /// <summary>
    /// Runs 0.6 s after a VIP boss or Endless result. It shows the mode's "double" markers, then
    /// schedules the number update 0.5 s later. Any other mode does nothing.
    /// </summary>
    private void DoubleReward()
    {
        if (Game._GameMode == Game.GameMode.BossMode)
        {
            GameObject DoubleMoney = mBossWinCount.transform.FindChild("Double").gameObject;
            SetGOActive(DoubleMoney, true);
            Invoke("DoubleRewardNum", 0.5f);
        }
        else if (Game._GameMode == Game.GameMode.Endless)
        {
            GameObject DoubleMoney = mEndlessWinCount.transform.FindChild("DoubleCoin").gameObject;
            GameObject DoubleExp = mEndlessWinCount.transform.FindChild("DoubleExp").gameObject;
            SetGOActive(DoubleMoney, true);
            SetGOActive(DoubleExp, true);
            Invoke("DoubleRewardNum", 0.5f);
        }

    }

    /// <summary>
    /// Rewrites the reward labels to the doubled amounts that were already granted, so the screen
    /// matches the grant. Boss mode shows twice RewardQty. Endless mode doubles the coin and the
    /// multiplied exp, keeping the same int truncation as the grant.
    /// </summary>
    private void DoubleRewardNum()
    {
        if (Game._GameMode == Game.GameMode.BossMode)
        {
            UILabel Num = mBossWinCount.transform.Find("Buttons/RewardIcon/RewardQty").GetComponent<UILabel>();
            Num.text = "+" + GameData.Singleton.CurrentBC.RewardQty * 2;
        }
        else if (Game._GameMode == Game.GameMode.Endless)
        {
            UILabel CoinNum = mEndlessWinCount.transform.FindChild("Coin/Group/ScoreText").GetComponent<UILabel>();
            UILabel ExpNum = mEndlessWinCount.transform.FindChild("Exp/Group/ScoreText").GetComponent<UILabel>();
            CoinNum.text = "" + currentBattleResult.FinalSettleCoin * 2;
            ExpNum.text = "" + ((int)(currentBattleResult.FinalSettleExp * currentBattleResult.MultipleExp) * 2);
        }
    }

    public void DoubleAnimationEnd()
    {

    }

    protected override void PanelShow()
    {
        // The lobby is put into result mode first. BACK_LOCKED blocks the back navigation while
        // the result is shown.
        mLobby.HideCombatPower();
        mLobby.SwitchArmorDemoEnum(ArmorDemo.DemoType.AllStarSkyBgPanel, 0, 0);
        mLobby.BackId = Lobby.BACK_LOCKED;

        BattleResultModel brm = GameData.Singleton.BattleResultModel;
        BattleResultModel.Status status = brm.BattleStatus;
        // Every later method reads the result through this field, so it must be set before any
        // mode method is called.
        currentBattleResult = brm;
        // A Success status in Endless mode matches neither inner branch. In that case only the
        // title, the treasure box and the hidden fail object are handled, and no result group is
        // activated.
        if (status == BattleResultModel.Status.Success)
        {
            ShowUI((int)UIType.__1, new Title(false, Title.RESULT, false));
            ShowUI((int)UIType._TREASUREBOX, null);
            if (Game._GameMode == Game.GameMode.StoryMode)
            {
                mStoryWinCount.SetActive(true);
                mBossWinCount.SetActive(false);
                mEndlessWinCount.SetActive(false);
                StoryModeWin();
            }
            else if (Game._GameMode == Game.GameMode.BossMode)
            {
                mStoryWinCount.SetActive(false);
                mBossWinCount.SetActive(true);
                mEndlessWinCount.SetActive(false);
                BossModeWin();
            }
            mFail.SetActive(false);
        }
        else if (status == BattleResultModel.Status.Fail)
        {
            // Endless results are expected on Fail status. A failed story or boss battle goes
            // straight to the upgrade dialog.
            if (Game._GameMode == Game.GameMode.Endless)
            {
                ShowUI((int)UIType.__1, new Title(false, Title.RESULT, false));
                ShowUI((int)UIType._TREASUREBOX, null);
                mStoryWinCount.SetActive(false);
                mBossWinCount.SetActive(false);
                mEndlessWinCount.SetActive(true);
                EndlessResult();
            }
            else
            {
                FailClose();
            }
        }
    }

    private void FailListener(System.Object o)
    {
        // The dialog passes its click as a boxed int, which is unboxed and cast to the click enum.
        // Values other than ARMOR and PET are ignored, and the dialog stays open.
        KXDialogItemFast.Click c = (KXDialogItemFast.Click)((int)o);
        if (c == KXDialogItemFast.Click.ARMOR)
        {
            SwitchUI((int)UIType._ARMOR, null);
            mLobby.DismissDialog();
        }
        else if (c == KXDialogItemFast.Click.PET)
        {
            SwitchUI((int)UIType._PET, null);
            mLobby.DismissDialog();
        }
    }

    /// <summary>
    /// Merges this round into the stage's stored result. Running totals are added together, the
    /// replay count goes up by one, and each best value keeps the larger of the old and new. For
    /// example, an old best score of 900 and a new score of 800 keeps 900 and clears isBestScore.
    /// The merged result is stored on the stage as soon as the panel shows, before any reward is
    /// saved.
    /// </summary>
    private void CountAndSaveResult()
    {
        StageResult OldResult = GameData.Singleton.CurrentStage.Result;
        StageResult NewResult = new StageResult();
        Star = currentBattleResult.RoundStars;
        NewResult.StageID = GameData.Singleton.CurrentStage.StageID;
        NewResult.StageTotalCoin = (int)currentBattleResult.RoundCoin;
        NewResult.StageTotalDistance = currentBattleResult.RoundDistance;
        NewResult.StageTotalTime = currentBattleResult.RoundTime;
        NewResult.StageTotalKill = currentBattleResult.RoundKill;
        NewResult.StageTotalResurrect = currentBattleResult.RoundResurrect;
        NewResult.StageTotalRescue = currentBattleResult.RoundRescue;
        NewResult.StageTotalShieldConsumed = currentBattleResult.RoundShieldConsumed;
        NewResult.StageTotalBombConsumed = currentBattleResult.RoundBombConsumed;
        NewResult.StageTotalBerserk = currentBattleResult.RoundBerserkCount;
        NewResult.StageTotalHit = currentBattleResult.RoundHitCount;

        // The new result counts this play as 1. The old replay count is added below when there is
        // one.
        NewResult.StageReplayed = 1;
        NewResult.StageBestScore = (int)currentBattleResult.RoundTotalScore;
        NewResult.StageBestTime = currentBattleResult.RoundTime;
        NewResult.StageBestMaxCombo = currentBattleResult.RoundMaxCombo;
        NewResult.StageBestStars = currentBattleResult.RoundStars;
        // With no earlier result, this round's values become both the totals and the bests.
        if (OldResult != null)
        {
            NewResult.StageTotalCoin += OldResult.StageTotalCoin;
            NewResult.StageTotalDistance += OldResult.StageTotalDistance;
            NewResult.StageTotalTime += OldResult.StageTotalTime;
            NewResult.StageTotalKill += OldResult.StageTotalKill;
            NewResult.StageTotalResurrect += OldResult.StageTotalResurrect;
            NewResult.StageTotalRescue += OldResult.StageTotalRescue;
            NewResult.StageTotalShieldConsumed += OldResult.StageTotalShieldConsumed;
            NewResult.StageTotalBombConsumed += OldResult.StageTotalBombConsumed;
            NewResult.StageTotalBerserk += OldResult.StageTotalBerserk;
            NewResult.StageTotalHit += OldResult.StageTotalHit;
            NewResult.StageReplayed += OldResult.StageReplayed;
            if (OldResult.StageBestScore > NewResult.StageBestScore)
            {
                isBestScore = false;
                NewResult.StageBestScore = OldResult.StageBestScore;
            }

            // A larger stored time wins here, so the longer time is kept as the best time.
            if (OldResult.StageBestTime > NewResult.StageBestTime)
            {
                NewResult.StageBestTime = OldResult.StageBestTime;
            }

            if (OldResult.StageBestMaxCombo > NewResult.StageBestMaxCombo)
            {
                NewResult.StageBestMaxCombo = OldResult.StageBestMaxCombo;
            }

            if (OldResult.StageBestStars > currentBattleResult.RoundStars)
            {
                NewResult.StageBestStars = OldResult.StageBestStars;
            }
        }

        GameData.Singleton.CurrentStage.Result = NewResult;
    }

    /// <summary>
    /// Applies story-mode rewards and lifetime stats. It runs only from SaveData when leaving the
    /// panel, so each exit path that calls it must run just once.
    /// </summary>
    private void SaveBattleResult()
    {
        if (currentBattleResult.BattleStatus == BattleResultModel.Status.Success)
        {
            //金钱经验
            GameData.Singleton.MaterialPackage.CheckGoods(KXMaterial.COIN_ID, (int)currentBattleResult.RoundCoin, "故事模式战斗奖励");
            //玩家信息保存游戏数据
            PlayerInfo.Singleton.TotalScore += (int)currentBattleResult.RoundScore;
            PlayerInfo.Singleton.TotalDistance += currentBattleResult.RoundDistance;
            PlayerInfo.Singleton.TotalTime += currentBattleResult.RoundTime;
            PlayerInfo.Singleton.TotalKill += currentBattleResult.RoundKill;
            PlayerInfo.Singleton.TotalDeath += currentBattleResult.RoundDeath;
            PlayerInfo.Singleton.TotalResurrect += currentBattleResult.RoundResurrect;
            PlayerInfo.Singleton.TotalRescue += currentBattleResult.RoundRescue;
            // The comparison uses <=, so an equal combo is written again without any change.
            if (PlayerInfo.Singleton.BestMaxCombo <= currentBattleResult.RoundMaxCombo)
            {
                PlayerInfo.Singleton.BestMaxCombo = currentBattleResult.RoundMaxCombo;
            }
            if (currentBattleResult.RoundBossDeath > 0)
            {
                PlayerInfo.Singleton.TotalKillBoss += currentBattleResult.RoundBossDeath;
            }

            //在挑战中进行的战斗不需要保存地图进度
            if (GameData.Singleton.CurrentStage.ChapterID != 0)
            {
                // Exp and stage progress are only applied on this branch. This is the only place
                // story exp is granted.
                CountExp((int)(currentBattleResult.RoundExp * currentBattleResult.MultipleExp));
                //保存战斗地图进度
                GameData.Singleton.PassStage(GameData.Singleton.CurrentStage);
            }

            // The mission check runs after the stats update, so it can see the new totals and
            // stage state.
            GameData.Singleton.MissionContainer.CheckBattleResultMission(GameData.Singleton.CurrentStage);
        }
        // The mission and stage panels are re-enabled whether or not the battle was won.
        SetGOActive(mLobby.MissionPanel.gameObject, true);
        SetGOActive(mLobby.StagePanel.gameObject, true);
    }

    /// <summary>
    /// Exp is only stored while the armor is below MaxLevel. At max level the gain is dropped. The
    /// row read is the requirement to leave the current level. For example, at level 3 with 80 exp
    /// stored, a requirement of 100 and a gain of 30 make 110, which takes the level-up path.
    /// </summary>
    private void CountExp(float stageExpAccquired)
    {
        Gang CurrentGang = GameData.Singleton.CurrentGang;
        if (CurrentGang.ArmorM.Level < CurrentGang.ArmorM.MaxLevel)
        {
            ArmorUpgRequirement r = ExpRequirementList[CurrentGang.ArmorM.Level] as ArmorUpgRequirement;
            float expHad = CurrentGang.ExpLeft;
            float expRequired = r.ExpRequired;

            if (expHad + stageExpAccquired >= expRequired)
            {
                // The level-up display fires once per call, even when the recursion below raises
                // several levels.
                mLobby.ShowLevelUp();
                ResumeExpToUpgradeGang(CurrentGang, expHad + stageExpAccquired);
                // Count runs after all level-ups and the leftover exp are applied.
                CurrentGang.Count();
            }
            else
            {
                CurrentGang.UpdateExpLeft(expHad + stageExpAccquired);
            }
        }
    }

    /// <summary>
    /// Recursive: each pass pays one level's requirement and re-reads the table at the new level,
    /// so one large gain can raise several levels. Example: 250 exp against requirements 100 then
    /// 120 gives two level-ups and 30 left over. It stops at MaxLevel, where what is left stays in
    /// ExpLeft.
    /// </summary>
    private void ResumeExpToUpgradeGang(Gang g, float totalExp)
    {
        // The table row is read before the MaxLevel check, so the table needs a row at index
        // MaxLevel too.
        ArmorUpgRequirement r = ExpRequirementList[g.ArmorM.Level] as ArmorUpgRequirement;
        float expRequired = r.ExpRequired;
        if (g.ArmorM.Level < g.ArmorM.MaxLevel && totalExp >= expRequired)
        {
            g.UpgradeArmorLevel();
            totalExp = totalExp - expRequired;
            ResumeExpToUpgradeGang(g, totalExp);
        }
        else
        {
            g.UpdateExpLeft(totalExp);
        }
    }

    public void BackHome()
    {
        // The adventure screen is the default exit for every mode.
        switchID = (int)UIType._ADVENTURE;//默认
        if (Game._GameMode == Game.GameMode.StoryMode)
        {
            // In story mode, SaveData saves the rewards and then switches UI. Boss kills are
            // counted inside SaveBattleResult, not here.
            SaveData();

        }
        else if (Game._GameMode == Game.GameMode.BossMode)
        {
            // Boss and Endless modes have no save step, so boss kills are added to the lifetime
            // total on this exit.
            if (currentBattleResult.RoundBossDeath > 0)
            {
                PlayerInfo.Singleton.TotalKillBoss += currentBattleResult.RoundBossDeath;
            }
            SwitchUI(switchID, null);
        }
        else if (Game._GameMode == Game.GameMode.Endless)
        {
            if (currentBattleResult.RoundBossDeath > 0)
            {
                PlayerInfo.Singleton.TotalKillBoss += currentBattleResult.RoundBossDeath;
            }
            SwitchUI(switchID, null);
        }
        // The toast is shown after the UI switch, so it appears over the new screen.
        ShowCompleteMissionToast();
    }

    /// <summary>
    /// Returns to the mode's own stage-selection UI. It follows the same save and boss-kill rules
    /// as BackHome, and is also reached from the fail dialog and a successful gift purchase.
    /// </summary>
    public void ContinueLevel()
    {
        if (Game._GameMode == Game.GameMode.StoryMode)
        {
            switchID = (int)UIType._STORYSTAGE;

            SaveData();

        }
        else if (Game._GameMode == Game.GameMode.BossMode)
        {
            switchID = (int)UIType._BOSSMODE;
            SwitchUI(switchID, null);
            if (currentBattleResult.RoundBossDeath > 0)
            {
                PlayerInfo.Singleton.TotalKillBoss += currentBattleResult.RoundBossDeath;
            }
        }
        else if (Game._GameMode == Game.GameMode.Endless)
        {
            switchID = (int)UIType._ENDLESSMODE;
            SwitchUI(switchID, null);
            if (currentBattleResult.RoundBossDeath > 0)
            {
                PlayerInfo.Singleton.TotalKillBoss += currentBattleResult.RoundBossDeath;
            }
        }
        ShowCompleteMissionToast();
    }

    private void ShowCompleteMissionToast()
    {
        // Only the first completed mission is announced. The bracketed hex codes are NGUI colour
        // tags that colour the surrounding text yellow and the mission name white.
        if (GameData.Singleton.MissionContainer.CompleteMission.Count > 0)
        {
            Lobby loby = GameScene.Singleton.mLobby;
            string content = GameData.Singleton.MissionContainer.CompleteMission[0];
            loby.ShowToastForTask("[ffff00]任务[ffffff]" + content + "[ffff00]已完成！");
        }
    }

    public void FailClose()
    {
        // All result roots are hidden so that only the dialog remains on screen.
        mStoryWinCount.SetActive(false);
        mBossWinCount.SetActive(false);
        mEndlessWinCount.SetActive(false);
        mFail.SetActive(false);

        mLobby.ShowDialog(KXDialog.Style.UPGRADE_ARMOR_PET, new KXDialog.Dialogdelegate((KXDialog.State s, System.Object d) =>
        {
            KXDialog k = (KXDialog)d;
            // REFRESH_UI wires up the dialog content. The pet-upgrade option is turned on in story
            // mode and off in boss mode. In other modes it is left unchanged.
            if (s == KXDialog.State.REFRESH_UI)
            {
                KXDialogItemFast kx = k.CurrentChild.GetComponent<KXDialogItemFast>();
                if (kx != null)
                {
                    kx.KXUIdelegate = new KXUI.UIdelegate(FailListener);
                }
                if (Game._GameMode == Game.GameMode.StoryMode)
                {
                    kx.SetUpgradePetActive(true);
                }
                else if (Game._GameMode == Game.GameMode.BossMode)
                {
                    kx.SetUpgradePetActive(false);
                }
            }
            else if (s == KXDialog.State.LEFT)
            {
                ContinueLevel();
            }
        }));

    }

    /// <summary>
    /// The save must come before the switch, because SaveBattleResult re-enables lobby panels and
    /// reads the current stage.
    /// </summary>
    private void SaveData()
    {
        SaveBattleResult();
        SwitchUI(switchID, null);
    }

    private void HideLoading()
    {
        mLobby.HideLoading();
        SwitchUI(switchID, null);
    }

    /// <summary>
    /// A pay result of 0 is treated as success: the gift is applied, player properties are
    /// refreshed, a toast is shown, and the panel leaves through ContinueLevel. Any other result
    /// leaves the panel as it is.
    /// </summary>
    public void BuyFailGift()
    {//购买礼包
        mLobby.GamePurchase((int)GiftBagContainer.Index.战败购买原价礼包,
            (int payResult, BigGiftBag b) =>
            {
                if (payResult == 0)
                {
                    b.Buy();
                    mLobby.RefreshPlayerProperty();
                    ShowToast(b.BuySucString);
                    ContinueLevel();
                }
            });
    }
}
