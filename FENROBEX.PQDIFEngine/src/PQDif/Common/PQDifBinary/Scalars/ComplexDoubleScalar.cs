/*
 * Holds one complex number as two doubles and serializes it as a fixed 16-byte scalar record, the
 * real part in bytes 0 to 7 and the imaginary part in bytes 8 to 15. Write sends the ToByteArray
 * result to the writer unchanged, and DataSize and GetFullDataSize both report the same 16 bytes.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    class ComplexDoubleScalar : IPQDIFData
    {
        private double _RealValue;
        private double _ImageValue;

        public ComplexDoubleScalar(double RealValue, double ImageValue)
        {
            _RealValue = RealValue;
            _ImageValue = ImageValue;
        }
       
        public void Write(System.IO.BinaryWriter bw)
        {
            bw.Write(this.ToByteArray());
        }

        public override string ToString()
        {
            // Joins the parts with an underscore, e.g. 1.5 and -2 give "1.5_-2" under the current
            // culture's number format.
            return _RealValue.ToString() + "_" + _ImageValue.ToString();
        }

        public int DataSize
        {
            get { return 16; }
        }

        public int GetFullDataSize()
        {
            return 16;
        }

        public byte[] ToByteArray()
        {
            var temp = new byte[16];
            Array.Copy(BitConverter.GetBytes(Convert.ToDouble(_RealValue)), 0, temp, 0, 8);
            Array.Copy(BitConverter.GetBytes(Convert.ToDouble(_ImageValue)), 0, temp, 8, 8);
            
            return temp;
        }

        public RecordType DataType
        {
            get { return RecordType.Scalar; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_COMPLEX16; }
        }
    }
}
