/*
 * The base for game modes. It holds spawn schedule lists for subclasses to fill, plus virtual
 * hooks. By default those hooks return Invalid, difficulty 1, EASY, 0 recommended power, a null
 * background and an empty item list.
 */
using UnityEngine;
using System.Collections.Generic;

public class GameMode 
{
    public enum GameType
    {
        Story = 0,
        BossMode = 1,
        Endless = 2,//无尽模式
		
		Invalid = 10
    }
    
    /// <summary>
    /// Crew lookups search this group list before the wave list.
    /// </summary>
    protected List<AircraftGroupSpawnSchedule> mAircraftGroup2Spawns = new List<AircraftGroupSpawnSchedule>();
    public List<AircraftGroupSpawnSchedule> AircraftGroup2Spawns
    {
        get { return mAircraftGroup2Spawns; }
    }
    
    protected List<AircraftGroupSpawnSchedule> mAircraftWave2Spawns = new List<AircraftGroupSpawnSchedule>();
    public List<AircraftGroupSpawnSchedule> AircraftWave2Spawns
    {
        get { return mAircraftWave2Spawns; }
    }
    
    protected List<AircraftSpawnSchedule> mAllAircraftSpawnSchedules = new List<AircraftSpawnSchedule>();
    public List<AircraftSpawnSchedule> AllAircraftSpawnSchedules
    {
        get { return mAllAircraftSpawnSchedules; }
    }

    public GameMode()
    { }
    
    public virtual GameType GetGameType()
    {
        return GameType.Invalid;
    }
    
    public virtual void LoadGame()
    { }
    
    public virtual void ReconstructStage()
    { }

    public virtual int GetDiffLevel() { return 1; }
    public virtual StageDifficulty GetSDifficulty() { return StageDifficulty.EASY; }
    public virtual float GetRecommendCombatPower() { return 0f; }
    public virtual string GetStageBg() { return null; }
    /// <summary>
    /// Returns a new empty list on each call, so a caller adding to it affects no other caller.
    /// </summary>
    public virtual List<WaveItemInfo> GetStageItems() { return new List<WaveItemInfo>(); }

    /// <summary>
    /// A linear search that returns the first schedule whose mCrewId matches, checking the group
    /// list first. An id present in both lists resolves to the group entry, and an absent id
    /// returns null.
    /// </summary>
    protected AircraftGroupSpawnSchedule FindAircraftCrew(int crewId)
    {
        for (int i = 0;i < mAircraftGroup2Spawns.Count;i++)
        {
            if (mAircraftGroup2Spawns[i].mCrewId == crewId)
            {
                return mAircraftGroup2Spawns[i];
            }    
        }

        for (int i = 0;i < mAircraftWave2Spawns.Count;i++)
        {
            if (mAircraftWave2Spawns[i].mCrewId == crewId)
            {                
                return mAircraftWave2Spawns[i];
            }    
        }
        
        return null;
    }
}
