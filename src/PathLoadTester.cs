/*
 * Plays a named path from PathManager on this object for testing. The pose at Start becomes the
 * base frame: each path offset is rotated and shifted by it before being applied, and OnDrawGizmos
 * draws the path points in that same frame. Releasing L first loads and starts the path; later
 * releases reset it.
 */
using UnityEngine;

public class PathLoadTester : MonoBehaviour 
{
	public string Name;
	private NPPath mNPPath = null;
    private ActorPath.QuatT mLastQuatT;
	
	// Use this for initialization
	void Start () 
	{
        mLastQuatT.Rot = transform.rotation;
        mLastQuatT.T = transform.position;
	}
	
	// Update is called once per frame
	void Update () 
	{
        if (UnityEngine.Input.GetKeyUp(KeyCode.L))
        {
            if (mNPPath == null)
            {
                // Paths are loaded only when the manager holds none.
                if (PathManager.Singleton.NumPaths == 0)
                {
                    PathManager.Singleton.Initialize();
                }
                mNPPath = PathManager.Singleton.CreatePath(Name);
                if (mNPPath != null)
                {
                    mNPPath.Start();
                }
            }
            else
            {
                // The reset pose is applied as it is, without the base-frame transform that Update
                // uses.
                ActorPath.QuatT pos = mNPPath.Reset();
                transform.position = pos.T;
                transform.rotation = pos.Rot;
            }
        }
        else
        {
            if (mNPPath != null && !mNPPath.PathEnded())
            {
                ActorPath.QuatT offset = mNPPath.NextPosition(Time.deltaTime);
                // With no base rotation and a base at (0, 0, 5), offset (1, 0, 0) places the
                // object at (1, 0, 5).
                transform.position = mLastQuatT.Rot * offset.T + mLastQuatT.T;
                transform.rotation = offset.Rot * mLastQuatT.Rot;
            }
        }

	}

    public void Reset()
    {
        if (mNPPath != null)
        {
            ActorPath.QuatT pos = mNPPath.Reset();
            transform.position = pos.T;
            transform.rotation = pos.Rot;
        }
    }

	void OnDrawGizmos()
	{
        if (mNPPath != null)
        {
			Color color = Color.red;
			color.a = 0.5f;
			Gizmos.color = color;
			float radius = 0.2f;
			mNPPath.IteratorPts( delegate(NPPath.Pt pt)
			{
			    Vector3 pos = mLastQuatT.Rot * pt.Pos + mLastQuatT.T;
				Gizmos.DrawSphere( pos, radius );
			});
		}
	}
}
