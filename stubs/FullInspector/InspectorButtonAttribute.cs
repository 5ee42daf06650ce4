// Stand-in for FullInspector's [InspectorButton]: shows a method as a button in the inspector.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Method)]
    public sealed class InspectorButtonAttribute : Attribute
    {
    }
}
