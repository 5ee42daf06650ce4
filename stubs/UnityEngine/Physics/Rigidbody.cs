// Stand-in for the engine's Rigidbody: keeps its settings; no forces are simulated, so a body is always at rest.
using System;

namespace UnityEngine
{
    public class Rigidbody : Component
    {
        public bool useGravity { get; set; } = true;

        public bool isKinematic { get; set; }

        public RigidbodyConstraints constraints { get; set; }

        public bool IsSleeping()
        {
            return true;
        }
    }

    [Flags]
    public enum RigidbodyConstraints
    {
        None = 0,
        FreezePositionY = 4,
        FreezeRotation = 112
    }
}
