// Stand-in for FullInspector's [InspectorDivider]: a divider line above a member in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorDividerAttribute : Attribute
    {
    }
}
