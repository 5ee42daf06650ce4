/*
 * Registers Photon custom-type serializers for Unity vectors, quaternions, rays, players and the
 * game's MoveData, TaskData and ItemData, and turns each into a fixed or length-prefixed byte
 * layout. Register must run before any of these types is sent or received, and every peer must use
 * the same type codes and field order. Small types are packed through shared static scratch
 * buffers guarded by lock, while composite types call the smaller writers and readers in a fixed
 * sequence. The registered serializers return the number of bytes they wrote, and each
 * deserializer reads fields in the same order its serializer wrote them.
 */
using ExitGames.Client.Photon;
using System;
using System.Text;
using UnityEngine;

internal static class CustomTypes
{
    /// <summary>
    /// Three 4-byte floats, so a Vector3 always occupies 12 bytes.
    /// </summary>
    private const int vector3Size = 4 * 3;
    /// <summary>
    /// A Ray is two Vector3 values (origin then direction), so 2 × 12 = 24 bytes.
    /// </summary>
    private const int raySize = 4 * 6;
    /// <summary>
    /// Scratch buffers are shared by all callers, which is why each use is wrapped in a lock on the
    /// buffer itself; without it, two threads could interleave writes into the same array.
    /// </summary>
    static byte[] memInt = new byte[4];
    static byte[] memDouble = new byte[8];
    static byte[] memVector2Int = new byte[8];
    public static readonly byte[] memRay = new byte[raySize];
    /// <summary>
    /// Sized by sizeMoveData (48), which is legal here even though the constant is declared below,
    /// because constants are resolved at compile time.
    /// </summary>
    public static readonly byte[] memNetworkMoveData = new byte[sizeMoveData];
    public static readonly byte[] memVector3 = new byte[vector3Size];
    public static readonly byte[] memVector2 = new byte[8];
    public static readonly byte[] memQuarternion = new byte[4 * 4];
    public static readonly byte[] memPlayer = new byte[4];

    private const int byteSize = 1;
    /// <summary>
    /// Source position (12) + mouse position (12) + ray (24) = 48 bytes, matching what
    /// SerializeMoveData writes.
    /// </summary>
    private const int sizeMoveData = 48;
    private const int sizeVector2Int = 8;
    private const int sizeInt = 4;
    private const int sizeDouble = 8;

    internal static void Register()
    {
        // Each type code must be unique among registered types and identical on every client,
        // since the receiver picks the deserializer by this code alone.
        PhotonPeer.RegisterType(typeof(Vector2), 65, SerializeVector2, DeserializeVector2);
        PhotonPeer.RegisterType(typeof(Vector3), 66, SerializeVector3, DeserializeVector3);
        PhotonPeer.RegisterType(typeof(Quaternion), 67, SerializeQuaternion, DeserializeQuaternion);
        PhotonPeer.RegisterType(typeof(PhotonPlayer), 68, SerializePhotonPlayer, DeserializePhotonPlayer);
        PhotonPeer.RegisterType(typeof(Ray), 69, SerializeRay, DeserializeRay);
        PhotonPeer.RegisterType(typeof(MoveData), 70, SerializeMoveData, DeserializeMoveData);
        PhotonPeer.RegisterType(typeof(TaskData), 71, SerializeTaskData, DeserializeTaskData);
        PhotonPeer.RegisterType(typeof(Vector2Int), 72, SerializeVector2Int, DeserializeVector2Int);
        PhotonPeer.RegisterType(typeof(ItemData), 74, SerializeItemData, DeserializeItemData);
    }

    private static short SerializeInt(StreamBuffer outStream, object customobject)
    {
        int score = (int)customobject;

        int index = 0;
        lock (memInt)
        {
            byte[] bytes = memInt;
            // Writes the int into the first 4 bytes of the shared buffer, advancing index to 4.
            Protocol.Serialize(score, bytes, ref index);
            outStream.Write(bytes, 0, sizeInt);
        }

        return sizeInt;
    }

    private static int DeserializeInt(StreamBuffer inStream)
    {
        int score = 0;
        lock (memInt)
        {
            inStream.Read(memInt, 0, sizeInt);

            int index = 0;
            Protocol.Deserialize(out score, memInt, ref index);
        }
        return score;
    }

    private static short SerializeDouble(StreamBuffer outStream, double d)
    {
        // BitConverter is used both here and in DeserializeDouble, so the two must stay paired for
        // the 8 bytes to round-trip.
        byte[] bytes = BitConverter.GetBytes(d);
        outStream.Write(bytes, 0, sizeDouble);
        return sizeDouble;
    }

    private static double DeserializeDouble(StreamBuffer inStream)
    {
        double result;
        lock (memDouble)
        {
            inStream.Read(memDouble, 0, sizeDouble);
            result = BitConverter.ToDouble(memDouble, 0);
        }
        return result;
    }

    private static short SerializeVector2Int(StreamBuffer outStream, object customobject)
    {
        Vector2Int vector2Int = (Vector2Int)customobject;

        int index = 0;
        lock (memVector2Int)
        {
            byte[] bytes = memVector2Int;
            // x goes into bytes 0–3 and y into bytes 4–7; DeserializeVector2Int reads them back in
            // the same order.
            Protocol.Serialize(vector2Int.x, bytes, ref index);
            Protocol.Serialize(vector2Int.y, bytes, ref index);
            outStream.Write(bytes, 0, sizeVector2Int);
        }

        return sizeVector2Int;
    }

    private static object DeserializeVector2Int(StreamBuffer inStream, short length)
    {
        // Vector2Int is a struct, so its x and y fields can be filled directly through out
        // parameters below.
        Vector2Int vector2Int = new Vector2Int();
        lock (memVector2Int)
        {
            inStream.Read(memVector2Int, 0, sizeVector2Int);

            int index = 0;
            Protocol.Deserialize(out vector2Int.x, memVector2Int, ref index);
            Protocol.Deserialize(out vector2Int.y, memVector2Int, ref index);
        }

        return vector2Int;
    }

    private static short SerializeString(StreamBuffer outStream, string text)
    {
        // Layout is a 2-byte length prefix followed by the UTF-8 bytes; for "abc" that is 3 + 2 =
        // 5 bytes in total.
        byte[] textBytes = Encoding.UTF8.GetBytes(text);
        // The length is held in a short, so the returned count and the prefix only fit strings
        // whose encoded size stays within the short range.
        short totalLength = (short)(textBytes.Length + 2);
        byte[] result = new byte[totalLength];

        int index = 0;
        Protocol.Serialize((short)textBytes.Length, result, ref index);
        Array.Copy(textBytes, 0, result, index, textBytes.Length);
        outStream.Write(result, 0, totalLength);
        return totalLength;
    }

    private static string DeserializeString(StreamBuffer inStream)
    {
        short length;
        int index = 0;
        byte[] lengthBytes = new byte[2];
        inStream.Read(lengthBytes, 0, 2);
        Protocol.Deserialize(out length, lengthBytes, ref index);

        // A negative prefix would make the array allocation below throw, so it is treated as an
        // empty string.
        if (length < 0)
        {
            length = 0;
        }

        byte[] textBytes = new byte[length];
        int read = inStream.Read(textBytes, 0, length);
        // Decodes only the bytes actually read, so a stream that ends early yields a shorter
        // string rather than trailing zero bytes.
        return Encoding.UTF8.GetString(textBytes, 0, read);
    }

    private static byte SerializeBool(StreamBuffer outStream, bool boolValue)
    {
        byte[] result = new byte[1];

        // True is stored as 1 and false as 0; the returned value is this byte, not a length, so
        // callers add byteSize themselves.
        byte bytes = (boolValue == true) ? (byte)1 : (byte)0;
        result[0] = bytes;

        outStream.Write(result, 0, 1);

        return bytes;
    }

    private static bool DeserializeBool(StreamBuffer inStream)
    {
        byte[] result = new byte[1];

        inStream.Read(result, 0, 1);
        byte readResult = result[0];
        // Only the byte 1 reads back as true; any other value, including a missing byte left at 0,
        // gives false.
        bool boolResult = readResult == 1 ? true : false;

        return boolResult;
    }

    private static short SerializeTaskData(StreamBuffer outStream, object customObject)
    {
        var data = (TaskData)customObject;

        // The total is built from the helper results plus fixed sizes; for taskName "a" and
        // propsName "bc" it is 3 + 4 + 8 + 8 + 1 = 24 bytes.
        short totalLength = 0;

        totalLength += SerializeString(outStream, data.taskName);
        totalLength += SerializeString(outStream, data.propsName);
        totalLength += SerializeDouble(outStream, data.invokeTime);
        totalLength += sizeVector2Int;
        totalLength += byteSize;

        // The Vector2Int and bool must follow the two strings and the double in exactly this
        // order, because DeserializeTaskData reads the fields back in sequence with no separators.
        CustomTypes.SerializeVector2Int(outStream, data.gridPosition);
        CustomTypes.SerializeBool(outStream, data.useItem);

        return totalLength;
    }

    private static object DeserializeTaskData(StreamBuffer inStream, short length)
    {
        // Object initializers evaluate in the order written, which is what keeps these reads
        // aligned with the order SerializeTaskData wrote the fields.
        return new TaskData
        {
            taskName = DeserializeString(inStream),
            propsName = DeserializeString(inStream),
            invokeTime = DeserializeDouble(inStream),
            gridPosition = (Vector2Int)DeserializeVector2Int(inStream, sizeVector2Int),
            useItem = DeserializeBool(inStream)
        };
    }

    private static short SerializeItemData(StreamBuffer outStream, object customObject)
    {
        var data = (ItemData)customObject;

        short totalLength = 0;

        totalLength += SerializeString(outStream, data.itemName);
        // The bool adds one byte after the length-prefixed name, so an empty name gives 2 + 1 = 3
        // bytes.
        totalLength += byteSize;

        SerializeBool(outStream, data.needPutInInventory);

        return totalLength;
    }

    private static object DeserializeItemData(StreamBuffer inStream, short customObject)
    {
        return new ItemData
        {
            itemName = DeserializeString(inStream),
            needPutInInventory = DeserializeBool(inStream)
        };
    }

    private static short SerializeRay(StreamBuffer outStream, object customobject)
    {
        var data = (Ray)customobject;

        lock (memRay)
        {
            var bytes = memRay;
            // Origin and direction are written straight to the stream through SerializeVector3,
            // which takes its own lock on memVector3; the lock here does not guard the bytes
            // actually written.
            SerializeVector3(outStream, data.origin);
            SerializeVector3(outStream, data.direction);
        }

        return raySize;
    }

    private static object DeserializeRay(StreamBuffer inStream, short length)
    {
        Vector3 origin = default;
        Vector3 direction = default;
        lock (memRay)
        {
            origin = (Vector3)DeserializeVector3(inStream, vector3Size);
            direction = (Vector3)DeserializeVector3(inStream, vector3Size);
        }
        // Constructing the Ray from origin and direction goes through Unity's Ray constructor
        // rather than setting fields, so the direction is taken as Unity stores it.
        return new Ray(origin, direction);
    }

    public static short SerializeMoveData(StreamBuffer outStream, object customobject)
    {
        var data = (MoveData)customobject;

        lock (memNetworkMoveData)
        {
            var bytes = memNetworkMoveData;
            // Writes 12 + 12 + 24 bytes in this order; DeserializeMoveData relies on the same
            // sequence to split the 48 bytes back into fields.
            SerializeVector3(outStream, data.sourcePos);
            SerializeVector3(outStream, data.mousePos);
            SerializeRay(outStream, data.ray);
        }

        return sizeMoveData;
    }

    public static object DeserializeMoveData(StreamBuffer inStream, short length)
    {
        // MoveData is filled field by field, so it must be a mutable struct or class with these
        // fields accessible here.
        MoveData data = default;
        lock (memNetworkMoveData)
        {
            data.sourcePos = (Vector3)DeserializeVector3(inStream, vector3Size);
            data.mousePos = (Vector3)DeserializeVector3(inStream, vector3Size);
            data.ray = (Ray)DeserializeRay(inStream, raySize);
        }

        return data;
    }

    private static short SerializeVector3(StreamBuffer outStream, object customobject)
    {
        var vo = (Vector3)customobject;

        int index = 0;
        lock (memVector3)
        {
            byte[] bytes = memVector3;
            // Packs x, y and z into bytes 0–3, 4–7 and 8–11 of the shared buffer before the single
            // write of all 12 bytes.
            Protocol.Serialize(vo.x, bytes, ref index);
            Protocol.Serialize(vo.y, bytes, ref index);
            Protocol.Serialize(vo.z, bytes, ref index);
            outStream.Write(bytes, 0, vector3Size);
        }

        return vector3Size;
    }

    private static object DeserializeVector3(StreamBuffer inStream, short length)
    {
        var vo = default(Vector3);
        lock (memVector3)
        {
            // The length argument is ignored; exactly 12 bytes are always consumed.
            inStream.Read(memVector3, 0, vector3Size);

            var index = 0;
            Protocol.Deserialize(out vo.x, memVector3, ref index);
            Protocol.Deserialize(out vo.y, memVector3, ref index);
            Protocol.Deserialize(out vo.z, memVector3, ref index);
        }

        return vo;
    }

    private static short SerializeVector2(StreamBuffer outStream, object customobject)
    {
        var vo = (Vector2)customobject;

        lock (memVector2)
        {
            var bytes = memVector2;
            int index = 0;
            Protocol.Serialize(vo.x, bytes, ref index);
            Protocol.Serialize(vo.y, bytes, ref index);
            // 4 * 2 is two 4-byte floats, the same 8 bytes DeserializeVector2 reads back.
            outStream.Write(bytes, 0, 4 * 2);
        }

        return 4 * 2;
    }

    private static object DeserializeVector2(StreamBuffer inStream, short length)
    {
        var vo = default(Vector2);
        lock (memVector2)
        {
            inStream.Read(memVector2, 0, 4 * 2);

            int index = 0;
            Protocol.Deserialize(out vo.x, memVector2, ref index);
            Protocol.Deserialize(out vo.y, memVector2, ref index);
        }

        return vo;
    }

    private static short SerializeQuaternion(StreamBuffer outStream, object customobject)
    {
        var vo = (Quaternion)customobject;

        lock (memQuarternion)
        {
            var bytes = memQuarternion;
            int index = 0;
            // Components are written w first, then x, y, z; DeserializeQuaternion must keep this
            // order or the rotation comes back scrambled.
            Protocol.Serialize(vo.w, bytes, ref index);
            Protocol.Serialize(vo.x, bytes, ref index);
            Protocol.Serialize(vo.y, bytes, ref index);
            Protocol.Serialize(vo.z, bytes, ref index);
            outStream.Write(bytes, 0, 4 * 4);
        }

        return 16;
    }

    private static object DeserializeQuaternion(StreamBuffer inStream, short length)
    {
        Quaternion vo = default;
        lock (memQuarternion)
        {
            inStream.Read(memQuarternion, 0, 4 * 4);

            int index = 0;
            Protocol.Deserialize(out vo.w, memQuarternion, ref index);
            Protocol.Deserialize(out vo.x, memQuarternion, ref index);
            Protocol.Deserialize(out vo.y, memQuarternion, ref index);
            Protocol.Deserialize(out vo.z, memQuarternion, ref index);
        }

        return vo;
    }

    private static short SerializePhotonPlayer(StreamBuffer outStream, object customobject)
    {
        var vo = (PhotonPlayer)customobject;

        lock (memPlayer)
        {
            var bytes = memPlayer;
            int index = 0;
            // Only the player's ID crosses the wire as 4 bytes; the receiver maps it back to its
            // own PhotonPlayer.
            Protocol.Serialize(vo.ID, bytes, ref index);
            outStream.Write(bytes, 0, sizeInt);
        }

        return sizeInt;
    }

    private static object DeserializePhotonPlayer(StreamBuffer inStream, short length)
    {
        var ID = 0;
        lock (memPlayer)
        {
            inStream.Read(memPlayer, 0, sizeInt);

            var index = 0;
            Protocol.Deserialize(out ID, memPlayer, ref index);
        }

        // The ID is looked up among the actors known to the local networking peer; an ID with no
        // entry deserializes as null, so callers must handle a missing player.
        if (PhotonNetwork.networkingPeer.mActors.ContainsKey(ID))
        {
            return PhotonNetwork.networkingPeer.mActors[ID];
        }
        else
        {
            return null;
        }
    }
}
