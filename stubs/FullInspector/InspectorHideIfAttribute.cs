// Stand-in for FullInspector's [InspectorHideIf]: hides the member while the named member is true.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHideIfAttribute : Attribute
    {
        public string ConditionalMemberName;

        public InspectorHideIfAttribute(string conditionalMemberName)
        {
            ConditionalMemberName = conditionalMemberName;
        }
    }
}
