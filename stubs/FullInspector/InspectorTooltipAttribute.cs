// Stand-in for FullInspector's [InspectorTooltip]: a member's tooltip in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorTooltipAttribute : Attribute
    {
        public string Tooltip;

        public InspectorTooltipAttribute(string tooltip)
        {
            Tooltip = tooltip;
        }
    }
}
