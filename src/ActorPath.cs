using UnityEngine;

/// <summary>
/// A route an actor follows, as poses relative to where it starts.
/// </summary>
public abstract class ActorPath
{
    public struct QuatT
    {
        public Quaternion Rot;
        public Vector3 T;
    }

    public abstract void Start();

    /// <summary>
    /// Rewinds and returns the first pose.
    /// </summary>
    public abstract QuatT Reset();

    public abstract bool PathEnded();

    /// <summary>
    /// Advances by dt seconds and returns the new pose.
    /// </summary>
    public abstract QuatT NextPosition(float dt);
}
