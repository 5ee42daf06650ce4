// Stand-in for Photon's PhotonPeer: keeps the registered custom types; what goes through the "server" is written and read back with them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    public delegate short SerializeStreamMethod(StreamBuffer outStream, object customobject);

    public delegate object DeserializeStreamMethod(StreamBuffer inStream, short length);

    public static class PhotonPeer
    {
        static readonly Dictionary<Type, KeyValuePair<SerializeStreamMethod, DeserializeStreamMethod>> types = new Dictionary<Type, KeyValuePair<SerializeStreamMethod, DeserializeStreamMethod>>();
        static readonly HashSet<byte> codes = new HashSet<byte>();

        public static bool RegisterType(Type customType, byte code, SerializeStreamMethod serializeMethod, DeserializeStreamMethod constructor)
        {
            if (types.ContainsKey(customType) || !codes.Add(code))
                return false;
            types[customType] = new KeyValuePair<SerializeStreamMethod, DeserializeStreamMethod>(serializeMethod, constructor);
            return true;
        }

        /// <summary>
        /// Photon serializes every value it sends; here unregistered types, typed arrays and
        /// Hashtables pass through as the same instance, and only object[] elements are written and
        /// read back.
        /// </summary>
        internal static object Transfer(object value)
        {
            var array = value as object[];
            if (array != null)
                return array.Select(Transfer).ToArray();
            KeyValuePair<SerializeStreamMethod, DeserializeStreamMethod> methods;
            if (value == null || !types.TryGetValue(value.GetType(), out methods))
                return value;
            var written = new StreamBuffer();
            short length = methods.Key(written, value);
            return methods.Value(new StreamBuffer(written.ToArray()), length);
        }
    }
}
