/*
 * Swaps heroes in two phases, each run by mCurAction. Into, called from SpellCast, sets the old
 * hero to ATTACK and picks a spot 2 units left or right of the stay point, on the owner's side. It
 * switches the scene to gang AfterSwitchGangID and selects beforeSwitchGangID in the gang
 * container. Each frame it then eases the old hero toward that spot and pushes the new hero
 * forward up to the stay point. Leave sets the old hero to IDLE and moves it forward until it
 * leaves the scene or 6 seconds pass, then hides it. mTimeDt times whichever phase is running.
 */
using UnityEngine;

/// <summary>
/// 跑到战斗区域，等待,切换英雄。,跑走
/// </summary>
public class SwitchArmor : Ability
{
    bool mAfterSwitch;
    float mTimeDt;
    public int beforeSwitchGangID;
    public int AfterSwitchGangID;
    SuperMan mSuperMan;
    SuperMan mNewSuperMan;
    Vector3 mDestination;
    public SwitchArmor(Actor actor) : base(actor)
    {
        Debug.Log("init-->SwitchArmor: ");
        // The cast throws if the actor is not a SuperMan.
        mSuperMan = (SuperMan)actor;
    }
    void Into(float dt)
    {
        mTimeDt += dt;
        // The phase ends when both heroes are in place or after 1.5 seconds, whichever comes
        // first, and the new hero then enters MOVE_ATTACK.
        if ((Vector3.Distance(Owner.transform.position, mDestination) < 0.1f && mNewSuperMan.transform.position.z > GameScene.Singleton.SuperStayPoint.z) || mTimeDt > 1.5f)
        {
            mNewSuperMan.BehaviorFSM.Switch2(BasicSuperManBehaviors.MOVE_ATTACK);
            mCurAction = null;
        }
        if (mNewSuperMan.transform.position.z <= GameScene.Singleton.SuperStayPoint.z)
        {
            // The new hero moves along +z at 4 units per second until it passes the stay point's
            // z.
            mNewSuperMan.transform.position += Vector3.forward * 4 * dt;
        }
        // Move still runs on the frame the phase ends.
        Move(dt);
    }
    void Move(float dt)
    {
        float distance = Vector3.Distance(Owner.transform.position, mDestination);
        // The Lerp factor is distance / 1.5 × dt. For example, 3 units at dt 0.02 gives 0.04 of
        // the gap per frame, so the step shrinks as the hero gets closer.
        float velocity = distance / 1.5f;// 持续时间1.5s
        Owner.transform.position = Vector3.Lerp(Owner.transform.position, mDestination, velocity * dt);
    }
    void Leave(float dt)
    {
        mTimeDt += dt;
        Owner.transform.position += Vector3.forward * 11 * dt;
        if (Owner.transform.position.z > Game.SceneHeight + 5 || mTimeDt > 6)
        {
            Owner.gameObject.SetActive(false);
            mCurAction = null;
        }
    }
    //前往战区
    public void Into()
    {
        mTimeDt = 0;
        Vector3 center = GameScene.Singleton.SuperStayPoint;
        mSuperMan.BehaviorFSM.Switch2(BasicSuperManBehaviors.ATTACK);
        mDestination = (Owner.transform.position.x < center.x) ? (center + Vector3.left * 2) : center + Vector3.right * 2;
        GameScene.Singleton.TutorialSwitchSuperMan(AfterSwitchGangID);
        GameData.Singleton.GangContainer.SelectGang(beforeSwitchGangID);
        // This is read after TutorialSwitchSuperMan so that it picks up the hero the switch leaves
        // in the scene.
        mNewSuperMan = GameScene.Singleton.mSuperMan;
        mCurAction = Into;
    }
    public void Leave()
    {
        mTimeDt = 0;
        mSuperMan.BehaviorFSM.Switch2(BasicSuperManBehaviors.IDLE);
        mCurAction = Leave;
    }
    //技能公有接口
    protected override void SpellCast()
    {
        base.SpellCast();
        Into();
    }
}
