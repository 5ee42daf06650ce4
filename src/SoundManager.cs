using System.Collections;
using UnityEngine;

/// <summary>
/// Plays game sounds: 2D ones on its own source, others on the sources given. A SoundConfig plays
/// one of its clips chosen at random; a missing or empty config is silence. The returned float is
/// the length of the clip played, so callers can wait for it.
/// </summary>
public class SoundManager : SingletonComponent<SoundManager>
{
    private AudioSource source;

    protected override void AwakeSingleton()
    {
        this.source = gameObject.AddComponent<AudioSource>();
    }

    public static void StaticPlaySound(AudioClip clip)
    {
        if (Instance != null)
        {
            Instance.PlaySound(clip);
        }
    }

    public float PlaySound(SoundConfig sound)
    {
        AudioClip clip = ChooseClip(sound);
        if (clip == null)
        {
            return 0f;
        }
        this.source.PlayOneShot(clip);
        return clip.length;
    }

    public float PlaySound(AudioClip clip, float delay = 0f, float volumeScale = 1f)
    {
        if (clip == null)
        {
            return 0f;
        }
        if (delay > 0f)
        {
            StartCoroutine(PlayOneShotDelayed(clip, delay, volumeScale));
        }
        else
        {
            this.source.PlayOneShot(clip, volumeScale);
        }
        return delay + clip.length;
    }

    /// <summary>
    /// Makes the chosen clip the clip of audioSource and plays it from the start.
    /// </summary>
    public float PlaySound(AudioSource audioSource, SoundConfig sound, bool loop = false)
    {
        AudioClip clip = ChooseClip(sound);
        if (clip == null)
        {
            return 0f;
        }
        audioSource.clip = clip;
        audioSource.loop = loop;
        audioSource.Play();
        return clip.length;
    }

    /// <summary>
    /// Plays on audioSource after delay seconds, so a sound already playing there can finish.
    /// </summary>
    public void PlaySound(AudioSource audioSource, SoundConfig sound, float delay, bool loop)
    {
        StartCoroutine(PlayDelayed(audioSource, sound, delay, loop));
    }

    private IEnumerator PlayDelayed(AudioSource audioSource, SoundConfig sound, float delay, bool loop)
    {
        yield return new WaitForSeconds(delay);
        if (audioSource != null)
        {
            PlaySound(audioSource, sound, loop);
        }
    }

    private IEnumerator PlayOneShotDelayed(AudioClip clip, float delay, float volumeScale)
    {
        yield return new WaitForSeconds(delay);
        this.source.PlayOneShot(clip, volumeScale);
    }

    private static AudioClip ChooseClip(SoundConfig sound)
    {
        return sound == null ? null : sound.clips.RandomChoice();
    }
}
