/*
 * Parses fields of a COMTRADE configuration file and decodes raw bytes from binary data files.
 * Date, time and UTC offset text become PQZDateTime and PQZTimeSpan values, and bad required
 * fields raise ParsingException. Byte readers pull fixed-width little-endian integers and floats
 * straight from a Stream. Other helpers give a value-equality key for network and feeder pairs,
 * flag line-to-line current tags and map a unit's prefix letter to a scale factor.
 */
using FENROBEX.Data.Binary.Chunks;
using FENROBEX.Data.Binary.Chunks.Data.Channels;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using TelroLor;
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IO;
using System.Linq;
using FENROBEX.ComtradeEngine.Emuns;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {
        #region [delegates]

        public delegate void ProgressChangedHanler(double progress);

        #endregion

        #region [inner classes]
        /// <summary>
        /// Equality uses only Network and Feeder, and the hash XORs the same two fields, so two
        /// instances with different names still match as one dictionary or set key.
        /// </summary>
        internal class NetworkFeeder
        {
            public UInt32 Network;
            public UInt32 Feeder;
            public string FeederName;
            public string NetworkName;

            public override bool Equals(object obj)
            {
                NetworkFeeder cObj = obj as NetworkFeeder;

                if (cObj == null)
                {
                    return false;
                }

                if (cObj.Network != this.Network)
                {
                    return false;
                }

                if (cObj.Feeder != this.Feeder)
                {
                    return false;
                }
                return true;
            }
            public override int GetHashCode()
            {
                return this.Network.GetHashCode() ^ this.Feeder.GetHashCode();
            }
        }

        #endregion

        #region [helper methods]

        /// <summary>
        /// True only for the line-to-line current tags (12, 23, 31 in both naming styles).
        /// </summary>
        private bool IsDeltaPhase(FENROBEX.ComtradeEngine.Emuns.ComtradeSignalsTags phase)
        {
            switch (phase)
            {
                case ComtradeSignalsTags.IL12:
                case ComtradeSignalsTags.CURRENT_I12:
                case ComtradeSignalsTags.IL23:
                case ComtradeSignalsTags.CURRENT_I23:
                case ComtradeSignalsTags.IL31:
                case ComtradeSignalsTags.CURRENT_I31:
                    return true;
                default:
                    return false;
            }
        }

        #region [parse cfg file methods]
        private FENROBEX.ComtradeEngine.Emuns.DataFileType GetDataFileType(string[] fileTypeLineObjs)
        {
            //Fileds[2]=BINARY | ASCII
            FENROBEX.ComtradeEngine.Emuns.DataFileType fileType;
            // Upper-casing first lets lower-case text such as "ascii" match the upper-case enum
            // names.
            if (Enum.TryParse<FENROBEX.ComtradeEngine.Emuns.DataFileType>(fileTypeLineObjs[0].ToUpper(), out fileType) == false)
            {
                throw new ParsingException("Data file type must be from { ASCII, BINARY, BINARY32, FLOAT32 }");
            }
            return fileType;
        }

        /// <summary>
        /// Expects the date as day/month/year in timeLineObjs[0] and a TimeSpan-parsable time of
        /// day in timeLineObjs[1].
        /// </summary>
        private PQZDateTime ConvertTimeSTRToPQZDateTime(string[] timeLineObjs)
        {
            //Fileds[10]= 9/9/2018 | 9/20/2018
            //Fileds[11]= 13:19:36.7690000
            PQZDateTime dateTime;
            try
            {
                var dateArray = timeLineObjs[0].Split('/');
                int year = int.Parse(dateArray[2]);
                int month = int.Parse(dateArray[1]);
                int day = int.Parse(dateArray[0]);

                // Years below this constant get 2000 added to them.
                if (year < FIRST_DIGITAL_CHANNEL_NUMBER)
                {
                    year += 2000;
                }

                // A middle part above 12 cannot be a month, so day and month swap: "9/20/2018"
                // gives month 9, day 20.
                if (month < 13)
                {
                    dateTime = new PQZDateTime(year, month, day);
                }
                else
                {
                    dateTime = new PQZDateTime(year, day, month);
                }
                var timeArray = timeLineObjs[1].Split(':');
                // "13:19:36.7690000" parses to 13h 19m 36.769s, and its ticks are added to the
                // midnight date.
                TimeSpan date = TimeSpan.Parse(timeLineObjs[1]);

                dateTime += PQZTimeSpan.FromDateTimeTicks(date.Ticks);
            }
            catch
            {
                throw new ParsingException("DateTime is invalid : " + timeLineObjs[1]);
            }
            return dateTime;
        }

        /// <summary>
        /// Text without 'h' is read as decimal hours, so "2.5" gives 2h30m. Otherwise "-5h30" gives
        /// -5h plus 30m, which is -4h30m. A part that fails to parse counts as 0 rather than
        /// throwing.
        /// </summary>
        private PQZTimeSpan ConvertOffsetSTRToPQZTimeSpane(string offsetSTR)
        {
            var lineArray = offsetSTR.ToLower().Split('h');
            if (lineArray.Length == 1)
            {
                float offSecFloat = 0f;
                float.TryParse(lineArray[0], NumberStyles.Any, CultureInfo.InvariantCulture, out offSecFloat);
                return PQZTimeSpan.FromHours(offSecFloat);
            }

            {
                float offHour = 0f;
                float.TryParse(lineArray[0], NumberStyles.Any, CultureInfo.InvariantCulture, out offHour);

                float offMin = 0f;
                float.TryParse(lineArray[1], NumberStyles.Any, CultureInfo.InvariantCulture, out offMin);

                return PQZTimeSpan.FromHours(offHour) + PQZTimeSpan.FromMinutes(offMin);
            }

        }

        /// <summary>
        /// Returns the sample rate in Item1 and the last sample number in Item2. The rate is parsed
        /// with the invariant culture, so '.' is its decimal separator.
        /// </summary>
        private Tuple<float, int> GetSampleInfo(string[] sampInfoLineObjs)
        {
            float sampleRate;
            if (!float.TryParse(sampInfoLineObjs[0], NumberStyles.Any, CultureInfo.InvariantCulture, out sampleRate))
            {
                throw new ParsingException("Sample rate must be float");
            }
            int lastSampNumber;
            if (!int.TryParse(sampInfoLineObjs[1], out lastSampNumber))
            {
                throw new ParsingException("Last sample number must be an integer");
            }
            return new Tuple<float, int>(sampleRate, lastSampNumber);
        }

        #endregion

        #region [binary methods]

        /// <summary>
        /// Little-endian signed 16-bit: bytes 0x34, 0x12 give 0x1234.
        /// </summary>
        private short ReadShortBinary(Stream stream)
        {
            int first = stream.ReadByte();
            int second = stream.ReadByte();
            return (Int16)((second << 8) | first);
        }

        /// <summary>
        /// Skips one byte, then takes the next three as most- to least-significant bytes in the top
        /// 24 bits. For example, bytes x, 0x12, 0x34, 0x56 give 0x12345600, and the top bit sets
        /// the sign.
        /// </summary>
        private Int32 ReadIntBinary(Stream stream)
        {

            stream.ReadByte();// discard the 0 value for int32 and the f value for float 32
            Int32 sample;
            byte third = (byte)stream.ReadByte();
            byte second = (byte)stream.ReadByte();
            byte first = (byte)stream.ReadByte();
            sample = (Int32)((((third << 8) | second) << 8 | first) << 8);
            return sample;
        }

        /// <summary>
        /// The four bytes go to BitConverter in stream order, so the result follows the machine's
        /// byte order.
        /// </summary>
        private float ReadFloatBinary(Stream stream)
        {
            byte first = (byte)stream.ReadByte();
            byte second = (byte)stream.ReadByte();
            byte third = (byte)stream.ReadByte();
            byte fourth = (byte)stream.ReadByte();
            return BitConverter.ToSingle(new byte[] { first, second, third, fourth }, 0);
        }

        /// <summary>
        /// Little-endian 32-bit: bytes 0x78, 0x56, 0x34, 0x12 give 0x12345678. The fourth byte is
        /// read inside the return expression.
        /// </summary>
        private int ReadInt(Stream stream)
        {
            int first = stream.ReadByte();
            int second = stream.ReadByte();
            int third = stream.ReadByte();
            return (((stream.ReadByte() << 8) | third) << 8 | second) << 8 | first;
        }

        /// <summary>
        /// 2^31, or 2147483648, held as a double.
        /// </summary>
        private static double TWOIN31 = Math.Pow(2, 31);
        #endregion

        #region [Unit get multiplier methods]

        /// <summary>
        /// The checks are case-sensitive and run in order, so "MW" gives 1e6, "kV" 1e3, "mA" 1e-3
        /// and "uA" 1e-6. A unit with none of these letters gives 1.
        /// </summary>
        private float GetUnitMult(string unit)
        {
            if (unit.Contains("M"))
                return 1e6f;
            if (unit.Contains("k"))
                return 1e3f;
            if (unit.Contains("m"))
                return 1e-3f;
            if (unit.Contains("u"))
                return 1e-6f;
            return 1e0f;
        }

        #endregion

        #endregion
    }
}
