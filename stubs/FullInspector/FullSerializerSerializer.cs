// Stand-in for FullInspector's FullSerializerSerializer: member values as FullSerializer JSON, Unity objects as reference-list indexes.
using System;
using System.Collections.Generic;
using FullSerializer;

namespace FullInspector
{
    public class FullSerializerSerializer : BaseSerializer
    {
        readonly fsSerializer serializer = new fsSerializer();
        readonly UnityObjectConverter references = new UnityObjectConverter();

        public FullSerializerSerializer()
        {
            serializer.AddConverter(references);
        }

        public override string Serialize(Type storageType, object value, List<UnityEngine.Object> objectReferences)
        {
            fsData data;
            references.list = objectReferences;
            serializer.TrySerialize(storageType, value, out data).AssertSuccess();
            return fsJsonPrinter.CompressedJson(data);
        }

        public override object Deserialize(Type storageType, string serializedState, List<UnityEngine.Object> objectReferences)
        {
            fsData data;
            object result = null;
            references.list = objectReferences;
            fsJsonParser.Parse(serializedState, out data).AssertSuccess();
            serializer.TryDeserialize(data, storageType, ref result).AssertSuccess();
            return result;
        }

        sealed class UnityObjectConverter : fsConverter
        {
            internal List<UnityEngine.Object> list;

            public override bool CanProcess(Type type)
            {
                return typeof(UnityEngine.Object).IsAssignableFrom(type);
            }

            public override bool RequestCycleSupport(Type storageType)
            {
                return false;
            }

            public override object CreateInstance(fsData data, Type storageType)
            {
                return null;
            }

            public override fsResult TrySerialize(object instance, out fsData serialized, Type storageType)
            {
                var obj = (UnityEngine.Object)instance;
                serialized = fsData.Null;
                if (obj == null)
                    return fsResult.Success;
                int index = list.IndexOf(obj);
                if (index < 0)
                {
                    index = list.Count;
                    list.Add(obj);
                }
                serialized = new fsData((long)index);
                return fsResult.Success;
            }

            public override fsResult TryDeserialize(fsData data, ref object instance, Type storageType)
            {
                if (data.Type != fsDataType.Int64)
                    return fsResult.Fail("Expected an object reference index, not " + data.Type);
                long index = data.AsInt64;
                instance = index >= 0 && index < list.Count ? list[(int)index] : null;
                return fsResult.Success;
            }
        }
    }
}
