/*
 * Compresses a string as UTF-8 text into raw deflate bytes and turns such bytes back into a
 * string, so UnZipStr reads what ZipStr writes.
 */
using System.IO;
using System.IO.Compression;
using System.Text;

namespace FENROBEX.Compression.Deflate
{
    public class DeflateCompression
    {
        public static byte[] ZipStr(string str)
        {
            using (var outputStream = new MemoryStream())
            {
                using (var gZipStream = new DeflateStream(outputStream, CompressionMode.Compress))
                using (var mStream = new StreamWriter(gZipStream, Encoding.UTF8))
                    mStream.Write(str);
                // The writer and deflate stream are both disposed here, which flushes buffered
                // text and the final block before the array is taken.
                return outputStream.ToArray();
            }
        }

        public static string UnZipStr(byte[] input)
        {
            using (var inputStream = new MemoryStream(input))
            {
                using (var gZipStream = new DeflateStream(inputStream, CompressionMode.Decompress))
                using (var reader = new StreamReader(gZipStream, Encoding.UTF8))
                    return reader.ReadToEnd();
            }
        }
    }
}
