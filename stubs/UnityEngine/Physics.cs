// Stand-in for Unity 4's Physics queries: rays tested for real against the enabled colliders of active objects.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;

        static Vector3 m_Gravity = new Vector3(0f, -9.81f, 0f);
        public static Vector3 gravity { get { return m_Gravity; } set { m_Gravity = value; } }

        public static bool Raycast(Ray ray, float distance, int layerMask) { RaycastHit h; return Raycast(ray, out h, distance, layerMask); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, Mathf.Infinity, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance) { return Raycast(ray, out hitInfo, distance, DefaultRaycastLayers); }
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (RaycastHit h in Hits(ray, distance, layerMask))
                if (!found || h.distance < hitInfo.distance) { hitInfo = h; found = true; }
            return found;
        }

        // One hit per collider, nearest first.
        public static RaycastHit[] RaycastAll(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = Hits(ray, distance, layerMask);
            // This stub sorts the hits by distance. Unity's RaycastAll returns its hits in no
            // defined order.
            hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return hits.ToArray();
        }

        // Every enabled collider on an active live object whose layer bit is in layerMask, hit within distance.
        static List<RaycastHit> Hits(Ray ray, float distance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            if (ray.direction == Vector3.zero) return hits;
            foreach (Collider c in Object.FindLive<Collider>())
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                RaycastHit h;
                if (c.Intersect(ray, out h) && h.distance <= distance) hits.Add(h);
            }
            return hits;
        }
    }
}
