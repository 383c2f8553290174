/*
 * Collects one battle's results: plain counters filled in by battle code, plus score and coin
 * totals. The score and coin totals are scaled by the multipliers of the hero and its first pet,
 * read from GameScene.Singleton.mSuperMan at the moment of each call. The AddRound* methods add
 * already-multiplied amounts into private accumulators. The RoundCoinScore getter recomputes the
 * coin amount from RoundTotalScore and overwrites that same accumulator. The settlement properties
 * combine round totals with the Settle*Increase fields, so set those fields before reading any
 * FinalSettle* value.
 */
using UnityEngine;

public class BattleResultModel
{
	public enum Status {
		Normal,Success,Fail
	}
	public Status BattleStatus;//战斗状态

	public int EndlessRoundNum;//无尽海战小轮数

	public float RoundTotalScore=0;//回合总得分

	public int CurrentCombo=-1;//当前连击
	
	public float RoundScore;//回合分数
	public float RoundCoin;//回合奖励的金币
	public float RoundTotalCoin=0; //回合获得的总金币
	public float RoundExp;//回合经验
	public float MultipleExp;//经验提升倍数
	public double RoundDistance=0;//回合飞行距离
	public double RoundTime=0;//回合坚持时间
	public int RoundKill=0;//回合杀敌
	public float RoundKillPercent;//回合击杀百分比
	public int RoundDeath=0;//回合死亡
	public int RoundBossDeath=0;//回合击杀BOSS死亡次数
	public int RoundResurrect=0;//回合复活
	public int RoundRescue=0;//回合救援
	public int RoundShieldConsumed=0;//回合护盾消耗
	public int RoundBombConsumed=0;//回合祭天符消耗
	public int RoundMaxCombo=0;//回合最大连击
	public int RoundBerserkCount=0;//回合狂暴次数(无尽海战模式专属)
	public int RoundHitCount=0;//回合中弹次数
	public int BoxCount=0;//获得c4数量(用于升级礼包)
	public int RoundStars;//回合（闯关）星级

	private float mAircraftScore=0;//飞机击杀的战斗分数
	private float mBossScore=0;//BOSS获得的击杀战斗分数
	private float mGemScore=0;//宝石获得的战斗分数
	/// <summary>
	/// Shared by two members. AddRoundCoinScore adds to it, while the RoundCoinScore getter
	/// replaces it, so reading RoundCoinScore discards anything added before.
	/// </summary>
	private float mCoin=0;//金币获得的战斗分数
	private int mTotalScore=0;//最终获得的战斗分数
	
	private float mRoundPetScore=0;//宠物获得的奖励排行榜分数

	public float RoundPetCoin=0;//获得的金币数量
	
	public float RoundAircraftScore{
		get{return mAircraftScore;}
		set{mAircraftScore = value;}
	}

	public float RoundBossScore{
		get{return mBossScore;}
		set{mBossScore = value;}
	}
	
	public float RoundGemScore{
		get{return mGemScore;}
		set{mGemScore = value;}
	}

	//该轮获得的金币值
	public float RoundCoinScore
	{
		get
		{
			// Coin is a share of RoundTotalScore. In Stage mode the rate falls with the current
			// stage's StageReplayed: 0 gives 10%, 1 gives 8%, and any other value gives 5%; a null
			// Result counts as 0. Other modes use 10%. Example: total 5000 at 8%, hero
			// MultipleCoin 1.5 and pet MultipleCoin 0.2 give 5000 × 0.08 × 1.5 × 1.2 = 720.
			float multiCoinNum = 0f;
				//关卡
				if (Game._GameMode == Game.GameMode.Stage)
				{
					//第一次星级奖励时为10%,第二次为8%,之后都是5%
					int stageReplayed = 0;
					if (GameData.Singleton.CurrentStage.Result != null)
					{
						stageReplayed = GameData.Singleton.CurrentStage.Result.StageReplayed;
					}
					if (stageReplayed == 0)
					{
						multiCoinNum = 0.1f;
					}
					else if (stageReplayed == 1)
					{
						multiCoinNum = 0.08f;
					}
					else
					{
						multiCoinNum = 0.05f;
					}
				}
				//无尽
				else
				{
					multiCoinNum = 0.1f;
				}
			
			//无尽击杀后获得的金币数

            SuperMan sMan = GameScene.Singleton.mSuperMan;
            float multipleCoin = 1f;
            // With no hero the multiplier stays 1 and the pet check is skipped. A pet bonus is
            // applied as (1 + pet MultipleCoin), so a pet MultipleCoin of 0 leaves the multiplier
            // unchanged.
            if (sMan != null)
            {               
                multipleCoin = sMan.MultipleCoin;
            }
            if(sMan != null&&sMan.Pet.Count>0&&sMan.Pet[0] != null)
            {
                multipleCoin *= (1f+sMan.Pet[0].MultipleCoin);
            }

            // The getter writes mCoin, so every read recomputes the accumulator and resets it.
            mCoin = RoundTotalScore * multiCoinNum * multipleCoin;
			return mCoin;
		}
	}

	//宠物
	public float RoundPetScore{
		get{return mRoundPetScore;}
		// In Endless mode the value is always stored. In other modes it is stored only when the
		// hero exists and has a non-null first pet; otherwise the assignment is ignored and the
		// previous value stays.
		set{
			SuperMan sman=GameScene.Singleton.mSuperMan;
			
			float multipleScore=1f;
			if(sman!=null){
				multipleScore=sman.MultipleScore;
			}
			
			//如果是无尽,扣除宠物加成
			if(Game._GameMode==Game.GameMode.Endless){
				if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null){
					multipleScore/=(1f+sman.Pet[0].MultipleScore);
				}
                mRoundPetScore = value;
			}
			else{
				//闯关争霸赛等别的模式中只要宠物不为空即记录分数
				if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null){
					mRoundPetScore=value;
				}
			}
		}
	}
	
	/// <summary> 飞机击杀的分数结算 </summary>
	public void AddRoundAircraftScore(float value){
		// Scales the raw value by hero MultipleScore × (1 + first pet MultipleScore) at call time.
		// Example: 100 with hero 2 and pet 0.5 adds 300.
		SuperMan sman=GameScene.Singleton.mSuperMan;
		float multipleScore=1f;
		if(sman!=null){
			multipleScore=sman.MultipleScore;
		}
		if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null){
			multipleScore*=(1f+sman.Pet[0].MultipleScore);
		}
		mAircraftScore+=value*multipleScore;
	}
	
	/// <summary> Boss战击杀分数结算 </summary>
	public void AddRoundBossScore(float value){
		// Uses the same score multipliers as AddRoundAircraftScore but accumulates into the boss
		// total, which TotalIncreaseScore later weights by KillBossScoreIncrease.
		SuperMan sman=GameScene.Singleton.mSuperMan;
		float multipleScore=1f;
		if(sman!=null){
			multipleScore=sman.MultipleScore;
		}
		if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null){
			multipleScore*=(1f+sman.Pet[0].MultipleScore);
		}
		mBossScore+=value*multipleScore;
	}
	
	/// <summary> 宝石分数结算 </summary>
	public void AddRoundGemScore(float value){
		// Uses the same score multipliers; with no hero, the value is added unscaled.
		SuperMan sman=GameScene.Singleton.mSuperMan;
		float multipleScore=1f;
		if(sman!=null){
			multipleScore=sman.MultipleScore;
		}
		if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null)
		{
			multipleScore*=(1f+sman.Pet[0].MultipleScore);
		}
		mGemScore+=value*multipleScore;
	}

	/// <summary> 金币分数结算 </summary>
	public void AddRoundCoinScore(float value){
		// Uses the coin multipliers rather than the score ones. Example: 50 with hero MultipleCoin
		// 2 and no pet adds 100.
		SuperMan sman=GameScene.Singleton.mSuperMan;
		float multipleCoin=1f;
		if(sman!=null){
			multipleCoin=sman.MultipleCoin;
		}
		if(sman!=null&&sman.Pet.Count>0&&sman.Pet[0]!=null){
			multipleCoin*=(1f+sman.Pet[0].MultipleCoin);	
		}
		mCoin+=value*multipleCoin;
	}

	public float TotalIncreaseCoin
    {
		get{
			// Returns only the bonus part. Example: RoundTotalCoin 1000 at SettleCoinIncrease 0.2
			// gives 200, and FinalSettleCoin then returns 1200.
			return RoundTotalCoin * SettleCoinIncrease;
		}
	}
	
	public float FinalSettleCoin
	{
		get
		{
			return RoundTotalCoin + TotalIncreaseCoin;
		}
	}

	public float FinalSettleExp
	{
		get
		{
			// Example: RoundExp 500 with SettleExpIncrease 0.1 gives 550.
			return RoundExp + RoundExp * SettleExpIncrease;
		}
	}
	
	public float TotalIncreaseScore
    {
		get{
			// Two bonuses are summed. Example: total 10000 at rate 0.1 plus boss 2000 at rate 0.05
			// gives 1000 + 100 = 1100.
			return RoundTotalScore * SettleScoreIncrease + RoundBossScore * KillBossScoreIncrease;
		}
	}
	
	public float FinalSettleScore
	{
		get
		{
			return RoundTotalScore + TotalIncreaseScore;
		}
	}

	/// <summary>
	/// The rates default to 0, so until they are set each FinalSettle* value equals the raw round
	/// total.
	/// </summary>
	public float SettleCoinIncrease = 0;
	public float SettleExpIncrease = 0;
	public float SettleScoreIncrease = 0;
	public float KillBossScoreIncrease = 0;

	public float ScoreIncrease;
	public float CoinIncrease;
	public float ExpIncrease;
	public float StageTotalEnemy;
	

}
