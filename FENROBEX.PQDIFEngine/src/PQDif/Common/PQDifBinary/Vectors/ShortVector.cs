/*
 * Stores shorts as an INTEGER2 vector record: a 4-byte element count, then 2 bytes per value with
 * no padding. Values arrive by the list constructor or Set and leave by Write, ToByteArray or
 * ToBaseValues, held in this class's own typed list rather than the base element list.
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
    class ShortVector : Vector
    {
        protected IList<short> _values;
        public ShortVector(IList<short> values)
        {
            _values = values;
        }

        public ShortVector()
        {
            _values = new List<short>();
        }

        public override int Count
        {
            get { return _values.Count; }
        }

        public void Set(byte[] BytesArray, int Count)
        {
            // Only a lower bound is checked: bytes beyond Count * 2 are ignored, and new values
            // follow existing ones.
            if (BytesArray.Length < Count * 2)
            {
                throw new ArgumentException("Cannot set short vector data");
            }
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[2];
                Array.Copy(BytesArray, i * 2, Temp, 0, 2);
                _values.Add(BitConverter.ToInt16(Temp, 0));
            }

        }

        public override int DataSize
        {
            get
            {
                // E.g. 5 values take 4 + 10 = 14 bytes, not rounded to a multiple of 4.
                return (2 * _values.Count) + 4;
            }
        }

        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (var v in _values)
            {
                // No short lies beyond these bounds, so only values exactly equal to
                // Int16.MaxValue or Int16.MinValue go out as 0; ToByteArray keeps them.
                if (v >= Int16.MaxValue || v <= Int16.MinValue)
                    bw.Write((short)0);
                else
                    bw.Write(v);
            }
        }

        public override byte[] ToByteArray()
        {
            List<byte> Retval = new List<byte>();
            Retval.AddRange(BitConverter.GetBytes(_values.Count));
            foreach (var v in _values)
            {
                // BitConverter gives 2 bytes per short, matching the width DataSize counts.
                Retval.AddRange(BitConverter.GetBytes(v));
            }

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
            get { return PhysicalDataType.ID_PHYS_TYPE_INTEGER2; }
        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                // One FENROBEXValue<short> per element, in list order.
                FENROBEXValue<short> bv = new FENROBEXValue<short>(item,FENROBEXType.UINT2);
                LC.Add(bv);
            }

            return LC;
        }
    }
}
