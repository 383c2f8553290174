/*
 * A particle effect that adds only a public Speed value.
 */
using UnityEngine;

public class TailFlameEffect : ParticleEffect {
    public float Speed;
}
