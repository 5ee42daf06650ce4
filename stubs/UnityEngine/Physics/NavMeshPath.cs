// Stand-in for the engine's NavMeshPath: the corner points of a computed path and its status.
namespace UnityEngine
{
    public sealed class NavMeshPath
    {
        Vector3[] points = new Vector3[0];

        public Vector3[] corners
        {
            get { return (Vector3[])points.Clone(); }
        }

        public NavMeshPathStatus status { get; private set; } = NavMeshPathStatus.PathInvalid;

        internal void Set(Vector3[] corners, NavMeshPathStatus pathStatus)
        {
            points = corners;
            status = pathStatus;
        }
    }

    public enum NavMeshPathStatus
    {
        PathComplete = 0,
        PathPartial = 1,
        PathInvalid = 2
    }
}
