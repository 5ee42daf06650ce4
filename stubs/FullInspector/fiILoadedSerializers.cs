// Stand-in for FullInspector's fiILoadedSerializers: tells which serializer providers the project has.
using System;

namespace FullInspector.Internal
{
    public interface fiILoadedSerializers
    {
        Type DefaultSerializerProvider { get; }

        Type[] AllLoadedSerializerProviders { get; }
    }
}
