using System;
using System.IO;
using System.Linq;
using System.Text;
using FENROBEX.Compression;
using FENROBEX.Compression.Deflate;
using FENROBEX.Compression.Zlib;
using Xunit;

namespace FENROBEX.Base.Tests
{
    public class CompressionTests
    {
        private static readonly byte[] Data = Encoding.ASCII.GetBytes(string.Concat(Enumerable.Repeat("power quality 0123456789 ", 200)));

        [Theory]
        [InlineData(CompressionAlgorithm.GZip)]
        [InlineData(CompressionAlgorithm.Deflate)]
        [InlineData(CompressionAlgorithm.Zlib)]
        public void CompressorRoundTripsEachAlgorithm(CompressionAlgorithm algorithm)
        {
            Compressor compressor = new Compressor(algorithm);
            byte[] packed = compressor.CompressBytesToBytes(Data);

            Assert.True(packed.Length < Data.Length / 4);
            Assert.Equal(Data, compressor.DeCompressBytesToBytes(packed));
            float[] floats = { 1.5f, -2f, float.MaxValue };
            Assert.Equal(floats, compressor.DeCompressStringToFloats(compressor.CompressFloatsToString(floats)));
        }

        [Fact]
        public void ZlibReadsAndWritesStandardZlibStreams()
        {
            // "hello hello hello" as zlib itself compresses it
            byte[] standard = { 0x78, 0x9c, 0xcb, 0x48, 0xcd, 0xc9, 0xc9, 0x57, 0xc8, 0x40, 0x90, 0x00, 0x3a, 0x2e, 0x06, 0x7d };
            Assert.Equal("hello hello hello", Encoding.ASCII.GetString(ZLibWrapper.Uncompress(standard)));

            byte[] packed = ZLibWrapper.Compress(Encoding.ASCII.GetBytes("hello hello hello"));
            Assert.Equal(0x78, packed[0]);
            Assert.Equal(0, ((packed[0] << 8) | packed[1]) % 31);
            Assert.Equal(standard.Skip(standard.Length - 4), packed.Skip(packed.Length - 4));
            Assert.Throws<ZStreamException>(() => ZLibWrapper.Uncompress(Data));
        }

        [Fact]
        public void DeflateHelpersRoundTrip()
        {
            Assert.Equal(Data, CompressDeflat.Decompress(CompressDeflat.Compress(Data)));
            Assert.Equal(Data, CompressDeflat.Decompress(CompressDeflat.CompressOptimal(Data)));
            Assert.Equal("Spannung äöü", DeflateCompression.UnZipStr(DeflateCompression.ZipStr("Spannung äöü")));
        }

        [Fact]
        public void SparseArrayKeepsNaNRuns()
        {
            float[] values = { 1f, float.NaN, float.NaN, float.NaN, 2f, float.NaN };
            float[] packed = SparseFloatArray.CompressArray(values);

            Assert.Equal(4, packed.Length);
            Assert.Equal(values, SparseFloatArray.DeCompressArray(SparseFloatArray.ByteArrayToFloatArray(SparseFloatArray.FloatArrayToByteArray(packed))));
        }

        [Fact]
        public void SparseArrayKeepsNaNRunsLongerThanOneMarker()
        {
            float[] values = new float[70002];
            for (int i = 1; i < 70001; i++)
                values[i] = float.NaN;
            values[0] = 1f;
            values[70001] = 2f;

            Assert.Equal(values, SparseFloatArray.DeCompressArray(SparseFloatArray.CompressArray(values)));
        }

        [Fact]
        public void FilesRoundTripThroughZip()
        {
            string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "AddOnConfigurations.xml");
            File.WriteAllBytes(file, Data);

            byte[] zip = FilesCompressor.CompressFilesToZipByteArray(new[] { file });

            Assert.Equal(Data, FilesCompressor.ExtractZipData(zip)["AddOnConfigurations.xml"]);
            Directory.Delete(folder, true);
        }
    }
}
