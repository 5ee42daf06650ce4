// Stand-in for Photon's StreamBuffer: the bytes a custom type is written to and read back from.
using System.IO;

namespace ExitGames.Client.Photon
{
    public class StreamBuffer
    {
        readonly MemoryStream stream;

        internal StreamBuffer(byte[] content = null)
        {
            stream = content == null ? new MemoryStream() : new MemoryStream(content);
        }

        public void Write(byte[] buffer, int srcOffset, int count)
        {
            stream.Write(buffer, srcOffset, count);
        }

        public int Read(byte[] buffer, int dstOffset, int count)
        {
            return stream.Read(buffer, dstOffset, count);
        }

        internal byte[] ToArray()
        {
            return stream.ToArray();
        }
    }
}
