// Stand-in for Unity's Physics (Raycast, Simulate), RaycastHit, Collision and the physics enums.
// Leaves out: rotation, bounce, the layer collision matrix, sleeping, contact points and every query but Raycast.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public enum ForceMode { Force, Impulse, VelocityChange, Acceleration = 5 }

    public enum RigidbodyInterpolation { None, Interpolate, Extrapolate }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => rigidbody ? rigidbody.transform : collider?.transform;
        public Rigidbody rigidbody => collider?.attachedRigidbody;
    }

    /// <summary>The game reads nothing of a collision but that it happened.</summary>
    public class Collision
    {
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            bool triggers = queryTriggerInteraction == QueryTriggerInteraction.Collide
                || queryTriggerInteraction == QueryTriggerInteraction.UseGlobal && queriesHitTriggers;
            return Cast(Live().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && (triggers || !c.isTrigger)),
                new[] { origin }, direction.normalized, maxDistance, out hitInfo);
        }

        /// <summary>Moves every free body one step: forces, gravity, then its velocity, stopping at colliders.</summary>
        public static void Simulate(float step)
        {
            List<Collider> colliders = Live().ToList();
            foreach (Rigidbody body in Object.FindObjectsOfType<Rigidbody>().Where(b => b.gameObject.activeInHierarchy)) body.Step(step, colliders);
        }

        static IEnumerable<Collider> Live() => Object.FindObjectsOfType<Collider>().Where(Live);

        internal static bool Live(Collider collider) => collider && collider.enabled && collider.gameObject.activeInHierarchy;

        /// <summary>Nearest hit of parallel rays (one per origin, direction normalized) among the colliders.</summary>
        internal static bool Cast(IEnumerable<Collider> colliders, Vector3[] origins, Vector3 direction, float maxDistance, out RaycastHit hitInfo)
        {
            RaycastHit nearest = new RaycastHit { distance = maxDistance };
            foreach (Collider collider in colliders) collider.Cast(origins, direction, ref nearest);
            hitInfo = nearest.collider ? nearest : default;
            return nearest.collider;
        }
    }
}
