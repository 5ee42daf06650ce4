// Stand-in for the engine's AnimationClipPair: an original clip of a controller and the clip that replaces it.
namespace UnityEngine
{
    public class AnimationClipPair
    {
        public AnimationClip originalClip;
        public AnimationClip overrideClip;
    }
}
