// Stand-in for FullInspector's FullSerializerMetadata: the provider entry naming FullSerializerSerializer.
using System;

namespace FullInspector.Serializers.FullSerializer
{
    public class FullSerializerMetadata
    {
        public Type SerializerType
        {
            get { return typeof(FullSerializerSerializer); }
        }
    }
}
