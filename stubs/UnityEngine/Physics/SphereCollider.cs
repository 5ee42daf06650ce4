// Stand-in for the engine's SphereCollider: a sphere around center, its radius scaled by the largest axis of the transform.
namespace UnityEngine
{
    public class SphereCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        internal override Solid Solid()
        {
            var s = Abs(transform.lossyScale);
            return new Solid(transform.TransformPoint(center), transform.rotation, Vector3.zero, Mathf.Abs(radius) * Mathf.Max(s.x, Mathf.Max(s.y, s.z)));
        }
    }
}
