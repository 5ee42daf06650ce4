// Stand-in for the engine's AnimatorStateInfo: a snapshot of a layer's current state.
namespace UnityEngine
{
    /// <summary>
    /// Lacks the engine's IsName, IsTag, tagHash and speed members.
    /// </summary>
    public struct AnimatorStateInfo
    {
        internal AnimatorStateInfo(int shortNameHash, int fullPathHash, float normalizedTime, float length, bool loop)
        {
            this.shortNameHash = shortNameHash;
            this.fullPathHash = fullPathHash;
            this.normalizedTime = normalizedTime;
            this.length = length;
            this.loop = loop;
        }

        public int shortNameHash { get; }

        public int fullPathHash { get; }

        public float normalizedTime { get; }

        public float length { get; }

        public bool loop { get; }
    }
}
