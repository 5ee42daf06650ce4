// Stand-in for the engine's NavMeshAgent: follows its path corner by corner at speed each frame and stops within stoppingDistance of the end.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class NavMeshAgent : Behaviour
    {
        readonly List<Vector3> route = new List<Vector3>();
        Vector3 target, end, simulated;
        bool stopped;

        public float speed { get; set; } = 3.5f;

        public float angularSpeed { get; set; } = 120f;

        public float acceleration { get; set; } = 8f;

        public float stoppingDistance { get; set; }

        public float radius { get; set; } = 0.5f;

        public int avoidancePriority { get; set; } = 50;

        public bool updatePosition { get; set; } = true;

        public bool updateRotation { get; set; } = true;

        public Vector3 velocity { get; private set; }

        public bool pathPending
        {
            // Always false here, because SetDestination builds the whole path at once; in Unity it
            // is true while a requested path is still being computed.
            get { return false; }
        }

        public bool hasPath
        {
            get { return route.Count > 0 && isActiveAndEnabled; }
        }

        public NavMeshPathStatus pathStatus { get; private set; } = NavMeshPathStatus.PathInvalid;

        public Vector3 destination
        {
            get { return target; }
            set { SetDestination(value); }
        }

        public Vector3 pathEndPosition
        {
            get { return end; }
        }

        public OffMeshLinkData nextOffMeshLinkData
        {
            get { return new OffMeshLinkData(); }
        }

        Vector3 Position
        {
            get { return updatePosition ? transform.position : simulated; }
        }

        public float remainingDistance
        {
            get { return Remaining(Position); }
        }

        public NavMeshPath path
        {
            get
            {
                var p = new NavMeshPath();
                if (hasPath)
                    p.Set(new[] { Position }.Concat(route).ToArray(), pathStatus);
                return p;
            }
            set { SetPath(value); }
        }

        float Remaining(Vector3 from)
        {
            float sum = 0f;
            foreach (var corner in route)
            {
                sum += (corner - from).magnitude;
                from = corner;
            }
            return sum;
        }

        public bool CalculatePath(Vector3 targetPosition, NavMeshPath path)
        {
            return NavMesh.CalculatePath(Position, targetPosition, NavMesh.AllAreas, path);
        }

        public bool SetDestination(Vector3 target)
        {
            var p = new NavMeshPath();
            return isActiveAndEnabled && CalculatePath(target, p) && SetPath(p);
        }

        public bool SetPath(NavMeshPath path)
        {
            var corners = path == null ? new Vector3[0] : path.corners;
            if (!isActiveAndEnabled || corners.Length == 0 || path.status == NavMeshPathStatus.PathInvalid)
                return false;
            simulated = transform.position;
            route.Clear();
            route.AddRange(corners.Length > 1 ? corners.Skip(1) : corners);
            target = end = corners[corners.Length - 1];
            pathStatus = path.status;
            return true;
        }

        public void ResetPath()
        {
            route.Clear();
            velocity = Vector3.zero;
            target = end = Position;
        }

        public void Stop()
        {
            stopped = true;
            velocity = Vector3.zero;
        }

        public void Resume()
        {
            stopped = false;
        }

        void OnDisable()
        {
            route.Clear();
            velocity = Vector3.zero;
        }

        void Update()
        {
            float dt = Time.deltaTime;
            if (!hasPath || stopped || dt <= 0f)
            {
                velocity = Vector3.zero;
                return;
            }
            var start = Position;
            var pos = start;
            // The agent moves at full speed from the first frame and faces its motion at once, so
            // acceleration, angularSpeed, radius and avoidancePriority are ignored; Unity's agent
            // speeds up and turns gradually and steers around other agents.
            float step = Mathf.Min(speed * dt, Remaining(pos) - stoppingDistance);
            while (step > 0f && route.Count > 0)
            {
                var to = route[0] - pos;
                float d = to.magnitude;
                if (d <= step + 1e-4f)
                {
                    pos = route[0];
                    route.RemoveAt(0);
                    step -= d;
                }
                else
                {
                    pos += to * (step / d);
                    step = 0f;
                }
            }
            if (Remaining(pos) <= stoppingDistance + 1e-4f)
                route.Clear();
            velocity = (pos - start) / dt;
            simulated = pos;
            if (updatePosition)
                transform.position = pos;
            var flat = new Vector3(velocity.x, 0f, velocity.z);
            if (updateRotation && flat.sqrMagnitude > 1e-8f)
                transform.rotation = Quaternion.LookRotation(flat);
        }
    }
}
