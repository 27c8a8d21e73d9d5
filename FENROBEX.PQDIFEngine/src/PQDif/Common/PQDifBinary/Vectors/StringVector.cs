/*
 * Encodes one string as a PQDIF character vector: a 4-byte count of characters plus one, the text
 * as ASCII at 1 byte per character or UTF-16 at 2, then zero padding that supplies the terminating
 * null and rounds the text area up to a multiple of 4 bytes. The _toAscii flag, set by the
 * constructor or by Set, drives the encoding, the size arithmetic and the physical type, so it has
 * to be settled before sizes or bytes are asked for.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Vectors
{
    class StringVector : Vector
    {
        protected bool _toAscii;
        public StringVector(string value, bool toAscii)
        {
            _value = value;
            _toAscii = toAscii;
        }

        /// <summary>
        /// Leaves the text empty and the flag false, so output uses UTF-16.
        /// </summary>
        public StringVector()
        {
        }

        protected string _value=string.Empty;

        public void Set(byte[] BytesArray, Encoding Encoding)
        {
            // Every null character is removed, not only a trailing terminator.
            _value = Encoding.GetString(BytesArray).Replace("\0", "");
            // Only the ASCII encoding sets the flag; any other encoding leaves its previous value.
            if (Encoding == Encoding.ASCII)
                _toAscii = true;
        }

        public override int Count
        {
            // Characters, not bytes, plus one for the null; e.g. "ab" gives 3.
            get { return _value.Length + 1; }
        }

        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(Count);
            if (_toAscii)
            {
                byte[] ascii = Encoding.ASCII.GetBytes(_value);
                bw.Write(ascii);
            }
            else
            {
                // Fixed 2-byte characters, the same layout ToByteArray uses.
                bw.Write(Encoding.Unicode.GetBytes(_value));
            }
            // Padding length is DataSize minus the encoded text length minus the count prefix, so it
            // always includes the null character.
            bw.Write(new byte[DataSize - RealDataSize()-4]);
        }

        public override int DataSize
        {
            get
            {
              // Rounds the text-plus-null size up to a multiple of 4 and adds the count prefix,
              // e.g. ASCII "ab": 3 becomes 4, total 8; UTF-16 "ab": 6 becomes 8, total 12.
              if((RealDataSizeIncludingNull() % 4) == 0)
                    return RealDataSizeIncludingNull() + 4;
              else
                    return RealDataSizeIncludingNull() + 4 - RealDataSizeIncludingNull() % 4 + 4;
            }
        }

        protected int RealDataSize()
        {
            // Counts encoded bytes: 1 per character for ASCII, 2 otherwise.
            return _value.ToCharArray().Length * (_toAscii ? 1 : 2);
        }

        protected int RealDataSizeIncludingNull()
        {
            return (_value.ToCharArray().Length + 1) * (_toAscii ? 1 : 2);
        }

        public override string ToString()
        {
            return _value;
        }

        public override byte[] ToByteArray()
        {
            List<byte> Retval = new List<byte>();
            Retval.AddRange(BitConverter.GetBytes(Count));
            if (_toAscii)
            {
                Retval.AddRange(Encoding.ASCII.GetBytes(_value));
            }
            else
            {
                // UTF-16 takes 2 bytes per character; the padding below is sized from the
                // encoded length.
                Retval.AddRange(Encoding.Unicode.GetBytes(_value));
                
            }
            // E.g. ASCII "ab": 8 - 2 - 4 = 2 zero bytes, the null plus one pad byte.
            Retval.AddRange(new byte[DataSize-RealDataSize()-4]);
            return Retval.ToArray();
        }

        public override RecordType DataType
        {
            get
            {
                return RecordType.Vector;
            }
        }

        public override PhysicalDataType PhysicalDataType
        {
            get {
                if (_toAscii)
                {
                    return PhysicalDataType.ID_PHYS_TYPE_CHAR1;
                }
                else
                {
                    return PhysicalDataType.ID_PHYS_TYPE_CHAR2;
                }
            }
        }
    }
}
