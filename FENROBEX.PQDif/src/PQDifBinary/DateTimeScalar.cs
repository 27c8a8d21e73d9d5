using System;
using System.IO;

namespace FENROBEX.PQDif.PQDifBinary
{
    /// <summary>
    /// A PQDIF time stamp: the whole days since 30 December 1899 (4 bytes), then the seconds
    /// since midnight of that day (8 bytes).
    /// </summary>
    class DateTimeScalar : IData
    {
        private static readonly DateTime Origin = new DateTime(1899, 12, 30);
        private DateTime _value;

        public DateTimeScalar(DateTime value)
        {
            _value = value;
        }

        public void Write(BinaryWriter bw)
        {
            bw.Write(ToByteArray());
        }

        public int DataSize
        {
            get { return 12; }
        }

        public int GetFullDataSize()
        {
            return DataSize;
        }

        public byte[] ToByteArray()
        {
            TimeSpan time = _value - Origin;
            byte[] bytes = new byte[12];
            BitConverter.GetBytes(time.Days).CopyTo(bytes, 0);
            BitConverter.GetBytes((time - TimeSpan.FromDays(time.Days)).TotalSeconds).CopyTo(bytes, 4);
            return bytes;
        }
    }
}
