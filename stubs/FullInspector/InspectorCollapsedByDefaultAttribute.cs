// Stand-in for FullInspector's [InspectorCollapsedByDefault]: the type or member starts folded in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorCollapsedByDefaultAttribute : Attribute
    {
    }
}
