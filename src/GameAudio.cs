/*
 * Starts menu music on Start and offers menu and battle music playback through MusicManager, using
 * clips and start positions from the serialized AudioClips.
 */
using Balance;
using UnityEngine;

public class GameAudio : SingletonComponent<GameAudio>
{
    [SerializeField]
    private AudioClips audioClips;

    private bool firstProfileUpdate = true;

    private AudioClips audioSettings
    {
        get
        {
            return this.audioClips;
        }
    }

    protected override void AwakeSingleton()
    {
    }

    private void Start()
    {
        // Unlike PlayMenuMusic, this call passes 0 for both numeric arguments, including the start
        // position.
        SingletonComponent<MusicManager>.Instance.PlayMusic(this.audioSettings.menuMusic, 0f, 0f);
    }

    public void PlayMenuMusic()
    {
        MusicManager instance = SingletonComponent<MusicManager>.Instance;
        float startPos = this.audioSettings.menuMusicStartPosition;
        instance.PlayMusic(this.audioSettings.menuMusic, 1f, startPos);
    }

    public void PlayBattleMusic()
    {
        MusicManager instance = SingletonComponent<MusicManager>.Instance;
        float startPos = this.audioSettings.battleMusicStartPosition;
        instance.PlayMusic(this.audioSettings.battleMusic, 1f, startPos);
    }
}
