/*
 * Attaches and initializes a DeathSprintBuff on the owning actor as soon as this item skill is
 * constructed, and adds nothing else.
 */
using UnityEngine;

public class ItemSkill_DeathSprint : ItemAbility
{
    public ItemSkill_DeathSprint(Actor actor) : base(actor)
    {
        DeathSprintBuff sprintBuff = new DeathSprintBuff(actor);
        sprintBuff.AttachTarget(actor);
        sprintBuff.Initializing(); // 直接添加到角色身上
    }
}
