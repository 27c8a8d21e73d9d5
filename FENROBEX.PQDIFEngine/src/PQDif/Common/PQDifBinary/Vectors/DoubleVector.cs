/*
 * Stores doubles as a REAL8 vector record: a 4-byte element count, then 8 bytes per value. Values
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
    public class DoubleVector : Vector
    {
        public DoubleVector(IList<double> values)
        {
            _values = values;
        }

        public DoubleVector()
        {
            _values = new List<double>();
        }

        public override int Count
        {
            get
            {
                return _values.Count;
            }
        }

        public List<double> DoubleValue
        {
            // The cast only succeeds while the stored list is a List<double>; an array passed to
            // the constructor makes it throw.
            get { return (List<double>)_values; }
        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                FENROBEXValue<double> bv = new FENROBEXValue<double>(item, FENROBEXType.REAL8);
                LC.Add(bv);
            }

            return LC;
        }

        /// <summary>
        /// Appends Count values from consecutive 8-byte slices starting at offset 0, keeping
        /// existing ones; a too short array makes Array.Copy throw after earlier values were
        /// already added.
        /// </summary>
        public void Set(byte[] BytesArray, int Count)
        {
            
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[8];
                Array.Copy(BytesArray, i * 8, Temp, 0, 8);
                _values.Add(BitConverter.ToDouble(Temp, 0));
            }

        }

        protected IList<double> _values;
        public override int DataSize
        {
            // E.g. 3 values take 4 + 3 * 8 = 28 bytes.
            get { return 8 * _values.Count + 4; }
        }

        public override void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(_values.Count);
            foreach (var v in _values)
            {
                // NaN and values at or beyond plus or minus double.MaxValue, which covers the
                // infinities, go out as 0.0; ToByteArray writes the raw bits instead.
                if(double.IsNaN(v))
                    bw.Write(0.0);
                else if (v >= double.MaxValue || v <= double.MinValue)
                    bw.Write(0.0);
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
            get { return PhysicalDataType.ID_PHYS_TYPE_REAL8; }
        }
    }
}
