/*
 * Tracks the game's missions from the parsed mission CSV, grouped by a type string into main,
 * achievement, event and daily missions. Load must run first, since every list is null until it
 * does. For each type it fills a full list of open missions and a display list that keeps the
 * first mission for each action id. Gameplay code then calls the Check methods, which feed current
 * counters from PlayerInfo or GameData into each matching mission's UpdateProgress and raise the
 * type's notification flag when that call returns true. Raising a flag re-sorts the display list
 * so claimable missions come first, and GetMissionReward claims one mission and puts the next
 * mission with the same action id in its place.
 */
using System;
using System.Collections;
using CsvHelper;
using UnityEngine;
using System.Collections.Generic;

public class MissionContainer:DataLoder
{
	/// <summary>
	/// Mission type codes, matched against MissionModel.MissionType. Load trims the CSV value
	/// before comparing; the other lookups compare it as it is.
	/// </summary>
	public const string MAIN_MISSION = "1";
	public const string ACHIEVE_MISSION = "2";
	public const string EVENT_MISSION = "3";
	public const string DAILY_MISSION = "4";
		
	/// <summary>
	/// The action ids below are matched against MissionModel.ActionID to pick which counter a
	/// mission tracks. -1 matches no action and is the fallback in CheckMainMission.
	/// </summary>
	public const int ACTION_NONE_ID = -1;
	// 主线任务
	public const int MAIN_STAGE_CLEARED_EASY = 10;		// 简单难度通关xx章
	public const int MAIN_STAGE_CLEARED_NORMAL = 11;	// 普通难度通关xx章
	public const int MAIN_STAGE_CLEARED_HARD = 12;		// 高级难度通关xx章
	public const int MAIN_STAGE_ALL_CLEARED_EASY = 13;		// 简单难度通关xx章
	public const int MAIN_STAGE_ALL_CLEARED_NORMAL = 14;	// 普通难度通关xx章
	public const int MAIN_STAGE_ALL_CLEARED_HARD = 15;		// 高级难度通关xx章
	// 成就任务
	public const int ACHIEVE_TOTAL_KILL_ENEMY = 30;		// 累计击杀xx个敌人
	public const int ACHIEVE_TOTAL_CONSUME_DIAMOND = 35;	// 累计消耗x个钻石
	public const int ACHIEVE_REQUIREMENT_ARMOR_LEVEL = 40;	// 合金装甲强化到xx级
	public const int ACHIEVE_ACTIVATE_ARMOR_ONE = 45;		// 激活x类型装甲
	public const int ACHIEVE_ACTIVATE_ARMOR_TWO = 46;		// 激活x类型装甲
	public const int ACHIEVE_ACTIVATE_ARMOR_THREE = 47;		// 激活x类型装甲
	public const int ACHIEVE_ACTIVATE_ARMOR_FOUR = 48;		// 激活x类型装甲
	public const int ACHIEVE_HAVE_PET_COUNT = 50;			// 宠物达成x个
	//活动任务
	public const int EVENT_REQUIREMENT_TOU_UP_RMB = 60;		// 单笔充值达到X元
	public const int EVENT_LUCKYDRAW_COUNT = 61;	// 幸运转盘累计X次
	public const int EVENT_REQUIREMENT_ARMOR_LEVEL = 62;	// 装甲强化到xx级
	public const int EVENT_ARMOR_COUNT = 63;		// 装甲达成x个
	public const int EVENT_TOTAL_CONSUME_DIAMOND = 64;	// 累计消耗x个钻石
	public const int EVENT_BOSS_ONE = 65;		// 双子BOSS
	public const int EVENT_BOSS_TWO = 66;		// 钢铁侠BOSS
	public const int EVENT_BOSS_THREE = 67;		// 白虎BOSS
	public const int EVENT_BOSS_FOUR = 68;		// 墨菲斯托BOSS
	public const int EVENT_BOSS_FIVE = 69;		// 奥丁BOSS
	public const int EVENT_BOSS_SIX = 70;		// 斯塔克勒BOSS
	public const int EVENT_BOSS_SEVEN = 71;		// 复仇者4BOSS
	// 日常任务
	public const int DAILY_UPGRADE_ARMOR = 72;				// 强化装甲
	public const int DAILY_UPGRADE_PET = 73;				// 强化宠物
	public const int DAILY_UPGRADE_SKILL = 74;				// 强化技能
	public const int DAILY_KILL_ENEMY = 80;					// 累计击杀x个敌人
	public const int DAILY_KILL_BOSS = 81;				// 累计击杀x个BOSS
	public const int DAILY_CONSUME_DIAMOND = 90;			// 累计消耗x个钻石
	
	public List<string> CompleteMission = new List<string>();
	private bool isShowToast = true;
	
	/// <summary>
	/// Shared by all instances. It holds every CSV row, open or not, and once it is non-null Load
	/// skips its work on later calls.
	/// </summary>
	private static ArrayList allMissionList;
	
	/// <summary>
	/// Display list for main missions. At load it holds the first open, unclaimed main mission for
	/// each action id, in CSV order until FilterMission re-sorts it. getMissionList returns this
	/// reference, and SetNotification replaces it with a new list instead of changing it in place.
	/// </summary>
	private ArrayList mainMissionList;
	/// <summary>
	/// Every open, unclaimed main mission, including those waiting behind a display mission with
	/// the same action id. GetMissionReward takes successors from here.
	/// </summary>
	private ArrayList allMainMissionList;
	/// <summary>
	/// Set while a main mission is taken to be claimable. CheckNotication reads the four flags
	/// together.
	/// </summary>
	public bool MainNotification;
	
	private ArrayList achieveMissionList;
	private ArrayList allAchieveMissionList;
	public bool AchieveNotification;
	
	private ArrayList eventMissionList;
	private ArrayList allEventMissionList;
	public bool EventNotification;
	
	private ArrayList dailyMissionList;
	private ArrayList allDailyMissionList;
	public bool DailyNotification;
	
	/// <summary>
	/// Orders missions by MissionId for FilterMission.
	/// </summary>
	private	MissionSort missionSort = new MissionSort();
	
	public MissionContainer ()
	{
	}
	
	public bool IsShowToast {
		get {
			return isShowToast; 
		}
		set {
			isShowToast = value; 
		}
	}
	
	/// <summary>
	/// Builds the per-type lists from the CSV. Each mission first refreshes its description, loads
	/// its saved state and checks its event time, in that order, so IsOpen, IsGetReward and
	/// IsComplete are current before it is filed.
	/// </summary>
	public void Load() {
		if(allMissionList == null){
			allMissionList = CsvMgr.GetInstance().CsvParserCollection["Base-MissionSystem.csv"] as ArrayList;
			
			mainMissionList = new ArrayList();
			achieveMissionList = new ArrayList();
			eventMissionList = new ArrayList();
			dailyMissionList = new ArrayList();
			allMainMissionList = new ArrayList();
			allAchieveMissionList = new ArrayList();
			allEventMissionList = new ArrayList();
			allDailyMissionList = new ArrayList();
			
			// Example: open, unclaimed achievement rows A (action 30), B (action 30) and C (action
			// 35) give a full list [A, B, C] and a display list [A, C]. B waits until A is
			// claimed.
			foreach (MissionModel mm in allMissionList) {
				mm.UpdateMissionDesc();
				mm.Load();
				mm.ChceckEventTime();
				// Closed missions go into no list, but they remain in allMissionList, so
				// GetMissionById still finds them.
				if(mm.IsOpen){
					// Main, achievement and event missions are left out once their reward is
					// taken. Daily missions below are filed whether or not they were claimed, so a
					// claimed daily stays listed until FilterDailyMission removes it.
					if(!mm.IsGetReward){
						if (mm.MissionType.Trim ().Equals (MAIN_MISSION)) {
							if(mm.IsComplete) {
								MainNotification = true;
							}
							
							allMainMissionList.Add(mm);
							
							if(!IsExistSameTypeMis(mm, mainMissionList)){
								mainMissionList.Add(mm);
							}
						} else if (mm.MissionType.Trim ().Equals (ACHIEVE_MISSION)) {
							
							if(mm.IsComplete) {
								AchieveNotification = true;
							}
							
							allAchieveMissionList.Add(mm);
							
							if(!IsExistSameTypeMis(mm, achieveMissionList)){
								achieveMissionList.Add(mm);
							}
						} else if (mm.MissionType.Trim ().Equals (EVENT_MISSION)) {
							
							if(mm.IsComplete) {
								EventNotification = true;
							}
							
							allEventMissionList.Add(mm);
							
							if(!IsExistSameTypeMis(mm, eventMissionList)){
								eventMissionList.Add(mm);
							}
						} 
					}
					
					// Daily only raises its flag for a mission that is complete and not yet
					// claimed, the same test the other types get through the outer IsGetReward
					// check.
					if(mm.MissionType.Trim ().Equals (DAILY_MISSION)){
						if(!mm.IsGetReward && mm.IsComplete){
							DailyNotification = true;
						}
						
						allDailyMissionList.Add(mm);
						
						if(!IsExistSameTypeMis(mm, dailyMissionList)){
							dailyMissionList.Add(mm);
						}
					}
				}
			}
			
			// Only types with something to claim are sorted here. The rest keep CSV order until a
			// later SetNotification(type, true).
			if(MainNotification){
				mainMissionList = FilterMission(mainMissionList);
			}
			
			if(AchieveNotification){
				achieveMissionList = FilterMission(achieveMissionList);
			}
			
			if(EventNotification){
				eventMissionList = FilterMission(eventMissionList);
			}
			
			if(DailyNotification){
				dailyMissionList = FilterMission(dailyMissionList);
			}
		}
	}
	
	/// <summary>
	/// Returns true when any mission in mList has the same ActionID. The scan does not stop early,
	/// so it always walks the whole list.
	/// </summary>
	private bool IsExistSameTypeMis(MissionModel mm, ArrayList mList){
		bool result = false;
		foreach(MissionModel model in mList){
			if(model.ActionID == mm.ActionID){
				result = true;
			}
		}
		return result;
	}
	
	/// <summary>
	/// Adds the single top-up amount to the progress of every open top-up event mission. It does
	/// nothing when no such mission is open.
	/// </summary>
	public void CheckEventMission(){
		// CheckEventMissionTime is true when at least one event display mission is open; otherwise
		// nothing is counted.
		if(!CheckEventMissionTime())
			return;
		foreach(MissionModel mm in eventMissionList){
			// The top-up amount is added to the mission's current progress, so each call counts
			// the amount again.
			if(mm.IsOpen && mm.ActionID == EVENT_REQUIREMENT_TOU_UP_RMB && mm.UpdateProgress(mm.CompleteProgress+PlayerInfo.Singleton.SingleTopup)){
				SetNotification(EVENT_MISSION, true);
			}
		}
	}
	
	/// <summary>
	/// The pattern used by every check below. The display list decides the notification. The full
	/// list then gets the same value so the hidden successors are already up to date when they
	/// replace a claimed one. The top-up adds to the progress, so the second loop skips the display
	/// missions, which the first has counted.
	/// </summary>
	public void CheckTopUpRmb(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		// SetNotification inside this loop replaces the eventMissionList field with a new list
		// rather than the one being enumerated, so the foreach is not disturbed.
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_REQUIREMENT_TOU_UP_RMB 
				&& mission.UpdateProgress(mission.CompleteProgress+PlayerInfo.Singleton.SingleTopup)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_REQUIREMENT_TOU_UP_RMB && !list.Contains(mission)){
				mission.UpdateProgress(mission.CompleteProgress+PlayerInfo.Singleton.SingleTopup);
			}
		}
	}
	
	public void CheckLuckyDarwCount(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_LUCKYDRAW_COUNT 
				&& mission.UpdateProgress(PlayerInfo.Singleton.TotalLuckyDrawCountEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		// Lucky draw, armor level, armor count, diamond and boss counters are totals passed as
		// absolute values, so the full-list loop needs no Contains check; display missions just
		// receive the same total a second time.
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_LUCKYDRAW_COUNT){
				mission.UpdateProgress(PlayerInfo.Singleton.TotalLuckyDrawCountEventTime);
			}
		}
	}
	
	public void CheckUpgradeArmorEvent(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_REQUIREMENT_ARMOR_LEVEL 
				&& mission.UpdateProgress(GameData.Singleton.GangContainer.GangMaxLevel)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_REQUIREMENT_ARMOR_LEVEL){
				mission.UpdateProgress(GameData.Singleton.GangContainer.GangMaxLevel);
			}
		}
	}
	
	public void CheckArmorCount(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_ARMOR_COUNT 
				&& mission.UpdateProgress(GameData.Singleton.GangContainer.HaveArmorCount)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_ARMOR_COUNT){
				mission.UpdateProgress(GameData.Singleton.GangContainer.HaveArmorCount);
			}
		}
	}
	
	public void CheckConsumeDiamondEvent(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_TOTAL_CONSUME_DIAMOND 
				&& mission.UpdateProgress(PlayerInfo.Singleton.TotalDiamondEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_TOTAL_CONSUME_DIAMOND){
				mission.UpdateProgress(PlayerInfo.Singleton.TotalDiamondEventTime);
			}
		}
	}
	
	public void CheckKillBossOne(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_ONE 
				&& mission.UpdateProgress(PlayerInfo.Singleton.KillBossOneEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_ONE){
				mission.UpdateProgress(PlayerInfo.Singleton.KillBossOneEventTime);
			}
		}
	}
	
	public void CheckKillBossTwo(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_TWO 
				&& mission.UpdateProgress(PlayerInfo.Singleton.KillBossTwoEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_TWO){
				mission.UpdateProgress(PlayerInfo.Singleton.KillBossTwoEventTime);
			}
		}
	}
	
	public void CheckKillBossThree(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_THREE 
				&& mission.UpdateProgress(PlayerInfo.Singleton.KillBossThreeEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_THREE){
				mission.UpdateProgress(PlayerInfo.Singleton.KillBossThreeEventTime);
			}
		}
	}
	
	public void CheckKillBossFour(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_FOUR 
				&& mission.UpdateProgress(PlayerInfo.Singleton.KillBossFourEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_FOUR){
				mission.UpdateProgress(PlayerInfo.Singleton.KillBossFourEventTime);
			}
		}
	}
	
	public void CheckKillBossFive(){
		ArrayList list = getMissionList(MissionContainer.EVENT_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.EVENT_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_FIVE 
				&& mission.UpdateProgress(PlayerInfo.Singleton.KillBossFiveEventTime)){
				SetNotification(MissionContainer.EVENT_MISSION, true);
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == EVENT_BOSS_FIVE){
				mission.UpdateProgress(PlayerInfo.Singleton.KillBossFiveEventTime);
			}
		}
	}
	
	#region 战斗结束
	/// <summary>
	/// Chapter 0 skips main missions, but the kill-count achievement is still checked after every
	/// battle.
	/// </summary>
	public void CheckBattleResultMission(StageInfo si) {
		if(si.ChapterID != 0){
			CheckMainMission(si);
		}
		CheckKillEnemy();
	}
	
	/// <summary>
	/// Handles both the chapter-cleared and the all-cleared main missions for the stage's
	/// difficulty.
	/// </summary>
	private void CheckMainMission(StageInfo si) {
		ArrayList list = getMissionList(MissionContainer.MAIN_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.MAIN_MISSION);
		ArrayList temp = list;
		// Two passes. When i is 0 it scans the display list; when i is 1 it scans the full list,
		// so successors hidden behind a display mission carry the same progress. Display missions
		// are met in both passes unless the first pass completed them.
		for(int i = 0; i < 2; i++){
			foreach(MissionModel mission in temp){
				if(!mission.IsComplete){
					int actionId = MissionContainer.ACTION_NONE_ID;
					if(si.SDifficulty == StageDifficulty.EASY){
						actionId = MissionContainer.MAIN_STAGE_CLEARED_EASY;
					} else if(si.SDifficulty == StageDifficulty.NORMAL){
						actionId = MissionContainer.MAIN_STAGE_CLEARED_NORMAL;
					} else if(si.SDifficulty == StageDifficulty.HARD){
						actionId = MissionContainer.MAIN_STAGE_CLEARED_HARD;
					} else {
						// An unknown difficulty leaves actionId at -1. The ALL_CLEARED branches
						// below still check their own difficulty.
						Game.Singleton.LogError("没有该类型的关卡", null);
					}
	
					if(mission.ActionID == actionId){
						// Progress is the number of chapters counted as cleared. The last stage of
						// chapter 3 gives 3, and any other stage of chapter 3 gives 2.
						if(mission.UpdateProgress(si.IsLastStage ? si.ChapterID : si.ChapterID-1)){
							SetNotification(mission.MissionType, true);
							// Completing a chapter-cleared mission while on chapter 1 opens boss
							// mode; BossModeOpenAction itself only acts the first time.
							if(si.ChapterID == 1){
								BossModeOpenAction();
							}
						}
					} else if(mission.ActionID == MissionContainer.MAIN_STAGE_ALL_CLEARED_EASY && si.SDifficulty == StageDifficulty.EASY){
						if(mission.UpdateProgress(si.IsLastStage ? si.ChapterID : si.ChapterID-1)){
							SetNotification(mission.MissionType, true);
						}
					} else if(mission.ActionID == MissionContainer.MAIN_STAGE_ALL_CLEARED_NORMAL && si.SDifficulty == StageDifficulty.NORMAL){
						if(mission.UpdateProgress(si.IsLastStage ? si.ChapterID : si.ChapterID-1)){
							SetNotification(mission.MissionType, true);
						}
					} else if(mission.ActionID == MissionContainer.MAIN_STAGE_ALL_CLEARED_HARD && si.SDifficulty == StageDifficulty.HARD){
						if(mission.UpdateProgress(si.IsLastStage ? si.ChapterID : si.ChapterID-1)){
							SetNotification(mission.MissionType, true);
						}
					}
				}
			}
			temp = allList;
		}
	}
	
	/// <summary>
	/// Sets the flag before building the dialog, so later calls do nothing. The dialog prefab is
	/// loaded and given the lobby id to switch to, with a zero vector.
	/// </summary>
	private void BossModeOpenAction(){
		if(!PlayerInfo.Singleton.BossModeIsOpen){
			PlayerInfo.Singleton.BossModeIsOpen = true;
			
			int switchId = Lobby.BOSS_MODE;
			string title = "BOSS模式";
			string text = "[ffd200]首领试炼[ffffff]已开启，我们去看看吧！";
			Vector4 vector = Vector4.zero;
			
			GameObject go = AssetsManager.Singleton.LoadObjectFromPath("Dialog_SecondTutorial", "Prefabs/UI/Dialog", true);
			DialogueSecondTutorial d = go.GetComponent<DialogueSecondTutorial>();
			d.CreateDialogue(go, title, text, switchId, vector, false);
		}
	}
	
	/// <summary>
	/// Same one-time pattern as BossModeOpenAction, gated on EndlessModeIsOpen.
	/// </summary>
	public void EndlessModeOpenAction(){
		if(!PlayerInfo.Singleton.EndlessModeIsOpen){
			PlayerInfo.Singleton.EndlessModeIsOpen = true;
			
			int switchId = Lobby.ENDLESS_MODE;
			string title = "无尽模式";
			string text = "[ffd200]无尽模式[ffffff]已开启，我们去看看吧！";
			Vector4 vector = Vector4.zero;
			
			GameObject go = AssetsManager.Singleton.LoadObjectFromPath("Dialog_SecondTutorial", "Prefabs/UI/Dialog", true);
			DialogueSecondTutorial d = go.GetComponent<DialogueSecondTutorial>();
			d.CreateDialogue(go, title, text, switchId, vector, false);
		}
	}
	
	/// <summary>
	/// Opens the normal difficulty once. It shows a toast, then a bubble dialog whose object is
	/// stored on GameScene so it can be reached later. The last CreateDialogue argument is true
	/// here and false in the boss and endless dialogs.
	/// </summary>
	public void NormalModeOpenAction(){
		if(!PlayerInfo.Singleton.NormalModeIsOpen){
			PlayerInfo.Singleton.NormalModeIsOpen = true;
			
			GameScene.Singleton.mLobby.ShowToast("您已达成条件，精英难度开启");
			
			// Two different unlock dialogs pass the same switch id. They differ only in text and
			// in the highlight rectangle given in the vector.
			int switchId = Lobby.STAGE_SELECT;
			string title = "精英难度";
			string text = "[ffd200]新的难度[ffffff]开启了，难度越高，奖励越多哦。点这里，我们去看看吧！";
			
			Vector4 vector = new Vector4(514, 270, 128, 128);
			
			GameObject go = AssetsManager.Singleton.LoadObjectFromPath("Dialog_SecondBubble", "Prefabs/UI/Dialog", true);
			GameScene.Singleton.mDialog_SecondBubble = go;
			DialogueSecondTutorial d = go.GetComponent<DialogueSecondTutorial>();
			d.CreateDialogue(go, title, text, switchId, vector, true);
		}
	}
	
	/// <summary>
	/// Same flow as NormalModeOpenAction for the hard difficulty, gated on HardModeIsOpen and using
	/// its own rectangle.
	/// </summary>
	public void HardModeOpenAction(){
		if(!PlayerInfo.Singleton.HardModeIsOpen){
			PlayerInfo.Singleton.HardModeIsOpen = true;
			
			GameScene.Singleton.mLobby.ShowToast("您已达成条件，大师难度开启");
			
			int switchId = Lobby.STAGE_SELECT;
			string title = "大师难度";
			string text = "[ffd200]新的难度[ffffff]开启了，难度越高，奖励越多哦。点这里，我们去看看吧！";
			
			Vector4 vector = new Vector4(512, 380, 128, 128);
			
			GameObject go = AssetsManager.Singleton.LoadObjectFromPath("Dialog_SecondBubble", "Prefabs/UI/Dialog", true);
			GameScene.Singleton.mDialog_SecondBubble = go;
			DialogueSecondTutorial d = go.GetComponent<DialogueSecondTutorial>();
			d.CreateDialogue(go, title, text, switchId, vector, true);
		}
	}
	
	/// <summary>
	/// Pushes the lifetime kill total into kill-enemy achievements. Only the display loop raises
	/// the notification.
	/// </summary>
	public void CheckKillEnemy() {
		ArrayList list = getMissionList(MissionContainer.ACHIEVE_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.ACHIEVE_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_TOTAL_KILL_ENEMY 
				&& mission.UpdateProgress(PlayerInfo.Singleton.TotalKill)){
				SetNotification(mission.MissionType, true);
			}
		}
		
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_TOTAL_KILL_ENEMY){
				mission.UpdateProgress(PlayerInfo.Singleton.TotalKill);
			}
		}
	}
	#endregion

	#region 其他事件完成
	public void CheckConsumeDiamond() {
		ArrayList list = getMissionList(MissionContainer.ACHIEVE_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.ACHIEVE_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_TOTAL_CONSUME_DIAMOND 
				&& mission.UpdateProgress(PlayerInfo.Singleton.ConsumedDiamond)){
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_TOTAL_CONSUME_DIAMOND){
				mission.UpdateProgress(PlayerInfo.Singleton.ConsumedDiamond);
			}
		}
	}
	
	public void CheckUpgradeArmor() {
		ArrayList list = getMissionList(MissionContainer.ACHIEVE_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.ACHIEVE_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_REQUIREMENT_ARMOR_LEVEL 
				&& mission.UpdateProgress(GameData.Singleton.GangContainer.GangMaxLevel)){
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_REQUIREMENT_ARMOR_LEVEL){
				mission.UpdateProgress(GameData.Singleton.GangContainer.GangMaxLevel);
			}
		}
	}
	
	/// <summary>
	/// Armor activation achievements are all-or-nothing. A mission completes when any bought,
	/// non-null gang's ArmorM.Id equals the mission's Condition, and its progress jumps straight to
	/// CompleteTotal.
	/// </summary>
	public void CheckActivateArmor() {
		ArrayList list = getMissionList(MissionContainer.ACHIEVE_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.ACHIEVE_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete){
				if(mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_ONE||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_TWO||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_THREE||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_FOUR){
					
					foreach(Gang gang in GameData.Singleton.GangContainer.GangList){
						if(gang != null && gang.IsBuy && gang.ArmorM.Id == mission.Condition){
							if(mission.UpdateProgress(mission.CompleteTotal)){
								SetNotification(mission.MissionType, true);
							}
							// Stops at the first matching gang, since one match is enough.
							break;
						}
					}
				}
			}
		}
		
		// Unlike the other checks, this full-list pass also raises the notification when it
		// completes a mission.
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete){
				if(mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_ONE||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_TWO||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_THREE||
					mission.ActionID == MissionContainer.ACHIEVE_ACTIVATE_ARMOR_FOUR){
					
					foreach(Gang gang in GameData.Singleton.GangContainer.GangList){
						if(gang != null && gang.IsBuy && gang.ArmorM.Id == mission.Condition){
							if(mission.UpdateProgress(mission.CompleteTotal)){
								SetNotification(mission.MissionType, true);
							}
							break;
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Sets pet-count achievements to the current number of owned pets.
	/// </summary>
	public void CheckHavePetCount() {
		ArrayList list = getMissionList(MissionContainer.ACHIEVE_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.ACHIEVE_MISSION);
		foreach(MissionModel mission in list){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_HAVE_PET_COUNT 
				&& mission.UpdateProgress(GameData.Singleton.GangContainer.HavePetCount)){
				SetNotification(mission.MissionType, true);
			}
		}
		
		foreach(MissionModel mission in allList){
			if(!mission.IsComplete && mission.ActionID == MissionContainer.ACHIEVE_HAVE_PET_COUNT){
				mission.UpdateProgress(GameData.Singleton.GangContainer.HavePetCount);
			}
		}
	}
	
	/// <summary>
	/// Updates daily missions of one action id from the matching daily counter in PlayerInfo. An id
	/// that is not one of the six daily constants updates nothing, even when a mission's ActionID
	/// equals it.
	/// </summary>
	public void CheckDailyMissionById(int id){
		ArrayList list = getMissionList(MissionContainer.DAILY_MISSION);
		ArrayList allList = getAllMissionList(MissionContainer.DAILY_MISSION);
		ArrayList temp = list;
		// Same two-pass walk as CheckMainMission: first the display list, then the full list.
		for(int i = 0; i < 2; i++){
			foreach(MissionModel mission in temp){
				if(!mission.IsComplete && mission.ActionID == id){
					if(id == MissionContainer.DAILY_UPGRADE_ARMOR){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyUpgradeArmor)){
							SetNotification(mission.MissionType, true);
						}
					} else if(id == MissionContainer.DAILY_UPGRADE_PET){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyUpgradePet)){
							SetNotification(mission.MissionType, true);
						}
					} else if(id == MissionContainer.DAILY_UPGRADE_SKILL){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyUpgradeSkill)){
							SetNotification(mission.MissionType, true);
						}
					} else if(id == MissionContainer.DAILY_KILL_ENEMY){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyKillEnemy)){
							SetNotification(mission.MissionType, true);
						}
					} else if(id == MissionContainer.DAILY_KILL_BOSS){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyKillBoss)){
							SetNotification(mission.MissionType, true);
						}
					} else if(id == MissionContainer.DAILY_CONSUME_DIAMOND){
						if(mission.UpdateProgress(PlayerInfo.Singleton.DailyConsumeDiamond)){
							SetNotification(mission.MissionType, true);
						}
					}
				}
			}
			temp = allList;
		}
	}
	#endregion
	
	#region
	/// <summary>
	/// Returns the live display list for a type, or null for an unknown type string, so callers
	/// that iterate the result need a known type.
	/// </summary>
	public ArrayList getMissionList(string missionType) {
		if (missionType.Equals (MAIN_MISSION)) {
			return mainMissionList;
		} else if (missionType.Equals (ACHIEVE_MISSION)) {
			return achieveMissionList;
		} else if (missionType.Equals (EVENT_MISSION)) {
			return eventMissionList;
		} else if (missionType.Equals (DAILY_MISSION)) {
			return dailyMissionList;
		}
		return null;
	}
	
	/// <summary>
	/// Full-list counterpart of getMissionList, also null for unknown types.
	/// </summary>
	public ArrayList getAllMissionList(string missionType) {
		if (missionType.Equals (MAIN_MISSION)) {
			return allMainMissionList;
		} else if (missionType.Equals (ACHIEVE_MISSION)) {
			return allAchieveMissionList;
		} else if (missionType.Equals (EVENT_MISSION)) {
			return allEventMissionList;
		} else if (missionType.Equals (DAILY_MISSION)) {
			return allDailyMissionList;
		}
		return null;
	}
	
	/// <summary>
	/// Stores the flag for the type. When the flag is true the display list is rebuilt by
	/// FilterMission so claimable missions move to the front. A false value leaves the order as it
	/// is, and an unknown type changes nothing.
	/// </summary>
	private void SetNotification(string missionType, bool notification) {
		
		if (missionType.Equals (MAIN_MISSION)) {
			MainNotification = notification;
			if(notification){
				mainMissionList = FilterMission(mainMissionList);
			}
		} else if (missionType.Equals (ACHIEVE_MISSION)) {
			AchieveNotification = notification;
			if(notification){
				achieveMissionList = FilterMission(achieveMissionList);
			}
		} else if (missionType.Equals (EVENT_MISSION)) {
			EventNotification = notification;
			if(notification){
				eventMissionList = FilterMission(eventMissionList);
			}
		} else if (missionType.Equals (DAILY_MISSION)) {
			DailyNotification = notification;
			if(notification){
				dailyMissionList = FilterMission(dailyMissionList);
			}
		}
	}
	
	/// <summary>
	/// Returns a new list: complete and unclaimed missions first, then the rest, each group sorted
	/// by ascending MissionId. Example: display ids 5 (claimable), 2 (not) and 3 (claimable) become
	/// [3, 5, 2].
	/// </summary>
	private ArrayList FilterMission(ArrayList list){
		ArrayList result = new ArrayList();
		ArrayList yesList = new ArrayList();
		ArrayList noList = new ArrayList();
		// Each element is cast with as, so the list must hold only MissionModel objects.
		for (int i = 0, len = list.Count; i < len; i++) {
			MissionModel mm = list[i] as MissionModel;
			if(mm.IsComplete && !mm.IsGetReward){
				yesList.Add(mm);
			}else{
				noList.Add(mm);
			}
		}
		
		yesList.Sort(missionSort);
		noList.Sort(missionSort);
		
		foreach(MissionModel mm in yesList){
			result.Add(mm);
		}
		foreach(MissionModel mm in noList){
			result.Add(mm);
		}
		return result;
	}
	
	/// <summary>
	/// Returns whether any type has a claimable mission. When GameData's STime is null, the daily
	/// and event flags are cleared first, so only the main and achievement flags can make this
	/// true.
	/// </summary>
	public bool CheckNotication(){
		if(GameData.Singleton.STime == null){
			DailyNotification = false;
			EventNotification = false;
		}
		
		if(!MainNotification && !AchieveNotification && !EventNotification && !DailyNotification){
			return false;
		}
		return true;
	}
	
	
	/// <summary>
	/// Claims mm's reward, then swaps in its successor. Example: display [A (action 30), C (action
	/// 35)] and full [A, B, C]. Claiming A removes it from both lists, inserts B at index 0 to give
	/// [B, C], and the flag is then recomputed from the new display list.
	/// </summary>
	public void GetMissionReward(MissionModel mm){
		mm.GetReward();

		ArrayList missionList = getMissionList(mm.MissionType);
		// This local is the per-type full list, not the static field of the same name.
		ArrayList allMissionList = getAllMissionList(mm.MissionType);
	
		// Ends at the last display position whose action id matches. It stays 0 if none matches,
		// so a successor would go to the front.
		int index = 0;
		for(int i = 0; i < missionList.Count; i++){
			MissionModel temp = missionList[i] as MissionModel;
			if(temp.ActionID == mm.ActionID)
				index = i;
		}
		missionList.Remove(mm);
		allMissionList.Remove(mm);

		// The first remaining mission in the full list with the same action id becomes the
		// successor. If none is left, the display list just shrinks.
		foreach(MissionModel temp in allMissionList){
			if(temp.ActionID == mm.ActionID){
				missionList.Insert(index, temp);
				break;
			}
		}
		
		// The flag is recomputed rather than left set, so claiming the last claimable mission
		// turns it off.
		bool hasRewardToClaim = false;
		foreach(MissionModel temp in missionList){
			if(temp.IsComplete && !temp.IsGetReward){
				hasRewardToClaim = true;
				break;
			}
		}
		SetNotification(mm.MissionType, hasRewardToClaim);
	}
	
	/// <summary>
	/// Linear search of the static CSV list, including closed missions. Returns null when the id is
	/// absent or when Load has not run yet, and logs in the latter case.
	/// </summary>
	public MissionModel GetMissionById(int id){
		if(allMissionList != null){
			for(int i = 0, len = allMissionList.Count; i < len; i++){
				MissionModel mm = allMissionList[i] as MissionModel;
				if(mm.MissionId == id)
					return mm;
			}
		} else {
			Game.Singleton.LogError("mission data is missing", null);
		}
		return null;
	}
	
	/// <summary>
	/// Re-runs each event display mission's time check, which can change the IsOpen value read by
	/// CheckEventMissionTime and CheckEventMission.
	/// </summary>
	public void HandlerEventMissionTime(){
		foreach(MissionModel mm in eventMissionList){
			mm.ChceckEventTime();
		}
	}
	
	public bool CheckEventMissionTime(){
		foreach(MissionModel mm in eventMissionList){
			if(mm.IsOpen){
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Clears the daily flag and resets only the missions in the daily display list.
	/// </summary>
	public void ResetDailyMission(){
		DailyNotification = false;
		foreach(MissionModel mm in dailyMissionList){
			mm.ResetMission();
		}
	}
	
	public void FilterDailyMission(){
		// The index advances only when nothing is removed, so adjacent rewarded missions are both
		// removed. For [X claimed, Y claimed, Z], i stays at 0 twice and the list ends as [Z].
		for(int i = 0; i < dailyMissionList.Count;){
			MissionModel mm = dailyMissionList[i] as MissionModel;
			if(mm.IsGetReward){
				dailyMissionList.RemoveAt(i);
			}else{
				i ++;
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Compares by MissionId only. Equal ids return 0, and any argument that is not a MissionModel
	/// makes the cast throw.
	/// </summary>
	private class MissionSort:IComparer  {
		
		public MissionSort ()
		{
		}
		
		public int Compare(object x, object y)  {
			MissionModel m1=(MissionModel)x;
			MissionModel m2=(MissionModel)y;
			
			if(m1.MissionId < m2.MissionId){
				return -1;
			}else if(m1.MissionId > m2.MissionId){
				return 1;
			}else{
				return 0;
			}
		}
	}
}
