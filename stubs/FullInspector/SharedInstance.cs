// Stand-in for FullInspector's SharedInstance<T, TSerializer>: a serialized asset holding one shared value.
namespace FullInspector
{
    public abstract class SharedInstance<T, TSerializer> : BaseScriptableObject<TSerializer> where TSerializer : BaseSerializer
    {
    }
}
