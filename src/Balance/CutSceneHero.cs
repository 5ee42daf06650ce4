using UnityEngine;

namespace Balance
{
    /// <summary>
    /// A person who speaks in cut scenes: the picture shown and the name (a localisation key).
    /// </summary>
    public class CutSceneHero : BalanceObject<CutSceneHero>
    {
        public AssetRef<CutSceneHeroView> hero;

        [SerializeField]
        private string heroNameKey;

        public string heroName
        {
            get { return LC.T(this.heroNameKey); }
        }
    }
}
