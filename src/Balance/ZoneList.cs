using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// The zones of one playthrough of the base, in play order.
    /// </summary>
    [Serializable]
    public class ZoneList
    {
        public List<ArcticZoneConfig> Zones = new List<ArcticZoneConfig>();

        public bool DisableSnowGround;
    }
}
