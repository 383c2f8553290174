using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds NPPaths by Catmull-Rom interpolation through edit nodes.
/// </summary>
public static class SplineBuildMath
{
    /// <summary>
    /// The nodes are the group's child PathEditObj objects in order, taken relative to the first.
    /// </summary>
    public static NPPath InterpolateCR(GameObject group, int slice, float minDist)
    {
        List<NPPath.Pt> nodes = new List<NPPath.Pt>();
        Vector3 origin = Vector3.zero;
        foreach (Transform child in group.transform)
        {
            PathEditObj obj = child.GetComponent<PathEditObj>();
            if (obj == null)
            {
                continue;
            }
            if (nodes.Count == 0)
            {
                origin = child.position;
            }
            NPPath.Pt pt = new NPPath.Pt();
            pt.Pos = child.position - origin;
            pt.Veloc = obj.Velocity;
            pt.Behavior = (int)obj.Behavior;
            pt.BehaviorDuration = obj.BehaviorDuration;
            pt.Disturbance = obj.Disturbance;
            nodes.Add(pt);
        }
        return InterpolateCR(nodes, slice, minDist);
    }

    /// <summary>
    /// Each span between two nodes is cut into slice pieces; an inner point closer than minDist
    /// to the one before is left out. Inner points take the node values of the span's end, so
    /// they move at its velocity; only the nodes themselves are reported as nodes.
    /// </summary>
    public static NPPath InterpolateCR(List<NPPath.Pt> nodes, int slice, float minDist)
    {
        NPPath path = new NPPath();
        if (nodes.Count == 0)
        {
            return path;
        }
        path.AddPt(nodes[0], true);
        Vector3 last = nodes[0].Pos;
        for (int i = 0; i + 1 < nodes.Count; i++)
        {
            Vector3 p0 = nodes[i > 0 ? i - 1 : i].Pos;
            Vector3 p1 = nodes[i].Pos;
            Vector3 p2 = nodes[i + 1].Pos;
            Vector3 p3 = nodes[i + 2 < nodes.Count ? i + 2 : i + 1].Pos;
            for (int s = 1; s < slice; s++)
            {
                float t = (float)s / slice;
                Vector3 p = CatmullRom(p0, p1, p2, p3, t);
                if (Vector3.Distance(p, last) < minDist)
                {
                    continue;
                }
                NPPath.Pt inner = new NPPath.Pt();
                inner.Pos = p;
                inner.Veloc = nodes[i + 1].Veloc;
                inner.Behavior = nodes[i + 1].Behavior;
                inner.BehaviorDuration = nodes[i + 1].BehaviorDuration;
                inner.Disturbance = nodes[i + 1].Disturbance;
                path.AddPt(inner, false);
                last = p;
            }
            path.AddPt(nodes[i + 1], true);
            last = p2;
        }
        return path;
    }

    private static Vector3 CatmullRom(Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, float t)
    {
        float t2 = t * t;
        float t3 = t2 * t;
        return 0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3);
    }
}
