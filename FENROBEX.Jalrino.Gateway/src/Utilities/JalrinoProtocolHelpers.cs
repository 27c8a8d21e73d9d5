using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Data.Common;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Jalrino.Gateway.Enums;
using FENROBEX.Jalrino.Gateway.Models;

using TelroLor;

namespace FENROBEX.Jalrino.Gateway.Utilities
{
    /// <summary>
    /// Contains helper functions for building and parsing the Jalrino proprietary protocol.
    /// </summary>
    public static class JalrinoProtocolHelpers
    {
        /// <summary>
        /// Uses to convert byte array values from mHz to Hz in float format
        /// </summary>
        private const float FREQ_CONV_FACTOR = 0.001f;
        /// <summary>
        /// Generic float conversion from unit16 device format
        /// </summary>
        private const float FLOAT_CONV_FACTOR = 0.01f;
        /// <summary>
        /// Generic float conversion from uint32 device format
        /// </summary>
        private const float DEFAULT_CONV_FACTOR = 1.0f;

        /// <summary>
        /// Index of Hours part of time stamp in the response
        /// </summary>
        private const int HOURS_INDEX = 14;
        /// <summary>
        /// Index of Min part of time stamp in the response
        /// </summary>
        private const int MIN_INDEX = 15;
        /// <summary>
        /// Index of Sec part of time stamp in the response
        /// </summary>
        private const int SEC_INDEX = 16;
        /// <summary>
        /// Index of Day part of time stamp in the response
        /// </summary>
        private const int DAY_INDEX = 17;
        /// <summary>
        /// Index of Month part of time stamp in the response
        /// </summary>
        private const int MONTH_INDEX = 18;
        /// <summary>
        /// Index of Year part of time stamp in the response
        /// </summary>
        private const int YEAR_INDEX = 19;

        /// <summary>
        /// Data always starts at byte 24
        /// </summary>
        private const int DATA_START_INDEX = 24;

        /// <summary>
        /// Number of records from response header
        /// </summary>
        private const int NUM_RECORDS_INDEX = 20;
        /// <summary>
        /// Number of bytes in the response packet
        /// </summary>
        private const int DATA_LENGTH_INDEX = 4;

        /// <summary>
        /// Error code index
        /// </summary>
        private const int ERROR_INDEX = 22;

        /// <summary>
        /// Restriction from device
        /// </summary>
        private const int MAX_NUM_RECORDS_PER_REQUEST = 6;

        /// <summary>
        /// Extracts the data by skipping the header.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static byte[] ExtractData(byte[] response)
        {
            // The length field in the header gives the number of payload bytes that follow the
            // 24-byte header.
            var length = ParseDataLength(response);

            // A length of 0 or 1 is treated as no data, and the method returns null.
            if (length > 1)
            {
                return Utils.SubArray(response, DATA_START_INDEX, length);
            }

            return null;
        }
        /// <summary>
        /// Used to extract the records from the response buffer
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfRecords"></param>
        /// <returns></returns>
        public static List<byte[]> ExtractRecords(byte[] data, int numberOfRecords)
        {
            var records = new List<byte[]>();

            // Records are assumed to be equal in size. With 120 bytes and 6 records, each record
            // is 20 bytes. A count of zero throws a divide-by-zero exception.
            var length = data.Length / numberOfRecords;

            for (int i = 0; i < data.Length; i += length)
            {
                records.Add(Utils.SubArray(data, i, length));
            }

            return records;
        }

        /// <summary>
        /// Extracts the date time value from a record/response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static PQZDateTime ExtractRecordDateTime(byte[] response)
        {
            // The timestamp fields are BCD, so the hex text of each byte is read as decimal. For
            // example, 0x23 formats as "23", which parses to 23.
            var day = int.Parse(string.Format("{0:x2}", response[DAY_INDEX]));
            var month = int.Parse(string.Format("{0:x2}", response[MONTH_INDEX]));
            // The two-digit year is taken as relative to 2000.
            var year = int.Parse(string.Format("{0:x2}", response[YEAR_INDEX]));

            var hour = int.Parse(string.Format("{0:x2}", response[HOURS_INDEX]));
            var min = int.Parse(string.Format("{0:x2}", response[MIN_INDEX]));
            var sec = int.Parse(string.Format("{0:x2}", response[SEC_INDEX]));

            return new PQZDateTime(
                year + 2000,
                month,
                day,
                hour,
                min,
                sec
                );
        }

        /// <summary>
        /// Extracts the number of records from response
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        public static ushort ExtractNumberOfRecords(byte[] response)
        {
            // The record count is a 2-byte value at header offset 20.
            return BitConverter.ToUInt16(response, NUM_RECORDS_INDEX);
        }

        /// <summary>
        /// Builds a request for reading Min/Max 1, 2 archives.
        /// </summary>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build1MinMaxArchiveRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            // The argument order is command, subcommand, interval type, interval count, record
            // count and start time. The same pattern is used in every builder below.
            return BuildRequest(jalrinoId, 0x02, 0x0c, 0x02, (byte)60, numOfRecords, startTime);
        }

        /// <summary>
        /// Builds a request for reading 10min Min/Max archives.
        /// </summary>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build10MinMaxArchiveRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            return BuildRequest(jalrinoId, 0x02, 0x0b, 0x03, 10, numOfRecords, startTime);

        }
        /// <summary>
        /// Builds a request for reading 10min Avg archives.
        /// </summary>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build10MinAvgArchiveRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            return BuildRequest(jalrinoId, 0x02, 0x02, 0x03, 10, numOfRecords, startTime);
        }

        /// <summary>
        /// Builds a request for reading 1min Avg archives.
        /// </summary>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build1MinAvgArchiveRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            return BuildRequest(jalrinoId, 0x02, 0x0a, 0x02, 60, numOfRecords, startTime);
        }

        /// <summary>
        /// Builds a request for reading 10min short term flicker measurements.
        /// </summary>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build10MinPstRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            return BuildRequest(jalrinoId, 0x02, 0x09, 0x03, 10, numOfRecords, startTime);
        }

        /// <summary>
        /// Builds a request for reading 10min long term flicker measurements.
        /// </summary>
        /// <param name="jalrinoId"></param>
        /// <param name="numOfRecords"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] Build10MinPltRequest(ushort jalrinoId, ushort numOfRecords, PQZDateTime startTime)
        {
            return BuildRequest(jalrinoId, 0x02, 0x09, 0x04, 2, numOfRecords, startTime);
        }

        /// <summary>
        /// Builds a collection of requests for 10 min archives using a given base request builder function.
        ///     Calls the specifed build function once per hour of the requested interval.
        /// </summary>
        /// <param name="jalrinoId"></param>
        /// <param name="requestHandler"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static List<byte[]> Build10MinArchiveRequest(ushort jalrinoId, Func<ushort, ushort, PQZDateTime, byte[]> requestHandler, PQZDateTime startTime, PQZDateTime endTime)
        {
            // The value is fractional. The loop below runs ceil(hours) times, so 2.5 hours yields
            // 3 requests.
            var intervalTime = (endTime.DateTime - startTime.DateTime).TotalHours;

            // If request is 10min positioned ar top of hour, we need to drop the last hour because the first packet
            //  is assumed to be a -10min from top of hour.
            if (endTime.Minute < 10)
            {
                // The last hour is dropped only when the end time is less than an hour before now.
                var diff = PQZDateTime.NowTelroLor.DateTime - endTime.DateTime;
                if (diff.TotalHours < 1)
                {
                    intervalTime -= 1;
                }
            }

            List<byte[]> requests = new List<byte[]>();

            // The goal is to have 6 archive values per device request.

            var numOfRequests = MAX_NUM_RECORDS_PER_REQUEST;

            int index = 0;
            // Each request asks for 6 records and starts one hour after the previous one. Six
            // 10-minute records cover that hour.
            for (; index < intervalTime; index++)
            {
                requests.Add(requestHandler(jalrinoId, (ushort)numOfRequests, startTime.Add(PQZTimeSpan.FromHours(index))));
            }
            return requests;
        }

        /// <summary>
        /// Builds a collection of requests for 1 min archives using a given base request builder function.
        ///     Calls the specifed build function once per six minutes of the requested interval.
        /// </summary>
        /// <param name="jalrinoId"></param>
        /// <param name="requestHandler"></param>
        /// <param name="startTime"></param>
        /// <param name="endTime"></param>
        /// <returns></returns>
        public static List<byte[]> Build1MinArchiveRequest(ushort jalrinoId, Func<ushort, ushort, PQZDateTime, byte[]> requestHandler, PQZDateTime startTime, PQZDateTime endTime)
        {
            var numOfRequests = 6;
            List<byte[]> requests = new List<byte[]>();
            int index = 0;
            // Calculate number of calls
            var calls = (endTime.DateTime - startTime.DateTime).TotalMinutes / 6;
            for (; index < calls; index++ )
            {
                // Each request's start time advances by index times 6 minutes.
                requests.Add(requestHandler(jalrinoId, (ushort)numOfRequests, startTime.Add(PQZTimeSpan.FromMinutes(index * 6))));
            }

            return requests;
        }

        /// <summary>
        /// Builds a request for one of three event types: Interrupt, Dip, Swell.
        /// </summary>
        /// <param name="jalrinoId"></param>
        /// <param name="eventType"></param>
        /// <param name="phase"></param>
        /// <param name="maxEvents"></param>
        /// <param name="startTime"></param>
        /// <returns></returns>
        public static byte[] BuildGetEventsRequest(ushort jalrinoId, EventTypeEnum eventType, byte phase, ushort maxEvents, PQZDateTime startTime)
        {
            // The event type is sent as the command byte and the phase as the subcommand.
            return BuildRequest(jalrinoId, (byte)eventType, phase, 0x01, 0x01, maxEvents, startTime);
        }

        /// <summary>
        /// Takes response from a 10min/1min Max/Min archive reading request and extract them into a float list using correct conversion factors.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<float> ParseMinMaxValues(byte[] data)
        {

            List<float> values = new List<float>();
            // Values start 6 bytes into the record. Every read advances the cursor, so the order
            // of the reads below must match the device layout exactly.
            var index = 6;

            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq max
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq min
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FREQ_CONV_FACTOR));
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FREQ_CONV_FACTOR));

            for (var i = 0; i < 48; i++)
            {
                values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));   // ConvInt16
            }

            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FLOAT_CONV_FACTOR));      // Max battery voltage, inner
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FLOAT_CONV_FACTOR));      // Max battery voltage, external
            for (var i = 0; i < 594; i++)
            {
                values.Add(ArrayHelpers.ConvertUint16(data, ref index, FLOAT_CONV_FACTOR));  // ConvUint16
            }
            for (var i = 0; i < 12; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            }

            for (var i = 0; i < 6; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            }
            for (var i = 0; i < 12; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            }

            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // Max Battery current, inner
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // Max Battery current, external
            return values;
        }

        /// <summary>
        /// One entry per phase-angle slot. The first angle is always zeroed, and the second is
        /// negated.
        /// </summary>
        private static float[] ANGLE_MULTIPLIERS = new float[] { 0f, -1f, 1f, 1f, 1f, 1f };
        /// <summary>
        /// Takes the response from a 10min/1min average archive reading request and extracts the values into a float list. Correct conversion is applied.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<float> ParseAverageValues(byte[] data)
        {
            List<float> values = new List<float>();
            // Average records start 8 bytes into the record.
            var index = 8;
            for (int i = 0; i < 6; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));            // rms values
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));            // rms values
                // The cpa value is scaled by 0.01 and then by the per-slot multiplier from
                // ANGLE_MULTIPLIERS.
                values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR * ANGLE_MULTIPLIERS[i]));         // cpa
            }

            values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));
            values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));

            for (var i = 0; i < 3; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));
                for (var j = 0; j < 99; j++)
                {
                    values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));      // ConvUint16
                }
            }
            for (var i = 0; i < 5; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));
            }
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq

            for (var i = 0; i < 462; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));   // ConvFloat
            }

            for (var i = 0; i < 3; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
                for (var j = 1; j <= 50; j++)
                {
                    values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
                }
            }
            for (var i = 0; i < 10; i++)
            {
                values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            }
            for (var i = 0; i < 6; i++)
            {
                for (var j = 0; j < 4; j++)
                {
                    values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));      // ConvInt16
                }
                for (var j = 1; j <= 50; j++)
                {
                    values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));      // ConvUint16
                }
                for (var j = 1; j <= 49; j++)
                {
                    values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));      // ConvUint16
                }
            }
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq
            values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            values.Add(ArrayHelpers.ConvertFloat(data, ref index, DEFAULT_CONV_FACTOR));  // ConvFloat
            values.Add(ArrayHelpers.ConvertUint16(data, ref index, FREQ_CONV_FACTOR));       // Freq
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FREQ_CONV_FACTOR));        // Freq
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // ConvInt16

            for (var i = 0; i < 150; i++)
            {
                values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));      // ConvInt16
            }

            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // Max Battery current, inner
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // Max Battery current, external
            values.Add(ArrayHelpers.ConvertInt16(data, ref index, FLOAT_CONV_FACTOR));     // Min Battery current, external

            return values;
        }

        /// <summary>
        /// Takes the response from a Voltage/Current Interrupt request and parses it into PQEvent model values.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="numberOfEvents"></param>
        /// <param name="phase"></param>
        /// <param name="maxEndTime"></param>
        /// <returns></returns>
        public static List<PQEvent> ParseInterruptEvents(byte[] data, int numberOfEvents, byte phase, PQZDateTime maxEndTime)
        {
            // Each event entry is 20 bytes: an 8-byte start time, an 8-byte end time, 2 bytes
            // skipped, a 2-byte residual and 4 bytes skipped.
            EventClass evClass = EventClass.Interruption;

            List<PQEvent> events = new List<PQEvent>();

            int index = 0;

            for (var i = 0; i < numberOfEvents; i++)
            {
                var startTime = ParseTimeArray(data, ref index);
                var endTime = ParseTimeArray(data, ref index);
                // Parsing stops at the first event that ends after the limit. Later entries are
                // not examined.
                if (endTime > maxEndTime)
                    break;

                index += 2;
                // The residual is stored in hundredths. A raw value of 4550 gives 45.5.
                float residual = BitConverter.ToUInt16(data, index) / 100f;
                index += 2;
                index += 4;

                events.Add(new PQEvent(startTime, endTime, endTime - startTime, evClass, 0, 0, 0, residual, 0, new List<int>() { phase }, new List<uint>() { 1 }, new List<uint>() { 1 }, new EventPhases(phase), string.Empty));
            }

            return events;
        }

        /// <summary>
        /// Takes the response from a Voltage/Current Dip/Swell request and parses it into PQEvent model values.
        /// </summary>
        /// <param name="data"></param>
        /// <param name="eventType"></param>
        /// <param name="numOfEvents"></param>
        /// <param name="phase"></param>
        /// <param name="maxEndTime"></param>
        /// <returns></returns>
        public static List<PQEvent> ParseDipSwellEvents(byte[] data, EventTypeEnum eventType, int numOfEvents, byte phase, PQZDateTime maxEndTime)
        {
            // Any type other than Dip or Swell is reported as Unknown.
            EventClass evClass = EventClass.Unknown;
            if (eventType == EventTypeEnum.Dip)
            {
                evClass = EventClass.VoltageDip;
            }
            else if (eventType == EventTypeEnum.Swell)
            {
                evClass = EventClass.VoltageSwell;
            }

            List<PQEvent> events = new List<PQEvent>();

            int index = 0;

            // Each entry is 19 bytes: an 8-byte time, a 2-byte residual, a 2-byte duration in
            // milliseconds, and 5 bytes skipped.
            for (var i = 0; i < numOfEvents; i++)
            {
                var startTime = ParseTimeArray(data, ref index);
                float residual = BitConverter.ToUInt16(data, index) / 100f;
                index += 2;
                ushort duration = BitConverter.ToUInt16(data, index);
                var endTime = startTime.AddMilliseconds(duration);
                if (endTime > maxEndTime)
                    break;

                index += 2;
                index += 4;
                index += 1;

                events.Add(new PQEvent(startTime, endTime, PQZTimeSpan.FromMilliseconds(duration), evClass, 0, 0, 0, residual, 0, new List<int>() { phase }, new List<uint>() { 1 }, new List<uint>() { 1 }, new EventPhases(phase), string.Empty));
            }

            return events;
        }

        /// <summary>
        /// Parses an array of time bytes into a PQZDateTime format. This is used for parsing event requests
        /// </summary>
        /// <param name="data"></param>
        /// <param name="startIndex"></param>
        /// <returns></returns>
        private static PQZDateTime ParseTimeArray(byte[] data, ref int startIndex)
        {
            // The event time fields are plain binary, not BCD. Milliseconds follow as 2 bytes, so
            // the whole time array is 8 bytes.
            var day = data[startIndex++];
            var month = data[startIndex++];
            var year = 2000 + data[startIndex++];
            var hour = data[startIndex++];
            var min = data[startIndex++];
            var sec = data[startIndex++];
            var ms = BitConverter.ToUInt16(data, startIndex);
            startIndex += 2;

            var dt = new PQZDateTime(year, month, day, hour, min, sec, ms);
            return dt;
        }

        /// <summary>
        /// Parses over the response data and returns a list of archiving intervals in seconds.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static List<int> ParseArchivingIntervalsInSeconds(byte[] data)
        {
            List<int> intervals = new List<int>();
            // Only a 4-byte payload is parsed. Any other length yields an empty list.
            if (data.Length == 4)
            {
                // Bytes 1 and then 0 are read, so the list order is byte 1 followed by byte 0.
                for (int index = 1; index >= 0; index--)
                {
                    // When the high bit is set, the low 7 bits are minutes. For example, 0x8A
                    // gives 10 × 60 = 600 seconds.
                    if ((0x80 & data[index]) != 0)
                    {
                        // Interval is in minutes, d2 = 1min, d3 = 10min
                        intervals.Add((data[index] - 0x80) * 60);
                    }
                    else
                    {
                        // Interval in seconds, d0 = 1min, d1 = 10min
                        intervals.Add(data[index]);
                    }
                }
            }
            return intervals;
        }

        public static List<float> ParseFlickerValues(byte[] data)
        {
            // Six UInt16 values are read starting at byte 7, each scaled by 0.01.
            var index = 7;
            // PST A, B, C, avg of All,
            // PLT A, B, C, avg of All
            List<float> values = new List<float>();
            for (int i = 0; i < 6; i++)
            {
                values.Add(ArrayHelpers.ConvertUint16(data, ref index, FLOAT_CONV_FACTOR));      // UInt16
            }

            return values;
        }


        /// <summary>
        /// Parses the error code from response.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        public static JalrinoErrorEnum ParseErrorCode(byte[] data)
        {
            return (JalrinoErrorEnum)BitConverter.ToUInt16(data, ERROR_INDEX);
        }

        /// <summary>
        /// Checks the crc against the response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        private static bool ValidateCrc(byte[] response)
        {
            // The checksum covers every byte except the last, and the last byte holds the checksum
            // itself.
            var computedCrc = GenerateCrcCode(Utils.SubArray(response, 0, response.Length - 1));

            return response.Last() == computedCrc;
        }

        /// <summary>
        /// Generates CRC code from a given request.
        /// </summary>
        /// <param name="request"></param>
        /// <returns></returns>
        private static byte GenerateCrcCode(byte[] request)
        {
            byte computedCrc = 0;
            for (int i = 0; i < request.Length; i++)
            {
                byte byte_data = request[i];

                // Each byte is folded in with XOR. The register is then shifted right, and when
                // the low bit was set it also gets bit 7 set and an XOR with 0x1E.
                computedCrc ^= byte_data;
                if ((computedCrc & 0x01) == 0x01)
                {
                    computedCrc >>= 1;
                    computedCrc |= 0x80;    // Set bit D7 to 1
                    computedCrc ^= 0x1E;    // Invert bits D1-D4
                }
                else
                {
                    // right shift all bits, D7=0.
                    computedCrc >>= 1;
                }
            }
            // Xoring with CRC modifer
            return (byte)(computedCrc ^ 0xEB);
        }

        /// <summary>
        /// Checking header of request against
        ///     Flag, Address, Transaction#, Flash
        ///     This way we ensure the sequence is correct.
        /// </summary>
        /// <param name="request"></param>
        /// <param name="response"></param>
        /// <returns></returns>
        public static bool ValidateResponse(byte[] request, byte[] response)
        {
            if (Utils.IsNullOrEmpty(request) || Utils.IsNullOrEmpty(response))
            {
                return false;
            }
            // The response must echo the request at these header offsets. Only the first byte of
            // each 2-byte field is compared.
            foreach (var byteIndex in new[] { 0, 2, 6, 8, 10, 12 })
            {
                if (request[byteIndex] != response[byteIndex])
                    return false;
            }
            return ValidateCrc(response);
        }

        /// <summary>
        /// Builds a request packet fro given parameters. Lots of parameters.
        /// </summary>
        /// <param name="jalrinoId"></param>
        /// <param name="cmd"></param>
        /// <param name="cmd1"></param>
        /// <param name="iType"></param>
        /// <param name="iCount"></param>
        /// <param name="numberOfRecords"></param>
        /// <param name="requestTime"></param>
        /// <returns></returns>
        private static byte[] BuildRequest(ushort jalrinoId, byte cmd, byte cmd1, byte iType, byte iCount, ushort numberOfRecords, PQZDateTime requestTime)
        {
            List<byte> request = new List<byte>();
            //protocol version
            request.AddRange(BitConverter.GetBytes((ushort)0));
            // address bytes
            request.AddRange(BitConverter.GetBytes((short)0));
            // trans and flash
            request.AddRange(BitConverter.GetBytes((ushort)0));
            // Data operation
            request.Add(cmd);
            // The header is built with BitConverter, so 2-byte fields are little-endian in the
            // byte order of this platform.
            request.Add(cmd1);
            // Jalrino ID
            request.AddRange(BitConverter.GetBytes(jalrinoId));
            // Data Length
            request.AddRange(BitConverter.GetBytes((ushort)12));
            // Interval type
            request.Add(iType);
            // Interval count
            request.Add(iCount);

            // Convert current time from normal time into BCD format
            // Convert Hours
            request.Add(ConvertToHexByte(requestTime.Hour));
            // Convert Minutes
            request.Add(ConvertToHexByte(requestTime.Minute));
            // Convert Seconds
            request.Add(ConvertToHexByte(requestTime.Second));
            // Convert Day
            request.Add(ConvertToHexByte(requestTime.Day));
            // Convert Month
            request.Add(ConvertToHexByte(requestTime.Month));

            // Convert Year
            var year = requestTime.Year < 2017 ? ConvertToHexByte(DAY_INDEX) : ConvertToHexByte(requestTime.Year % 100);
            // Years before 2017 are not sent as their own year. The byte is built from the
            // DAY_INDEX constant instead.
            request.Add(year);

            // # of records
            request.AddRange(BitConverter.GetBytes(numberOfRecords));
            // Load level index
            request.AddRange(BitConverter.GetBytes((ushort)0));
            // CRC index
            request.Add(GenerateCrcCode(request.ToArray()));
            return request.ToArray();
        }

        private static ushort _requestCounter = 0;



        /// <summary>
        /// Parses the data length from the response.
        /// </summary>
        /// <param name="response"></param>
        /// <returns></returns>
        internal static ushort ParseDataLength(byte[] response)
        {
            return BitConverter.ToUInt16(response, DATA_LENGTH_INDEX);
        }

        /// <summary>
        /// Converts a numeric value into base-16 equivelanets and returns it as a byte.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="value"></param>
        /// <returns></returns>
        private static byte ConvertToHexByte<T>(T value) where T: struct
        {
            // The decimal digits are reinterpreted as hex to produce BCD. For example, 45 becomes
            // 0x45. Values of 100 or more overflow a byte and throw.
            return byte.Parse(value.ToString(), System.Globalization.NumberStyles.HexNumber);
        }
    }
}
