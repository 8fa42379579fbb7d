// Stand-in for Unity's Collider, BoxCollider and MeshCollider: shapes for Physics raycasts and body moves.
// Leaves out: physic materials, contact offset, convex meshes (a mesh is its triangles, hit on their front
// faces) and the other shapes.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        internal static readonly Vector3[] Axes = { Vector3.right, Vector3.up, Vector3.forward };

        public bool enabled = true;
        public bool isTrigger;

        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>(true);

        internal abstract void WorldBounds(out Vector3 min, out Vector3 max);

        /// <summary>Puts into hit the nearest hit of parallel rays (direction normalized) not beyond hit.distance.</summary>
        internal abstract void Cast(Vector3[] origins, Vector3 direction, ref RaycastHit hit);

        internal bool Overlaps(Vector3 lo, Vector3 hi) { WorldBounds(out Vector3 a, out Vector3 b); return Overlaps(a, b, lo, hi); }

        internal static bool Overlaps(Vector3 a, Vector3 b, Vector3 lo, Vector3 hi)
            => a.x <= hi.x && b.x >= lo.x && a.y <= hi.y && b.y >= lo.y && a.z <= hi.z && b.z >= lo.z;

        /// <summary>World origin, then the world images of the local unit axes.</summary>
        internal Vector3[] Basis()
        {
            Vector3 o = transform.TransformPoint(Vector3.zero);
            return new[] { o, transform.TransformPoint(Axes[0]) - o, transform.TransformPoint(Axes[1]) - o, transform.TransformPoint(Axes[2]) - o };
        }

        internal static void Grow(ref Vector3 min, ref Vector3 max, Vector3 p)
        {
            min = new Vector3(Math.Min(min.x, p.x), Math.Min(min.y, p.y), Math.Min(min.z, p.z));
            max = new Vector3(Math.Max(max.x, p.x), Math.Max(max.y, p.y), Math.Max(max.z, p.z));
        }

        /// <summary>Ray against the box where each Dot(q - center, dual[i]) is within +-half; face: entry axis, -1 if inside.</summary>
        internal static bool RayBox(Vector3 origin, Vector3 direction, Vector3 center, Vector3[] dual, Vector3 half, float far, out float near, out int face)
        {
            (near, face) = (0f, -1);
            for (int i = 0; i < 3; i++)
            {
                float o = Vector3.Dot(origin - center, dual[i]), d = Vector3.Dot(direction, dual[i]), h = Vector3.Dot(half, Axes[i]);
                if (Math.Abs(d) < 1e-12f) { if (Math.Abs(o) > h) return false; continue; }
                float t1 = (-h - o) / d, t2 = (h - o) / d;
                if (t1 > t2) (t1, t2) = (t2, t1);
                if (t1 > near) (near, face) = (t1, i);
                far = Math.Min(far, t2);
                if (near > far) return false;
            }
            return true;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        internal override void WorldBounds(out Vector3 min, out Vector3 max)
        {
            Vector3[] b = Basis();
            Vector3 e = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                Vector3 a = b[i + 1] * Vector3.Dot(size, Axes[i]) * 0.5f;
                e += new Vector3(Math.Abs(a.x), Math.Abs(a.y), Math.Abs(a.z));
            }
            (min, max) = (b[0] - e, b[0] + e);
        }

        internal override void Cast(Vector3[] origins, Vector3 direction, ref RaycastHit hit)
        {
            // dual[i] reads local coordinate i; normalized, it is the normal of the faces across axis i.
            Vector3[] b = Basis(), dual = new Vector3[3];
            for (int i = 0; i < 3; i++)
            {
                dual[i] = Vector3.Cross(b[(i + 1) % 3 + 1], b[(i + 2) % 3 + 1]);
                dual[i] /= Vector3.Dot(b[i + 1], dual[i]);
            }
            foreach (Vector3 origin in origins)
            {
                if (!RayBox(origin, direction, b[0], dual, size * 0.5f, hit.distance, out float t, out int face) || face < 0) continue;
                hit = new RaycastHit { point = origin + direction * t, distance = t, collider = this,
                    normal = dual[face].normalized * -Math.Sign(Vector3.Dot(direction, dual[face])) };
            }
        }
    }

    public class MeshCollider : Collider
    {
        /// <summary>Tolerance so that rays through shared edges and vertices cannot slip between triangles.</summary>
        const float Edge = 1e-5f;

        public Mesh sharedMesh;

        Mesh cachedMesh;
        int cachedVersion;
        Vector3[] cachedBasis, world;
        int[] triangles;
        (Vector3 min, Vector3 max)[] boxes;
        Vector3 worldMin, worldMax;

        /// <summary>World-space vertices, recomputed when the mesh (or its triangles) or the transform changes.</summary>
        void Refresh()
        {
            Vector3[] b = Basis();
            if (cachedBasis != null && sharedMesh == cachedMesh && sharedMesh.version == cachedVersion && b.SequenceEqual(cachedBasis)) return;
            (cachedMesh, cachedVersion, cachedBasis, triangles) = (sharedMesh, sharedMesh.version, b, sharedMesh.triangles);
            // A mirroring transform keeps the faces' outward side, as Unity's does, by reversing the winding.
            if (Vector3.Dot(Vector3.Cross(b[1], b[2]), b[3]) < 0f)
                for (int t = 0; t < triangles.Length; t += 3) (triangles[t + 1], triangles[t + 2]) = (triangles[t + 2], triangles[t + 1]);
            world = sharedMesh.vertices.Select(v => b[0] + b[1] * v.x + b[2] * v.y + b[3] * v.z).ToArray();
            worldMin = worldMax = world.FirstOrDefault(b[0]);
            foreach (Vector3 v in world) Grow(ref worldMin, ref worldMax, v);
            boxes = new (Vector3, Vector3)[triangles.Length / 3];
            for (int t = 0; t < triangles.Length; t++)
            {
                if (t % 3 == 0) boxes[t / 3] = (world[triangles[t]], world[triangles[t]]);
                Grow(ref boxes[t / 3].min, ref boxes[t / 3].max, world[triangles[t]]);
            }
        }

        internal override void WorldBounds(out Vector3 min, out Vector3 max) { Refresh(); (min, max) = (worldMin, worldMax); }

        internal override void Cast(Vector3[] origins, Vector3 direction, ref RaycastHit hit)
        {
            Refresh();
            // Only the mesh and triangles whose box meets the box around every ray can be hit.
            Vector3 lo = origins[0], hi = lo;
            foreach (Vector3 o in origins)
            {
                Grow(ref lo, ref hi, o);
                Grow(ref lo, ref hi, o + direction * Math.Min(hit.distance, 1e30f));
            }
            if (!Overlaps(worldMin, worldMax, lo, hi)) return;
            for (int t = 0; t < triangles.Length; t += 3)
            {
                if (!Overlaps(boxes[t / 3].min, boxes[t / 3].max, lo, hi)) continue;
                // Moller-Trumbore, front faces only: like Unity's, a ray from behind a face passes it.
                Vector3 a = world[triangles[t]], e1 = world[triangles[t + 1]] - a, e2 = world[triangles[t + 2]] - a, p = Vector3.Cross(direction, e2);
                float det = Vector3.Dot(e1, p);
                if (det < 1e-12f) continue;
                foreach (Vector3 origin in origins)
                {
                    Vector3 s = origin - a;
                    float u = Vector3.Dot(s, p) / det;
                    if (u < -Edge || u > 1f + Edge) continue;
                    Vector3 q = Vector3.Cross(s, e1);
                    float v = Vector3.Dot(direction, q) / det, d = Vector3.Dot(e2, q) / det;
                    if (v < -Edge || u + v > 1f + Edge || d < 0f || d > hit.distance) continue;
                    hit = new RaycastHit { point = origin + direction * d, distance = d, collider = this, normal = Vector3.Cross(e1, e2).normalized };
                }
            }
        }
    }
}
