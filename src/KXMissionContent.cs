/*
 * Lists one mission type's open, unclaimed missions as grid rows and handles the two buttons on
 * each row. UIStart builds one row per such mission. UpdateData later rebinds the existing rows
 * without creating any, and TakenCallback removes or rebinds rows after a reward is claimed. Rows
 * report clicks through GoCallback and TakenCallback, which reach the owning KXMissionPanel set by
 * SetMissionPanel; without that panel, Go clicks do nothing. For types "3" and "4", NetStatusGo is
 * shown instead of rows when the server time is unknown at UIStart.
 */
using System.Collections;
using UnityEngine;
using LitJson;
using DG.Tweening;

public class KXMissionContent : KXUI
{
    /// <summary>
    /// Key passed to the mission container; "3" and "4" are the only types that need the server
    /// time.
    /// </summary>
    public string MissionType;
    public UIGrid Grid;
    public GameObject NetStatusGo;

    KXMissionPanel mKXMissionPanel;
    /// <summary>
    /// Set once in UIStart. While it is true, UpdateData leaves the grid untouched, and since
    /// UpdateData only rebinds rows and never builds them, no rows appear later either.
    /// </summary>
    bool lacksServerTime;

    protected override void UIStart()
    {
        if (MissionType == "4" || MissionType == "3")
        {
            lacksServerTime = GameData.Singleton.STime == null;
        }else{
            lacksServerTime = false;
        }
        SetGOActive(NetStatusGo , lacksServerTime);

        if (!lacksServerTime)
        {
            ArrayList MissionList = GameData.Singleton.MissionContainer.getMissionList(MissionType);
            if (MissionList != null)
            {
                int missionCount = MissionList.Count;
                for (int j = 0; j < missionCount; j++)
                {
                    MissionModel mm = MissionList[j] as MissionModel;
                    if (mm.IsOpen && !mm.IsGetReward)
                    {
                        GameObject mission = BuildAndAddChild(Grid.gameObject, KXItemUIStruct.PREFAB_UI_ITEM_MISSION);
                        if (mission != null && mm != null)
                        {
                            KXMissionItem mi = mission.GetComponent<KXMissionItem>();
                            mi.SetMission(mm);
                            mi.GoListener = GoCallback;
                            mi.TakenListener = TakenCallback;
                        }
                    }
                }
                Grid.repositionNow = true;
            }
        }
    }

    /// <summary>
    /// Rebinds each grid row, in order, to the next open, unclaimed mission of the current list, the
    /// missions UIStart builds rows for; rows past the list's end keep their mission.
    /// </summary>
    public void UpdateData()
    {
        if (!lacksServerTime)
        {
            ArrayList MissionList = GameData.Singleton.MissionContainer.getMissionList(MissionType);
            int count = Grid.transform.childCount;
            int j = 0;
            for (int i = 0; i < count; i++)
            {
                GameObject mission = Grid.transform.GetChild(i).gameObject;
                KXMissionItem mi = mission.GetComponent<KXMissionItem>();
                if (mi != null)
                {
                    for (; j < MissionList.Count; j++)
                    {
                        MissionModel mm = MissionList[j] as MissionModel;
                        if (mm.IsOpen && !mm.IsGetReward)
                        {
                            mi.SetMission(mm);
                            // The break skips the for loop's own increment, so j is moved past the
                            // bound mission here; without this, the next row would get the same
                            // mission. Example: with list [A claimed, B, C] and two rows, row 0
                            // skips A and takes B (j becomes 2), and row 1 takes C.
                            j++;
                            break;
                        }
                    }
                }
            }
        }
    }

    public void SetMissionPanel(KXMissionPanel m)
    {
        mKXMissionPanel = m;
    }

    void GoCallback(KXMissionItem mi)
    {
        if (mKXMissionPanel != null)
        {
            mKXMissionPanel.SwitchPanel(mi.MissionModel.SwitchId);
        }
    }

    void TakenCallback(KXMissionItem mi)
    {
        // Kept before any rebinding, because UpdateData may give this same row another mission and
        // the toast must name the claimed one.
        MissionModel taken = mi.MissionModel;
        int count = Grid.transform.childCount;
        for (int i = 0; i < count; i++)
        {
            GameObject mission = Grid.transform.GetChild(i).gameObject;
            KXMissionItem rowItem = mission.GetComponent<KXMissionItem>();
            if (rowItem != null && mi.MissionModel.MissionId == rowItem.MissionModel.MissionId)
            {
                if (mission != null)
                {
                    // Counts missions in the type's full list, not only the open ones, that share
                    // the claimed mission's ActionID. If there are none, the row is destroyed;
                    // otherwise every row is rebound in order, which may hand this row the next
                    // mission.
                    ArrayList MissionList = GameData.Singleton.MissionContainer.getAllMissionList(MissionType);
                    int sameActionCount = 0;
                    foreach (MissionModel mm in MissionList)
                    {
                        if (mm.ActionID == mi.MissionModel.ActionID)
                        {
                            sameActionCount += 1;
                        }
                    }
                    if (sameActionCount == 0)
                    {
                        GameObject.Destroy(mission);
                        Grid.repositionNow = true;
                    }else{
                        UpdateData();
                    }

                    if (mKXMissionPanel != null)
                    {
                        mKXMissionPanel.UpdateNotification();
                    }
                    mKXMissionPanel.ShowToast("[ffffff]" + taken.BonusItem + "[ffff00]*" + taken.Qty);
                }
                break;
            }
        }
    }
}
