// Stand-in for FullSerializer's global fsConfig: which members get serialized and how enums are written.
using System;

namespace FullSerializer
{
    public enum fsMemberSerialization
    {
        OptIn,
        OptOut,
        Default
    }

    public static class fsConfig
    {
        public static Type[] IgnoreSerializeAttributes = { typeof(NonSerializedAttribute), typeof(fsIgnoreAttribute) };
        public static fsMemberSerialization DefaultMemberSerialization = fsMemberSerialization.Default;
        public static bool SerializeEnumsAsInteger;
    }
}
