// Stand-in for Unity's Rigidbody: Physics.Simulate moves it by its forces, gravity and velocity, sliding
// along colliders (friction a fixed 0.6). Leaves out: rotation, drag, bounce, constraints, sleeping and
// interpolation (only stored). Its shape is the box around its own colliders (or its position), tested by
// rays from that box's corners, edge and face centres and centre.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        /// <summary>Skin: gap kept between a body and what it rests on.</summary>
        const float Skin = 0.01f, Friction = 0.6f;

        public float mass = 1f;
        public Vector3 velocity;
        public bool isKinematic;
        public RigidbodyInterpolation interpolation;

        Vector3 acceleration, velocityChange;
        /// <summary>Colliders touched in the last step, with the normal they were touched on.</summary>
        Dictionary<Collider, Vector3> contacts = new Dictionary<Collider, Vector3>();

        /// <summary>Forces gather until the next physics step.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force || mode == ForceMode.Impulse) force /= mass;
            if (mode == ForceMode.Force || mode == ForceMode.Acceleration) acceleration += force;
            else velocityChange += force;
        }

        internal void Step(float dt, List<Collider> colliders)
        {
            Vector3 zero = Vector3.zero;
            if (isKinematic)
            {
                acceleration = velocityChange = zero;
                contacts.Clear();
                return;
            }
            velocity += acceleration * dt + velocityChange;
            acceleration = velocityChange = zero;
            velocity += Physics.gravity * dt;
            Vector3 move = velocity * dt, position = transform.position, min = position, max = position;

            // Own colliders make the shape; every other solid collider near the move is an obstacle.
            Collider own = null;
            foreach (Collider collider in colliders.Where(c => !c.isTrigger && InHierarchy(c.transform) && c.attachedRigidbody == this))
            {
                collider.WorldBounds(out Vector3 a, out Vector3 b);
                if (!own) (min, max) = (a, b);
                Collider.Grow(ref min, ref max, a);
                Collider.Grow(ref min, ref max, b);
                own ??= collider;
            }
            float reach = move.magnitude + Skin;
            Vector3 r = new Vector3(reach, reach, reach);
            // Another free body already overlapping this one (as two spawned at one place) is passed through until they part.
            List<Collider> obstacles = colliders.Where(c => !c.isTrigger && !InHierarchy(c.transform) && c.Overlaps(min - r, max + r)
                && !(c.attachedRigidbody is { isKinematic: false } && own && c.Overlaps(min, max))).ToList();
            Vector3[] offsets = new Vector3[own ? 27 : 1];
            for (int i = 0; i < offsets.Length; i++) offsets[i] = Vector3.Scale(max - min, new Vector3(i % 3, i / 3 % 3, i / 9) * 0.5f) + min - position;
            Vector3[] At(Vector3 p) => offsets.Select(o => p + o).ToArray();

            // Move, stopping a skin before the first obstacle, then spend the rest of the step
            // sliding along it with the velocity left after the impact and friction.
            HashSet<Collider> touched = new HashSet<Collider>();
            Dictionary<Collider, Vector3> normals = new Dictionary<Collider, Vector3>();
            float time = dt;
            for (int i = 0; i < 4 && move.magnitude > 1e-6f; i++)
            {
                float length = move.magnitude;
                Vector3 direction = move / length;
                if (!Physics.Cast(obstacles, At(position), direction, length + Skin, out RaycastHit hit))
                {
                    position += move;
                    break;
                }
                Vector3 n = hit.normal;
                float travel = Math.Clamp(hit.distance - Skin / Math.Max(-Vector3.Dot(direction, n), 1e-3f), 0f, length);
                position += direction * travel;
                touched.Add(hit.collider);
                normals[hit.collider] = n;
                float into = Vector3.Dot(velocity, n);
                if (into < 0f)
                {
                    Vector3 tangent = velocity - n * into;
                    float cut = -into * Friction, speed = tangent.magnitude;
                    velocity = speed > cut ? tangent * (1f - cut / speed) : zero;
                }
                time *= 1f - travel / length;
                move = velocity * time;
            }
            transform.position = position;

            // A contact that this step's move did not meet lasts while the body is within two skins of it.
            foreach (var (c, normal) in contacts)
            {
                if (!normals.ContainsKey(c) && Physics.Live(c) && Physics.Cast(new[] { c }, At(position), -normal, 2f * Skin, out _)) normals[c] = normal;
            }
            Dictionary<Collider, Vector3> previous = contacts;
            contacts = normals;
            foreach (Collider c in touched.Where(t => !previous.ContainsKey(t)))
            {
                gameObject.SendMessage("OnCollisionEnter", new Collision());
                if (own)
                {
                    (c.attachedRigidbody ? c.attachedRigidbody.gameObject : c.gameObject).SendMessage("OnCollisionEnter", new Collision());
                }
            }
        }

        bool InHierarchy(Transform t) => t && (t == transform || InHierarchy(t.parent));
    }
}
