// Stand-in for FullInspector's [InspectorOrder]: a member's position in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorOrderAttribute : Attribute
    {
        public double Order;

        public InspectorOrderAttribute(double order)
        {
            Order = order;
        }
    }
}
