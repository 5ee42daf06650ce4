// Stand-in for the engine's CapsuleCollider: an upright capsule (local Y axis) of the given height and radius around center.
namespace UnityEngine
{
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }

        public float radius { get; set; } = 0.5f;

        public float height { get; set; } = 2f;

        internal override Solid Solid()
        {
            var s = Abs(transform.lossyScale);
            float r = Mathf.Abs(radius) * Mathf.Max(s.x, s.z);
            float half = Mathf.Max(Mathf.Abs(height) * s.y / 2f - r, 0f);
            return new Solid(transform.TransformPoint(center), transform.rotation, new Vector3(0f, half, 0f), r);
        }
    }
}
