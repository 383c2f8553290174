using UnityEngine;

/// <summary>
/// Moves an actor along a path, relative to the pose the actor had when the path was set: the
/// actor hears of each node (OnNodeNotify), each step (OnPathUpdate) and the end (OnPathEnd).
/// The actor keeps its own facing.
/// </summary>
public class ActorPathMotor
{
    private Actor mOwner;
    private ActorPath mPath;
    private Vector3 mStartPos;
    private Quaternion mStartRot;
    private bool mEnded;

    public float SpeedMultipiler = 1.0f;

    public ActorPathMotor(Actor owner, ActorPath path)
    {
        mOwner = owner;
        mPath = path;
        mStartPos = owner.transform.position;
        mStartRot = owner.transform.rotation;
        NPPath np = path as NPPath;
        if (np != null)
        {
            np.NodeNotify = owner.OnNodeNotify;
        }
        path.Start();
    }

    public ActorPath Path { get { return mPath; } }

    public GameObject GameObject_ { get { return mOwner.gameObject; } }

    public void OnGameUpdate(float dt)
    {
        if (mEnded || dt <= 0)
        {
            return;
        }
        ActorPath.QuatT qt = mPath.NextPosition(dt * SpeedMultipiler);
        mOwner.transform.position = mStartRot * qt.T + mStartPos;
        mOwner.OnPathUpdate(qt);
        if (mPath.PathEnded())
        {
            mEnded = true;
            mOwner.OnPathEnd(mOwner.gameObject);
        }
    }
}
