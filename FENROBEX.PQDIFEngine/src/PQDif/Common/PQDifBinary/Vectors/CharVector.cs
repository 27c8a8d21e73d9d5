/*
 * Stores a vector of characters, each encoded as a 2-byte value after a 4-byte count, so DataSize
 * is 4 + 2n. Set decodes characters from raw bytes. Write and ToByteArray encode them, but only
 * Write substitutes characters, and ToBaseValues wraps each character as an INT1 value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Data;

namespace FENROBEX.PQDif.Common.PQDifBinary.Vectors
{
    internal class CharVector : Vector
    {
        
        protected IList<char> _values;
        public CharVector(IList<char> values)
        {
            _values = values;
        }
        public CharVector()
        {
            _values = new List<char>();
        }

        public override int Count
        {
            get { return _values.Count; }
        }
        /// <summary>
        /// Convert the characters to base values
        /// </summary>
        /// <returns></returns>
        public override List<BaseValue> ToBaseValues()
        {
            List<BaseValue> lsVal = new List<BaseValue>();

            foreach (var item in _values)
            {
                FENROBEXValue<char> tmpVal = new FENROBEXValue<char>(item, FENROBEXType.INT1);
                lsVal.Add(tmpVal);
            }

            return lsVal;
        }
        public void Set(byte[] BytesArray, int Count)
        {
            // Needs exactly two bytes per character, so 6 bytes with Count 3 decode to three
            // characters; decoded characters are appended to any values already held.
            if (BytesArray.Length != Count * 2)
                throw new ArgumentException("Cannot set double vector data");

            for (int i = 0; i < Count; i++)
            {
                byte[] value = new byte[2];
                Array.Copy(BytesArray, i * 2, value, 0, 2);
                _values.Add(BitConverter.ToChar(value, 0));
            }

        }
        public override int DataSize
        {
            // For example, three characters take 2 * 3 + 4 = 10 bytes.
            get { return 2 * _values.Count + 4; }
        }
        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (var item in this._values)
            {
                if (char.IsWhiteSpace(item))
                {
                    bw.Write((ushort)'0');
                }
                else if (item >= ushort.MaxValue || item <= 0)
                {
                    bw.Write((ushort)'0');
                }
                else
                {
                    // Each character is written as 2 bytes, the size counted in DataSize.
                    bw.Write((ushort)item);
                }
             
            }
        }

        public override byte[] ToByteArray()
        {
            List<byte> btrVal = new List<byte>();
            btrVal.AddRange(BitConverter.GetBytes(_values.Count));
            // do not know the order of the factors in the series (endian)
            foreach (var item in _values)
            {
                // Each character becomes two bytes in BitConverter's machine byte order, with none
                // of the substitutions that Write makes.
                btrVal.AddRange(BitConverter.GetBytes(item));
            }
            return btrVal.ToArray();
        }
    }
}
