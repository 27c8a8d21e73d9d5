/*
 * Stores unsigned ints as a UNS_INTEGER4 vector record: a 4-byte element count, then 4 bytes per
 * value. Values arrive by the list constructor or Set, leave by Write, ToByteArray or
 * ToBaseValues, and live in this class's own typed list rather than the base element list.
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
    class UIntVector : Vector
    {
        protected IList<UInt32> _values;
        public UIntVector(IList<UInt32> values)
        {
            _values = values;
        }

        public UIntVector()
        {
            _values = new List<UInt32>();
        }

        public List<uint> UIntValue {
            // The cast only succeeds while the stored list is a List<uint>; an array passed to the
            // constructor makes it throw.
            get { return (List<uint>)_values; }
        }

        public void Set(byte[] BytesArray, int Count)
        {
            // The array must hold exactly 4 bytes per value, so nothing is appended on a mismatch;
            // new values follow existing ones.
            if (BytesArray.Length != (Count * 4))
            {
                throw new ArgumentException("Cannot set double vector data");
            }
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[4];
                Array.Copy(BytesArray, i * 4, Temp, 0, 4);
                _values.Add(BitConverter.ToUInt32(Temp, 0));
            }

        }
        public override int Count
        {
            get { return _values.Count; }
        }

        public override int DataSize
        {
            get { return (4 * _values.Count) + 4; }
        }

        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (var v in _values)
            {
                // Zero is written as zero either way, so in effect only UInt32.MaxValue goes out
                // as 0; ToByteArray keeps it.
                if (v >= UInt32.MaxValue || v <= 0)
                    bw.Write((UInt32)0);
                else
                    bw.Write(v);
            }

        }

        public override byte[] ToByteArray()
        {
            List<byte> b = new List<byte>();
            b.AddRange(BitConverter.GetBytes(_values.Count));
            foreach (var v in _values)
            {
                // In an unchecked context the cast keeps all 32 bits, e.g. 4294967295 becomes -1
                // and still gives bytes FF FF FF FF.
                int value = (int)v;
                b.AddRange(BitConverter.GetBytes(value));
            }

            return b.ToArray();
        }

        public override RecordType DataType
        {
            get { return RecordType.Vector; }
        }

        public override PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER4; }
        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                FENROBEXValue<UInt32> bv = new FENROBEXValue<UInt32>(item, FENROBEXType.UINT4);
                LC.Add(bv);
            }

            return LC;
        }

    }
}
