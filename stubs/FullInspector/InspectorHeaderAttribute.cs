// Stand-in for FullInspector's [InspectorHeader]: a header line above a member in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property | AttributeTargets.Method)]
    public sealed class InspectorHeaderAttribute : Attribute
    {
        public string Header;

        public InspectorHeaderAttribute(string header)
        {
            Header = header;
        }
    }
}
