using UnityEngine;

/// <summary>
/// A sound placed in a scene, played from this object's position on demand.
/// </summary>
public class SoundInScene : MonoBehaviour
{
    [SerializeField]
    private SoundConfig sound;

    [SerializeField]
    private bool loop = true;

    private AudioSource source;

    public void Play()
    {
        if (this.source == null)
        {
            this.source = AudioSourceCreator.Create3DAudioSource(gameObject);
        }
        SoundManager.Instance.PlaySound(this.source, this.sound, this.loop);
    }

    public void Stop()
    {
        if (this.source != null)
        {
            this.source.Stop();
        }
    }
}
