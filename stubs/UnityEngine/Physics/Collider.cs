// Stand-in for the engine's Collider: a shape on a GameObject that the Physics queries test against.
namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled { get; set; } = true;

        public bool isTrigger { get; set; }

        public Rigidbody attachedRigidbody
        {
            get { return GetComponentInParent<Rigidbody>(); }
        }

        public Bounds bounds
        {
            get
            {
                var s = Solid();
                return new Bounds(s.c, s.Extents() * 2f);
            }
        }

        internal virtual Solid Solid()
        {
            return new Solid(transform.position, transform.rotation, Vector3.zero, 0f);
        }

        internal static Vector3 Abs(Vector3 v)
        {
            return new Vector3(Mathf.Abs(v.x), Mathf.Abs(v.y), Mathf.Abs(v.z));
        }
    }
}
