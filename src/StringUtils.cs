/*
 * Compresses strings to GZip bytes and back, using the Ionic.Zlib GZipStream and UTF-8 encoding.
 * Zip and Unzip both route data through CopyTo, which pumps one stream into another in chunks. The
 * result is collected in a MemoryStream and returned as an array.
 */
using Ionic.Zlib;
using System.IO;
using System.Text;
using UnityEngine;

public class StringUtils
{

    public StringUtils ()
    {

    }

    /// <summary>
    /// Copies (pumping with a buffer from src => dest) 
    /// </summary>
    /// <param name="src"></param>
    /// <param name="dest"></param>
    public static void CopyTo (Stream src, Stream dest)
    {
        byte[] bytes = new byte[1000000];

        int cnt;

        // Read returns 0 only at end of stream; a short read writes just cnt bytes.
        while ((cnt = src.Read (bytes, 0, bytes.Length)) != 0) {
            dest.Write (bytes, 0, cnt);
        }
    }

    public static byte[] Zip (string str)
    {
        var bytes = Encoding.UTF8.GetBytes (str);

        using (var msi = new MemoryStream (bytes)) {
            using (var mso = new MemoryStream ()) {
                using (var gs = new GZipStream (mso, CompressionMode.Compress)) {
                    CopyTo (msi, gs);
                }

                // Read only after the GZipStream is disposed, because disposal flushes the
                // compressed trailer; ToArray still works on the closed MemoryStream.
                return mso.ToArray ();
            }
        }
    }

    public static string Unzip (byte[] bytes)
    {
        using (var msi = new MemoryStream (bytes)) {
            using (var mso = new MemoryStream ()) {
                using (var gs = new GZipStream (msi, CompressionMode.Decompress)) {
                    CopyTo (gs, mso);
                }

                // The decoder has consumed all input once disposed, and the bytes are then decoded
                // as UTF-8.
                return Encoding.UTF8.GetString (mso.ToArray ());
            }
        }
    }

}
