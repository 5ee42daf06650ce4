// Stand-in for the engine's AnimatorClipInfo: the clip a layer's current state plays and its weight.
namespace UnityEngine
{
    public struct AnimatorClipInfo
    {
        internal AnimatorClipInfo(AnimationClip clip, float weight)
        {
            this.clip = clip;
            this.weight = weight;
        }

        public AnimationClip clip { get; }

        public float weight { get; }
    }
}
