/*
 * Footstep data: per-room step sounds plus arrays of left and right foot delays for walking,
 * running and fear movement.
 */
using Balance;
using System.Collections.Generic;
using UnityEngine;

namespace Balance
{
    public class Delays
    {
        public float leftDelay;
        public float rightDelay;
    }

    public class WalkSoundsConfig : BalanceObject<WalkSoundsConfig>
    {
        public List<RoomStepSound> stepSoundsList;
        public Delays[] walkDelays;
        public Delays[] runDelays;
        public Delays[] fearDelays;
    }
}
