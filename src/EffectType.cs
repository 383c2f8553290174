/// <summary>
/// Kind of SpecialEffect.
/// </summary>
public enum EffectType
{
    Normal,
    SpineAnimation,
    Particle,
}
