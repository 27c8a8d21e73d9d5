using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Compression.Zlib;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.PQZIP.Exceptions;
using FENROBEX.PQZIP.Records;
using FENROBEX.PQZIP.Records.EventRecords;
using FENROBEX.PQZIP.SignalDescriptors;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Event;
using static FENROBEX.Server.Common.Data.Enums.PQZIPEnumerations;

namespace FENROBEX.PQZIP
{
    /// <summary>
    /// The PQZIP record layouts: signal descriptors of the info record, the signal blocks of the
    /// data records and the event records, as PQZIPStreamWriter writes them and devices send them.
    /// </summary>
    public partial class PQZIPReader : FENROBEX.Data.BinaryAPI.BinaryReaderAPI
    {
        /// <summary>
        /// Reads a type 2 data record: the cycle count, start and end time, the clock offset at
        /// each end and the time quality, then the signal block. The block's first byte names its
        /// compression and the second is reserved.
        /// </summary>
        private DataRecord ReadData2Record(uint Length)
        {
            if (Length < DataRecord.TYPE2_TOTAL_HEADER_LENGTH)
            {
                throw new InvalidPQZIPFormatException("Data record length is smaller than the record header, length: " + Length.ToString());
            }
            int numberOfCycles = this.ReadPQZIPushort();
            long StartTime = this.ReadPQZIPFILETIMEtoDateTime().Ticks;
            long EndTime = this.ReadPQZIPFILETIMEtoDateTime().Ticks;
            long startOffset = this.ReadPQZIPlong();
            long endOffset = this.ReadPQZIPlong();
            byte timeQuality = this.ReadPQZIPbyte();

            DataRecord nDataRecord = new DataRecord(StartTime + startOffset, EndTime + endOffset, this._LastInfoRecord);
            nDataRecord.InfoRecordID = this._infoRecordCounter;
            nDataRecord.StartTimeOffsetTicks = startOffset;
            nDataRecord.EndTimeOffsetTicks = endOffset;
            nDataRecord.TimeQuality = timeQuality;
            byte[] rawData = this.ReadPQZIPRAWdata(Length - DataRecord.TYPE2_TOTAL_HEADER_LENGTH);

            try
            {
                switch ((CompressionType)rawData[0])
                {
                    case CompressionType.Zlib:
                        rawData = ZLibWrapper.Uncompress(rawData, 2);
                        break;
                    case CompressionType.Uncompressed:
                        byte[] data = new byte[rawData.Length - 2];
                        Array.Copy(rawData, 2, data, 0, data.Length);
                        rawData = data;
                        break;
                    default:
                        throw new NotSupportedException("Compression method not supported, number: " + rawData[0].ToString());
                }
            }
            catch (Exception e)
            {
                throw new PQZIPStreamReaderException.FaultyRecordException(e);
            }

            uint index = 0;
            for (byte i = 0; i < nDataRecord.InfoRecord.SignalDescriptorsHeaders.Count; i++)
            {
                // In type 2 records the frequency block holds 64 bit values.
                BinarySignal SignalValue = this.ReadBinarySignal(nDataRecord, i, rawData, ref index, numberOfCycles, true);
                if (SignalValue != null)
                {
                    nDataRecord.AddBinarySignal(nDataRecord.InfoRecord.SignalDescriptorsHeaders[i].Paramater, SignalValue);
                }
            }
            return nDataRecord;
        }

        /// <summary>
        /// Reads the block of the descriptor at DescriptorIndex from the decompressed data of a
        /// record and builds its signal. A block of an unknown descriptor is skipped and gives null.
        /// </summary>
        private BinarySignal ReadBinarySignal(DataRecord Record, byte DescriptorIndex, byte[] RawData, ref uint Index, int NumberOfCycles, bool Frequency64Bit = false)
        {
            SignalDescriptor descriptor = Record.InfoRecord.SignalDescriptorsHeaders[DescriptorIndex];
            BinarySignal signal;

            if (descriptor is HarmonicDescriptor)
            {
                HarmonicDescriptor harmonicDescriptor = (HarmonicDescriptor)descriptor;
                Dictionary<int, Harmonic> harmonics = this.ExtractHarmonics(RawData, ref Index, NumberOfCycles);
                BinaryCurrentVoltageSignal harmonicSignal;
                if (harmonicDescriptor.IsCurrent)
                {
                    harmonicSignal = new BinaryCurrentSignal(harmonics);
                }
                else
                {
                    harmonicSignal = new BinaryVoltageSignal(harmonics);
                }
                harmonicSignal.Nominal = harmonicDescriptor.Nominal;
                harmonicSignal.Multiplier = harmonicDescriptor.Multiplier;
                harmonicSignal.Tolerance = harmonicDescriptor.Tolerance;
                harmonicSignal.NumberOfCycles = NumberOfCycles;
                signal = harmonicSignal;
            }
            else if (descriptor is FrequencyDescriptor)
            {
                FrequencyDescriptor frequencyDescriptor = (FrequencyDescriptor)descriptor;
                BinaryFrequencySignal frequencySignal;
                if (Frequency64Bit || frequencyDescriptor.Is64BitFrequency)
                {
                    double[] values;
                    ushort[] cycles;
                    this.ExtractFrequency64Bit(RawData, ref Index, NumberOfCycles, out values, out cycles);
                    frequencySignal = new BinaryFrequencySignal(values, cycles);
                    // The values are frequencies already, there is no duration to adjust.
                    frequencySignal.IsDurationAdjusted = true;
                }
                else
                {
                    // Pairs of cycle count and encoded frequency, adjusted to the record's duration
                    // later on.
                    ushort[] data = this.ExtractFrequency(RawData, ref Index, NumberOfCycles);
                    frequencySignal = new BinaryFrequencySignal(data);
                    frequencySignal.IsOriginalDataDSPTimer = frequencyDescriptor.IsDSPTimer;
                    int cycles = 0;
                    for (int i = 0; i < data.Length; i += 2)
                    {
                        cycles += data[i];
                    }
                    frequencySignal.NumberOfCycles = cycles;
                }
                frequencySignal.Nominal = frequencyDescriptor.Nominal;
                frequencySignal.Tolerance = frequencyDescriptor.Tolerance;
                signal = frequencySignal;
            }
            else if (descriptor is DigitalIOAndRelayDescriptor)
            {
                signal = new BinaryIODigitalSignal(this.ExtractDigitalInputOutputAndRelay(RawData, ref Index));
                signal.NumberOfCycles = NumberOfCycles;
            }
            else if (descriptor is SimpleParameterDescriptor)
            {
                Dictionary<int, SimpleParameterType> types = ((SimpleParameterDescriptor)descriptor).ParameterTypes;
                signal = new BinarySimpleParameterSignal(this.ExtractAnalogInputOutput(types, RawData, ref Index, NumberOfCycles));
                signal.NumberOfCycles = NumberOfCycles;
            }
            else
            {
                this.SkipUnknownChannelData(RawData, ref Index);
                return null;
            }

            signal.Paramater = descriptor.Paramater;
            signal.SignalType = descriptor.SignalType;
            return signal;
        }

        /// <summary>
        /// Reads the part of a signal descriptor that follows its type, parameter code and
        /// remainder length. Digital descriptors are read by ReadIODescriptor and ReadIODescriptor2.
        /// </summary>
        private SignalDescriptor ReadSignalDescriptor(SignalBaseType SignalType)
        {
            switch (SignalType)
            {
                case SignalBaseType.Complex32:
                    HarmonicDescriptor harmonic = new HarmonicDescriptor();
                    harmonic.DescType = DescriptorType.Harmonics;
                    harmonic.NumberOfHarmonics = this.ReadPQZIPbyte();
                    harmonic.Nominal = this.ReadPQZIPfloat();
                    harmonic.Multiplier = this.ReadPQZIPfloat();
                    harmonic.Tolerance = this.ReadPQZIPfloat();
                    return harmonic;
                case SignalBaseType.Frequency:
                case SignalBaseType.Frequency64Bit:
                case SignalBaseType.DSPTimer:
                    // The DSP timer is the frequency in timer counts; it stands for the frequency
                    // signal (GetBinaryParameter).
                    FrequencyDescriptor frequency = new FrequencyDescriptor();
                    frequency.DescType = SignalType == SignalBaseType.Frequency64Bit ? DescriptorType.Frequency64Bit : DescriptorType.Frequency;
                    frequency.Is64BitFrequency = SignalType == SignalBaseType.Frequency64Bit;
                    frequency.IsDSPTimer = SignalType == SignalBaseType.DSPTimer;
                    frequency.Nominal = this.ReadPQZIPfloat();
                    frequency.Tolerance = this.ReadPQZIPfloat();
                    return frequency;
                case SignalBaseType.SimpleParameters:
                case SignalBaseType.SimpleParametersWithLossyCompression:
                    SimpleParameterDescriptor simple = new SimpleParameterDescriptor();
                    simple.DescType = (DescriptorType)SignalType;
                    simple.NumberOfParameters = this.ReadPQZIPushort();
                    for (int i = 0; i < simple.NumberOfParameters; i++)
                    {
                        simple.ParameterTypes.Add(i, (SimpleParameterType)this.ReadPQZIPbyte());
                    }
                    return simple;
                default:
                    throw new NotSupportedException("Signal descriptor type not supported: " + SignalType.ToString());
            }
        }

        /// <summary>
        /// Digital input descriptor: the number of channels.
        /// </summary>
        private DigitalIOAndRelayDescriptor ReadIODescriptor()
        {
            DigitalIOAndRelayDescriptor desc = new DigitalIOAndRelayDescriptor();
            desc.DescType = DescriptorType.DigitalInput;
            desc.NumberOfDigitalInputChannels = this.ReadPQZIPbyte();
            return desc;
        }

        /// <summary>
        /// Digital input, output and relay descriptor: the number of channels, then per channel its
        /// type and polarity, display preference, debounce time, counting threshold, units and label.
        /// </summary>
        private DigitalIOAndRelayDescriptor ReadIODescriptor2()
        {
            DigitalIOAndRelayDescriptor desc = new DigitalIOAndRelayDescriptor();
            desc.DescType = DescriptorType.DigitalInputOutputAndRelay2;
            desc.NumberOfDigitalInputChannels = this.ReadPQZIPbyte();
            for (int channel = 0; channel < desc.NumberOfDigitalInputChannels; channel++)
            {
                byte typeAndPolarity = this.ReadPQZIPbyte();
                byte displayPreference = this.ReadPQZIPbyte();
                ushort debounce = this.ReadPQZIPushort();
                float countingThreshold = this.ReadPQZIPfloat();
                string units = this.ReadPQZIPString();
                string label = this.ReadPQZIPString();
                desc.AddDescriptor(channel, new DescriptorIOChannel(typeAndPolarity, displayPreference, debounce, countingThreshold, units, label));
            }
            return desc;
        }

        /// <summary>
        /// Reads an event record: the event code and its time, then the data of that kind of event.
        /// The metering codes give energy, flicker, temperature and compliance records, G4K_PQ_
        /// codes PQ events and every other code a system event carrying the rest of the record.
        /// Device init and debug events give null (skipped) unless they are asked for.
        /// </summary>
        private EventRecord ReadEventRecord(uint Length)
        {
            if (Length < EventRecord.EVENT_HEADER_LENGTH)
            {
                throw new InvalidPQZIPFormatException("Event record length is smaller than the event header, length: " + Length.ToString());
            }
            ushort code = this.ReadPQZIPushort();
            long EndTime = this.AddRelativeOffsetToETC(this.ReadPQZIPFILETIMEtoDateTime().Ticks);
            uint additionalLength = Length - EventRecord.EVENT_HEADER_LENGTH;

            switch (code)
            {
                case EnergyEventRecord.EVENT_CODE:
                    EnergyEventRecord energy = new EnergyEventRecord();
                    this.ReadPQZIPlong();
                    energy.StartTime = this.AddRelativeOffsetToETC(this.ReadPQZIPFILETIMEtoDateTime().Ticks);
                    this.ReadPQZIPlong();
                    energy.EndTime = EndTime;
                    energy.Kw_in = this.ReadPQZIPfloat();
                    energy.Kw_out = this.ReadPQZIPfloat();
                    energy.KVA = this.ReadPQZIPfloat();
                    energy.KVAr_in = this.ReadPQZIPfloat();
                    energy.KVAr_out = this.ReadPQZIPfloat();
                    return energy;
                case FlickeringEventRecord.EVENT_CODE:
                    FlickeringEventRecord flickering = new FlickeringEventRecord();
                    flickering.StartTime = EndTime;
                    flickering.EndTime = EndTime;
                    flickering.V12 = this.ReadPQZIPfloat();
                    flickering.V23 = this.ReadPQZIPfloat();
                    flickering.V31 = this.ReadPQZIPfloat();
                    flickering.V1 = this.ReadPQZIPfloat();
                    flickering.V2 = this.ReadPQZIPfloat();
                    flickering.V3 = this.ReadPQZIPfloat();
                    return flickering;
                case TemperatureEventRecord.EVENT_CODE:
                    TemperatureEventRecord temperature = new TemperatureEventRecord();
                    temperature.StartTime = EndTime;
                    temperature.EndTime = EndTime;
                    temperature.SetInternalTemperatureDSP511(this.ReadPQZIPushort());
                    temperature.SetInternalTemperaturePSU511(this.ReadPQZIPushort());
                    temperature.SetExternalTemperature511(this.ReadPQZIPushort());
                    return temperature;
                case ComplianceEventRecord.EVENT_CODE:
                    // The codes are counted by their own count byte, and the record length
                    // includes them.
                    ComplianceEventRecord compliance = new ComplianceEventRecord();
                    compliance.EndTime = EndTime;
                    compliance.Version = this.ReadPQZIPbyte();
                    compliance.DurationInSeconds = (int)this.ReadPQZIPuint();
                    uint[] codes = new uint[this.ReadPQZIPbyte()];
                    for (int i = 0; i < codes.Length; i++)
                    {
                        codes[i] = this.ReadPQZIPuint();
                    }
                    compliance.ComplianceCodes = codes;
                    return compliance;
            }

            EventCode eventCode = (EventCode)code;
            if (eventCode.ToString().StartsWith("G4K_PQ_"))
            {
                PQEventRecord pqEvent = new PQEventRecord(eventCode);
                pqEvent.Severity = this.ReadPQZIPbyte();
                float durationInSeconds = this.ReadPQZIPfloat();
                pqEvent.Value = this.ReadPQZIPfloat();
                pqEvent.Deviation = FENROBEXConverters.Convert511ToFloat(this.ReadPQZIPushort()) * 100.0f;
                pqEvent.Phase = this.ReadPQZIPbyte();
                pqEvent.EndTime = EndTime;
                pqEvent.StartTime = EndTime - TimeSpan.FromSeconds(durationInSeconds).Ticks;
                if (additionalLength > PQEventRecord.PQ_EVENT_DATA_LENGTH)
                {
                    pqEvent.AditionalBinaryData = this.ReadPQZIPRAWdata(additionalLength - PQEventRecord.PQ_EVENT_DATA_LENGTH);
                }
                return pqEvent;
            }

            byte[] additionalData = additionalLength > 0 ? this.ReadPQZIPRAWdata(additionalLength) : null;
            SystemEventRecord systemEvent;
            if (code >= (int)EventCode.G4K_INIT_300 && code <= (int)EventCode.G4K_INIT_350)
            {
                if (!this._ReadG4KInitEvents)
                    return null;
                systemEvent = new InitEventRecord(eventCode);
            }
            else if (code >= (int)EventCode.G4K_DEBUG_351 && code <= (int)EventCode.G4K_DEBUG_450)
            {
                if (!this._ReadG4KDebugEvents)
                    return null;
                systemEvent = new DebugEventRecord(eventCode);
            }
            else
            {
                systemEvent = new SystemEventRecord(eventCode);
            }
            systemEvent.StartTime = EndTime;
            systemEvent.EndTime = EndTime;
            systemEvent.AditionalBinaryData = additionalData;
            return systemEvent;
        }

        /// <summary>
        /// Cuts a data record at each minute boundary, so every part holds the cycles that start
        /// within one minute. A record within one minute is returned as it is.
        /// </summary>
        private List<DataRecord> FragmentDataBlockByMinutes(DataRecord Record)
        {
            List<DataRecord> fragments = new List<DataRecord>();
            BinaryFrequencySignal frequency;
            if (!Record.TryGetSignal<BinaryFrequencySignal>(BinaryParameter.Frequency, out frequency) || frequency == null)
            {
                fragments.Add(Record);
                return fragments;
            }

            int numberOfCycles = frequency.NumberOfCycles;
            long[] cycleStarts = frequency.GetTimeLineCycleStart(Record.StartTime);
            int startCycle = 1;
            for (int cycle = 2; cycle <= cycleStarts.Length; cycle++)
            {
                if (cycleStarts[cycle - 1] / TimeSpan.TicksPerMinute != cycleStarts[startCycle - 1] / TimeSpan.TicksPerMinute)
                {
                    fragments.Add(Record.Clone(startCycle, cycle - startCycle));
                    startCycle = cycle;
                }
            }

            if (startCycle == 1)
            {
                fragments.Add(Record);
            }
            else
            {
                fragments.Add(Record.Clone(startCycle, numberOfCycles - startCycle + 1));
            }
            return fragments;
        }

        /// <summary>
        /// The line-to-line channel a phase signal makes with the next phase: V1-V2, V2-V3 and
        /// V3-V1 on the virtual channels 12 to 14 (wye, delta and single line-to-line networks), and
        /// for delta and single line-to-line networks I1-I2, I2-I3 and I3-I1 on 15 to 17, the
        /// channels DisabelNotNeededChannels leaves on for those networks. The auxiliary channel is
        /// the physical channel of the other phase, whose signal must be in the record.
        /// </summary>
        private bool ConvertBinaryParameterToVirtualDualChannelNumber(BinaryParameter param, NetworkTopology topology, IEnumerable<BinaryParameter> existingSignals, out TagConfigEnum dualTag, out uint dualChannel, out uint dualAuxChannel)
        {
            dualTag = TagConfigEnum.NONE;
            dualChannel = 0;
            dualAuxChannel = 0;

            BinaryParameter other;
            bool isVoltage = true;
            switch (param)
            {
                case BinaryParameter.V1: other = BinaryParameter.V2; dualTag = TagConfigEnum.V12; dualChannel = 12; break;
                case BinaryParameter.V2: other = BinaryParameter.V3; dualTag = TagConfigEnum.V23; dualChannel = 13; break;
                case BinaryParameter.V3: other = BinaryParameter.V1; dualTag = TagConfigEnum.V31; dualChannel = 14; break;
                case BinaryParameter.I1: other = BinaryParameter.I2; dualTag = TagConfigEnum.I12; dualChannel = 15; isVoltage = false; break;
                case BinaryParameter.I2: other = BinaryParameter.I3; dualTag = TagConfigEnum.I23; dualChannel = 16; isVoltage = false; break;
                case BinaryParameter.I3: other = BinaryParameter.I1; dualTag = TagConfigEnum.I31; dualChannel = 17; isVoltage = false; break;
                default:
                    return false;
            }

            bool needed = topology == NetworkTopology.Delta || topology == NetworkTopology.SingleLL || (isVoltage && topology == NetworkTopology.Wye);
            if (!needed || !existingSignals.Contains(other))
            {
                return false;
            }
            dualAuxChannel = ConvertBinaryParameterToPhysicalChannelNumber(other);
            return true;
        }

        /// <summary>
        /// The reader's channel layout (virtual channels 1 to 17) has no ground channel, so none is
        /// configured.
        /// </summary>
        private bool ConvertBinaryParameterToGroundChannelNumber(BinaryParameter param, NetworkTopology topology, IEnumerable<BinaryParameter> existingSignals, out TagConfigEnum groundTag, out uint groundChannel, out uint groundAuxChannel)
        {
            groundTag = TagConfigEnum.NONE;
            groundChannel = 0;
            groundAuxChannel = 0;
            return false;
        }
    }
}
