using System;
using System.Collections.Generic;

namespace Balance
{
    /// <summary>
    /// Generation settings of one zone of the base.
    /// </summary>
    public class ArcticZoneConfig : BalanceObject<ArcticZoneConfig>
    {
        public OutdoorSettings OutdoorConfig;

        /// <summary>
        /// Fuel the zone's fuel props start with; null leaves them as they are.
        /// </summary>
        public FuelSettings FuelConfig;

        public ZonePredefinedObjects PredefinedObjects;

        [Serializable]
        public class OutdoorSettings
        {
            public LanternSettings LaneLantern;

            public LanternSettings BorderLantern;
        }

        [Serializable]
        public class FuelSettings
        {
            public List<FuelItem> items = new List<FuelItem>();
        }

        /// <summary>
        /// Every fuel prop of this kind starts with this much fuel.
        /// </summary>
        [Serializable]
        public class FuelItem
        {
            public CommonProps prop;

            public float fuel;
        }
    }
}
