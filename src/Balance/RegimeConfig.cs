using System;

namespace Balance
{
    /// <summary>
    /// Rules that differ between the single-player and the co-op game.
    /// </summary>
    [Serializable]
    public class RegimeConfig
    {
        /// <summary>
        /// Whether a dying hero drops what he carries even where dropping is not allowed.
        /// </summary>
        public bool AllowDropWithDie;

        /// <summary>
        /// Health lost per second while a hero is at critical health.
        /// </summary>
        public float CriticalHealthConsumption;

        /// <summary>
        /// The madnesses heroes may fall into.
        /// </summary>
        public MadnessManagerConfig Madnesses;
    }
}
