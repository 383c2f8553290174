/*
 * Holds the prefab names used to load list-item UI objects. The struct carries no instance data,
 * only static read-only strings.
 */
using System;

public struct KXItemUIStruct
{
	public static readonly String PREFAB_UI_ITEM_SIGN = "KXSignItem";//签到奖励list的ui框
	public static readonly String PREFAB_UI_ITEM_REWARD = "KXRewardItem";//关卡奖励list的ui框
	public static readonly String PREFAB_UI_ITEM_MISSION = "KXMissionItem";//任务奖励list的ui框
	public static readonly String PREFAB_UI_ITEM_SELECT= "KXSelectItem";//挑战界面上的干员选择item
	public static readonly String PREFAB_UI_ITEM_STAGE= "KXStageItem";//三环选关界面的
	public static readonly String PREFAB_UI_ITEM_STAGE_POINT= "KXStagePoint";//三环选关界面的节点
	/// <summary>
	/// This prefab name and the upgrade item name below match the names of the item classes that
	/// drive them.
	/// </summary>
	public static readonly String PREFAB_UI_ITEM_LOTTERY_CARD= "KXLotteryCardItem";
    public static readonly String PREFAB_UI_ITEM_UPGRADE = "KXArmorListItem";//升级页面人物ITEM

}
