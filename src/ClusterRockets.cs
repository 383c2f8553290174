/*
 * Turns the rockets held in mRockets toward world forward on each game update, gated by a clock
 * that repeats every 1.5 seconds.
 */
using UnityEngine;

public class ClusterRockets : Ability
{
    GameObject[] mRockets;
    public float startAngle;//初始化角度
    public float angularVelocity;//角运动的角速度
    public int count = 1;
    float time = 0;
    public ClusterRockets(Actor actor)
        : base(actor)
    {
        // The array is sized from count at construction; OnGameUpdate resizes it when count is
        // changed later.
        mRockets = new GameObject[count];
    }

    public override void OnGameUpdate(float dt)
    {
        // time adds Unity's frame time and drops back to 0 once it passes 1.5, so it cycles
        // through 0 to 1.5.
        time += Time.deltaTime;
        if (time > 1.5f)
        {
            time = 0;
        }
        if (mRockets.Length != count)
        {
            // Array.Resize keeps the existing entries up to the new length; new slots start null
            // and the loop skips them.
            System.Array.Resize(ref mRockets, count);
        }
        for (int i = 0; i < count; i++)
        {
            if (mRockets[i] != null)
            {
                Quaternion dirPos = Quaternion.LookRotation(Vector3.forward);
                // The limit is drawn again for each rocket on each frame, between 0.7 and 1.5. At
                // time 0.6 every rocket turns; at time 1.0 a rocket turns only when its draw is at
                // least 1.0.
                if (time <= Random.Range(0.7f, 1.5f))
                {
                    // Slerp with deltaTime × angularVelocity covers that fraction of the remaining
                    // angle. For example, 0.02 × 5 = 0.1 turns the rocket 10% of the way on that
                    // frame.
                    mRockets[i].transform.rotation = Quaternion.Slerp(mRockets[i].transform.rotation, dirPos, Time.deltaTime * angularVelocity);
                }
            }
        }
    }
    protected override void SpellCast()
    {
        base.SpellCast();
    }
}
