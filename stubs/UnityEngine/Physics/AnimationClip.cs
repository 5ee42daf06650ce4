// Stand-in for the engine's AnimationClip: a named clip with a length in seconds and whether it loops; nothing is sampled.
namespace UnityEngine
{
    public class AnimationClip : Object
    {
        public float length { get; set; }

        public bool isLooping { get; set; }
    }
}
