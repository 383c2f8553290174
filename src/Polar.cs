/*
 * Offsets a point on the horizontal plane by a distance and a compass-style angle in degrees.
 */
using UnityEngine;

[System.Serializable]
public class Polar
{
    public float dist;//距离
    public float angle;//角度

    public Polar(float dist, float angle)
    {
        this.dist = dist;
        this.angle = angle;
    }

    /// <summary>
    /// 极坐标投影(偏移)
    /// </summary>
    public static  Vector3 PolarProjection(Vector3 source,Polar polar)
    {
        Vector3 p = Vector3.zero;
        // Angle 0 points along +z and 90 along +x. For example, dist 2 at angle 90 from (1, 5, 1)
        // gives (3, 5, 1); y is always kept from the source.
        float x = source.x + polar.dist * Mathf.Sin(polar.angle * Mathf.Deg2Rad);
        float z = source.z + polar.dist * Mathf.Cos(polar.angle * Mathf.Deg2Rad);
        p.Set(x, source.y, z);
        return p;
    }
    /// <summary>
    /// 极坐标投影(偏移)
    /// </summary>
    /// <param name="source"></param>
    /// <param name="dist"></param>
    /// <param name="angle"></param>
    /// <returns></returns>
    public static Vector3 PolarProjection(Vector3 source,float dist,float angle)
    {
        Vector3 p = Vector3.zero;
        float x = source.x + dist * Mathf.Sin(angle * Mathf.Deg2Rad);
        float z = source.z + dist * Mathf.Cos(angle * Mathf.Deg2Rad);
        p.Set(x, source.y, z);
        return p;
    }

}
