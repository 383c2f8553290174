/*
 * Buff subtype that only forwards its owner to Buff's constructor.
 */
using UnityEngine;
using LitJson;

//死亡冲刺
public class DeathSprintBuff : Buff
{
    public DeathSprintBuff(Actor a)
        : base(a)
    {
    }

}
