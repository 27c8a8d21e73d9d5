using System;
using System.IO;

namespace FENROBEX.Compression.LZO
{
    /// <summary>
    /// LZO1X decompression in managed code, the format the miniLZO library reads. PQZIP data
    /// blocks that devices send LZO compressed are unpacked with it; LZOWrapper needs the native
    /// lzo202.dll, which loads on Windows only.
    /// </summary>
    public static class MiniLZO
    {
        /// <summary>
        /// Decompresses an LZO1X stream into Destination, which must have exactly the size of the
        /// original data.
        /// </summary>
        public static void Decompress(byte[] Source, byte[] Destination)
        {
            if (Source == null)
                throw new ArgumentNullException("Source");
            if (Destination == null)
                throw new ArgumentNullException("Destination");

            int written = new Decoder(Source, Destination).Run();
            if (written != Destination.Length)
                throw new InvalidDataException("LZO data gave " + written.ToString() + " bytes, " + Destination.Length.ToString() + " were expected.");
        }

        /// <summary>
        /// One pass over an LZO1X stream. Every instruction is a match (a copy of earlier output)
        /// or a run of literals; the two low bits of a match instruction give the number of
        /// literals (0 to 3) that follow it, and that number, the state, decides how the next
        /// instruction below 16 is read.
        /// </summary>
        private class Decoder
        {
            private readonly byte[] _Src;
            private readonly byte[] _Dst;
            private int _In;
            private int _Out;

            public Decoder(byte[] Source, byte[] Destination)
            {
                _Src = Source;
                _Dst = Destination;
            }

            public int Run()
            {
                // 0 to 3: literals after the last match; 4: the last instruction was a literal
                // run of 4 or more.
                int state = 0;

                // A first byte above 17 is a literal run of (byte - 17) that needs no extra
                // instruction.
                if (_Src.Length > 0 && _Src[0] > 17)
                {
                    int count = Next() - 17;
                    CopyLiterals(count);
                    state = count < 4 ? count : 4;
                }

                while (true)
                {
                    int t = Next();
                    if (t < 16)
                    {
                        if (state == 0)
                        {
                            // Literal run of 3 + length, with the long length form when zero.
                            int count = t == 0 ? 15 + LongLength() : t;
                            CopyLiterals(count + 3);
                            state = 4;
                            continue;
                        }
                        if (state < 4)
                        {
                            // 2 bytes from up to 1 kB back.
                            CopyMatch(1 + (t >> 2) + (Next() << 2), 2);
                        }
                        else
                        {
                            // 3 bytes from 2 kB to 3 kB back.
                            CopyMatch(2049 + (t >> 2) + (Next() << 2), 3);
                        }
                        state = t & 3;
                    }
                    else if (t < 32)
                    {
                        // 16 kB to 48 kB back; distance 16384 itself marks the end of the stream.
                        int length = (t & 7) == 0 ? 7 + LongLength() : t & 7;
                        int word = NextWord();
                        int distance = ((t & 8) << 11) + (word >> 2);
                        if (distance == 0)
                            break;
                        CopyMatch(distance + 16384, length + 2);
                        state = word & 3;
                    }
                    else if (t < 64)
                    {
                        // Up to 16 kB back.
                        int length = (t & 31) == 0 ? 31 + LongLength() : t & 31;
                        int word = NextWord();
                        CopyMatch(1 + (word >> 2), length + 2);
                        state = word & 3;
                    }
                    else
                    {
                        // 3 to 8 bytes from up to 2 kB back.
                        int distance = 1 + ((t >> 2) & 7) + (Next() << 3);
                        CopyMatch(distance, (t >> 5) + 1);
                        state = t & 3;
                    }
                    CopyLiterals(state);
                }
                return _Out;
            }

            private int Next()
            {
                if (_In >= _Src.Length)
                    throw new InvalidDataException("LZO data ends before its end marker.");
                return _Src[_In++];
            }

            /// <summary>
            /// Two bytes, low byte first.
            /// </summary>
            private int NextWord()
            {
                int low = Next();
                return low | (Next() << 8);
            }

            /// <summary>
            /// Each zero byte adds 255, the first non-zero byte ends the length.
            /// </summary>
            private int LongLength()
            {
                int length = 0;
                int b;
                while ((b = Next()) == 0)
                    length += 255;
                return length + b;
            }

            private void CopyLiterals(int Count)
            {
                if (_In + Count > _Src.Length)
                    throw new InvalidDataException("LZO literal run passes the end of the data.");
                if (_Out + Count > _Dst.Length)
                    throw new InvalidDataException("LZO data is larger than its output buffer.");
                Array.Copy(_Src, _In, _Dst, _Out, Count);
                _In += Count;
                _Out += Count;
            }

            /// <summary>
            /// Byte by byte, since a match may overlap the bytes it is writing.
            /// </summary>
            private void CopyMatch(int Distance, int Length)
            {
                if (Distance > _Out)
                    throw new InvalidDataException("LZO match points before the start of the output.");
                if (_Out + Length > _Dst.Length)
                    throw new InvalidDataException("LZO data is larger than its output buffer.");
                for (int i = 0; i < Length; i++)
                {
                    _Dst[_Out] = _Dst[_Out - Distance];
                    _Out++;
                }
            }
        }
    }
}
