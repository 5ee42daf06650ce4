// Stand-in for the engine's Texture2D: keeps its raw pixel bytes (all mip levels) in memory.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture2D : Texture
    {
        byte[] data;

        Texture2D() : this(0, 0, TextureFormat.RGBA32, false)
        {
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            w = width;
            h = height;
            format = textureFormat;
            int bpp = textureFormat == TextureFormat.Alpha8 ? 1 : textureFormat == TextureFormat.RGB24 ? 3 : 4, size = 0;
            for (int x = width, y = height; ; x = Math.Max(1, x / 2), y = Math.Max(1, y / 2))
            {
                size += x * y * bpp;
                if (!mipChain || (x == 1 && y == 1))
                    break;
            }
            data = new byte[size];
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear) : this(width, height, textureFormat, mipChain)
        {
        }

        public TextureFormat format { get; }

        public void LoadRawTextureData(byte[] bytes)
        {
            if (bytes.Length < data.Length)
                throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
            Array.Copy(bytes, data, data.Length);
        }

        public byte[] GetRawTextureData() => (byte[])data.Clone();

        /// <summary>
        /// Ignores both arguments: the bytes stay readable after makeNoLongerReadable, whereas
        /// Unity then frees its copy and later reads fail.
        /// </summary>
        public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false)
        {
        }
    }
}
