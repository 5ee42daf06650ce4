using System;

namespace Balance
{
    /// <summary>
    /// Co-op tuning, meant as GameSettings.Coop.
    /// </summary>
    [Serializable]
    public class CoopSettings
    {
        /// <summary>
        /// On a client, heroes are updated only every this many frames (the server always updates them);
        /// 0 updates every frame.
        /// </summary>
        public int delayHeroUpdate;
    }
}
