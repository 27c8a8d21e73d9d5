/*
 * Stores ushorts as a UNS_INTEGER2 vector record: a 4-byte element count, then 2 bytes per value
 * with no padding. Values arrive by the list constructor or Set and leave by Write, ToByteArray or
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
    class UushortVector : Vector
    {
        protected IList<ushort> _values;
        public UushortVector(IList<ushort> values)
        {
            _values = values;
        }

        public UushortVector()
        {
            _values = new List<ushort>();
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
                throw new ArgumentException("Cannot set ushort vector data");
            }
            for (int i = 0; i < Count; i++)
            {
                byte[] Temp = new byte[2];
                Array.Copy(BytesArray, i * 2, Temp, 0, 2);
                _values.Add(BitConverter.ToUInt16(Temp, 0));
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
                // Zero is written as zero either way, so in effect only 65535 goes out as 0;
                // ToByteArray keeps it.
                if (v >= ushort.MaxValue || v <= 0)
                    bw.Write((ushort)0);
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
                // BitConverter gives 2 bytes per ushort, matching the width DataSize counts.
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
            get { return PhysicalDataType.ID_PHYS_TYPE_UNS_INTEGER2; }
        }

        public override List<BaseValue> ToBaseValues()
        {
            var LC = new List<BaseValue>();
            foreach (var item in _values)
            {
                // One UINT2-tagged value per element, in list order.
                FENROBEXValue<ushort> bv = new FENROBEXValue<ushort>(item, FENROBEXType.UINT2);
                LC.Add(bv);
            }

            return LC;
        }
    }

}
