// Stand-in for FullSerializer's [fsIgnore]: marks a field or property the serializer skips.
using System;

namespace FullSerializer
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property, Inherited = true)]
    public sealed class fsIgnoreAttribute : Attribute
    {
    }
}
