// Stand-in for FullInspector's [NotSerialized]: a member Full Inspector does not serialize.
using System;

namespace FullInspector
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public sealed class NotSerializedAttribute : Attribute
    {
    }
}
