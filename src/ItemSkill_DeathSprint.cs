using UnityEngine;

public class ItemSkill_DeathSprint : ItemAbility
{
    /// <summary>
    /// Attaches its buff straight to the actor at construction, with no cast needed.
    /// </summary>
    public ItemSkill_DeathSprint(Actor actor) : base(actor)
    {
        DeathSprintBuff load_00009 = new DeathSprintBuff(actor);
        load_00009.AttachTarget(actor);
        load_00009.Initializing(); // 直接添加到角色身上
    }
}
