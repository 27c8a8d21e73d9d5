/*
 * Holds one complex number as two floats and serializes it as a fixed 8-byte scalar record, the
 * real part in bytes 0 to 3 and the imaginary part in bytes 4 to 7. Write streams the ToByteArray
 * result unchanged, and DataSize and GetFullDataSize both report those 8 bytes.
 */
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    class ComplexFloatScalar : IPQDIFData
    {
        private float _RealValue;
        private float _ImageValue;

        public ComplexFloatScalar(float RealValue, float ImageValue)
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
            return _RealValue.ToString() + "_" + _ImageValue.ToString();
        }

        public int DataSize
        {
            get { return 8; }
        }

        public int GetFullDataSize()
        {
            return 8;
        }

        public byte[] ToByteArray()
        {
            var temp = new byte[8];
            // BitConverter returns exactly 4 bytes per float, in host byte order, so each copy
            // fills one half of the buffer.
            Array.Copy(BitConverter.GetBytes(Convert.ToSingle(_RealValue)), 0, temp, 0, 4);
            Array.Copy(BitConverter.GetBytes(Convert.ToSingle(_ImageValue)), 0, temp, 4, 4);

            return temp;
        }

        public RecordType DataType
        {
            get { return RecordType.Scalar; }
        }

        public PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_COMPLEX8; }
        }
    }
}
