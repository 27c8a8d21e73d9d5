using System.IO;
using System.IO.Compression;

namespace FENROBEX.Compression.Zlib
{
    /// <summary>
    /// Writes zlib data (RFC 1950: a 2-byte header, a deflate stream, an Adler-32 trailer) to the
    /// output stream. Built with a level it compresses what is written; built without one it
    /// inflates what is written. The work is done by finish(), which must be called once all the
    /// data is written.
    /// </summary>
    public class ZOutputStream
    {
        private readonly Stream _out;
        private readonly bool _compress;
        private readonly int _level;
        private readonly MemoryStream _input = new MemoryStream();
        private bool _finished;

        public ZOutputStream(Stream output, int level)
        {
            _out = output;
            _compress = true;
            _level = level;
        }

        public ZOutputStream(Stream output)
        {
            _out = output;
            _compress = false;
        }

        public void Write(byte[] buffer, int offset, int count)
        {
            _input.Write(buffer, offset, count);
        }

        public void finish()
        {
            if (_finished)
                return;
            _finished = true;
            byte[] data = _input.ToArray();
            if (_compress)
                Deflate(data);
            else
                Inflate(data);
            _out.Flush();
        }

        private void Deflate(byte[] data)
        {
            // CMF 0x78: deflate with a 32K window; FLG carries the level and makes CMF*256+FLG a
            // multiple of 31.
            int flevel = _level < 2 ? 0 : _level < 6 ? 1 : _level == 6 ? 2 : 3;
            int flg = flevel << 6;
            flg += 31 - ((0x78 << 8) + flg) % 31;
            _out.WriteByte(0x78);
            _out.WriteByte((byte)flg);
            CompressionLevel level = _level == 0 ? CompressionLevel.NoCompression : _level < 6 ? CompressionLevel.Fastest : CompressionLevel.Optimal;
            using (DeflateStream deflate = new DeflateStream(_out, level, true))
                deflate.Write(data, 0, data.Length);
            uint adler = Adler32(data);
            _out.WriteByte((byte)(adler >> 24));
            _out.WriteByte((byte)(adler >> 16));
            _out.WriteByte((byte)(adler >> 8));
            _out.WriteByte((byte)adler);
        }

        private void Inflate(byte[] data)
        {
            if (data.Length < 2 || (data[0] & 0x0F) != 8 || ((data[0] << 8) + data[1]) % 31 != 0)
                throw new ZStreamException("inflating: incorrect header check");
            if ((data[1] & 0x20) != 0)
                throw new ZStreamException("inflating: need dictionary");
            MemoryStream result = new MemoryStream();
            try
            {
                using (DeflateStream inflate = new DeflateStream(new MemoryStream(data, 2, data.Length - 2), CompressionMode.Decompress))
                    inflate.CopyTo(result);
            }
            catch (InvalidDataException ex)
            {
                throw new ZStreamException("inflating: " + ex.Message);
            }
            byte[] inflated = result.ToArray();
            _out.Write(inflated, 0, inflated.Length);
        }

        private static uint Adler32(byte[] data)
        {
            uint a = 1, b = 0;
            foreach (byte d in data)
            {
                a = (a + d) % 65521;
                b = (b + a) % 65521;
            }
            return (b << 16) | a;
        }
    }
}
