using UnityEngine;

/// <summary>
/// Where an emitter sits on its aircraft (x and z of the local position).
/// </summary>
public struct BulletEmitterInfo
{
    public Vector2 Offset;
}
