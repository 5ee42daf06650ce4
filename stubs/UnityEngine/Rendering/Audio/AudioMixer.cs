// Stand-in for the engine's AudioMixer: keeps exposed parameter values and its current snapshot.
using System.Collections.Generic;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerSnapshot> snapshots = new Dictionary<string, AudioMixerSnapshot>();
        internal AudioMixerSnapshot current;

        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);

        public AudioMixerSnapshot FindSnapshot(string name)
        {
            if (!snapshots.TryGetValue(name, out var s))
                snapshots[name] = s = new AudioMixerSnapshot { name = name, audioMixer = this };
            return s;
        }
    }
}
