// Stands in for UnityEngine.Physics (queries over the enabled colliders on active objects) and for the
// engine's physics step (PhysicsWorld): rigidbody motion and trigger messages, run by EngineHost.Step.
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Physics
    {
        public const int DefaultRaycastLayers = -5;
        public const int AllLayers = -1;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            return Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);
        }

        // The nearest hit along the ray.
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            RaycastHit[] hits = RaycastAll(origin, direction, maxDistance, layerMask);
            hitInfo = hits.Length > 0 ? hits[0] : new RaycastHit();
            return hits.Length > 0;
        }

        // Every hit along the ray, nearest first.
        public static RaycastHit[] RaycastAll(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            Vector3 dir = direction.normalized;
            if (dir.sqrMagnitude > 0f)
            {
                foreach (Collider c in LiveColliders(layerMask))
                {
                    RaycastHit hit;
                    if (c.CastRay(origin, dir, maxDistance, out hit))
                    {
                        hits.Add(hit);
                    }
                }
            }
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Colliders touching or inside the sphere.
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            List<Collider> found = new List<Collider>();
            foreach (Collider c in LiveColliders(layerMask))
            {
                if (c.OverlapsSphere(position, radius))
                {
                    found.Add(c);
                }
            }
            return found.ToArray();
        }

        // Enabled colliders on active objects whose layer is in the mask.
        internal static List<Collider> LiveColliders(int layerMask)
        {
            List<Collider> live = new List<Collider>();
            foreach (Collider c in Object.FindObjectsOfType<Collider>())
            {
                if (c.IsLive() && ((1 << c.gameObject.layer) & layerMask) != 0)
                {
                    live.Add(c);
                }
            }
            return live;
        }
    }

    public static class PhysicsWorld
    {
        // A touching pair of colliders, the same whichever comes first.
        private struct Contact : IEquatable<Contact>
        {
            public Collider A;
            public Collider B;

            public bool Equals(Contact other)
            {
                return (ReferenceEquals(A, other.A) && ReferenceEquals(B, other.B))
                    || (ReferenceEquals(A, other.B) && ReferenceEquals(B, other.A));
            }

            public override int GetHashCode()
            {
                return RuntimeHelpers.GetHashCode(A) ^ RuntimeHelpers.GetHashCode(B);
            }
        }

        private static HashSet<Contact> sContacts = new HashSet<Contact>();

        // One physics frame: move the rigidbodies, then send OnTriggerEnter / OnTriggerStay / OnTriggerExit
        // for every pair of overlapping colliders of which at least one is a trigger.
        public static void Step()
        {
            float dt = Time.deltaTime;
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>())
            {
                if (body != null && body.gameObject.activeInHierarchy)
                {
                    body.Integrate(dt);
                }
            }

            List<Collider> live = Physics.LiveColliders(Physics.AllLayers);
            HashSet<Contact> now = new HashSet<Contact>();
            List<Contact> touching = new List<Contact>();
            for (int i = 0; i < live.Count; i++)
            {
                for (int j = i + 1; j < live.Count; j++)
                {
                    Collider a = live[i];
                    Collider b = live[j];
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlaps(a, b))
                    {
                        Contact c = new Contact { A = a, B = b };
                        now.Add(c);
                        touching.Add(c);
                    }
                }
            }

            List<Contact> ended = new List<Contact>();
            foreach (Contact c in sContacts)
            {
                if (!now.Contains(c))
                {
                    ended.Add(c);
                }
            }
            HashSet<Contact> before = sContacts;
            sContacts = now;

            foreach (Contact c in touching)
            {
                Send(c, before.Contains(c) ? "OnTriggerStay" : "OnTriggerEnter");
            }
            // A pair that ends because one side was destroyed or switched off sends nothing.
            foreach (Contact c in ended)
            {
                Send(c, "OnTriggerExit");
            }
        }

        private static void Send(Contact c, string message)
        {
            if (c.A.IsLive() && c.B.IsLive())
            {
                EngineHost.SendToObject(c.A.gameObject, message, c.B);
                EngineHost.SendToObject(c.B.gameObject, message, c.A);
            }
        }

        // Two boxes overlap when their world bounds do.
        private static bool Overlaps(Collider a, Collider b)
        {
            return a.bounds.Intersects(b.bounds);
        }
    }
}
