/*
 * Balance singleton holding asset references for menu, battle and economy sounds. Each of the two
 * music clips has a float start position stored next to its reference.
 */
using Balance;
using UnityEngine;
namespace Balance
{
    public class AudioClips : SingletonBalanceObject<AudioClips>
    {
        public AssetRef<AudioClip> menuMusic;
        public float menuMusicStartPosition;

        public AssetRef<AudioClip> battleMusic;
        public float battleMusicStartPosition;

        public AssetRef<AudioClip> receiveCrystals;
        public AssetRef<AudioClip> spendCrystals;
        public AssetRef<AudioClip> spendCoins;
        public AssetRef<AudioClip> levelUp;
        public AssetRef<AudioClip> battleWin;
        public AssetRef<AudioClip> battleLose;
    }
}
