// Stand-in for the engine's AudioMixerSnapshot: TransitionTo makes it its mixer's current snapshot.
namespace UnityEngine.Audio
{
    public class AudioMixerSnapshot : Object
    {
        public AudioMixer audioMixer { get; internal set; }

        public void TransitionTo(float timeToReach)
        {
            if (audioMixer != null)
                audioMixer.current = this;
        }
    }
}
