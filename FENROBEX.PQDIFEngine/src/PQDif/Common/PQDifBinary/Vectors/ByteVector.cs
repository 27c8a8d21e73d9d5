using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQDif.Common.ID;
using FENROBEX.PQDif.Common.Data;

namespace FENROBEX.PQDif.Common.PQDifBinary.Vectors
{
    /// <summary>
    /// Byte vector
    /// </summary>
    public class ByteVector : Vector
    {
        protected IList<byte> _values;
        public ByteVector(IList<byte> values)
        {
            _values = values;
        }
        public ByteVector()
        {
            _values = new List<byte>();
        }

        public override int Count
        {
            get { return _values.Count; }
        }

        public void Set(byte[] bytesArray, int count)
        {
            // Only an array shorter than count is rejected; a longer array is kept whole, not cut
            // to count.
            if (bytesArray.Length < count)
                throw new ArgumentException("Cannot set int vector data");

            _values = bytesArray.ToList();
        }
        public List<byte> ByteValue
        {
            get
            {
                if (!(_values is List<byte>))
                    _values = new List<byte>(_values);
                return (List<byte>)_values;
            }
        }

        /// <summary>
        /// Number of bytes that this record takes after converting to byte array
        /// </summary>
        public override int DataSize
        {
            // Counts the 4-byte count that Write puts first plus one byte per value.
            get { return sizeof(int) + _values.Count; }
        }
        /// <summary>
        /// Write to Biinary
        /// </summary>
        /// <param name="bw"></param>
        public override void Write(System.IO.BinaryWriter bw)
        {
            // Write puts a 4-byte count before the bytes, but ToByteArray returns the raw bytes
            // without a count, so the two outputs differ in length.
            bw.Write(_values.Count);
            foreach (var item in this._values)
            {
                // Every byte value is written as is.
                if (item <= byte.MaxValue && item >= byte.MinValue)
                {
                    bw.Write(item);
                }
                else
                {
                    bw.Write((byte)0);
                }
            }
        }

        /// <summary>
        /// Writ to byte array
        /// </summary>
        /// <returns></returns>
        public override byte[] ToByteArray()
        {
            return _values.ToArray();
        }

        /// <summary>
        /// Return data type
        /// </summary>
        /// <returns></returns>
        public override Common.RecordType DataType
        {
            get { return RecordType.Vector; }
        }


        /// <summary>
        /// Return physical type
        /// </summary>
        public override Common.ID.PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_INTEGER1; }
        }

        public override List<FENROBEX.Data.Common.Values.BaseValue> ToBaseValues()
        {
            List<BaseValue> lsVal = new List<BaseValue>();

            foreach (var item in _values)
            {
                FENROBEXValue<byte> tmpVal = new FENROBEXValue<byte>(item, FENROBEXType.UINT1);
                lsVal.Add(tmpVal);
            }

            return lsVal;
        }
    }
}
