using System;

namespace Balance
{
    /// <summary>
    /// A kind of prop placed in the base: how it is placed, shown and labelled.
    /// </summary>
    public class CommonProps : BalanceObject<CommonProps>
    {
        /// <summary>
        /// Whether generation turns the prop by a random angle, in RotationStep steps up to MaxAngle
        /// either way.
        /// </summary>
        public bool RotateFurniture;

        public int RotationStep = 90;

        public float MaxAngle;

        /// <summary>
        /// Keeps the prop's meshes apart; otherwise a static prop's meshes are merged once into
        /// combinedMesh and shared by every instance.
        /// </summary>
        public bool AvoidCombineMesh;

        public bool castShadow = true;

        [NonSerialized]
        public CombineChildren.CombineResult combinedMesh;

        public bool labelDirectionLeft;

        public bool labelDirectionBottom;

        public bool AlwaysHighlight;
    }
}
