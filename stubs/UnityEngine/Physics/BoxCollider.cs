// Stand-in for the engine's BoxCollider: a box of the given size around center, scaled and turned with its transform.
namespace UnityEngine
{
    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }

        public Vector3 size { get; set; } = Vector3.one;

        internal override Solid Solid()
        {
            var s = Abs(transform.lossyScale);
            var h = Abs(size) / 2f;
            return new Solid(transform.TransformPoint(center), transform.rotation, new Vector3(h.x * s.x, h.y * s.y, h.z * s.z), 0f);
        }
    }
}
