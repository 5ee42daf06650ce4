using System;

namespace Balance
{
    /// <summary>
    /// How a zone's anomaly grows: per second, up to maxValue.
    /// </summary>
    [Serializable]
    public class AnomalyScaleSettings
    {
        public float growSpeed;

        public float maxValue = 100f;
    }
}
