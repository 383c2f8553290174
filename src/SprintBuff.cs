using UnityEngine;
using LitJson;

//冲刺
public class SprintBuff : Buff
{
    /// <summary>
    /// Plain Buff subclass. Expiry and removal are handled by Buff.
    /// </summary>
    public SprintBuff(Actor a) : base(a)
    {
    }
}
