/*
 * Writes a parsed COMTRADE record out as configuration text and ASCII data rows, and reads ASCII
 * or binary data rows back into the same COMTRADEParsedConfAndData object. The two writers wrap
 * the caller's stream in a StreamWriter that is flushed but never disposed, so the stream stays
 * open. Between sections they check the shared _stopTask flag and return at once when it is set.
 * The parsers fill per-channel lists, pack digital samples eight to a byte, and then derive
 * EndTime, and the sample rate when none was given, from the timestamps. Smaller helpers parse
 * timestamp strings, truncate and format fields, classify voltage channels, pick a reference
 * voltage and build digital channel configuration entries.
 */
using FENROBEX.Data.Binary.Enums;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.ComtradeEngine.Emuns;
using FENROBEX.PQZxml;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {
        #region Private Methods

        /// <summary>
        /// Parses a fixed layout such as "2012-09-24T16:19:05.000123067Z" by cutting one field at a
        /// time off the front. The example gives year 2012, month 9, day 24, 16:19:05, then 000 ms,
        /// 123 µs and 067 ns. A field that is not an integer, or anything other than "Z" after nine
        /// fraction digits, throws InvalidXmlFormatException. A missing separator makes IndexOf
        /// return -1, so Substring throws ArgumentOutOfRangeException instead.
        /// </summary>
        private static PQZDateTime ConvertStringToPQZDateTime(string timeStr)
        {
            int year;
            string yearS = timeStr.Substring(0, timeStr.IndexOf('-'));
            if (!int.TryParse(yearS, out year))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            // Removes the parsed digits and the separator after them, so the next field again
            // starts at index 0.
            timeStr = timeStr.Remove(timeStr.IndexOf(yearS), yearS.Length + 1);

            int month;
            string monthS = timeStr.Substring(0, timeStr.IndexOf('-'));
            if (!int.TryParse(monthS, out month))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(monthS), monthS.Length + 1);

            int day;
            string dayS = timeStr.Substring(0, timeStr.IndexOf('T'));
            if (!int.TryParse(dayS, out day))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(dayS), dayS.Length + 1);
            int hour;
            string hourS = timeStr.Substring(0, timeStr.IndexOf(':'));
            if (!int.TryParse(hourS, out hour))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(hourS), hourS.Length + 1);
            int minute;
            string minuteS = timeStr.Substring(0, timeStr.IndexOf(':'));
            if (!int.TryParse(minuteS, out minute))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(minuteS), minuteS.Length + 1);
            int second;
            string SecondS = timeStr.Substring(0, timeStr.IndexOf('.'));
            if (!int.TryParse(SecondS, out second))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(SecondS), SecondS.Length + 1);

            int millisecond;
            // The fraction is read as three fixed groups of three digits. Fewer than three
            // characters left makes Substring throw.
            string millisecondS = timeStr.Substring(0, 3);
            if (!int.TryParse(millisecondS, out millisecond))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(millisecondS), millisecondS.Length);

            int microsecond;
            string microsecondS = timeStr.Substring(0, 3);
            if (!int.TryParse(microsecondS, out microsecond))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(microsecondS), microsecondS.Length);

            int nanoSecond;
            string nanoSecondS = timeStr.Substring(0, 3);
            if (!int.TryParse(nanoSecondS, out nanoSecond))
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }
            timeStr = timeStr.Remove(timeStr.IndexOf(nanoSecondS), nanoSecondS.Length);

            // After the three fraction groups, only the literal "Z" may remain.
            if (timeStr != "Z")
            {
                throw new InvalidXmlFormatException("Time is not in the expected format example : 2012-09-24T16:19:05.000123067Z");
            }

            return new PQZDateTime(year, month, day, hour, minute, second, millisecond, microsecond, nanoSecond);
        }

        /// <summary>
        /// Writes the configuration lines in a fixed order. These are station and device plus
        /// revision, the channel counts, one line per analog channel, one line per digital channel,
        /// the line frequency, the rate count, "rate,end sample", the start and end stamps, the
        /// file type, the timestamp multiplier, the time codes and the time quality. When _stopTask
        /// is set, writing stops at the next check and the final Flush is skipped.
        /// </summary>
        private void WriteComtradeConfiguration(ref Stream ComtradeConfigurationStream, COMTRADEParsedConfAndData configurationAndData)
        {
            StreamWriter writer = new StreamWriter(ComtradeConfigurationStream);

            if (_stopTask)
            {
                return;
            }
            // CutString caps these fields at 64 characters and turns null into an empty field.
            string StationName = CutString(configurationAndData.StationName, 64);
            writer.Write(StationName);
            writer.Write(",");
            writer.Write(CutString(configurationAndData.RecDevID, 64));
            writer.Write(",");
            // The revision-year field is always written as this literal, whatever revision the
            // input came from.
            string standard = "2013";
            writer.Write(standard);
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }
            int numOfAnalogChannels = configurationAndData.AnalogueSignals.Count;
            int numOfDigitalChannels = configurationAndData.DigitalSignals.Count;
            int totalNumOfChannels = numOfAnalogChannels + numOfDigitalChannels;
            // The counts line reads as total, then analog with an "A" suffix, then digital with a
            // "D" suffix. For example, 3 analog and 2 digital channels give "5,3A,2D".
            writer.Write(totalNumOfChannels.ToString(CurrentCulture));
            writer.Write(",");
            writer.Write(numOfAnalogChannels.ToString(CurrentCulture));
            writer.Write("A");
            writer.Write(",");
            writer.Write(numOfDigitalChannels.ToString(CurrentCulture));
            writer.Write("D");
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }

            if (configurationAndData.AnalogueSignals != null)
            {
                foreach (var analogConfiguration in configurationAndData.AnalogueSignals)
                {
                    // Each analog line holds index, identifier, phase, component, units,
                    // multiplier, offset, skew, min, max, primary, secondary and the P/S flag.
                    writer.Write(analogConfiguration.ChannelIndex.ToString(CurrentCulture));
                    writer.Write(",");
                    // The identifier is a ComtradeSignalsTags value, so its enum name is written.
                    writer.Write(CutString(analogConfiguration.ChannelIdentifier.ToString(), 64));
                    writer.Write(",");
                    writer.Write(CutString(analogConfiguration.PhaseIdentifier, 64));
                    writer.Write(",");
                    writer.Write(CutString(analogConfiguration.ComponentMonitored, 64));
                    writer.Write(",");
                    writer.Write(CutString(analogConfiguration.ChannelUnits, 32));
                    writer.Write(",");
                    writer.Write(analogConfiguration.ChannelMult.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(analogConfiguration.ChannelOffset.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(analogConfiguration.TimeSkew.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(analogConfiguration.MinDataValue.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(analogConfiguration.MaxDataValue.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(analogConfiguration.PrimaryFactor.ToString(CurrentCulture)); 
                    writer.Write(",");
                    writer.Write(analogConfiguration.SecondaryFactor.ToString(CurrentCulture));
                    writer.Write(",");
                    // Writes "S" when the factors differ and "P" when they are equal. For example,
                    // 1000 and 1 give "S", and 1 and 1 give "P".
                    writer.Write(analogConfiguration.PrimaryFactor != analogConfiguration.SecondaryFactor ? "S" : "P"); 
                    writer.WriteLine();
                }
            }

            if (_stopTask)
            {
                return;
            }

            if (configurationAndData.DigitalSignals != null)
            {
                foreach (var digitalConfiguration in configurationAndData.DigitalSignals)
                {
                    writer.Write(digitalConfiguration.ChannelIndex.ToString(CurrentCulture));
                    writer.Write(",");
                    writer.Write(CutString(digitalConfiguration.ChannelIdentifier, 64));
                    writer.Write(",");
                    // Digital phase and component fields are cut to two characters, unlike the 64
                    // used for analog channels.
                    writer.Write(CutString(digitalConfiguration.PhaseIdentifier, 2));
                    writer.Write(",");
                    writer.Write(CutString(digitalConfiguration.ComponentMonitored, 2));
                    writer.Write(",");
                    // The state is cast through byte, so its numeric value is written rather than
                    // its enum name.
                    int digiVal = (byte)digitalConfiguration.StateStatus;
                    writer.Write(digiVal);
                    writer.WriteLine();
                }
            }

            if (_stopTask)
            {
                return;
            }
            writer.Write(configurationAndData.Frequency.ToString(CurrentCulture));
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }
            // One sample-rate section is written: the count on one line, then "rate,end sample" on
            // the next.
            writer.Write(configurationAndData.NumberOfSamples.ToString());
            writer.WriteLine();
            writer.Write(configurationAndData.SampleRatePerSec.ToString(CurrentCulture));
            writer.Write(",");
            writer.Write(configurationAndData.EndSample.ToString());
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }
            // TicksDateTimeFormat is used directly as .NET ticks, so precision below 100 ns is not
            // carried into the written stamp.
            DateTime csharpDateTime = new DateTime(configurationAndData.StartTime.TicksDateTimeFormat);
            writer.Write(FormatDateTime(csharpDateTime));
            writer.WriteLine();

            csharpDateTime = new DateTime(configurationAndData.EndTime.TicksDateTimeFormat);
            writer.Write(FormatDateTime(csharpDateTime));
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }
            writer.Write(configurationAndData.DataFileType.ToString());
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }
            writer.Write(configurationAndData.TimeStampMultFactor.ToString(CurrentCulture));
            writer.WriteLine();

            if (_stopTask)
            {
                return;
            }

            // Builds the time code as hours with an "h" suffix, adds minutes only when they are
            // non-zero, and puts the sign in front. For example, +5:30 gives "5h30", -3:00 gives
            // "-3h", and a zero offset gives "0". The same code fills both time code fields.
            if (configurationAndData.UTCOffset != PQZTimeSpan.Zero)
            {
                var localTimeCode = Math.Abs(configurationAndData.UTCOffset.Hours) + "h";
                if (configurationAndData.UTCOffset.Minutes != 0)
                {
                    localTimeCode += Math.Abs(configurationAndData.UTCOffset.Minutes);
                }
                if (configurationAndData.UTCOffset < PQZTimeSpan.Zero)
                {
                    localTimeCode = "-" + localTimeCode;
                }
                writer.Write(localTimeCode + "," + localTimeCode);
                writer.WriteLine();
            }
            else
            {
                writer.Write("0" + "," + "0");
                writer.WriteLine();
            }
            // Writes the hex time-quality digit, followed by a fixed 0 in the second field.
            string timeQualityStr = ConvertSyncQualityToHexValue(configurationAndData.TimeQuality);
            writer.Write(timeQualityStr+","+"0");
                writer.WriteLine();

            writer.Flush();
        }

        /// <summary>
        /// Writes numberOfSamples ASCII rows as "number,timestamp,analog values,digital bits". Row
        /// numbers are startCounter+i+1, so passing the running count keeps numbering 1-based
        /// across chunks; for example, startCounter 100 starts at 101. The channel lists are read
        /// at index i, so they must hold this chunk's samples starting at index 0.
        /// </summary>
        private void WriteComtradeData(ref Stream dataFromPQZ, COMTRADEParsedConfAndData configurationAndData, int startCounter, int numberOfSamples, bool isLastData)
        {
            StreamWriter writer = new StreamWriter(dataFromPQZ);

            if (_stopTask)
            {
                return;
            }


            for (int i = 0; i < numberOfSamples; i++)
            {
                if (_stopTask)
                {
                    return;
                }

                writer.Write((startCounter + i+1).ToString(CurrentCulture));
                writer.Write(",");

                if (_stopTask)
                {
                    return;
                }

                // Timestamps are written exactly as stored; no multiplier is applied here.
                writer.Write(configurationAndData.TimeStampsDataFile[i]);
                writer.Write(",");

                StringBuilder sb = new StringBuilder();

                if (_stopTask)
                {
                    return;
                }

                if (configurationAndData.AnalogueSignals != null)
                {
                    foreach (var analogSignals in configurationAndData.AnalogueSignals)
                    {
                        // A NaN sample leaves an empty field between commas. InvariantCulture
                        // keeps the decimal point a '.', unlike the CurrentCulture values
                        // elsewhere in the file.
                        if (!float.IsNaN(analogSignals.Data[i]))
                        {
                            sb.Append(analogSignals.Data[i].ToString(CultureInfo.InvariantCulture));
                        }
                        sb.Append(",");
                    }
                }

                if (_stopTask)
                {
                    return;
                }

                if (configurationAndData.DigitalSignals != null)
                {
                    foreach (var digitalSignals in configurationAndData.DigitalSignals)
                    {
                        var dataInBool = digitalSignals.DataInBool[i];
                        // Each digital sample is written as a single "1" or "0".
                        sb.Append(dataInBool ? "1" : "0");
                        sb.Append(",");
                    }
                }

                if (_stopTask)
                {
                    return;
                }

                // Drops the trailing comma left by the last channel.
                sb.Remove(sb.Length - 1, 1);
                writer.Write(sb.ToString());
                writer.WriteLine();
            }

            if (_stopTask)
            {
                return;
            }

            // The end-of-file character is added only after the final chunk, so earlier chunks can
            // be followed by more rows.
            if (isLastData)
            {
                writer.Write(Encoding.ASCII.GetChars(new[] { (byte)EOF_CHAR }));
            }

            writer.Flush();
        }

        /// <summary>
        /// Returns empty for null or empty input, and otherwise at most MaxLength leading
        /// characters. For example, ("ABCDEFG", 3) returns "ABC".
        /// </summary>
        private string CutString(string OriginalString, int MaxLength)
        {
            if (string.IsNullOrEmpty(OriginalString)) { return string.Empty; }
            if (OriginalString.Length > MaxLength) { return OriginalString.Substring(0, MaxLength); }
            return OriginalString;
        }

        /// <summary>
        /// Produces "dd/MM/yyyy,HH:mm:ss.ffffff" with six fraction digits.
        /// </summary>
        private string FormatDateTime(DateTime DateTime)
        {
            StringBuilder sb = new StringBuilder();

            sb.AppendFormat("{0}/{1}/{2}", DateTime.Day.ToString("D2", CurrentCulture), DateTime.Month.ToString("D2", CurrentCulture), DateTime.Year.ToString("D4", CurrentCulture));
            sb.Append(",");
            // Ticks within the second are divided by 10, because a millisecond is 10000 ticks. For
            // example, 0.1234567 s is 1234567 ticks, which gives 123456 µs; the last 100 ns digit
            // is dropped.
            long microseconds = (DateTime.Ticks % TimeSpan.TicksPerSecond) / (TimeSpan.TicksPerMillisecond / 1000);
            sb.AppendFormat("{0}:{1}:{2}.{3}",DateTime.Hour.ToString("D2", CurrentCulture), DateTime.Minute.ToString("D2", CurrentCulture), DateTime.Second.ToString("D2", CurrentCulture),microseconds.ToString("D6"));
            return sb.ToString();
        }

        private void HandleProgressChanged()
        {
            // With no subscriber, nothing is raised.
            if (ProgressChange != null) { ProgressChange(_progress); }
        }

        /// <summary>
        /// Picks the channel type from the lowercased name and then adds four entries keyed by
        /// digitalChannelID: physical id, name, type and a Numeric digital data type. "out" is
        /// tested first, then "in", then "relay", and DigitalInput is the default. For example,
        /// "RelayIn" holds "in" and becomes DigitalInput, and "Relay1" becomes Relay.
        /// </summary>
        private void BuildDigitalConfigurations(ref ConfigurationParameterAndValueContainer configurations, string digitalName, uint digitalChannelID, out ChannelTypeEnum channelType)
        {
            string digitalNameLower = digitalName.ToLower();
            channelType = ChannelTypeEnum.DigitalInput;
            if (digitalNameLower.Contains("out"))
            {
                channelType = ChannelTypeEnum.DigitalOutput;
            }
            else if (digitalNameLower.Contains("in"))
            {
                channelType = ChannelTypeEnum.DigitalInput;
            }
            else if (digitalNameLower.Contains("relay"))
            {
                channelType = ChannelTypeEnum.Relay;
            }

            // Standard configuration is DataChannelID
            var ccDataChannelID = new ChannelConfiguration(StandardConfigurationEnum.STD_PHY_ID, FENROBEXType.UINT2, digitalChannelID);
            // The id is cast to ushort, so an id above 65535 keeps only its low 16 bits.
            var valDataChannelID = new FENROBEXValue<ushort>((ushort)digitalChannelID, FENROBEXType.UINT2);
            configurations.Add(ccDataChannelID, valDataChannelID);

            var ccDataChannelName = new ChannelConfiguration(StandardConfigurationEnum.STD_NAME, FENROBEXType.UINT2, digitalChannelID);
            var valChannelName = new FENROBEXValue<string>(digitalName, FENROBEXType.STRING);
            configurations.Add(ccDataChannelName, valChannelName);

            var ccChannelType = new ChannelConfiguration(StandardConfigurationEnum.STD_TYPE, FENROBEXType.INT1, digitalChannelID);
            var valChannelType = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.INT1);
            configurations.Add(ccChannelType, valChannelType);

            var ccChannelDataDigitalType = new ChannelConfiguration(StandardConfigurationEnum.STD_CHANNEL_DATA_DIGITAL_TYPE, FENROBEXType.INT1, digitalChannelID);
            var valChannelDataDigitalType = new FENROBEXValue<byte>((byte)DigitalDataType.Numeric, FENROBEXType.INT1);
            configurations.Add(ccChannelDataDigitalType, valChannelDataDigitalType);
        }

        /// <summary>
        /// Returns true only for the listed phase, line-to-line, neutral, sync and generic voltage
        /// tags. Every other tag returns false.
        /// </summary>
        private bool IsVoltage(ComtradeSignalsTags channelIden)
        {
            switch (channelIden)
            {
                case ComtradeSignalsTags.VA:
                case ComtradeSignalsTags.VAN:
                case ComtradeSignalsTags.VAB:
                case ComtradeSignalsTags.VL1:
                case ComtradeSignalsTags.VL1N:
                case ComtradeSignalsTags.UL1:
                case ComtradeSignalsTags.UL1E:
                case ComtradeSignalsTags.UR:
                case ComtradeSignalsTags.VOLTAGE_V1:
                case ComtradeSignalsTags.V1:
                case ComtradeSignalsTags.VB:
                case ComtradeSignalsTags.VBN:
                case ComtradeSignalsTags.VBC:
                case ComtradeSignalsTags.VL2:
                case ComtradeSignalsTags.VL2N:
                case ComtradeSignalsTags.UL2:
                case ComtradeSignalsTags.UL2E:
                case ComtradeSignalsTags.VOLTAGE_V2:
                case ComtradeSignalsTags.US:
                case ComtradeSignalsTags.V2:
                case ComtradeSignalsTags.VC:
                case ComtradeSignalsTags.VCN:
                case ComtradeSignalsTags.VCA:
                case ComtradeSignalsTags.VL3:
                case ComtradeSignalsTags.VL3N:
                case ComtradeSignalsTags.UL3:
                case ComtradeSignalsTags.UL3E:
                case ComtradeSignalsTags.VOLTAGE_V3:
                case ComtradeSignalsTags.V3:
                case ComtradeSignalsTags.VOLTAGE_V12:
                case ComtradeSignalsTags.VL12:
                case ComtradeSignalsTags.V12:
                case ComtradeSignalsTags.VRY:
                case ComtradeSignalsTags.VOLTAGE_V23:
                case ComtradeSignalsTags.VL23:
                case ComtradeSignalsTags.V23:
                case ComtradeSignalsTags.VYB:
                case ComtradeSignalsTags.VOLTAGE_V31:
                case ComtradeSignalsTags.VL31:
                case ComtradeSignalsTags.V31:
                case ComtradeSignalsTags.VBR:
                case ComtradeSignalsTags.VS:
                case ComtradeSignalsTags.Uen:
                case ComtradeSignalsTags.VOLTAGE_VN:
                case ComtradeSignalsTags.VN:
                case ComtradeSignalsTags.Vn:
                case ComtradeSignalsTags.V4:
                case ComtradeSignalsTags.V5:
                case ComtradeSignalsTags.VOLTAGE_V5:
                case ComtradeSignalsTags.VOLTAGE_PHYSICAL:
                    return true;
                default:
                    return false;
            }
        }

        /// <summary>
        /// Returns null when no channel is a voltage. Otherwise it tries V1N, then V2N, then Vpn,
        /// then Vpp, then V4, and falls back to the first voltage channel. Within one pass the
        /// earliest matching channel in list order wins, so a list holding V2N before V1N still
        /// returns V1N. The Where query is deferred, so every loop runs the IsVoltage filter again.
        /// </summary>
        private ComtradeAnalogueSignal GetReferenceSignal(List<ComtradeAnalogueSignal> analogSignals)
        {
            var voltageSignals = analogSignals.Where(p => IsVoltage(p.ChannelIdentifier));
            if (voltageSignals.Count() == 0)
            {
                return null;
            }
            TagConfigEnum tag;
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.V1N)
                {
                    //Before V1 - take V1
                    return voltSignal;
                }
            }
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.V2N)
                {
                    //Before V2 - take V2
                    return voltSignal;
                }
            }
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.V2N)
                {
                    return voltSignal;
                }
            }
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.Vpn)
                {
                    //Before Vpn - take Vpn
                    return voltSignal;
                }
            }
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.Vpp)
                {
                    //Before Vpp - take Vpp
                    return voltSignal;
                }
            }
            foreach (var voltSignal in voltageSignals)
            {
                if (TryGetTagFromIdentifier(voltSignal.ChannelIdentifier, out tag) && tag == TagConfigEnum.V4)
                {
                    //Before V4 - take V4
                    return voltSignal;
                }
            }
            return voltageSignals.First();
        }

        /// <summary>
        /// Maps sync quality to the single hex digit written in the time-quality field. NotSet and
        /// any unlisted value give "0".
        /// </summary>
        public string ConvertSyncQualityToHexValue(DataChunkSyncQuality qualityEnum)
        {
            switch (qualityEnum)
            {
                case DataChunkSyncQuality.AtSyncLock:
                    return "F";
                case DataChunkSyncQuality.FailureSyncError:
                    return "B";
                case DataChunkSyncQuality.FailureNoSync:
                    return "A";
                case DataChunkSyncQuality.WarningHeapOfSyncLost:
                    return "8";
                case DataChunkSyncQuality.WarningLeapSecond:
                    return "7";
                case DataChunkSyncQuality.WarningSyncHeapIsOff:
                    return "5";
                case DataChunkSyncQuality.WarningFaultClockOscillator:
                    return "3";
                case DataChunkSyncQuality.NotSet:
                default:
                    return "0";
            }
        }

        /// <summary>
        /// Reads ASCII rows into the record. Field 0 becomes the sample number, field 1 the scaled
        /// timestamp, then the analog values and the digital bits. Raw digital values go into
        /// OriginalData, and eight samples are packed per byte into Data with the earliest sample
        /// in the highest bit. For example, 1,0,1,1,0,0,0,1 packs to 10110001, which is 177.
        /// EndTime is set afterwards, and the sample rate too when it was zero.
        /// </summary>
        private void ParseAsciiData(StreamReader dataReader, ref COMTRADEParsedConfAndData configurationAndData)
        {
            configurationAndData.NumOfSamplesCounterInDataFile = 0;
            string line = dataReader.ReadLine();
            // Holds one packing byte per digital channel, shared across rows until eight samples
            // have been shifted in.
            var digtalByteArray = new byte[configurationAndData.DigitalSignals.Count];
            int digitalsStateCunter = 0;
            int counterForEvery8DigitalSamples = 0;
            int nNumOfAnalogChannels = configurationAndData.AnalogueSignals.Count;
            int nNumOfDigitalChannels = configurationAndData.DigitalSignals.Count;
            int nTotalNumOfChannels = nNumOfAnalogChannels + nNumOfDigitalChannels;

            while (line != null)
            {
                counterForEvery8DigitalSamples++;
                string[] sampleDataline = line.Split(',');
                // Each row must have exactly two leading fields plus one per channel. For example,
                // 2 analog and 1 digital channel need 5 fields; any other count throws
                // ArgumentException.
                if (sampleDataline.Count() != (nTotalNumOfChannels + 2))
                {
                    throw new ArgumentException("Data file has a missing data in one of the lines");
                }

                // int.Parse throws on a non-integer sample number.
                int sampleNum = int.Parse(sampleDataline[0], CultureInfo.InvariantCulture);
                configurationAndData.SamplesNumberDataFile.Add(sampleNum);
                long timeStampValue = 0;
                // An unparsable timestamp counts as 0.
                long.TryParse(sampleDataline[1], out timeStampValue);
                // Scaling truncates toward zero. For example, 1667 × 1.5 = 2500.5 is stored as
                // 2500.
                timeStampValue = (long)(timeStampValue * configurationAndData.TimeStampMultFactor);
                configurationAndData.TimeStampsDataFile.Add(timeStampValue);

                for (int j = 0; j < nNumOfAnalogChannels; j++)
                {
                    int nValue;
                    // Integers are tried first, so the missing-data marker can be matched exactly
                    // and turned into NaN.
                    if (int.TryParse(sampleDataline[2 + j], out nValue))
                    {
                        if (nValue != MISSING_ANALOG_DATA_VALUE)
                        {
                            configurationAndData.AnalogueSignals[j].Data.Add((float)nValue);
                        }
                        else
                        {
                            configurationAndData.AnalogueSignals[j].Data.Add((float.NaN));
                        }
                    }
                    else
                    {
                        float fValue;
                        // Decimal values use InvariantCulture. An empty or unparsable field
                        // becomes NaN.
                        if (float.TryParse(sampleDataline[2 + j], System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out fValue))
                        {
                            configurationAndData.AnalogueSignals[j].Data.Add((float)fValue);
                        }
                        else
                        {
                            configurationAndData.AnalogueSignals[j].Data.Add((float.NaN));
                        }
                    }
                }
                for (int j = 0; j < nNumOfDigitalChannels; j++)
                {
                    // Expects 0 or 1; byte.Parse throws on a non-numeric field.
                    byte dataValue = byte.Parse(sampleDataline[2 + nNumOfAnalogChannels + j]);
                    configurationAndData.DigitalSignals[j].OriginalData.Add(dataValue);

                    // Shifting left before the OR moves earlier samples toward the high bit.
                    digtalByteArray[j] = (byte)(digtalByteArray[j] << 1);
                    digtalByteArray[j] = (byte)(digtalByteArray[j] | dataValue);

                }

                digitalsStateCunter++;
                configurationAndData.NumOfSamplesCounterInDataFile++;
                // After eight rows, each channel's packed byte is appended to Data and cleared for
                // the next group.
                if (digitalsStateCunter == 8)
                {
                    for (int i = 0; i < nNumOfDigitalChannels; i++)
                    {
                        configurationAndData.DigitalSignals[i].Data.Add(digtalByteArray[i]);
                        digtalByteArray[i] = 0;
                    }
                    digitalsStateCunter = 0;
                }
                line = dataReader.ReadLine();
                // Continues only while the next line exists, is not empty and does not start with
                // EOF_CHAR. A blank line or an EOF_CHAR line ends parsing, and no lines after it
                // are read.
                if ((line != null && !line.Equals("")) &&!(line[0].Equals((char)EOF_CHAR)))
                {
                    continue;
                }

                // Flushes a last partial group when the row count is not a multiple of eight. The
                // leftover bits sit in the low positions. If the group's first sample is 1, every
                // lower bit is set too. For example, leftovers 1,0,0 give 100b = 4, and the mask
                // 4-1 = 3 turns that into 7.
                if ((counterForEvery8DigitalSamples % 8) != 0)
                {
                    for (int i = 0; i < nNumOfDigitalChannels; i++)
                    {
                        byte powerValue = (byte)Math.Pow(2, digitalsStateCunter - 1);
                        if ((byte)(digtalByteArray[i] & powerValue) > 0)
                        {
                            powerValue--;
                            digtalByteArray[i] |= powerValue;
                        }
                        configurationAndData.DigitalSignals[i].Data.Add(digtalByteArray[i]);
                        digtalByteArray[i] = 0;
                    }
                }
                // Clearing line ends the while loop after the final flush.
                line = null;
            }


            //if we didnt get the sample rate that means all sample rates are the same
            if (configurationAndData.SampleRatePerSec == 0)
            {
                // Takes the spacing between the last two timestamps, so at least two rows are
                // needed. EndTime is StartTime plus (last + spacing) microseconds, and the rate is
                // rows divided by that span. For example, 1000 rows, a last timestamp of 999000
                // and a spacing of 1000 give 1 s and a rate of 1000 per second.
                long sampleTimeApart = configurationAndData.TimeStampsDataFile[configurationAndData.TimeStampsDataFile.Count - 1] - configurationAndData.TimeStampsDataFile[configurationAndData.TimeStampsDataFile.Count - 2];
                configurationAndData.EndTime = configurationAndData.StartTime + PQZTimeSpan.FromMicroseconds((double)((configurationAndData.TimeStampsDataFile.Last()) + sampleTimeApart));
                configurationAndData.SampleRatePerSec = (float)(counterForEvery8DigitalSamples / (configurationAndData.EndTime - configurationAndData.StartTime).TotalSeconds);
            }
            else
            { 
                // With a known rate, the span is EndSample / rate seconds. For example, 4800 /
                // 4800 gives 1 s.
                var timeBetweenStartAndEndSeconds = (double)((float)configurationAndData.EndSample / configurationAndData.SampleRatePerSec);
                configurationAndData.EndTime = configurationAndData.StartTime + PQZTimeSpan.FromSeconds(timeBetweenStartAndEndSeconds);
            }
        }           

        /// <summary>
        /// Rewinds the reader's BaseStream to position 0, which bypasses any StreamReader buffer,
        /// and hands it to a parser chosen by file type. The packing array and both counters are
        /// passed by ref, so the flush and timing steps below see their final values.
        /// </summary>
        private void ParseBinaryData(StreamReader dataReader, ref COMTRADEParsedConfAndData configurationAndData)
        {
            configurationAndData.NumOfSamplesCounterInDataFile = 0;
            var digtalByteArray = new byte[configurationAndData.DigitalSignals.Count];
            int digitalsStateCunter = 0;
            int counterForEvery8DigitalSamples = 0;
            Stream dataStream = dataReader.BaseStream;
            dataStream.Position = 0;

            switch (configurationAndData.DataFileType)
            {
                case DataFileType.BINARY:
                    ParseBinary(configurationAndData, digtalByteArray, ref digitalsStateCunter, ref counterForEvery8DigitalSamples, dataStream);
                    break;
                case DataFileType.BINARY32:
                    ParseBinary32(configurationAndData, digtalByteArray, ref digitalsStateCunter, ref counterForEvery8DigitalSamples, dataStream);
                    break;
                case DataFileType.FLOAT32:
                    ParseFloat32(configurationAndData, digtalByteArray, ref digitalsStateCunter, ref counterForEvery8DigitalSamples, dataStream);
                    break;
                default:
                    // Any other type, ASCII included, throws NotSupportedException.
                    throw new NotSupportedException();
            }

            // The partial last digital byte is appended as-is, without the low-bit fill used for
            // ASCII data. The loop bound is NumberOfDigitalChannels rather than the list count.
            if ((counterForEvery8DigitalSamples % 8) != 0)
            {
                for (int i = 0; i < configurationAndData.NumberOfDigitalChannels; i++)
                {
                    configurationAndData.DigitalSignals[i].Data.Add(digtalByteArray[i]);
                    digtalByteArray[i] = 0;
                }
            }
            //if we didnt get the sample rate that means all sample rates are the same
            if (configurationAndData.SampleRatePerSec == 0)
            {
                long sampleTimeApart = configurationAndData.TimeStampsDataFile[configurationAndData.TimeStampsDataFile.Count - 1] - configurationAndData.TimeStampsDataFile[configurationAndData.TimeStampsDataFile.Count - 2];
                // Here the multiplier is applied to (last + spacing) inside this step. The sum is
                // then treated as microseconds, as in the ASCII path.
                configurationAndData.EndTime = configurationAndData.StartTime + PQZTimeSpan.FromMicroseconds((double)(((configurationAndData.TimeStampsDataFile.Last()) + sampleTimeApart) * configurationAndData.TimeStampMultFactor));
                configurationAndData.SampleRatePerSec = (float)(counterForEvery8DigitalSamples / (configurationAndData.EndTime - configurationAndData.StartTime).TotalSeconds);
            }
            else
            {
                // The end time comes from EndSample and the rate, the same as in the ASCII path.
                var timeBetweenStartAndEndSeconds = (double)((float)configurationAndData.EndSample / configurationAndData.SampleRatePerSec);
                configurationAndData.EndTime = configurationAndData.StartTime + PQZTimeSpan.FromSeconds(timeBetweenStartAndEndSeconds);
            }
        }
        #endregion
    }
}
