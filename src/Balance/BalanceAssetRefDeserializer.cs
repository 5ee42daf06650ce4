/*
 * CanProcess takes the same generic types the writer handles. CreateInstance makes an empty ref
 * with its parameterless constructor, and TryDeserialize fills it. It reads the bName and bType
 * members, looks the asset up and writes it into the field AssetField picks, so AssetRef and
 * BalanceRef share one path.
 */
using System;
using FullSerializer;
using UnityEngine;
using Object = UnityEngine.Object;

namespace Balance
{
    /// <summary>
    /// Reads an AssetRef or BalanceRef written by BalanceAssetRefSerializerRuntime: a balance asset is
    /// found in BalanceObjectsRuntimeCache, any other asset is loaded by name from Resources. An
    /// empty record leaves the ref pointing to nothing.
    /// </summary>
    public class BalanceAssetRefDeserializer : fsConverter
    {
        public override bool CanProcess(Type type)
        {
            return BalanceAssetRefSerializerRuntime.IsAssetRef(type);
        }

        public override bool RequestCycleSupport(Type storageType)
        {
            return false;
        }

        public override object CreateInstance(fsData data, Type storageType)
        {
            return Activator.CreateInstance(storageType);
        }

        public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
        {
            var dict = data.AsDictionary;
            // Returning before any member is read keeps a ref written as nothing from failing for
            // lack of bName and bType.
            if (dict.Count == 0)
            {
                return fsResult.Success;
            }

            var result = fsResult.Success;
            string name;
            Type type;
            result += DeserializeMember(dict, "bName", out name);
            result += DeserializeMember(dict, "bType", out type);
            // A bad or missing name or type ends the read here and leaves the instance as it was
            // created.
            if (result.Failed || type == null)
            {
                return result + fsResult.Fail("Bad asset reference " + fsJsonPrinter.PrettyJson(data));
            }

            Object asset;
            if (typeof(BalanceObject).IsAssignableFrom(type))
            {
                BalanceObject balanceObject;
                // The lookup's bool is not checked; on a miss its out value stays null, and the
                // check below reports it.
                SingletonBalanceObject<BalanceObjectsRuntimeCache>.Instance.GetBalanceObject(type, name, out balanceObject);
                asset = balanceObject;
            }
            else
            {
                asset = Resources.Load(name, type);
            }

            // A missing asset adds a failure, yet the field is still written, as null, and the
            // result carries both outcomes.
            if (asset == null)
            {
                result += fsResult.Fail("Can't find asset " + fsJsonPrinter.PrettyJson(data));
            }
            BalanceAssetRefSerializerRuntime.AssetField(storageType).SetValue(instance, asset);
            return result;
        }

        public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
        {
            serialized = fsData.Null;
            return fsResult.Fail("BalanceAssetRefDeserializer only reads; write with BalanceAssetRefSerializerRuntime");
        }
    }
}
