// Stand-in for Unity 4's colliders (Collider, BoxCollider, MeshCollider): shapes that rays are tested against.
using System;

namespace UnityEngine
{
    /// <summary>
    /// Unity's Collider also has isTrigger, bounds, attachedRigidbody and a public Raycast; here
    /// only enabled and the internal ray test exist.
    /// </summary>
    public class Collider : Component
    {
        bool m_Enabled = true;
        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }

        // World-space hit of a ray with a unit direction. As in Unity, a ray starting inside the shape does not hit it.
        internal virtual bool Intersect(Ray ray, out RaycastHit hit) { hit = default(RaycastHit); return false; }

        internal RaycastHit MakeHit(Ray ray, float t, Vector3 normal)
        {
            RaycastHit hit = default(RaycastHit);
            hit.collider = this;
            hit.distance = t;
            hit.point = ray.GetPoint(t);
            hit.normal = normal.normalized;
            return hit;
        }
    }

    public sealed class BoxCollider : Collider
    {
        Vector3 m_Center = Vector3.zero;
        Vector3 m_Size = Vector3.one;
        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        // Slab test in the box's local space (the transform's full matrix, so rotation and lossy scale apply).
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Matrix4x4 inv = transform.localToWorldMatrix.inverse;
            if (inv == Matrix4x4.zero) return false;
            Vector3 o = inv.MultiplyPoint3x4(ray.origin), d = inv.MultiplyVector(ray.direction);
            Vector3 a = m_Center - m_Size * 0.5f, b = m_Center + m_Size * 0.5f;
            Vector3 min = Vector3.Min(a, b), max = Vector3.Max(a, b);
            float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
            int axis = -1;
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-12f)
                {
                    if (o[i] < min[i] || o[i] > max[i]) return false;
                    continue;
                }
                float t1 = (min[i] - o[i]) / d[i], t2 = (max[i] - o[i]) / d[i];
                if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
                if (t1 > tEnter) { tEnter = t1; axis = i; }
                if (t2 < tExit) tExit = t2;
                if (tEnter > tExit) return false;
            }
            if (axis < 0 || tEnter < 0f) return false;
            Vector3 n = Vector3.zero;
            n[axis] = d[axis] > 0f ? -1f : 1f;
            hit = MakeHit(ray, tEnter, inv.transpose.MultiplyVector(n));
            return true;
        }
    }

    public sealed class MeshCollider : Collider
    {
        /// <summary>
        /// Unity's MeshCollider also has convex and smoothSphereCollisions; this one always tests
        /// the raw triangles.
        /// </summary>
        Mesh m_SharedMesh;
        // The mesh tested; when none is set, the shared mesh of the MeshFilter on the same object.
        public Mesh sharedMesh { get { return m_SharedMesh; } set { m_SharedMesh = value; } }

        Mesh TestedMesh()
        {
            if (m_SharedMesh != null) return m_SharedMesh;
            MeshFilter filter = GetComponent<MeshFilter>();
            return filter != null ? filter.sharedMesh : null;
        }

        // Triangles in world space; only their front faces (clockwise winding seen from the ray) are hit, as in Unity.
        internal override bool Intersect(Ray ray, out RaycastHit hit)
        {
            hit = default(RaycastHit);
            Mesh mesh = TestedMesh();
            if (mesh == null) return false;
            Vector3[] verts = mesh.vertices;
            int[] tris = mesh.triangles;
            if (verts == null || tris == null) return false;
            Matrix4x4 m = transform.localToWorldMatrix;
            bool mirrored = Vector3.Dot(Vector3.Cross(m.MultiplyVector(Vector3.right), m.MultiplyVector(Vector3.up)), m.MultiplyVector(Vector3.forward)) < 0f;
            Vector3[] w = new Vector3[verts.Length];
            for (int i = 0; i < verts.Length; i++) w[i] = m.MultiplyPoint3x4(verts[i]);
            bool found = false;
            float best = float.PositiveInfinity;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                int i0 = tris[i], i1 = tris[i + 1], i2 = tris[i + 2];
                if (i0 < 0 || i1 < 0 || i2 < 0 || i0 >= w.Length || i1 >= w.Length || i2 >= w.Length) continue;
                Vector3 e1 = w[i1] - w[i0], e2 = w[i2] - w[i0];
                Vector3 n = Vector3.Cross(e1, e2);
                if (mirrored) n = -n;
                if (Vector3.Dot(ray.direction, n) >= 0f) continue;
                Vector3 p = Vector3.Cross(ray.direction, e2);
                float det = Vector3.Dot(e1, p);
                if (Math.Abs(det) < 1e-12f) continue;
                float inv = 1f / det;
                Vector3 tv = ray.origin - w[i0];
                float u = Vector3.Dot(tv, p) * inv;
                if (u < 0f || u > 1f) continue;
                Vector3 q = Vector3.Cross(tv, e1);
                float v = Vector3.Dot(ray.direction, q) * inv;
                if (v < 0f || u + v > 1f) continue;
                float t = Vector3.Dot(e2, q) * inv;
                if (t < 0f || t >= best) continue;
                best = t;
                hit = MakeHit(ray, t, n);
                hit.triangleIndex = i / 3;
                hit.barycentricCoordinate = new Vector3(1f - u - v, u, v);
                found = true;
            }
            return found;
        }
    }
}
