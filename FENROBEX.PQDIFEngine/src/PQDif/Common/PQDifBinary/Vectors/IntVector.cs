/*
 * Stores ints as an INTEGER4 vector record: a 4-byte element count, then 4 bytes per value. Values
 * arrive by the list constructor or Set, leave by Write, ToByteArray or ToBaseValues, and live in
 * this class's own typed list rather than the base element list.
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
    public class IntVector : Vector
    {
        public IntVector(IList<int> values)
        {
            _values = values;
        }

        public IntVector()
        {
            _values = new List<int>();
        }

        public override int Count
        {
            get
            {
                return _values.Count;
            }
        }

        public void Set(byte[] BytesArray, int Count)
        {
            // The array must hold exactly 4 bytes per value, e.g. 8 for Count 2, so nothing is
            // appended on a mismatch; new values follow existing ones.
            if (BytesArray.Length != (Count*4))
            {
                throw new ArgumentException("Cannot set int vector data");
            }
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[4];
                Array.Copy(BytesArray, i * 4, Temp, 0, 4);
                _values.Add(BitConverter.ToInt32(Temp,0));
            }

        }

        protected IList<int> _values;

        public List<int> IntValue {
            // The cast only succeeds while the stored list is a List<int>; an array passed to the
            // constructor makes it throw.
            get { return (List<int>)_values; }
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
                // No int lies beyond these bounds, so only values exactly equal to int.MaxValue or
                // int.MinValue go out as 0; ToByteArray keeps them.
                if (v >= int.MaxValue || v <= int.MinValue)
                    bw.Write(0);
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
                b.AddRange(BitConverter.GetBytes(v));
            }

            return b.ToArray();
        }

        public override RecordType DataType
        {
            get { return RecordType.Vector; }
        }

        public override PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_INTEGER4; }
        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                // One INT4-tagged value per element, in list order.
                FENROBEXValue<int> bv = new FENROBEXValue<int>(item, FENROBEXType.INT4);
                LC.Add(bv);
            }

            return LC;
        }
    }
}
