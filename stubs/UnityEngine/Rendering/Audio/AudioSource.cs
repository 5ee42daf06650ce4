// Stand-in for the engine's AudioSource: tracks play position and state in unscaled time; plays no sound.
using UnityEngine.Audio;

namespace UnityEngine
{
    public class AudioSource : Behaviour
    {
        enum State { Stopped, Playing, Paused }

        State state;
        float pos, anchor, oneShotEnd = float.MinValue;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public float spatialBlend { get; set; }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }

        float Length => clip != null ? clip.length : 0f;
        /// <summary>
        /// Playback time advances by the absolute pitch and ignores AudioListener.pause, unlike
        /// Unity, where a negative pitch plays the clip backwards and a paused listener pauses its
        /// sources.
        /// </summary>
        float Raw => state == State.Playing ? pos + Mathf.Max(0f, Time.unscaledTime - anchor) * Mathf.Abs(pitch) : pos;
        bool ClipPlaying => state == State.Playing && Length > 0f && (loop || Raw < Length);

        public bool isPlaying => ClipPlaying || Time.unscaledTime < oneShotEnd;

        public float time
        {
            get
            {
                if (Length <= 0f)
                    return 0f;
                float r = Raw;
                return loop ? r % Length : r < Length ? r : 0f;
            }
            set
            {
                pos = value;
                anchor = Time.unscaledTime;
            }
        }

        public void Play() => PlayDelayed(0f);

        public void PlayDelayed(float delay)
        {
            if (state != State.Stopped || Raw >= Length)
                pos = 0f;
            anchor = Time.unscaledTime + delay;
            state = State.Playing;
        }

        public void Stop()
        {
            state = State.Stopped;
            pos = 0f;
            oneShotEnd = float.MinValue;
        }

        public void Pause()
        {
            if (state != State.Playing)
                return;
            pos = Raw;
            state = State.Paused;
        }

        public void UnPause()
        {
            if (state != State.Paused)
                return;
            anchor = Time.unscaledTime;
            state = State.Playing;
        }

        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip != null && pitch != 0f)
                oneShotEnd = Mathf.Max(oneShotEnd, Time.unscaledTime + clip.length / Mathf.Abs(pitch));
        }
    }
}
