/*
 * Serializes a list of doubles as a 32-bit count followed by eight bytes per value, through a
 * BinaryWriter or into a byte array, and DataSize gives that layout's length.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    internal class DoubleVector : Vector
    {
        protected IList<double> _values;

        public DoubleVector(IList<double> values)
        {
            // Keeps the caller's list itself, so later changes to it show in Count, DataSize and
            // output.
            _values = values;
        }

        public override Int32 Count
        {
            get
            {
                return _values.Count;
            }
        }

        public override Int32 DataSize
        {
            get
            {
                // Four bytes of count plus eight per value; three values give 28.
                return 8 * _values.Count + 4;
            }
        }

        public override void Write(
            BinaryWriter bw)
        {
            bw.Write(_values.Count);

            double dValue;

            foreach (double d in _values)
            {
                dValue = (double)d;

                // NaN, and values at or beyond the double range including infinities, are written
                // as 0.
                if (Double.IsNaN(dValue))
                {
                    bw.Write((Double)0);
                }
                else if (dValue >= Double.MaxValue || dValue <= Double.MinValue)
                {
                    bw.Write((Double)0);
                }
                else
                {
                    bw.Write(dValue);
                }
            }
        }

        public override Byte[] ToByteArray()
        {
            List<Byte> result = new List<Byte>();
            double dValue;

            // Unlike Write, values below go in unchanged, so NaN and infinities keep their bit
            // patterns.
            result.AddRange(BitConverter.GetBytes(_values.Count));

            foreach (double d in _values)
            {
                dValue = (double)d;
                result.AddRange(BitConverter.GetBytes(dValue));
            }

            return result.ToArray();

        }
    }
}
