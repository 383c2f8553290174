/*
 * Buff subtype that only forwards its owner to Buff's constructor.
 */
using UnityEngine;

//死亡接力
public class DeathRelayBuff : Buff
{
    public DeathRelayBuff(Actor a) : base(a)
    {

    }

}
