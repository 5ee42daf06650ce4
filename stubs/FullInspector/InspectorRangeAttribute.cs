// Stand-in for FullInspector's [InspectorRange]: edits a number with a slider between Min and Max.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorRangeAttribute : Attribute
    {
        public float Min;
        public float Max;

        public InspectorRangeAttribute(float min, float max)
        {
            Min = min;
            Max = max;
        }
    }
}
