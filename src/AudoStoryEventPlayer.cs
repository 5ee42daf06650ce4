/*
 * Plays one audio clip through the SoundManager singleton with delay and volumeScale;
 * CheckCondition returns true, so Awake never removes it.
 */
using UnityEngine;


public class AudoStoryEventPlayer : StoryEventPlayerBase
{
    [SerializeField]
    float delay;

    [SerializeField]
    AudioClip audioClip;

    [SerializeField]
    float volumeScale = 1f;

    protected override void Play()
    {
        SingletonComponent<SoundManager>.Instance.PlaySound(audioClip, delay, volumeScale);
    }

    protected override bool CheckCondition()
    {
        return true;
    }
}
