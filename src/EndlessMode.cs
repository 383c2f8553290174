/*
 * Game mode for endless play, where difficulty, recommended power, wave items and enemy waves are
 * looked up by GameScene.CurrentRound. ReconstructStage rebuilds the spawn lists for the current
 * round. For each wave up to MaxWaveCount, it fetches crews through PumpCrew and turns each
 * aircraft slot into an AircraftSpawnSchedule via ReconstructEndlessCrews. It then files the
 * resulting groups into the inherited time-triggered or wave-triggered lists. Formation cell
 * positions are mapped from a reference screen size to world offsets by ScreenToWorldPoint.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class EndlessMode : GameMode
{
	public float MaxWaveCount = 5f;
	
	public override GameType GetGameType ()
	{
		return GameType.Endless;
	}
	
	public override int GetDiffLevel()
	{
		EndlessCF cf = EndlessManager.Singleton.GetRoundDiff (GameScene.Singleton.CurrentRound);
		return cf.DiffLevel;
	}
	
	public override StageDifficulty GetSDifficulty ()
	{
		return GameData.Singleton.CurrentStage.SDifficulty;
		
	}
	
	public override float GetRecommendCombatPower ()
	{
		EndlessCF cf = EndlessManager.Singleton.GetRoundDiff (GameScene.Singleton.CurrentRound);
		return cf.SuggestCF;
	}
	
	public override string GetStageBg()
	{
		return GameData.Singleton.CurrentStage.StageBg;
	}

	/// <summary>
	/// Returns the items for the current round. If none match, the round wraps around the last
	/// entry's stageID, which needs a non-empty list. Example: last stageID 10 and round 23 give
	/// cycleLvl 22/10 = 2 and curLvl 3. Using round − 1 keeps round 20 mapped to 10, not 0.
	/// </summary>
	public override List<WaveItemInfo> GetStageItems()
	{
		ArrayList data = GameData.Singleton.WaveItems;
		List<WaveItemInfo> retList = new List<WaveItemInfo>();
		foreach(WaveItemInfo item in GameData.Singleton.WaveItems)
		{
			if (item.stageID == GameScene.Singleton.CurrentRound)
			{
				retList.Add (item);
			}
		}
		if (retList.Count == 0)
		{
			WaveItemInfo lastItem = data[(data.Count - 1)] as WaveItemInfo;
			int lastLvl = lastItem.stageID;
			
			int cycleLvl = (GameScene.Singleton.CurrentRound - 1) / lastLvl;
			int curLvl = GameScene.Singleton.CurrentRound - lastLvl * cycleLvl;
			foreach(WaveItemInfo item in GameData.Singleton.WaveItems)
			{
				if (item.stageID == curLvl)
				{
					retList.Add (item);
				}
			}
		}
		return retList;
	}
	
	public override void LoadGame ()
	{
		base.LoadGame ();
		EndlessManager.Singleton.OnGameInitialized ();
		EndlessManager.Singleton.PreloadLoadBonusGemSetup();
	}

	/// <summary>
	/// Shuffles the round's setup, clears the three inherited spawn lists and refills them crew by
	/// crew. Each crew's TimeTrigger is its position within its wave, in seconds.
	/// </summary>
	public override void ReconstructStage()
	{
		EndlessManager.Singleton.Shuffle (GameScene.Singleton.CurrentRound);
		GameScene.Singleton.PreloadStuff.Reset();
		Game.Singleton.CalcViewSize();
		mAircraftGroup2Spawns.Clear();
		mAircraftWave2Spawns.Clear();
		mAllAircraftSpawnSchedules.Clear();
		
		int currWave = 1, currCrew = 1, currCrewIndex = 1;
		while(currWave <= MaxWaveCount)
		{
			EndlessSpawnSchedule ess = PumpCrew(GameScene.Singleton.CurrentRound,currWave,currCrew);
			ess.TimeTrigger = currCrew*1f;
			ess.WaveIndex = currWave;
			ess.CrewId = currCrewIndex;
			
			Vector3 screenPos = Vector3.zero;
			// With a formation, each slot's position comes from its cell shifted 8 units right.
			// Without one, AircraftQty is 1, so the single slot sits OffsetZ along forward.
			for (int i = 0; i < ess.AircraftQty; i ++)
			{
				if (ess.EnemySetup != null)
				{
					screenPos = ScreenToWorldPoint (ess.EnemySetup.mGemCells[i].mPos + Vector3.right * 8);
				}
				screenPos += Vector3.forward * ess.OffsetZ;
				ReconstructEndlessCrews (ess,screenPos);
			}
			// currCrew restarts per wave once it reaches this crew's CrewQty, while currCrewIndex
			// keeps counting across waves as the CrewId. Example: CrewQty 2 gives wave/crew pairs
			// (1,1), (1,2), then (2,1).
			if (currCrew >= ess.CrewQty)
			{
				currCrew = 0;
				currWave ++;
			}
			currCrew ++;
			currCrewIndex ++;
		}
	}
	
	/// <summary>
	/// Builds one crew from the round, wave and crew schedule plus an enemy id for its tier.
	/// Non-boss crews take one aircraft per formation cell when Formation is non-zero, and
	/// otherwise keep the default of 1. Bosses always get exactly one.
	/// </summary>
	private EndlessSpawnSchedule PumpCrew(int curRound,int curWave,int curCrew)
	{
		EndlessSpawnSchedule ess = new EndlessSpawnSchedule();
		NewCrewSchedule schedule = EndlessManager.Singleton.GetRoundSchedule (curRound, curWave,curCrew);
		EnemyIdSchedule eis = EndlessManager.Singleton.GetEnemyID (schedule.Tier, GameScene.Singleton.CurrentRound);
		ess.PathName = schedule.PathName;
		ess.SpawnPoint = schedule.SpawnPoint;
		ess.Speed = schedule.Speed;
		ess.ParameterId = eis.DiffParam;
		ess.CrewQty = schedule.CrewQty;
		ess.OffsetZ = schedule.OffsetZ;
		if (schedule.Tier != Aircraft.Tiers.Boss)
		{
			ess.PrefabName = "Enemy_Prefab_" + eis.Id;
			if (schedule.Formation != 0)
			{
				BonusGemSchedule bgs = EndlessManager.Singleton.GetEnemySetup (schedule.Formation);
				ess.EnemySetup = bgs;
				ess.AircraftQty = bgs.mGemCells.Count;
			}
		}
		else
		{
			ess.PrefabName =  "Boss_Prefab_" + eis.Id;
			ess.IsBoss = true;
			ess.AircraftQty = 1;
		}
		return ess;
	}
	
	/// <summary>
	/// Builds a fresh group holding this one aircraft at offset off. Wave 1 spawns on time from 0,
	/// and later waves spawn on time and wave at TimeTrigger.
	/// </summary>
	private void ReconstructEndlessCrews(EndlessSpawnSchedule ess,Vector3 off)
	{
		
		AircraftSpawnSchedule ass = new AircraftSpawnSchedule();
		ass.mPrefabName = ess.PrefabName;
		
		AircraftGroupSpawnSchedule group = null;
		if (group == null)
		{
			group = new AircraftGroupSpawnSchedule();
			group.mWaveIndex = ess.WaveIndex;
			group.mCrewId = ess.CrewId;
			if (ess.WaveIndex == 1)
			{
				group.mSpawnCondition = GameScene.SpawnCond.Time;
				group.mTimeTrigger = 0;
			}
			else
			{
				group.mSpawnCondition =  GameScene.SpawnCond.TimeAndWave;
				group.mTimeTrigger = ess.TimeTrigger;	
			}
			
			
			group.mSpeedMultiplier = ess.Speed;
			group.mScrollMultiplier = 1;
			int mirroring = 0;
			// A zero offset means no formation cell and no OffsetZ. Such an aircraft ignores the
			// offset and spawns after 0.5 s.
			if (off == Vector3.zero)
			{
				group.mIgnoreOffset = true;
				group.mSpawnDelay = 0.5f;
			}
			else
			{
				group.mIgnoreOffset = false;
				group.mSpawnDelay = 0;
			}
			group.mTowards2Target = Misc.FlagAnd(mirroring, 2);
			
			group.mSpawnPoint = ess.SpawnPoint;
			
			group.mIsBoss = ess.IsBoss;
			float angle = 0;
			
			group.mGroupRot = Quaternion.Euler(0,angle,0);
			
			if (group.mSpawnCondition == GameScene.SpawnCond.Time)
			{
				mAircraftGroup2Spawns.Add(group);
			} else {
				// The waves must be ordered by their wave index.
				mAircraftWave2Spawns.Add(group);
				mAircraftWave2Spawns.Sort(delegate(AircraftGroupSpawnSchedule lhs, AircraftGroupSpawnSchedule rhs) {
					return lhs.mWaveIndex - rhs.mWaveIndex;
				});
			}
		}

		// Queues the prefab for preloading as a Boss or Aircraft resource.
		GameScene.Singleton.PreloadStuff.AddLoadTask(ass.mPrefabName, group.mIsBoss ? AssetsManager.ResType.Boss : AssetsManager.ResType.Aircraft);
		ass.mPathName = ess.PathName;
		ass.mParameterId = ess.ParameterId;
		ass.mWaveIndex = group.mWaveIndex;
		ass.mRelPos = off;

		float rotAngle = 0;
		ass.mRot = Quaternion.Euler(0,rotAngle,0);
		group.mAircrafts.Add(ass);
		mAllAircraftSpawnSchedules.Add(ass);
	}
	
	/// <summary>
	/// Scales from the BonusMapImport reference size to the real screen. For example, a reference
	/// width of 640 on a 1280 screen doubles x. It then unprojects at the near plane, makes x
	/// camera-relative, flattens y to 0, and shifts forward by half of |SceneHeight| +
	/// |SceneZero.y|.
	/// </summary>
	private Vector3 ScreenToWorldPoint(Vector3 position)
	{
		Vector3 pos = position;
		pos.x = pos.x * Screen.width / BonusMapImport.ScreenWidth;
		pos.y = pos.y * Screen.height / BonusMapImport.ScreenHeight;
		pos.z = Camera.main.nearClipPlane;
		Vector3 v = Camera.main.ScreenToWorldPoint (pos);
		v.x -= Camera.main.transform.position.x;
		v.y = 0;	
		Vector3 off = Vector3.forward * (Mathf.Abs(Game.SceneHeight) + Mathf.Abs(Game.SceneZero.y));
		return (v + off/2);
	}
}

/// <summary>
/// Per-crew data passed from PumpCrew into ReconstructEndlessCrews, with CrewQty and AircraftQty
/// defaulting to 1.
/// </summary>
public class EndlessSpawnSchedule
{
	public string PrefabName;
	public string PathName;
	public BonusGemSchedule EnemySetup;
	public GameScene.SpawnPoint SpawnPoint;
	public int ParameterId;
	public float Speed;
	public bool IsBoss;
	public float TimeTrigger;
	public float OffsetZ;
	public int WaveIndex;
	public int CrewId;
	public int CrewQty = 1;
	public int AircraftQty = 1;
}
