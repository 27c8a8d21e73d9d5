/*
 * Compresses and decompresses byte buffers with an algorithm fixed per instance, and adds Base64
 * string and float/long array forms on top. Every public path funnels into CompressBytesToBytes or
 * DeCompressBytesToBytes. These either hand Zlib to ZLibWrapper or wrap a MemoryStream in the
 * stream that CreateCompressionStream picks. String methods Base64-encode after compressing and
 * decode before decompressing. Numeric methods turn each value into its raw BitConverter bytes,
 * and the reverse slices the decompressed bytes in fixed widths, so reading back needs an instance
 * with the writer's algorithm.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using FENROBEX.Compression.Zlib;
using ICSharpCode.SharpZipLib.BZip2;
using IronSnappy;
using K4os.Compression.LZ4.Streams;

namespace FENROBEX.Compression
{
    /// <summary>
    /// Extentions to .Net System.Compression  to more easily compress/decompress data to and from strings
    /// </summary>
    public class Compressor
    {
        /// <summary>
        /// Set only by a constructor and readonly afterwards, so one instance always uses the same
        /// algorithm in both directions.
        /// </summary>
        public readonly CompressionAlgorithm Algorithm;
        /// <summary>
        /// Width of one float, 4 bytes, used both to lay out float buffers and to slice them back.
        /// </summary>
        static readonly int SIZE_FLOAT = sizeof (float);
        /// <summary>
        /// Width of one long, 8 bytes, used the same way for long buffers.
        /// </summary>
        static readonly int SIZE_LONG = sizeof(long);

        /// <summary>
        /// The parameterless form falls back to GZip.
        /// </summary>
        public Compressor()
            : this(CompressionAlgorithm.GZip)
        {
        }


        public Compressor(CompressionAlgorithm alg)
        {
            Algorithm = alg;
        }


        /// <summary>
        /// Compresses a binary buffer with the given algorithm.
        /// </summary>
        public static byte[] CompressBytesToBytes(byte[] Data, CompressionAlgorithm alg)
        {
            // Because the algorithm lives on the instance, the static helpers build a short-lived
            // instance per call.
            return new Compressor(alg).CompressBytesToBytes(Data);
        }

        /// <summary>
        /// Decompresses a binary buffer that the given algorithm compressed.
        /// </summary>
        public static byte[] DeCompressBytesToBytes(byte[] Data, CompressionAlgorithm alg)
        {
            return new Compressor(alg).DeCompressBytesToBytes(Data);
        }

        /// <summary>
        /// Compress a binary buffer using the Algoritm specified.
        /// </summary>
        public byte[] CompressBytesToBytes(byte[] Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            MemoryStream ms = null;
            Stream stream = null;

            try
            {
                //* Check for ZLIB compression which is not a native .Net feature
                if (Algorithm == CompressionAlgorithm.Zlib)
                {                   
                    // Zlib returns here before any stream exists; the finally block still runs but
                    // finds both locals null.
                    return ZLibWrapper.Compress(Data);
                }

                ms = new MemoryStream();

                // An algorithm missing from the switch makes CreateCompressionStream throw
                // NotSupportedException, which leaves this method after the finally block runs.
                stream = CreateCompressionStream(Algorithm, CompressionMode.Compress, ms);
                //* If stream is null then algorithm was not registered
                if (stream != null)
                {
                    stream.Write(Data, 0, Data.Length);
                    // Closing the compression stream flushes the last compressed block and any
                    // trailer into ms, so reading ms before this would give incomplete output;
                    // MemoryStream.ToArray still works after ms has been closed.
                    stream.Close();

                    byte[] compressedData = ms.ToArray();

                    return compressedData;
                }
            }
            finally
            {
                // Runs on both the return and the exception paths, so the streams are released
                // even when Write throws.
                if (stream != null)
                    stream.Close();

                if (ms != null)
                    ms.Close();
            }

            return null;
        }


        /// <summary>
        /// Compress a binary buffer to a string. Typically use this when storing compressed data into databases
        /// </summary>
        public string CompressBytesToString(byte[] Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            byte[] compressedData = CompressBytesToBytes(Data);


            // InsertLineBreaks splits the Base64 text every 76 characters;
            // Convert.FromBase64String skips that whitespace, so DeCompressStringToBytes reads it
            // back unchanged.
            return Convert.ToBase64String(compressedData, Base64FormattingOptions.InsertLineBreaks);
        }


        /// <summary>
        /// Floats become bytes in host byte order, so DeCompressStringToFloats restores them on a
        /// machine with the same endianness; 3 floats give 12 bytes before compression.
        /// </summary>
        public string CompressFloatsToString(float[] Data)
        {
            byte[] dataBytes = FloatArrayToByteArray(Data);

            return CompressBytesToString(dataBytes);
        }


        public string CompressFloatsToString(IList<float> Data)
        {
            byte[] dataBytes = FloatArrayToByteArray(Data);

            return CompressBytesToString(dataBytes);
        }


        /// <summary>
        /// Longs take 8 bytes each, so 2 longs give 16 bytes before compression;
        /// DeCompressStringToLongs reverses this.
        /// </summary>
        public string CompressLongsToString(long[] Data)
        {
            byte[] dataBytes = LongArrayToByteArray(Data);

            return CompressBytesToString(dataBytes);
        }


        public string CompressLongsToString(IList<long> Data)
        {
            byte[] dataBytes = LongArrayToByteArray(Data);

            return CompressBytesToString(dataBytes);
        }


        public byte[] DeCompressBytesToBytes(byte[] Data)
        {
            MemoryStream ms = null;
            Stream stream = null;

            try
            {
                // The null check sits inside the try, so the finally block runs with both locals
                // still null.
                if (Data == null)
                    throw new ArgumentNullException("Data");

                if (Algorithm == CompressionAlgorithm.Zlib)
                {
                    return ZLibWrapper.Uncompress(Data);
                }


                // ms exposes the compressed input from position 0, and the decompression stream
                // reads from it.
                ms = new MemoryStream(Data);
                stream = CreateCompressionStream(Algorithm, CompressionMode.Decompress, ms);

                if (stream != null)
                {
                    //* The references to Decompress don't return the uncompressed byte[] data upfront, so we have to 
                    //* just loop through the stream and store bytes into a list where we do the conversion at the end.      
                    List<byte> decompressedList = new List<byte>(Data.Length * 2);
                    const int maxBufferSizeBytes = 4096;
                    byte[] tempBytes = new byte[maxBufferSizeBytes];
                    int bytesRead = 0;
                   
                    //* Repeat looping through until nothing is left to read. 
                    while (true)
                    {
                        // Read can return fewer bytes than requested before the end; only 0 means
                        // the decompressor has no more output.
                        bytesRead = stream.Read(tempBytes, 0, tempBytes.Length);

                        if (bytesRead <= 0) break;
                        
                        //* then resize it down account for the discovered bytes read. 
                        if (bytesRead != tempBytes.Length)
                            Array.Resize(ref tempBytes, bytesRead);

                        // After a short read tempBytes has been shrunk to bytesRead, so AddRange
                        // appends exactly the bytes read, and later reads use the smaller buffer.
                        // For example, 10000 output bytes arrive as reads of 4096, 4096 and 1808;
                        // the buffer shrinks to 1808, the next read returns 0, and the list holds
                        // 10000 bytes.
                        decompressedList.AddRange(tempBytes);
                    }

                    //* Store the temp data into the actual returned buffer.  
                    byte[] decompressedData = decompressedList.ToArray();

                    return decompressedData;
                }
            }
            finally
            {
                if (stream != null)
                    stream.Close();

                if (ms != null)
                    ms.Close();
            }

            return null;


        }


        public byte[] DeCompressStringToBytes(string Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            // An empty string returns an empty array without Base64 decoding or decompression.
            if (Data == String.Empty)
                return new byte[0];

            // Text that is not valid Base64 throws FormatException here, before any decompression.
            byte[] bytesToDecompress = Convert.FromBase64String(Data);

            return DeCompressBytesToBytes(bytesToDecompress);
        }


        /// <summary>
        /// <see cref="CompressFloatsToString"/>
        /// </summary>
        public float[] DeCompressStringToFloats(string Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            if (Data == String.Empty)
                return new float[0];

            //* First decompress string to bytes
            byte[] decompressedData = DeCompressStringToBytes(Data);

            // With 13 decompressed bytes, 13 % 4 = 1 and this throws; 12 bytes pass and become 3
            // floats.
            if (decompressedData.Length%SIZE_FLOAT != 0)
                throw new ArgumentOutOfRangeException(String.Format("Data length must be factored by {0}", SIZE_FLOAT));

            //* Alloc out answers into a floats buffer 
            float[] floats = new float[decompressedData.Length/SIZE_FLOAT];

            // Float i is read from byte offset i*4 in host byte order, mirroring
            // FloatArrayToByteArray.
            for(int i=0;i<floats.Length;i++)
                floats[i] = System.BitConverter.ToSingle(decompressedData, (i*SIZE_FLOAT));

            return floats;

        }


        /// <summary>
        /// <see cref="CompressLongsToString"/>
        /// </summary>
        public long[] DeCompressStringToLongs(string Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            if (Data == String.Empty)
                return new long[0];

            //* First decompress string to bytes
            byte[] decompressedData = DeCompressStringToBytes(Data);

            // With 24 bytes this gives 3 longs; with 20 bytes, 20 % 8 = 4 and it throws.
            if (decompressedData.Length%SIZE_LONG != 0)
                throw new ArgumentOutOfRangeException(String.Format("Data length must be factored by {0}", SIZE_LONG));

            //* Alloc out answers into a longs buffer 
            long[] longs = new long[decompressedData.Length/SIZE_LONG];

            // Long i is read from byte offset i*8 in host byte order, mirroring
            // LongArrayToByteArray.
            for (int i = 0; i < longs.Length; i++)
                longs[i] = System.BitConverter.ToInt64(decompressedData, (i * SIZE_LONG)); 

            return longs;

        }


        public byte[] FloatArrayToByteArray(float[] Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            // The output length is exactly count times 4, so an empty input gives an empty array.
            byte[] newBytes = new byte[Data.Length * SIZE_FLOAT];

            long index = 0;
            for (int i = 0; i < Data.Length; i++)
            {
                // GetBytes yields the 4 bytes of one element, which are copied into the slot
                // starting at index.
                byte[] tempBytes = System.BitConverter.GetBytes(Data[i]);
                tempBytes.CopyTo(newBytes, index);
                index += SIZE_FLOAT;
            }

            return newBytes;
        }


        /// <summary>
        /// Same layout as the array overload, read through the IList indexer.
        /// </summary>
        public byte[] FloatArrayToByteArray(IList<float> Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            byte[] newBytes = new byte[Data.Count * SIZE_FLOAT];

            long index = 0;
            for (int i = 0; i < Data.Count; i++)
            {
                byte[] tempBytes = System.BitConverter.GetBytes(Data[i]);
                tempBytes.CopyTo(newBytes, index);
                index += SIZE_FLOAT;
            }

            return newBytes;
        }


        public byte[] LongArrayToByteArray(long[] Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            // The output length is exactly count times 8, with element i at byte offset i*8.
            byte[] newBytes = new byte[Data.Length * SIZE_LONG];

            long index = 0;
            for (int i = 0; i < Data.Length; i++)
            {
                byte[] tempBytes = System.BitConverter.GetBytes(Data[i]);
                tempBytes.CopyTo(newBytes, index);
                index += SIZE_LONG;
            }

            return newBytes;
        }


        public byte[] LongArrayToByteArray(IList<long> Data)
        {
            if (Data == null)
                throw new ArgumentNullException("Data");

            // Same layout as the long array overload, read through the IList indexer.
            byte[] newBytes = new byte[Data.Count * SIZE_LONG];

            long index = 0;
            for (int i = 0; i < Data.Count; i++)
            {
                byte[] tempBytes = System.BitConverter.GetBytes(Data[i]);
                tempBytes.CopyTo(newBytes, index);
                index += SIZE_LONG;
            }

            return newBytes;
        }


        #region Helper Methods & Variables

        /// <summary>
        /// Wraps the given stream in one that compresses or decompresses it according to mode. GZip
        /// and Deflate are built without leaveOpen, so closing them also closes the inner stream.
        /// </summary>
        static Stream CreateCompressionStream(CompressionAlgorithm algorithm, CompressionMode mode, Stream stream)
        {
            switch (algorithm)
            {
                case CompressionAlgorithm.GZip:
                    return new GZipStream(stream, mode);

                case CompressionAlgorithm.Deflate:
                    return new DeflateStream(stream, mode);

                case CompressionAlgorithm.Snappy:
                    // Snappy, LZ4 and BZip2 take no mode argument, so the mode selects a writer or
                    // a reader instead.
                    return mode == CompressionMode.Compress ? Snappy.OpenWriter(stream) : Snappy.OpenReader(stream);

                // Both names are the standard LZ4 frame format.
                case CompressionAlgorithm.LZ4:
                case CompressionAlgorithm.Lz4Standard:
                    // The Stream cast gives the conditional operator a single result type, because
                    // the encoder and decoder have different types.
                    return mode == CompressionMode.Compress ? (Stream)LZ4Stream.Encode(stream) : LZ4Stream.Decode(stream);

                case CompressionAlgorithm.BZIP2:
                    return mode == CompressionMode.Compress ? (Stream)new BZip2OutputStream(stream) : new BZip2InputStream(stream);

                default:
                    // Zlib would land here, but both public byte paths return through ZLibWrapper
                    // before calling this.
                    throw new NotSupportedException("Algorithm " + algorithm + " is not supported");
            }
        }

        #endregion


    }
}
