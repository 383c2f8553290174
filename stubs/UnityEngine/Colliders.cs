// Stands in for UnityEngine.Collider and BoxCollider: boxes placed by their transform,
// which Physics queries and PhysicsWorld's trigger pass test against.
using System;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        private bool mEnabled = true;

        public bool enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        public bool isTrigger;

        // World-space axis-aligned box around the shape.
        public Bounds bounds
        {
            // Computed from the transform even when the collider is disabled or its object is
            // inactive, whereas Unity then reports an empty box.
            get { return WorldBounds(); }
        }

        internal abstract Bounds WorldBounds();

        // The point of the shape nearest to p (p itself when inside).
        internal abstract Vector3 ClosestPoint(Vector3 p);

        // Hit of a ray that starts outside the shape, within maxDistance.
        internal abstract bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit);

        internal bool OverlapsSphere(Vector3 position, float radius)
        {
            return (ClosestPoint(position) - position).sqrMagnitude <= radius * radius;
        }

        internal bool IsLive()
        {
            return this != null && mEnabled && gameObject.activeInHierarchy;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        // Centre, rotation and half size of the box in world space.
        private void WorldBox(out Vector3 worldCenter, out Quaternion rot, out Vector3 half)
        {
            Vector3 scale = transform.lossyScale;
            rot = transform.rotation;
            worldCenter = transform.TransformPoint(center);
            Vector3 s = Vector3.Scale(size, scale);
            half = new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)) * 0.5f;
        }

        internal override Bounds WorldBounds()
        {
            Vector3 c, half;
            Quaternion rot;
            WorldBox(out c, out rot, out half);
            Vector3 ax = rot * new Vector3(half.x, 0f, 0f);
            Vector3 ay = rot * new Vector3(0f, half.y, 0f);
            Vector3 az = rot * new Vector3(0f, 0f, half.z);
            Vector3 ext = new Vector3(
                Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
            return new Bounds(c, ext * 2f);
        }

        internal override Vector3 ClosestPoint(Vector3 p)
        {
            Vector3 c, half;
            Quaternion rot;
            WorldBox(out c, out rot, out half);
            Vector3 local = Quaternion.Inverse(rot) * (p - c);
            local = new Vector3(Mathf.Clamp(local.x, -half.x, half.x), Mathf.Clamp(local.y, -half.y, half.y),
                Mathf.Clamp(local.z, -half.z, half.z));
            return c + rot * local;
        }

        internal override bool CastRay(Vector3 origin, Vector3 direction, float maxDistance, out RaycastHit hit)
        {
            hit = new RaycastHit();
            Vector3 c, half;
            Quaternion rot;
            WorldBox(out c, out rot, out half);
            Quaternion inv = Quaternion.Inverse(rot);
            Vector3 o = inv * (origin - c);
            Vector3 d = inv * direction;
            float tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            int enterAxis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1E-12f)
                {
                    if (o[i] < -half[i] || o[i] > half[i])
                    {
                        return false;
                    }
                    continue;
                }
                float t1 = (-half[i] - o[i]) / d[i];
                float t2 = (half[i] - o[i]) / d[i];
                if (t1 > t2)
                {
                    float t = t1;
                    t1 = t2;
                    t2 = t;
                }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    enterAxis = i;
                }
                if (t2 < tExit)
                {
                    tExit = t2;
                }
                if (tEnter > tExit)
                {
                    return false;
                }
            }
            // A ray that starts inside the box does not hit it.
            if (enterAxis < 0 || tEnter < 0f || tEnter > maxDistance)
            {
                return false;
            }
            // Only distance, point and collider are filled in here, whereas Unity's hit also
            // reports the surface normal and its other hit data.
            hit.distance = tEnter;
            hit.point = origin + direction * tEnter;
            hit.collider = this;
            return true;
        }
    }
}
