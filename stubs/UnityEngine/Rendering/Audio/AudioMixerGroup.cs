// Stand-in for the engine's AudioMixerGroup: a named mixer output an AudioSource can route to.
namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }
}
