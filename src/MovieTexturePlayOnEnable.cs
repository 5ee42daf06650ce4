using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Plays the movie shown by this object's RawImage, with its sound, whenever the object is
/// enabled, and raises OnMovieEnd when it has played through.
/// </summary>
public class MovieTexturePlayOnEnable : MonoBehaviour
{
    public UnityEvent OnMovieEnd = new UnityEvent();

    private MovieTexture movie;
    private bool playing;

    private void OnEnable()
    {
        this.movie = (MovieTexture)GetComponent<RawImage>().texture;
        this.movie.Play();
        if (this.movie.audioClip != null)
        {
            AudioSource source = GetComponent<AudioSource>();
            if (source == null)
            {
                source = gameObject.AddComponent<AudioSource>();
            }
            source.clip = this.movie.audioClip;
            source.Play();
        }
        this.playing = true;
    }

    private void Update()
    {
        if (this.playing && !this.movie.isPlaying)
        {
            this.playing = false;
            OnMovieEnd.Invoke();
        }
    }
}
