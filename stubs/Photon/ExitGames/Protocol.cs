// Stand-in for Photon's Protocol: writes and reads numbers big-endian into byte arrays.
using System;

namespace ExitGames.Client.Photon
{
    public static class Protocol
    {
        public static void Serialize(short value, byte[] target, ref int targetOffset)
        {
            target[targetOffset++] = (byte)(value >> 8);
            target[targetOffset++] = (byte)value;
        }

        public static void Serialize(int value, byte[] target, ref int targetOffset)
        {
            for (int shift = 24; shift >= 0; shift -= 8)
                target[targetOffset++] = (byte)(value >> shift);
        }

        public static void Serialize(float value, byte[] target, ref int targetOffset)
        {
            Serialize(BitConverter.ToInt32(BitConverter.GetBytes(value), 0), target, ref targetOffset);
        }

        public static void Deserialize(out short value, byte[] source, ref int offset)
        {
            value = (short)(source[offset++] << 8 | source[offset++]);
        }

        public static void Deserialize(out int value, byte[] source, ref int offset)
        {
            value = source[offset++] << 24 | source[offset++] << 16 | source[offset++] << 8 | source[offset++];
        }

        public static void Deserialize(out float value, byte[] source, ref int offset)
        {
            int bits;
            Deserialize(out bits, source, ref offset);
            value = BitConverter.ToSingle(BitConverter.GetBytes(bits), 0);
        }
    }
}
