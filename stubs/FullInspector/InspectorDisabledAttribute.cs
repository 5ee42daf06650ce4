// Stand-in for FullInspector's [InspectorDisabled]: a member shown read-only in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class InspectorDisabledAttribute : Attribute
    {
    }
}
