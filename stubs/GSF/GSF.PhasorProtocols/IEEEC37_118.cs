// Stand-in for GSF.PhasorProtocols (Grid Solutions Framework; no registry serves it): IEEE C37.118 frames read
// and written for real (a device's CFG-2 and data frames too, through the frames' BinaryImage). Every frame starts with the sync word (0xAA, then the frame type in bits 6-4 and the version
// in bits 3-0), the frame size, the IDCODE, SOC and FRACSEC, and ends with a CRC-CCITT of all bytes before it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using GSF.TimeSeries;
using GSF.Units.EE;

namespace GSF.PhasorProtocols
{
    internal static class IEEEC37_118
    {
        public const byte SYNC_BYTE = 0xAA;
        public const int HEADER_LENGTH = 14;
        public const int CRC_LENGTH = 2;
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        private const int TYPE_DATA = 0, TYPE_HEADER = 1, TYPE_CFG1 = 2, TYPE_CFG2 = 3, TYPE_COMMAND = 4, TYPE_CFG3 = 5;

        public static FundamentalFrameType FrameTypeOf(byte syncSecondByte)
        {
            switch ((syncSecondByte >> 4) & 0x07)
            {
                case TYPE_DATA:
                    return FundamentalFrameType.DataFrame;
                case TYPE_HEADER:
                    return FundamentalFrameType.HeaderFrame;
                case TYPE_CFG1:
                case TYPE_CFG2:
                case TYPE_CFG3:
                    return FundamentalFrameType.ConfigurationFrame;
                case TYPE_COMMAND:
                    return FundamentalFrameType.CommandFrame;
                default:
                    return FundamentalFrameType.Undetermined;
            }
        }

        /// <summary>CRC-CCITT (polynomial 0x1021, start 0xFFFF), as C37.118 computes CHK.</summary>
        public static ushort Crc(byte[] buffer, int offset, int length)
        {
            ushort crc = 0xFFFF;
            for (int i = offset; i < offset + length; i++)
            {
                ushort temp = (ushort)((crc >> 8) ^ buffer[i]);
                crc <<= 8;
                ushort quick = (ushort)(temp ^ (temp >> 4));
                crc ^= quick;
                quick <<= 5;
                crc ^= quick;
                quick <<= 7;
                crc ^= quick;
            }
            return crc;
        }

        public static ushort ReadUInt16(byte[] buffer, int offset) => (ushort)((buffer[offset] << 8) | buffer[offset + 1]);

        public static short ReadInt16(byte[] buffer, int offset) => (short)ReadUInt16(buffer, offset);

        public static uint ReadUInt32(byte[] buffer, int offset) => ((uint)ReadUInt16(buffer, offset) << 16) | ReadUInt16(buffer, offset + 2);

        public static float ReadSingle(byte[] buffer, int offset)
        {
            byte[] bytes = { buffer[offset + 3], buffer[offset + 2], buffer[offset + 1], buffer[offset] };
            return BitConverter.ToSingle(bytes, 0);
        }

        /// <summary>A command frame (C37.118 CMD) for the device with the given IDCODE, stamped now.</summary>
        public static byte[] BuildCommandFrame(ushort idCode, ushort command)
        {
            const int size = HEADER_LENGTH + 2 + CRC_LENGTH;
            byte[] frame = new byte[size];
            TimeSpan sinceEpoch = DateTime.UtcNow - Epoch;
            uint soc = (uint)sinceEpoch.TotalSeconds;
            uint fracSec = (uint)((sinceEpoch.Ticks % TimeSpan.TicksPerSecond) / 10) & 0x00FFFFFF;
            frame[0] = SYNC_BYTE;
            frame[1] = (byte)((TYPE_COMMAND << 4) | 0x01);
            WriteUInt16(frame, 2, size);
            WriteUInt16(frame, 4, idCode);
            WriteUInt32(frame, 6, soc);
            WriteUInt32(frame, 10, fracSec);
            WriteUInt16(frame, 14, command);
            WriteUInt16(frame, 16, Crc(frame, 0, size - CRC_LENGTH));
            return frame;
        }

        public static CommandFrame ParseCommandFrame(byte[] buffer, int offset)
        {
            return new CommandFrame
            {
                IDCode = ReadUInt16(buffer, offset + 4),
                Timestamp = ReadTimestamp(buffer, offset, 1000000),
                Command = (DeviceCommand)ReadUInt16(buffer, offset + HEADER_LENGTH)
            };
        }

        public static HeaderFrame ParseHeaderFrame(byte[] buffer, int offset, int length)
        {
            return new HeaderFrame
            {
                IDCode = ReadUInt16(buffer, offset + 4),
                Timestamp = ReadTimestamp(buffer, offset, 1000000),
                HeaderData = Encoding.ASCII.GetString(buffer, offset + HEADER_LENGTH, length - HEADER_LENGTH - CRC_LENGTH).TrimEnd('\0')
            };
        }

        /// <summary>
        /// A CFG-1/CFG-2 frame: TIME_BASE, NUM_PMU, then per PMU STN, IDCODE, FORMAT, PHNMR, ANNMR, DGNMR, the channel
        /// names (16 characters each, 16 per digital word), PHUNIT, ANUNIT, DIGUNIT, FNOM and CFGCNT; then DATA_RATE.
        /// </summary>
        public static ConfigurationFrame ParseConfigurationFrame(byte[] buffer, int offset, int length)
        {
            int index = offset + HEADER_LENGTH;
            uint timeBase = ReadUInt32(buffer, index) & 0x00FFFFFF;
            index += 4;
            int numberOfPmus = ReadUInt16(buffer, index);
            index += 2;
            ConfigurationFrame frame = new ConfigurationFrame
            {
                IDCode = ReadUInt16(buffer, offset + 4),
                Timestamp = ReadTimestamp(buffer, offset, timeBase == 0 ? 1000000 : timeBase),
                TimeBase = timeBase == 0 ? 1000000 : timeBase
            };
            List<ConfigurationCell> cells = new List<ConfigurationCell>();
            for (int pmu = 0; pmu < numberOfPmus; pmu++)
            {
                ConfigurationCell cell = new ConfigurationCell { StationName = ReadName(buffer, index) };
                index += 16;
                cell.IDCode = ReadUInt16(buffer, index);
                cell.IDLabel = cell.IDCode.ToString();
                cell.Format = ReadUInt16(buffer, index + 2);
                int phasors = ReadUInt16(buffer, index + 4);
                int analogs = ReadUInt16(buffer, index + 6);
                int digitals = ReadUInt16(buffer, index + 8);
                index += 10;
                for (int i = 0; i < phasors; i++, index += 16)
                    cell.PhasorDefinitions.Add(new ChannelDefinition { Label = ReadName(buffer, index) });
                for (int i = 0; i < analogs; i++, index += 16)
                    cell.AnalogDefinitions.Add(new ChannelDefinition { Label = ReadName(buffer, index) });
                for (int i = 0; i < digitals; i++)
                {
                    // Each digital word has 16 bit names; the word is named by its first bit.
                    cell.DigitalDefinitions.Add(new ChannelDefinition { Label = ReadName(buffer, index) });
                    index += 16 * 16;
                }
                foreach (ChannelDefinition phasor in cell.PhasorDefinitions)
                {
                    uint unit = ReadUInt32(buffer, index);
                    phasor.PhasorType = (unit >> 24) == 1 ? PhasorType.Current : PhasorType.Voltage;
                    phasor.ConversionFactor = (unit & 0x00FFFFFF) * 0.00001;
                    index += 4;
                }
                index += 4 * analogs + 4 * digitals;
                cell.NominalFrequency = (ReadUInt16(buffer, index) & 0x0001) == 1 ? LineFrequency.Hz50 : LineFrequency.Hz60;
                index += 4; // FNOM, CFGCNT
                cells.Add(cell);
            }
            short dataRate = ReadInt16(buffer, index);
            frame.FrameRate = (ushort)(dataRate > 0 ? dataRate : 1);
            foreach (ConfigurationCell cell in cells)
            {
                cell.FrameRate = frame.FrameRate;
                frame.Cells.Add(cell);
            }
            return frame;
        }

        /// <summary>
        /// A data frame, read with the configuration frame: per PMU STAT, the phasors (integer or float, rectangular
        /// or polar), FREQ and DFREQ, the analogs and the digital words.
        /// </summary>
        public static DataFrame ParseDataFrame(byte[] buffer, int offset, int length, IConfigurationFrame configuration)
        {
            uint timeBase = (configuration as ConfigurationFrame)?.TimeBase ?? 1000000;
            Ticks timestamp = ReadTimestamp(buffer, offset, timeBase);
            DataFrame frame = new DataFrame { IDCode = ReadUInt16(buffer, offset + 4), Timestamp = timestamp, ConfigurationFrame = configuration };
            int index = offset + HEADER_LENGTH;
            foreach (IConfigurationCell configurationCell in configuration.Cells)
            {
                bool polar = (configurationCell.Format & 0x01) != 0;
                bool floatPhasors = (configurationCell.Format & 0x02) != 0;
                bool floatAnalogs = (configurationCell.Format & 0x04) != 0;
                bool floatFrequency = (configurationCell.Format & 0x08) != 0;
                DataCell cell = new DataCell { ConfigurationCell = configurationCell, StatusFlags = ReadUInt16(buffer, index) };
                index += 2;
                foreach (IPhasorDefinition definition in configurationCell.PhasorDefinitions)
                {
                    double first, second;
                    if (floatPhasors)
                    {
                        first = ReadSingle(buffer, index);
                        second = ReadSingle(buffer, index + 4);
                        index += 8;
                    }
                    else
                    {
                        first = ReadInt16(buffer, index);
                        second = ReadInt16(buffer, index + 2);
                        index += 4;
                    }
                    double magnitude, angle, real, imaginary;
                    if (polar)
                    {
                        // Integer polar: magnitude in units of the scale factor, angle in 10^-4 radians.
                        magnitude = floatPhasors ? first : first * definition.ConversionFactor;
                        angle = floatPhasors ? second : second / 10000.0;
                        real = magnitude * Math.Cos(angle);
                        imaginary = magnitude * Math.Sin(angle);
                    }
                    else
                    {
                        real = floatPhasors ? first : first * definition.ConversionFactor;
                        imaginary = floatPhasors ? second : second * definition.ConversionFactor;
                        magnitude = Math.Sqrt(real * real + imaginary * imaginary);
                        angle = Math.Atan2(imaginary, real);
                    }
                    // As GSF gives them: [0] the angle in degrees, [1] the magnitude.
                    cell.PhasorValues.Add(new ChannelValue
                    {
                        Definition = (ChannelDefinition)definition,
                        Real = real,
                        Imaginary = imaginary,
                        Measurements = new IMeasurement[] { Value(angle * 180.0 / Math.PI, timestamp), Value(magnitude, timestamp) }
                    });
                }
                double nominal = configurationCell.NominalFrequency == LineFrequency.Hz50 ? 50.0 : 60.0;
                double frequency, rocof;
                if (floatFrequency)
                {
                    frequency = ReadSingle(buffer, index);
                    rocof = ReadSingle(buffer, index + 4);
                    index += 8;
                }
                else
                {
                    // Integer: the deviation from nominal in mHz, and ROCOF times 100.
                    frequency = nominal + ReadInt16(buffer, index) / 1000.0;
                    rocof = ReadInt16(buffer, index + 2) / 100.0;
                    index += 4;
                }
                cell.FrequencyValue = new ChannelValue { Measurements = new IMeasurement[] { Value(frequency, timestamp), Value(rocof, timestamp) } };
                foreach (IAnalogDefinition definition in configurationCell.AnalogDefinitions)
                {
                    double analog = floatAnalogs ? ReadSingle(buffer, index) : ReadInt16(buffer, index);
                    index += floatAnalogs ? 4 : 2;
                    cell.AnalogValues.Add(new ChannelValue { Definition = (ChannelDefinition)definition, Measurements = new IMeasurement[] { Value(analog, timestamp) } });
                }
                foreach (IDigitalDefinition definition in configurationCell.DigitalDefinitions)
                {
                    cell.DigitalValues.Add(new ChannelValue { Definition = (ChannelDefinition)definition, Measurements = new IMeasurement[] { Value(ReadUInt16(buffer, index), timestamp) } });
                    index += 2;
                }
                frame.Cells.Add(cell);
            }
            if (index > offset + length - CRC_LENGTH)
                throw new InvalidDataException("Data frame shorter than its configuration describes");
            return frame;
        }

        /// <summary>A CFG-2 frame of the configuration, laid out as ParseConfigurationFrame reads it.</summary>
        public static byte[] BuildConfigurationFrame(ConfigurationFrame frame)
        {
            List<byte> body = new List<byte>();
            Append(body, frame.TimeBase, 4);
            Append(body, frame.Cells.Count, 2);
            foreach (IConfigurationCell cell in frame.Cells)
            {
                AppendName(body, cell.StationName);
                Append(body, cell.IDCode, 2);
                Append(body, cell.Format, 2);
                Append(body, cell.PhasorDefinitions.Count, 2);
                Append(body, cell.AnalogDefinitions.Count, 2);
                Append(body, cell.DigitalDefinitions.Count, 2);
                foreach (IPhasorDefinition phasor in cell.PhasorDefinitions)
                    AppendName(body, phasor.Label);
                foreach (IAnalogDefinition analog in cell.AnalogDefinitions)
                    AppendName(body, analog.Label);
                foreach (IDigitalDefinition digital in cell.DigitalDefinitions)
                {
                    AppendName(body, digital.Label);
                    for (int bit = 1; bit < 16; bit++)
                        AppendName(body, string.Empty);
                }
                foreach (IPhasorDefinition phasor in cell.PhasorDefinitions)
                    Append(body, (phasor.PhasorType == PhasorType.Current ? 1L << 24 : 0) | (long)Math.Round(phasor.ConversionFactor / 0.00001), 4);
                foreach (IAnalogDefinition analog in cell.AnalogDefinitions)
                    Append(body, 1, 4);
                foreach (IDigitalDefinition digital in cell.DigitalDefinitions)
                    Append(body, 0, 4);
                Append(body, cell.NominalFrequency == LineFrequency.Hz50 ? 1 : 0, 2);
                Append(body, 0, 2);
            }
            Append(body, frame.FrameRate, 2);
            return BuildFrame(TYPE_CFG2, frame, frame.TimeBase, body);
        }

        /// <summary>A data frame, laid out by its configuration's FORMAT words as ParseDataFrame reads it.</summary>
        public static byte[] BuildDataFrame(DataFrame frame)
        {
            uint timeBase = (frame.ConfigurationFrame as ConfigurationFrame)?.TimeBase ?? 1000000;
            List<byte> body = new List<byte>();
            foreach (IDataCell cell in frame.Cells)
            {
                ushort format = cell.ConfigurationCell.Format;
                Append(body, cell.StatusFlags, 2);
                foreach (IPhasorValue phasor in cell.PhasorValues)
                {
                    double first = phasor.Real, second = phasor.Imaginary;
                    if ((format & 0x01) != 0)
                    {
                        first = Math.Sqrt(phasor.Real * phasor.Real + phasor.Imaginary * phasor.Imaginary);
                        second = Math.Atan2(phasor.Imaginary, phasor.Real);
                    }
                    if ((format & 0x02) != 0)
                    {
                        AppendSingle(body, first);
                        AppendSingle(body, second);
                    }
                    else
                    {
                        Append(body, (long)Math.Round(first / phasor.Definition.ConversionFactor), 2);
                        Append(body, (long)Math.Round((format & 0x01) != 0 ? second * 10000 : second / phasor.Definition.ConversionFactor), 2);
                    }
                }
                double frequency = cell.FrequencyValue.Measurements[0].Value, rocof = cell.FrequencyValue.Measurements[1].Value;
                if ((format & 0x08) != 0)
                {
                    AppendSingle(body, frequency);
                    AppendSingle(body, rocof);
                }
                else
                {
                    double nominal = cell.ConfigurationCell.NominalFrequency == LineFrequency.Hz50 ? 50.0 : 60.0;
                    Append(body, (long)Math.Round((frequency - nominal) * 1000), 2);
                    Append(body, (long)Math.Round(rocof * 100), 2);
                }
                foreach (IAnalogValue analog in cell.AnalogValues)
                {
                    if ((format & 0x04) != 0)
                        AppendSingle(body, analog.Measurements[0].Value);
                    else
                        Append(body, (long)Math.Round(analog.Measurements[0].Value), 2);
                }
                foreach (IDigitalValue digital in cell.DigitalValues)
                    Append(body, (long)digital.Measurements[0].Value, 2);
            }
            return BuildFrame(TYPE_DATA, frame, timeBase, body);
        }

        private static byte[] BuildFrame(int type, ChannelFrame frame, uint timeBase, List<byte> body)
        {
            int size = HEADER_LENGTH + body.Count + CRC_LENGTH;
            long sinceEpoch = frame.Timestamp.Value - Epoch.Ticks;
            byte[] image = new byte[size];
            image[0] = SYNC_BYTE;
            image[1] = (byte)((type << 4) | 0x01);
            WriteUInt16(image, 2, size);
            WriteUInt16(image, 4, frame.IDCode);
            WriteUInt32(image, 6, (uint)(sinceEpoch / TimeSpan.TicksPerSecond));
            WriteUInt32(image, 10, (uint)(sinceEpoch % TimeSpan.TicksPerSecond * timeBase / TimeSpan.TicksPerSecond) & 0x00FFFFFF);
            body.CopyTo(image, HEADER_LENGTH);
            WriteUInt16(image, size - CRC_LENGTH, Crc(image, 0, size - CRC_LENGTH));
            return image;
        }

        private static void Append(List<byte> body, long value, int bytes)
        {
            for (int i = bytes - 1; i >= 0; i--)
                body.Add((byte)(value >> (8 * i)));
        }

        private static void AppendSingle(List<byte> body, double value)
        {
            byte[] bytes = BitConverter.GetBytes((float)value);
            body.AddRange(new[] { bytes[3], bytes[2], bytes[1], bytes[0] });
        }

        private static void AppendName(List<byte> body, string name)
        {
            body.AddRange(Encoding.ASCII.GetBytes((name ?? string.Empty).PadRight(16).Substring(0, 16)));
        }

        private static IMeasurement Value(double value, Ticks timestamp)
        {
            return new Measurement { Value = value, Timestamp = timestamp };
        }

        private static Ticks ReadTimestamp(byte[] buffer, int offset, uint timeBase)
        {
            uint soc = ReadUInt32(buffer, offset + 6);
            uint fraction = ReadUInt32(buffer, offset + 10) & 0x00FFFFFF;
            return new Ticks(Epoch.Ticks + soc * TimeSpan.TicksPerSecond + (long)fraction * TimeSpan.TicksPerSecond / timeBase);
        }

        private static string ReadName(byte[] buffer, int offset)
        {
            return Encoding.ASCII.GetString(buffer, offset, 16).TrimEnd(' ', '\0');
        }

        private static void WriteUInt16(byte[] buffer, int offset, int value)
        {
            buffer[offset] = (byte)(value >> 8);
            buffer[offset + 1] = (byte)value;
        }

        private static void WriteUInt32(byte[] buffer, int offset, uint value)
        {
            WriteUInt16(buffer, offset, (int)(value >> 16));
            WriteUInt16(buffer, offset + 2, (int)(value & 0xFFFF));
        }
    }
}
