// Stand-in for FullSerializer's fsConverter: base of custom converters registered with fsSerializer.AddConverter.
using System;
using System.Collections.Generic;

namespace FullSerializer
{
    public abstract class fsConverter
    {
        public fsSerializer Serializer;

        public abstract bool CanProcess(Type type);

        public virtual bool RequestCycleSupport(Type storageType)
        {
            return storageType != typeof(string) && (storageType.IsClass || storageType.IsInterface);
        }

        public abstract fsResult TrySerialize(object instance, out fsData serialized, Type storageType);

        public abstract fsResult TryDeserialize(fsData data, ref object instance, Type storageType);

        /// <summary>
        /// This stub builds an instance for any type, whereas in FullSerializer a converter that
        /// requests cycle support must override this method or it throws.
        /// </summary>
        public virtual object CreateInstance(fsData data, Type storageType)
        {
            return fsSerializer.CreateInstance(storageType);
        }

        protected fsResult SerializeMember<T>(Dictionary<string, fsData> data, string name, T value)
        {
            fsData item;
            var result = Serializer.TrySerialize(typeof(T), value, out item);
            data[name] = item;
            return result;
        }

        protected fsResult DeserializeMember<T>(Dictionary<string, fsData> data, string name, out T value)
        {
            value = default(T);
            fsData item;
            if (!data.TryGetValue(name, out item)) return fsResult.Fail("Unable to find member \"" + name + "\"");
            object obj = null;
            var result = Serializer.TryDeserialize(item, typeof(T), ref obj);
            if (obj is T) value = (T)obj;
            return result;
        }
    }
}
