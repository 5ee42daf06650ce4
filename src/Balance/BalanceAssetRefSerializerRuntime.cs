using System;
using System.Reflection;
using FullSerializer;
using Object = UnityEngine.Object;

namespace Balance
{
    /// <summary>
    /// Writes an AssetRef or BalanceRef as the name and type of the asset it points to, as
    /// {"bName", "bType"}, so the data never hold a copy of the asset. A ref to nothing is an empty
    /// record. BalanceAssetRefDeserializer reads it back.
    /// </summary>
    public class BalanceAssetRefSerializerRuntime : fsConverter
    {
        public static bool IsAssetRef(Type type)
        {
            if (!type.IsGenericType)
            {
                return false;
            }
            var definition = type.GetGenericTypeDefinition();
            return definition == typeof(AssetRef<>) || definition == typeof(BalanceRef<>);
        }

        /// <summary>
        /// The field holding the asset: AssetRef.asset or BalanceRef.balanceObject.
        /// </summary>
        public static FieldInfo AssetField(Type type)
        {
            return type.GetField("asset") ?? type.GetField("balanceObject");
        }

        public override bool CanProcess(Type type)
        {
            return IsAssetRef(type);
        }

        public override bool RequestCycleSupport(Type storageType)
        {
            return false;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.CreateDictionary();
            var asset = (Object)AssetField(instance.GetType()).GetValue(instance);
            if (asset == null)
            {
                return fsResult.Success;
            }

            var result = fsResult.Success;
            var dict = serialized.AsDictionary;
            var balanceObject = asset as BalanceObject;
            if (balanceObject != null)
            {
                result += SerializeMember(dict, "bName", balanceObject.AccessName);
                result += SerializeMember(dict, "bType", balanceObject.AccessType);
            }
            else
            {
                result += SerializeMember(dict, "bName", asset.name);
                result += SerializeMember(dict, "bType", asset.GetType());
            }
            return result;
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            return fsResult.Fail("BalanceAssetRefSerializerRuntime only writes; read with BalanceAssetRefDeserializer");
        }
    }
}
