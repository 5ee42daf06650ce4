// Stand-in for the engine's Physics queries, answered against the enabled colliders of active GameObjects; also dispatches trigger enter/exit messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Physics
    {
        internal const int DefaultRaycastLayers = ~4, AllLayers = ~0;
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static IEnumerable<Collider> Colliders(int layerMask)
        {
            return Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0);
        }

        static RaycastHit[] Cast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Solid().Ray(origin, d, maxDistance, out float t, out Vector3 n))
                    hits.Add(new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c });
            return hits.OrderBy(h => h.distance).ToArray();
        }

        static int Fill<T>(T[] found, T[] results)
        {
            int count = Mathf.Min(found.Length, results.Length);
            System.Array.Copy(found, results, count);
            return count;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            hitInfo = Cast(ray.origin, ray.direction, maxDistance, layerMask).FirstOrDefault();
            return hitInfo.collider != null;
        }

        public static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Cast(ray.origin, ray.direction, maxDistance, layerMask);
        }

        public static int RaycastNonAlloc(Vector3 origin, Vector3 direction, RaycastHit[] results, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return Fill(Cast(origin, direction, maxDistance, layerMask), results);
        }

        public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var d = direction.normalized;
            var hits = new List<RaycastHit>();
            foreach (var c in Colliders(layerMask))
                if (c.Solid().Sweep(point1, point2, radius, d, maxDistance, out float t, out Vector3 p, out Vector3 n))
                    hits.Add(new RaycastHit { point = p, normal = n, distance = t, collider = c });
            return hits.ToArray();
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers)
        {
            return Colliders(layerMask).Where(c => c.Solid().Distance(position) <= radius).ToArray();
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents)
        {
            return OverlapBox(center, halfExtents, Quaternion.identity);
        }

        public static Collider[] OverlapBox(Vector3 center, Vector3 halfExtents, Quaternion orientation, int layerMask = AllLayers)
        {
            var box = new Solid(center, orientation, Collider.Abs(halfExtents), 0f);
            return Colliders(layerMask).Where(c =>
            {
                var s = c.Solid();
                return s.Near(box) && s.Overlaps(box);
            }).ToArray();
        }

        public static int OverlapBoxNonAlloc(Vector3 center, Vector3 halfExtents, Collider[] results)
        {
            return Fill(OverlapBox(center, halfExtents), results);
        }

        // Run once per physics step by the engine loop: pairs with a trigger and a Rigidbody get OnTriggerEnter/OnTriggerExit.
        internal static void SyncTriggers()
        {
            // Only enter and exit messages are sent: there is no OnTriggerStay each step, and
            // non-trigger colliders raise no OnCollision messages, unlike Unity, which sends both.
            var all = Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToArray();
            var solids = all.ToDictionary(c => c, c => c.Solid());
            var bodies = all.ToDictionary(c => c, c => c.attachedRigidbody);
            var now = new HashSet<(Collider, Collider)>();
            foreach (var a in all.Where(c => bodies[c] != null))
                foreach (var b in all)
                {
                    var pair = a.GetInstanceID() < b.GetInstanceID() ? (a, b) : (b, a);
                    if ((a.isTrigger || b.isTrigger) && bodies[b] != bodies[a] && !now.Contains(pair) && solids[a].Near(solids[b]) && solids[a].Overlaps(solids[b]))
                        now.Add(pair);
                }
            var entered = now.Where(p => !touching.Contains(p)).ToArray();
            var left = touching.Where(p => !now.Contains(p)).ToArray();
            touching = now;
            foreach (var p in entered)
            {
                Send(p.Item1, "OnTriggerEnter", p.Item2);
                Send(p.Item2, "OnTriggerEnter", p.Item1);
            }
            foreach (var p in left)
            {
                Send(p.Item1, "OnTriggerExit", p.Item2);
                Send(p.Item2, "OnTriggerExit", p.Item1);
            }
        }

        static void Send(Collider receiver, string message, Collider other)
        {
            if (receiver != null)
                receiver.gameObject.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
        }
    }
}
