/// <summary>
/// 被激光攻击的Buff
/// </summary>
public class LaserHitBuff : Buff
{
    /// <summary>
    /// Acts as a marker; LaserEmitter checks for its presence on a target.
    /// </summary>
    public LaserHitBuff(Actor a)
        : base(a)
    { }
}
