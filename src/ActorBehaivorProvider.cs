/// <summary>
/// Fills an ActorBehaviorFSM with one set of behaviours.
/// </summary>
public abstract class ActorBehaivorProvider
{
    public abstract bool InitializeFSM(ActorBehaviorFSM fsm);

    public abstract void Reset();
}
