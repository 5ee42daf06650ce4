/*
 * Plays a given clip one-shot through audioSource, and logs instead when either reference is
 * unset.
 */
using UnityEngine;

public class AnimationEventAudio : MonoBehaviour {
    public AudioSource audioSource;
    public void PlayAudioClip(AudioClip audioClip) {
        if (audioSource && audioClip)
            audioSource.PlayOneShot(audioClip);
        else
            Debug.Log("Audio source or clip missing");
    }
}
