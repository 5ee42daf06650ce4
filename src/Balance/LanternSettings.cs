using System;

namespace Balance
{
    /// <summary>
    /// How lanterns are put along a line of cells: the lantern kinds, the chance per cell, the
    /// least distance between lanterns (in cells) and the size of the free space a lantern needs.
    /// </summary>
    [Serializable]
    public class LanternSettings
    {
        public GameResource Lantern;

        public float Probability;

        public float DistanceBetween = 5f;

        public float colliderSize = 0.5f;

        public float colliderHeight = 2f;
    }
}
