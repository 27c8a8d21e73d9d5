/*
 * Turns a captured event's analog and digital sample vectors into two COMTRADE-style text files
 * held in memory: a configuration stream that describes station, channels, rates and times, and an
 * ASCII data stream with one row per time stamp. Build runs BuildConfig before BuildASCIIData, and
 * that order matters. BuildConfig computes each analog channel's multiplier and offset and stores
 * them on the AnalogGraphData objects. BuildASCIIData then uses those values to scale samples into
 * the signed 16-bit range. Both builders use TimeVector as the sample clock and index every
 * channel's DataVector by the same position, so each vector must be at least as long as
 * TimeVector.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using FENROBEX.Server.Common.Data.Event;

namespace FENROBEX.Site.Jobs
{
    internal static class COMTRADEBuilder
    {
        /// <summary>
        /// Invariant culture keeps '.' as the decimal separator in every number written. This
        /// matters because commas separate the fields: a culture with decimal commas would split
        /// one value across two fields.
        /// </summary>
        public static CultureInfo CurrentCulture = CultureInfo.InvariantCulture;

        /// <summary>
        /// Upper end of the integer range that analog samples are scaled into. Together with
        /// MIN_VALUE_FOR_DATA it spans 65535 steps, and both are written as limits on each analog
        /// channel line.
        /// </summary>
        public static int MAX_VALUE_FOR_DATA = 32767;

        public static int MIN_VALUE_FOR_DATA = -32768;

        /// <summary>
        /// One analog channel as handed in by the caller. ChannelMultiplier and ChannelOffset are
        /// overwritten during BuildConfig, so values set on them beforehand never reach the output.
        /// </summary>
        public class AnalogGraphData
        {
            public string ChannelName;

            public string ChannelPhase;

            public string ChannelUnits;

            public float ChannelMultiplier;

            public float ChannelOffset;

            /// <summary>
            /// Measured values, one per TimeVector entry. NaN and infinite entries become empty
            /// fields in the data file and are skipped when the range is computed.
            /// </summary>
            public float[] DataVector;


            /// <summary>
            /// Maps the fixed WAVE_ voltage and current names to VOLTAGE_ and CURRENT_ names, with
            /// WAVE_IN becoming CURRENT_IE. Any other name passes through unchanged, and null stays
            /// null, which CutString later turns into an empty field.
            /// </summary>
            public string ChannelNameConverted
            {
                get
                {
                    if (this.ChannelName == null)
                        return null;
                    switch (this.ChannelName)
                    {
                        case "WAVE_V1":
                            return "VOLTAGE_V1";
                        case "WAVE_V2":
                            return "VOLTAGE_V2";
                        case "WAVE_V3":
                            return "VOLTAGE_V3";
                        case "WAVE_V12":
                            return "VOLTAGE_V12";
                        case "WAVE_V23":
                            return "VOLTAGE_V23";
                        case "WAVE_V31":
                            return "VOLTAGE_V31";
                        case "WAVE_VN":
                            return "VOLTAGE_VN";
                        case "WAVE_I1":
                            return "CURRENT_I1";
                        case "WAVE_I2":
                            return "CURRENT_I2";
                        case "WAVE_I3":
                            return "CURRENT_I3";
                        case "WAVE_IN":
                            return "CURRENT_IE";
                        default:
                            return this.ChannelName;
                    }
                }
            }

            /// <summary>
            /// An explicit ChannelUnits always wins. Only when it is null is a unit derived from
            /// the name: V for the voltage names, A for the current names, and '-' for everything
            /// else, including a null name, which falls to the default branch.
            /// </summary>
            public string ChannelUnitConverted
            {
                get
                {
                    if (this.ChannelUnits != null)
                        return this.ChannelUnits;
                    switch (this.ChannelName)
                    {
                        case "WAVE_V1":
                            return "V";
                        case "WAVE_V2":
                            return "V";
                        case "WAVE_V3":
                            return "V";
                        case "WAVE_VN":
                            return "V";
                        case "WAVE_V12":
                            return "V";
                        case "WAVE_V23":
                            return "V";
                        case "WAVE_V31":
                            return "V";
                        case "WAVE_I1":
                            return "A";
                        case "WAVE_I2":
                            return "A";
                        case "WAVE_I3":
                            return "A";
                        case "WAVE_IN":
                            return "A";
                        default:
                            return "-";
                    }
                }
            }
        }

        /// <summary>
        /// One digital channel. Only a DataVector value of exactly 1 is written as 1; every other
        /// value, including 0.5 or NaN, is written as 0.
        /// </summary>
        public class IOGraphData
        {
            public string ChannelName;

            public string ChannelPhase;

            /// <summary>
            /// Written as the last field of the channel's configuration line, 1 for true and 0 for
            /// false.
            /// </summary>
            public bool NormalState;

            public float[] DataVector;


            /// <summary>
            /// Shifts the zero-based numbering of digital inputs 0 to 23 and outputs 0 to 11 up by
            /// one, so IO_DIGITALINPUT_0 becomes IO_DIGITALINPUT_1. Names outside those ranges pass
            /// through unchanged.
            /// </summary>
            public string ChannelNameConverted
            {
                get
                {
                    if (this.ChannelName == null)
                        return null;
                    switch (this.ChannelName)
                    {
                        case "IO_DIGITALINPUT_0":
                            return "IO_DIGITALINPUT_1";
                        case "IO_DIGITALINPUT_1":
                            return "IO_DIGITALINPUT_2";
                        case "IO_DIGITALINPUT_2":
                            return "IO_DIGITALINPUT_3";
                        case "IO_DIGITALINPUT_3":
                            return "IO_DIGITALINPUT_4";
                        case "IO_DIGITALINPUT_4":
                            return "IO_DIGITALINPUT_5";
                        case "IO_DIGITALINPUT_5":
                            return "IO_DIGITALINPUT_6";
                        case "IO_DIGITALINPUT_6":
                            return "IO_DIGITALINPUT_7";
                        case "IO_DIGITALINPUT_7":
                            return "IO_DIGITALINPUT_8";
                        case "IO_DIGITALINPUT_8":
                            return "IO_DIGITALINPUT_9";
                        case "IO_DIGITALINPUT_9":
                            return "IO_DIGITALINPUT_10";
                        case "IO_DIGITALINPUT_10":
                            return "IO_DIGITALINPUT_11";
                        case "IO_DIGITALINPUT_11":
                            return "IO_DIGITALINPUT_12";
                        case "IO_DIGITALINPUT_12":
                            return "IO_DIGITALINPUT_13";
                        case "IO_DIGITALINPUT_13":
                            return "IO_DIGITALINPUT_14";
                        case "IO_DIGITALINPUT_14":
                            return "IO_DIGITALINPUT_15";
                        case "IO_DIGITALINPUT_15":
                            return "IO_DIGITALINPUT_16";
                        case "IO_DIGITALINPUT_16":
                            return "IO_DIGITALINPUT_17";
                        case "IO_DIGITALINPUT_17":
                            return "IO_DIGITALINPUT_18";
                        case "IO_DIGITALINPUT_18":
                            return "IO_DIGITALINPUT_19";
                        case "IO_DIGITALINPUT_19":
                            return "IO_DIGITALINPUT_20";
                        case "IO_DIGITALINPUT_20":
                            return "IO_DIGITALINPUT_21";
                        case "IO_DIGITALINPUT_21":
                            return "IO_DIGITALINPUT_22";
                        case "IO_DIGITALINPUT_22":
                            return "IO_DIGITALINPUT_23";
                        case "IO_DIGITALINPUT_23":
                            return "IO_DIGITALINPUT_24";

                        case "IO_DIGITALOUTPUT_0":
                            return "IO_DIGITALOUTPUT_1";
                        case "IO_DIGITALOUTPUT_1":
                            return "IO_DIGITALOUTPUT_2";
                        case "IO_DIGITALOUTPUT_2":
                            return "IO_DIGITALOUTPUT_3";
                        case "IO_DIGITALOUTPUT_3":
                            return "IO_DIGITALOUTPUT_4";
                        case "IO_DIGITALOUTPUT_4":
                            return "IO_DIGITALOUTPUT_5";
                        case "IO_DIGITALOUTPUT_5":
                            return "IO_DIGITALOUTPUT_6";
                        case "IO_DIGITALOUTPUT_6":
                            return "IO_DIGITALOUTPUT_7";
                        case "IO_DIGITALOUTPUT_7":
                            return "IO_DIGITALOUTPUT_8";
                        case "IO_DIGITALOUTPUT_8":
                            return "IO_DIGITALOUTPUT_9";
                        case "IO_DIGITALOUTPUT_9":
                            return "IO_DIGITALOUTPUT_10";
                        case "IO_DIGITALOUTPUT_10":
                            return "IO_DIGITALOUTPUT_11";
                        case "IO_DIGITALOUTPUT_11":
                            return "IO_DIGITALOUTPUT_12";

                        default:
                            return this.ChannelName;
                    }
                }
            }
        }

        /// <summary>
        /// Input bundle for Build. Event supplies the second field of the first line and the
        /// trigger time. TimeVector holds DateTime ticks in 100 ns units and needs at least one
        /// entry, since both builders read its first element.
        /// </summary>
        public class Data
        {
            public string ComponentName;

            public EventBase Event;

            public List<AnalogGraphData> AnalogGraphs;

            public List<IOGraphData> IOGraphs;

            /// <summary>
            /// Written as one comma-separated line. When the list is null the whole line is left
            /// out; an empty list writes a blank line.
            /// </summary>
            public List<float> Frequency;

            public long[] TimeVector;

        }

        /// <summary>
        /// Returns two independent streams. BuildConfig must run first because it stores the
        /// scaling factors that BuildASCIIData divides by. It also throws InvalidOperationException
        /// when channel lengths differ or no channels exist, so no data stream is built in those
        /// cases.
        /// </summary>
        public static void Build(Data Data, out MemoryStream ConfigStream, out MemoryStream DataStream)
        {
            ConfigStream = BuildConfig(Data);
            DataStream = BuildASCIIData(Data);
        }

        /// <summary>
        /// Writes the configuration lines in a fixed order: station line, channel counts, analog
        /// lines, digital lines, the optional frequency line, rate count, rate and last sample,
        /// start and trigger times, file type and time factor. Disposing the writer also closes
        /// configStream; MemoryStream.ToArray still works on a closed stream, while Read and Seek
        /// do not.
        /// </summary>
        private static MemoryStream BuildConfig(Data Data)
        {
            MemoryStream configStream = new MemoryStream();
            using (StreamWriter configStreamWriter = new StreamWriter(configStream))
            {
                // Station name, ID and version
                string stationName = CutString(Data.ComponentName, 64);
                configStreamWriter.Write(stationName); 
				configStreamWriter.Write(","); 
				configStreamWriter.Write(CutString(Data.Event.DeviceMACAdress, 64));
                configStreamWriter.Write(","); 
				string ver = "2001";
                configStreamWriter.Write(ver);
                configStreamWriter.WriteLine();
                // Number of analog and digital channels
                int nAnalog = Data.AnalogGraphs != null ? Data.AnalogGraphs.Count : 0;
                int nStatus = Data.IOGraphs != null ? Data.IOGraphs.Count : 0;
                int nTotalChannels = nStatus + nAnalog;
                configStreamWriter.Write(nTotalChannels.ToString(CurrentCulture));
                configStreamWriter.Write(",");
                configStreamWriter.Write(nAnalog.ToString(CurrentCulture));
                configStreamWriter.Write("A");
                configStreamWriter.Write(",");
                configStreamWriter.Write(nStatus.ToString(CurrentCulture));
                configStreamWriter.Write("D");
                configStreamWriter.WriteLine();
                // Analog graph data
                if (Data.AnalogGraphs != null)
                {
                    // Analog and digital channels are each numbered from 1, independently of each
                    // other.
                    int index = 1;
                    foreach (AnalogGraphData analogGraphData in Data.AnalogGraphs)
                    {
                        configStreamWriter.Write(index.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(CutString(analogGraphData.ChannelNameConverted, 64));
                        // With the comma after the name, these three commas leave two empty fields
                        // between the channel name and the units.
                        configStreamWriter.Write(","); 
						configStreamWriter.Write(","); 
						configStreamWriter.Write(",");
                        configStreamWriter.Write(CutString(analogGraphData.ChannelUnitConverted, 32));
                        // Scaling factors are recomputed here from this channel's own minimum and
                        // maximum, so they always reflect DataVector as it is when Build runs.
                        configStreamWriter.Write(",");
                        // Calculate the values of multiplier and offset						
						CalculateAndInsertMultiplierAndOffsetValues(analogGraphData);
						// End of the calculation						
						configStreamWriter.Write(analogGraphData.ChannelMultiplier.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(analogGraphData.ChannelOffset.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        // The line closes with a constant 0, the scaled range limits, two constant
                        // 1 values and P.
                        configStreamWriter.Write(0.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(MIN_VALUE_FOR_DATA.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(MAX_VALUE_FOR_DATA.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(1.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(1.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write("P");
                        configStreamWriter.WriteLine();
                        index++;
                    }
                }
                // IO graph data
                if (Data.IOGraphs != null)
                {
                    // Each digital line carries the index, converted name, two empty fields and
                    // the normal state, for example 1,IO_DIGITALINPUT_1,,,0.
                    int index = 1;
                    foreach (IOGraphData iOGraphData in Data.IOGraphs)
                    {
                        configStreamWriter.Write(index.ToString(CurrentCulture));
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(CutString(iOGraphData.ChannelNameConverted, 64));
                        configStreamWriter.Write(","); 
						configStreamWriter.Write(","); 
						configStreamWriter.Write(",");
                        string statusOne = iOGraphData.NormalState ? "1" : "0";
                        configStreamWriter.Write(statusOne);
                        configStreamWriter.WriteLine();
                        index++;
                    }
                }
                // Frequency, samples and timing info
                if (Data.Frequency != null)
                {
                    if (Data.Frequency.Count > 0)
                    {
                        configStreamWriter.Write(Data.Frequency[0].ToString(CurrentCulture));
                    }
                    for (int i = 1; i < Data.Frequency.Count; i++)
                    {
                        configStreamWriter.Write(",");
                        configStreamWriter.Write(Data.Frequency[i].ToString(CurrentCulture));
                    }
                    configStreamWriter.WriteLine();
                }
                // A single rate entry is declared, so exactly one rate and last-sample line
                // follows below.
                configStreamWriter.Write("1");
                configStreamWriter.WriteLine();
                // nPoints takes the length of the first channel's DataVector, checking analog
                // channels before digital ones. Every later channel must match that length.
                int? nPoints = null;
                if (Data.AnalogGraphs != null)
                {
                    foreach (AnalogGraphData analogGraphData in Data.AnalogGraphs)
                    {
                        if (!nPoints.HasValue)
                        {
                            nPoints = analogGraphData.DataVector.Length;
                        }
                        else if (analogGraphData.DataVector.Length != nPoints.Value)
                        {
                            throw new InvalidOperationException("Not all graphs have the same number of points");
                        }
                    }
                }
                if (Data.IOGraphs != null)
                {
                    foreach (IOGraphData iOGraphData in Data.IOGraphs)
                    {
                        if (!nPoints.HasValue)
                        {
                            nPoints = iOGraphData.DataVector.Length;
                        }
                        else if (iOGraphData.DataVector.Length != nPoints.Value)
                        {
                            throw new InvalidOperationException("Not all graphs have the same number of points");
                        }
                    }
                }
                // Still empty only when both channel lists are null or empty.
                if (!nPoints.HasValue)
                {
                    throw new InvalidOperationException("There are no graphs defined");
                }
                // The rate is the channel length divided by the span from first to last time
                // stamp. For example, 1000 points over 2,000,000 ticks (0.2 s) give 5000 samples
                // per second.
                long startTimeTicks = Data.TimeVector[0];
                long endTimeTicks = Data.TimeVector[Data.TimeVector.Length - 1];
                double nSecondsInCapture = new TimeSpan(endTimeTicks - startTimeTicks).TotalSeconds;
                double nSamplesPerSecond = nPoints.Value / nSecondsInCapture;
                configStreamWriter.Write(nSamplesPerSecond.ToString(CurrentCulture));
                configStreamWriter.Write(",");
                // This is the number of the last sample, which equals the sample count; 1000
                // samples write 1000.
                int nLastSample = Data.TimeVector.Length;
                configStreamWriter.Write(nLastSample.ToString(CurrentCulture));
                configStreamWriter.WriteLine();
                // COMTRADE date format = DD/MM/YYYY,HH:MM:SS.ffffff
                DateTime startTime = new DateTime(Data.TimeVector[0]);
                configStreamWriter.Write(FormatDateTime(startTime));
                configStreamWriter.WriteLine();
                DateTime triggerTime = Data.Event.StartTime;
                configStreamWriter.Write(FormatDateTime(triggerTime));
                configStreamWriter.WriteLine();
                // File type
                configStreamWriter.Write("ASCII");
                configStreamWriter.WriteLine();
                // Time multiplication factor
                configStreamWriter.Write("1");
                configStreamWriter.WriteLine();
                configStreamWriter.Flush();
            }
            return configStream;
        }

        /// <summary>
        /// Writes one line per TimeVector entry: a zero-based sample number, the time offset from
        /// the first entry in microseconds, then analog values followed by digital values, all
        /// comma-separated. It reads ChannelMultiplier and ChannelOffset, so its values are
        /// meaningful only after BuildConfig has set them.
        /// </summary>
        private static MemoryStream BuildASCIIData(Data Data)
        {
            MemoryStream dataStream = new MemoryStream();
            using (StreamWriter dataStreamWriter = new StreamWriter(dataStream))
            {
                long firstTimeTicks = Data.TimeVector[0];
                for (int index = 0; index < Data.TimeVector.Length; index++)
                {
                    // Sample number
                    dataStreamWriter.Write(index.ToString(CurrentCulture));
                    dataStreamWriter.Write(",");
                    // Time stamp
                    dataStreamWriter.Write(((Data.TimeVector[index] - firstTimeTicks) / 10L).ToString(CurrentCulture));
                    dataStreamWriter.Write(",");
                    StringBuilder values = new StringBuilder();
                    if (Data.AnalogGraphs != null)
                    {
                        foreach (AnalogGraphData analogGraphData in Data.AnalogGraphs)
                        {
                            // A NaN or infinite sample gets only the comma below, which leaves an
                            // empty field.
                            if (!float.IsNaN(analogGraphData.DataVector[index]) && !float.IsInfinity(analogGraphData.DataVector[index]))
                            {
                                // Inverts value = raw * multiplier + offset. With a minimum of
                                // -100 and a maximum of 100, the multiplier is about 0.0030518 and
                                // the offset about 0.0015, so 100 maps to about 32767 and -100 to
                                // about -32768. The int cast truncates toward zero.
                                float valueFloat = (analogGraphData.DataVector[index] - analogGraphData.ChannelOffset) / analogGraphData.ChannelMultiplier;
                                int valueInt = (int)valueFloat;
                                // The multiplier is 0 when every sample of the channel is equal.
                                // The division above then gives no usable number, so 0 is written
                                // instead.
                                if (analogGraphData.ChannelMultiplier != 0)
                                {
                                    values.Append(valueInt.ToString(CurrentCulture));
                                }
                                else
                                {
                                    values.Append("0");
                                }
                            }
                            values.Append(",");
                        }
                    }
					if (Data.IOGraphs != null)
					{
					    foreach (IOGraphData iOGraphData in Data.IOGraphs)
						{
  							if (iOGraphData.DataVector[index] == 1f)
  							{
  								values.Append("1");
  							}
  							else
  							{
  								values.Append("0");
  							}
  							values.Append(",");
    					}
    				}
                    // Drops the trailing comma. When called through Build, BuildConfig has already
                    // thrown if there are no channels, so at least one comma is present here.
                    values.Remove(values.Length - 1, 1);
                    dataStreamWriter.Write(values.ToString());
                    dataStreamWriter.WriteLine();
                }
                // A single character with code 26 follows the last row.
                dataStreamWriter.Write(Encoding.ASCII.GetChars(new byte[]
        {26}));
                dataStreamWriter.Flush();
            }
            return dataStream;
        }

        private static string FormatDateTime(DateTime DateTime)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendFormat("{0}/{1}/{2}", DateTime.Day.ToString("D2", CurrentCulture),
            DateTime.Month.ToString("D2", CurrentCulture),
            DateTime.Year.ToString("D4", CurrentCulture));
            sb.Append(",");
            // Keeps only the ticks below the whole second, then drops the last digit. For example,
            // 1,234,567 ticks become 123456 and are written as .123456, so precision below one
            // microsecond is lost.
            long timeTicks = ((DateTime.Ticks % 10000000) / 10);
            sb.AppendFormat("{0}:{1}:{2}.{3}",
                DateTime.Hour.ToString("D2", CurrentCulture),
                DateTime.Minute.ToString("D2", CurrentCulture),
                DateTime.Second.ToString("D2", CurrentCulture),
                timeTicks.ToString("D6"));
            return sb.ToString();
        }

        /// <summary>
        /// Cut a string to a max length
        /// </summary>
        /// <param name="OriginalString">Original string</param>
        /// <param name="MaxLength">Max length</param>
        /// <returns>Cut string</returns>
        private static string CutString(string OriginalString, int MaxLength)
        {
            // Null and empty both become an empty string, so a missing value yields an empty field
            // rather than an exception. A 70-character name with MaxLength 64 keeps its first 64
            // characters.
            if (string.IsNullOrEmpty(OriginalString))
            {
                return string.Empty;
            }
            if (OriginalString.Length > MaxLength)
            {
                return OriginalString.Substring(0, MaxLength);
            }
            return OriginalString;
        }

		/// <summary>
        /// Calculate the values of multiplier and offset
        /// </summary>
        private static void CalculateAndInsertMultiplierAndOffsetValues(AnalogGraphData Graph)
        {
			float multiplier = float.NaN; 
			float offset = float.NaN;
			// Find max and min in Graph measurements
			float minimum = (float)int.MaxValue; 
			float maximum = (float)int.MinValue; 	
			foreach (float measurement in Graph.DataVector)
			{
  				float measureMentAsFloat = (float)(measurement);
				if (measureMentAsFloat > maximum)
				{
					maximum = measureMentAsFloat;
				}	
				if (measureMentAsFloat < minimum)
				{
					minimum = measureMentAsFloat;
				}
			}	  
			// Maps minimum to maximum linearly onto MIN_VALUE_FOR_DATA to MAX_VALUE_FOR_DATA
			// across 65535 steps. For example, a minimum of 0 and a maximum of 65535 give a
			// multiplier of 1 and an offset of 32768, so 0 scales to -32768 and 65535 to 32767.
			multiplier = (maximum - minimum) / ((float)(MAX_VALUE_FOR_DATA) - (float)(MIN_VALUE_FOR_DATA));
			offset = maximum - (MAX_VALUE_FOR_DATA * multiplier);
			
            // Results are stored on the channel object itself. This is how the factors written to
            // the configuration match the scaling used in the data file.
            Graph.ChannelMultiplier = multiplier;
            Graph.ChannelOffset = offset;
        }
    }
}
