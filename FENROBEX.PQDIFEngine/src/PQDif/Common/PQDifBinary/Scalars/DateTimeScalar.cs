/*
 * Converts between a DateTime and a 12-byte timestamp: a 4-byte day count followed by an 8-byte
 * number of seconds into that day, both measured from 1900-01-01 UTC with the day count offset by
 * 2. The byte constructor decodes this layout, while Write and ToByteArray encode it. Write uses
 * the GetTime helper and ToByteArray repeats the same arithmetic inline, so a change to the
 * encoding has to be made in both places.
 */
using FENROBEX.PQDif.Common.Data;
using FENROBEX.PQDif.Common.ID;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace FENROBEX.PQDif.Common.PQDifBinary.Scalars
{
    class DateTimeScalar : IPQDIFData
    {
        protected DateTime m_dateTime;

		public DateTimeScalar(DateTime dt)
		{
			m_dateTime = dt;
		}

        public DateTimeScalar(byte[] ByteArray)
        {
            // Anything other than exactly 12 bytes is rejected before any decoding.
            if (ByteArray.Length != 12)
            {
                throw new ArgumentException("Cannot create DateTimeScalar. Byte array is not valid (number of bytes)");
            }
            byte[] daysarr = new byte[4];
            Array.Copy(ByteArray, 0, daysarr, 0, 4);

            byte[] secondsarr = new byte[8];
            Array.Copy(ByteArray, 4, secondsarr, 0, 8);
            //From specification description: Beginning with Version 5.2, SubType 2 time stamps SHALL have a date range of April 2, 1900 through May 31, 3000.

            m_dateTime = DateStartPoint;
            int days = BitConverter.ToInt32(daysarr, 0);
            // Undoes the offset of 2 added on encoding, e.g. days 4 and seconds 43200 decode to
            // 1900-01-03 12:00 UTC.
            days-=2;
            m_dateTime=m_dateTime.AddDays(days);
            double seconds = BitConverter.ToDouble(secondsarr, 0);
            m_dateTime = m_dateTime.AddSeconds(seconds);
        }

        private static DateTime DateStartPoint = new DateTime(1900, 1, 1, 0, 0, 0, DateTimeKind.Utc);
		public void Write(System.IO.BinaryWriter bw)
		{
            double seconds;
            int days;
            GetTime(out seconds, out days);
            bw.Write(days);
			bw.Write(seconds);
		}

        private void GetTime(out double Seconds, out int days)
        {
            // DateTime subtraction ignores Kind, so a local or unspecified value is measured by
            // its ticks as if it were UTC.
            TimeSpan time = m_dateTime.Subtract(DateStartPoint);
            // Seconds keeps only the part of the span past whole days; e.g. 2.5 days gives days 2
            // + 2 = 4 and seconds 43200, which the byte constructor turns back into the same
            // instant.
            Seconds = (time - TimeSpan.FromDays(time.Days)).TotalSeconds;
            days = (int)time.TotalDays;
            days += 2;
        }

        public int DataSize
        {
            get { return 12; }
        }

        public override string ToString()
        {
            return m_dateTime.ToString();
        }

		public DateTime DateTimeValue
		{
			get { return m_dateTime; }
		}

        public int GetFullDataSize()
        {
            return 12;
        }

        public byte[] ToByteArray()
        {
            double seconds = 0;
            int days = 0;
            //From specification description: Beginning with Version 5.2, SubType 2 time stamps SHALL have a date range of April 2, 1900 through May 31, 3000.

            TimeSpan time = m_dateTime.Subtract(DateStartPoint);
            seconds = (time - TimeSpan.FromDays(time.Days)).TotalSeconds;
            days = (int)time.TotalDays;
            days += 2; //two useless days until 2.1.1900
            List<byte> Retval = new List<byte>(12);
            Retval.AddRange(BitConverter.GetBytes(days));
            Retval.AddRange(BitConverter.GetBytes(seconds));
            // BinaryWriter always writes little-endian while BitConverter follows the host, so
            // these bytes match Write only on little-endian machines.
            return Retval.ToArray();
        }

        #region IPQDIFData Members


        public RecordType DataType
        {
            get { return RecordType.Scalar; }
        }

        #endregion

        public PhysicalDataType PhysicalDataType
        {
            get { return PhysicalDataType.ID_PHYS_TYPE_TIMESTAMPPQDIF; }
        }
    }
}
