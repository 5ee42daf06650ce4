// Stand-in for FullInspector's [InspectorShowIf]: shows the member only while the named member is true (or equals one of the values).
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorShowIfAttribute : Attribute
    {
        public string ConditionalMemberName;
        public object[] Values;

        public InspectorShowIfAttribute(string conditionalMemberName, params object[] values)
        {
            ConditionalMemberName = conditionalMemberName;
            Values = values;
        }
    }
}
