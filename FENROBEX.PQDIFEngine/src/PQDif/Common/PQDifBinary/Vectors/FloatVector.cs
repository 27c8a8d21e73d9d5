/*
 * Stores floats as a REAL4 vector record: a 4-byte element count, then 4 bytes per value. Values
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
    public class FloatVector : Vector
    {
        public FloatVector(IList<float> values)
        {
            _values = values;
        }

        public FloatVector()
        {
            _values = new List<float>();
        }

        public override int Count
        {
            get
            {
                return _values.Count;
            }
        }

        public List<float> FloatValue
        {
            // The cast only succeeds while the stored list is a List<float>; an array passed to
            // the constructor makes it throw.
            get { return (List<float>)_values; }
        }

        public void Set(byte[] BytesArray, int Count)
        {
            // The array must hold exactly 4 bytes per value, e.g. 12 for Count 3, so nothing is
            // appended on a size mismatch; new values follow existing ones.
            if (BytesArray.Length != (Count * 4))
            {
                throw new ArgumentException("Cannot set double vector data");
            }
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[4];
                Array.Copy(BytesArray, i * 4, Temp, 0, 4);
                _values.Add(BitConverter.ToSingle(Temp, 0));
            }

        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                FENROBEXValue<float> bv = new FENROBEXValue<float>(item, FENROBEXType.REAL4);
                LC.Add(bv);
            }

            return LC;
        }

        protected IList<float> _values;
        public override int DataSize
        {
            // E.g. 3 values take 4 + 3 * 4 = 16 bytes.
            get { return (4 * _values.Count) + 4; }
        }

        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (var v in _values)
            {
                // NaN and values at or beyond plus or minus float.MaxValue, which covers the
                // infinities, go out as 0; ToByteArray writes the raw bits instead.
                if (float.IsNaN(v))
                    bw.Write(0f);
                else if (v >= float.MaxValue || v <= float.MinValue)
                    bw.Write(0f);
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
            get { return PhysicalDataType.ID_PHYS_TYPE_REAL4; }
        }
    }
}
