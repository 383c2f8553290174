/*
 * Moves an actor along straight segments between the stored points. mIndex is the point last
 * reached and mSegmentT the fraction of the next segment covered; Reset or Start puts both back on
 * the first point, and NextPosition advances them by elapsed time, crossing as many segments as
 * that time covers and reporting each node point it lands on.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A path through points. Each point is reached at its Veloc (units per second from the point
/// before); the points that were edit nodes are reported to NodeNotify when reached.
/// </summary>
public class NPPath : ActorPath
{
    public class Pt
    {
        public Vector3 Pos;
        public int Behavior;
        public float BehaviorDuration;
        public float Disturbance;
        public float Veloc = 1;
    }

    private List<Pt> mPts = new List<Pt>();
    private List<bool> mIsNode = new List<bool>();
    /// <summary>
    /// The path has ended once this is the last index, and at once when there are zero or one
    /// points.
    /// </summary>
    private int mIndex;
    private float mSegmentT;
    private Vector3 mPos;
    private Quaternion mRot = Quaternion.identity;

    /// <summary>
    /// Called with each edit node the path reaches, the first one at Start.
    /// </summary>
    public Action<Pt> NodeNotify;

    public void AddPt(Pt pt, bool isNode)
    {
        mPts.Add(pt);
        mIsNode.Add(isNode);
    }

    public void IteratorPts(Action<Pt> act)
    {
        for (int i = 0; i < mPts.Count; i++)
        {
            act(mPts[i]);
        }
    }

    public override void Start()
    {
        Reset();
        if (mPts.Count > 0 && NodeNotify != null)
        {
            NodeNotify(mPts[0]);
        }
    }

    public override QuatT Reset()
    {
        mIndex = 0;
        mSegmentT = 0;
        mPos = mPts.Count > 0 ? mPts[0].Pos : Vector3.zero;
        mRot = mPts.Count > 1 ? Heading(mPts[0].Pos, mPts[1].Pos) : Quaternion.identity;
        return Pose();
    }

    public override bool PathEnded()
    {
        return mIndex >= mPts.Count - 1;
    }

    public override QuatT NextPosition(float dt)
    {
        float left = dt;
        while (left > 0 && !PathEnded())
        {
            Pt from = mPts[mIndex];
            Pt to = mPts[mIndex + 1];
            float length = Vector3.Distance(from.Pos, to.Pos);
            // A segment is flown at the speed of its end point; a zero or negative Veloc falls
            // back to 1.
            float speed = to.Veloc > 0 ? to.Veloc : 1;
            float timeLeft = length * (1 - mSegmentT) / speed;
            mRot = Heading(from.Pos, to.Pos);
            // The rest of the segment fits in the time left, so jump to its end and carry the
            // leftover time into the next segment; a zero-length segment uses no time.
            if (length <= 0 || left >= timeLeft)
            {
                left -= length > 0 ? timeLeft : 0;
                mIndex++;
                mSegmentT = 0;
                mPos = to.Pos;
                if (mIsNode[mIndex] && NodeNotify != null)
                {
                    NodeNotify(to);
                }
            }
            else
            {
                // Example: a segment 10 long with Veloc 5 and 0.5 s left raises mSegmentT by 0.25,
                // placing the actor 2.5 units along.
                mSegmentT += left * speed / length;
                mPos = Vector3.Lerp(from.Pos, to.Pos, mSegmentT);
                left = 0;
            }
        }
        return Pose();
    }

    private QuatT Pose()
    {
        QuatT qt;
        qt.T = mPos;
        qt.Rot = mRot;
        return qt;
    }

    private static Quaternion Heading(Vector3 from, Vector3 to)
    {
        Vector3 dir = to - from;
        return dir.sqrMagnitude > 0 ? Quaternion.LookRotation(dir.normalized, Vector3.up) : Quaternion.identity;
    }
}
