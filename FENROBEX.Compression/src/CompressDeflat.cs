/*
 * Wraps DeflateStream to turn byte arrays into raw deflate data and back, all in memory. Each
 * compressing method disposes the deflate stream before reading the buffer, because disposal
 * flushes the final block. Decompress expects raw deflate input with no gzip or zlib header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace FENROBEX.Compression
{
    /// <summary>
    /// A utility class for deflating and inflating bytes using the
    /// <see cref="DeflateStream"/>.
    /// </summary>
    public static class CompressDeflat
{
    public static byte[] Compress(byte[] raw)
    {

        using (MemoryStream memory = new System.IO.MemoryStream())
        {
            // leaveOpen true keeps memory usable after the deflate stream is disposed, so ToArray
            // returns the flushed output.
            using (DeflateStream gzip = new System.IO.Compression.DeflateStream(memory, CompressionMode.Compress, true))
                gzip.Write(raw, 0, raw.Length);
            return memory.ToArray();
        }
    }
    public static byte[] CompressOptimal(byte[] raw)
    {
        using (MemoryStream memory = new MemoryStream())
        {
            using (DeflateStream gzip = new DeflateStream(memory, CompressionLevel.Optimal))
                gzip.Write(raw, 0, raw.Length);
            return memory.ToArray();
        }
    }
        public static byte[] Decompress(byte[] raw)
        {
            using (DeflateStream gzip = new DeflateStream(new MemoryStream(raw), CompressionMode.Decompress))
            {
                var targetStream = new MemoryStream();
                gzip.CopyTo(targetStream);

                return targetStream.ToArray();
            }
        }
    }
}
