/// <summary>
/// The tank boss: the basic boss behaviours, except that it holds its ground while firing until
/// its first transform, and sweeps from edge to edge after that. Its cabin turns toward the hero.
/// </summary>
public class BossBehaviors_90019 : ActorBehaivorProvider
{
    public override bool InitializeFSM(ActorBehaviorFSM fsm)
    {
        BasicBossBehaviors basic = new BasicBossBehaviors();
        basic.InitializeFSM(fsm);
        fsm.InitialAddBehavior(new ActorBehavior((int)BossBehaviors.Attack_Sweep, BasicBossBehaviors.MoveNAttackEnter, TankUpdate, BasicBossBehaviors.MoveNAttackLeave, null, "TankAttack"));
        return true;
    }

    public override void Reset()
    {
    }

    public static int TankUpdate(Actor ac)
    {
        Boss boss = ac as Boss;
        if (boss.attackState > Boss.AttackState.attack1)
        {
            return BasicBossBehaviors.MoveNAttackUpdate(ac);
        }
        BasicBossBehaviors.AttackUpdate(ac);
        return (int)BossBehaviors.Attack_Sweep;
    }
}
