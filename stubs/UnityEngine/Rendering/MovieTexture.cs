// Stand-in for the engine's MovieTexture: play state over its duration; no frames are decoded.
namespace UnityEngine
{
    public class MovieTexture : Texture
    {
        bool playing;
        float start;

        public AudioClip audioClip { get; set; }
        public float duration { get; }
        public bool isPlaying => playing && Time.unscaledTime - start < duration;

        public void Play()
        {
            if (!isPlaying)
                start = Time.unscaledTime;
            playing = true;
        }

        public void Stop() => playing = false;
    }
}
