/*
 * All music plays through one AudioSource added in AwakeSingleton. playingAction marks action
 * music, and Update uses it to return to looping idle music once a non-looping action clip stops.
 * PlayIdleMusic and PlayActionMusic do not restart a clip that is already playing unless they are
 * forced. PlayMusic is the single path to the source, and it cancels any running fade before
 * switching clips.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Background music kept across scenes: idle music loops; action music plays once (or loops when
/// forced) and then idle music resumes. With PermanentIdle, action music is not started.
/// </summary>
public class MusicManager : SingletonComponent<MusicManager>
{
    private AudioSource source;
    private AudioClip actionClip;
    private bool playingAction;
    private Coroutine fade;

    public AudioClip IdleClip { get; private set; }

    public bool PermanentIdle { get; set; }

    public bool Mute
    {
        get { return this.source.mute; }
        set { this.source.mute = value; }
    }

    protected override void AwakeSingleton()
    {
        DontDestroyOnLoad(gameObject);
        this.source = gameObject.AddComponent<AudioSource>();
    }

    private void Update()
    {
        // Looping action music never stops on its own, so only action clips started without
        // forceLoop come back to idle here.
        if (this.playingAction && !this.source.loop && !this.source.isPlaying)
        {
            PlayIdleMusic(true);
        }
    }

    public void SetIdleMusic(AudioClip clip)
    {
        IdleClip = clip;
    }

    public void SetActionMusic(AudioClip clip)
    {
        this.actionClip = clip;
    }

    public void PlayIdleMusic(bool forcePlay)
    {
        // Calling it twice in a row without forcePlay leaves the running idle clip playing the
        // second time.
        if (!forcePlay && !this.playingAction && this.source.clip == IdleClip && this.source.isPlaying)
        {
            return;
        }
        this.playingAction = false;
        PlayMusic(IdleClip, 0f, 0f);
        this.source.loop = true;
    }

    public void PlayActionMusic(bool forcePlay = false, bool forceLoop = false)
    {
        // PermanentIdle turns every action request into an idle one, keeping its forcePlay.
        if (PermanentIdle)
        {
            PlayIdleMusic(forcePlay);
            return;
        }
        if (!forcePlay && this.playingAction && this.source.clip == this.actionClip && this.source.isPlaying)
        {
            return;
        }
        PlayMusic(this.actionClip, 0f, 0f);
        // Loop is set after the clip starts. A fadeTime of 0 makes PlayMusic start it at once, so
        // the setting applies to this clip.
        this.source.loop = forceLoop;
        this.playingAction = true;
    }

    /// <summary>
    /// Switches to clip from startPosition seconds, fading the current music out over fadeTime
    /// seconds first.
    /// </summary>
    public void PlayMusic(AudioClip clip, float fadeTime, float startPosition)
    {
        // Stops a running fade first, so two fades never compete over the volume and the clip.
        if (this.fade != null)
        {
            StopCoroutine(this.fade);
            this.fade = null;
        }
        if (fadeTime > 0f && this.source.isPlaying)
        {
            this.fade = StartCoroutine(FadeOutAndPlay(clip, fadeTime, startPosition));
        }
        else
        {
            Play(clip, startPosition);
        }
    }

    private IEnumerator FadeOutAndPlay(AudioClip clip, float fadeTime, float startPosition)
    {
        for (float t = 0f; t < fadeTime; t += Time.unscaledDeltaTime)
        {
            // Volume falls linearly towards 0: with fadeTime 2, it is 0.75 after 0.5 seconds.
            // Unscaled time keeps the fade running while timeScale is 0.
            this.source.volume = 1f - t / fadeTime;
            yield return null;
        }
        Play(clip, startPosition);
        this.fade = null;
    }

    private void Play(AudioClip clip, float startPosition)
    {
        // Restores full volume, because a stopped fade can leave it lowered.
        this.source.volume = 1f;
        this.source.clip = clip;
        this.source.Play();
        // Set after Play, so the clip starts startPosition seconds in.
        this.source.time = startPosition;
    }
}
