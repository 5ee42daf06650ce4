/*
 * Binds the Full Inspector base types to FullSerializerSerializer, so BaseBehavior,
 * BaseScriptableObject and SharedInstance need no serializer argument.
 */
using FullInspector;

namespace FullInspector
{
    public abstract class BaseBehavior : BaseBehavior<FullSerializerSerializer>
    { }

    public abstract class BaseScriptableObject : BaseScriptableObject<FullSerializerSerializer>
    { }

    public abstract class SharedInstance<T> : SharedInstance<T, FullSerializerSerializer> { }
}

namespace FullInspector.Internal
{
    /// <summary>
    /// Reports FullSerializerMetadata as both the default and the sole loaded serializer provider;
    /// the getter builds a new array on each read.
    /// </summary>
    public class fiLoadedSerializers : fiILoadedSerializers
    {
        public System.Type DefaultSerializerProvider {
            get {
                return typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata);
            }
        }

        public System.Type[] AllLoadedSerializerProviders {
            get {
                return new[] {
                    typeof(FullInspector.Serializers.FullSerializer.FullSerializerMetadata),
                };
            }
        }
    }
}
