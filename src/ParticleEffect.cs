using UnityEngine;

/// <summary>
/// An effect made of particle systems; it plays until Destroy.
/// </summary>
public class ParticleEffect : SpecialEffect
{
    public override EffectType GetActorType()
    {
        return EffectType.Particle;
    }

    public override void Initialize()
    {
        mDuration = -1;
        base.Initialize();
    }

    public override void Replay()
    {
        ParticleSystem[] systems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < systems.Length; i++)
        {
            systems[i].Play();
        }
        base.Replay();
    }
}
