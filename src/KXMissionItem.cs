/*
 * Row for one mission. SetMission writes the description, reward and progress and chooses which
 * button shows. Go reports a tap to GoListener. Taken claims the reward through the mission
 * container and then tells TakenListener. UpdateData redraws from the stored model.
 */
using UnityEngine;
using System;

public class KXMissionItem : KXUI {
    public UILabel MissionDesc;
    public UILabel MissionDescShadow;
    public UILabel MissionReward;
    public UILabel MissionRewardShadow;
    public UILabel MissionProgress;
    public GameObject GoGameObject;
    public GameObject TakenGameObject;

    private MissionModel missionModel;
    public MissionModel MissionModel {
        get { return missionModel; }
    }

    public Action<KXMissionItem> TakenListener {
        get;
        set;
    }

    public Action<KXMissionItem> GoListener {
        get;
        set;
    }

    public void SetMission(MissionModel mm) {
        if (mm != null) {
            missionModel = mm;
            MissionDesc.text = mm.MissionDesc;
            MissionDescShadow.text = mm.MissionDesc;
            MissionReward.text = "奖励 : " + mm.BonusItem + "*[ffff00]" + mm.Qty;
            MissionRewardShadow.text = "奖励 : " + mm.BonusItem + "*[ffff00]" + mm.Qty;
            // Progress reads as done over total, for example 3/5.
            MissionProgress.text = mm.CompleteProgress + "/" + mm.CompleteTotal;
            // An incomplete mission shows Go. A complete but unclaimed mission shows the take
            // button. A complete and claimed mission shows neither.
            if (mm.IsComplete) {
                if (mm.IsGetReward) {
                    SetGOActive(GoGameObject, false);
                    SetGOActive(TakenGameObject, false);
                }
                else {
                    SetGOActive(GoGameObject, false);
                    SetGOActive(TakenGameObject, true);
                }
            }
            else {
                SetGOActive(GoGameObject, true);
                SetGOActive(TakenGameObject, false);
            }
        }
        //首页连续3天登陆奖励和连续7天登陆奖励特殊处理，不显示前往按钮
        if (mm != null && mm.SwitchId == Lobby.PANEL_NONE)
        {
            SetGOActive(GoGameObject, false);
        }
    }

    public void UpdateData() {
        SetMission(missionModel);
    }

    public void Go() {
        // Go and Taken both read missionModel for the event name, so SetMission must have run with
        // a non-null model first.
        DCEvent.onEvent("点击前往"+missionModel.MissionDesc+"按钮");
        if (GoListener != null) {
            GoListener(this);
        }
    }

    public void Taken() {
        DCEvent.onEvent("点击获取奖励"+missionModel.MissionDesc+"按钮");
        // The listener runs only after the claim call returns, so it can redraw the row through
        // UpdateData.
        GameData.Singleton.MissionContainer.GetMissionReward(missionModel);

        if (TakenListener != null) {
            TakenListener(this);
        }
    }
}
