/*
 * Reads COMTRADE recordings into a COMTRADEParsedConfAndData. ParseConfigurationFile reads the
 * configuration text line by line in a fixed order: header, channel counts, analogue and digital
 * channel definitions, frequency, sample rate, times, file type, time multiplier and offsets. On
 * the way it sets the engine's phase-presence flags from the analogue tags. ParseBinary,
 * ParseBinary32 and ParseFloat32 then read the data stream into that object; they differ mainly in
 * reading each analogue value as a short, an int or a float. All three read, per sample, a sample
 * number, a timestamp, the analogue values and packed digital words, and pack each digital
 * channel's bits eight samples to a byte in a buffer and counter owned by the caller.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using FENROBEX.ComtradeEngine.Emuns;
using TelroLor;

namespace FENROBEX.ComtradeEngine
{
    public partial class FENROBEXComtradeEngine
    {
        #region Parser

        /// <summary>
        /// Reads EndSample records whose analogue values are shorts. AnalogueSignals and
        /// DigitalSignals must already hold one entry per configured channel. dataInBitsInChannels
        /// needs at least NumberOfDigitalChannels bytes and, like bitsCounter, should start at zero
        /// unless it continues an earlier partial byte. This is the only reader that also adds each
        /// raw bit to OriginalData.
        /// </summary>
        private void ParseBinary(COMTRADEParsedConfAndData configurationAndData, byte[] dataInBitsInChannels, ref int bitsCounter, ref int valuesCounter, Stream dataBaseStream)
        {
            // Runs exactly EndSample times, taken from the configuration's rate line; the loop
            // itself does not check for the end of the stream.
            for (int i = 0; i < configurationAndData.EndSample; i++)
            {
                // valuesCounter belongs to the caller through ref and grows by one per record, as
                // does NumOfSamplesCounterInDataFile further down.
                valuesCounter++;

                // Each record starts with two ints, the sample number and the timestamp, stored as
                // read; TimeStampMultFactor is not applied here.
                int samplesNumber = ReadInt(dataBaseStream);
                configurationAndData.SamplesNumberDataFile.Add(samplesNumber);
                
                int timeInMicroSec = ReadInt(dataBaseStream);
                configurationAndData.TimeStampsDataFile.Add(timeInMicroSec);

                // Values are read in channel order, so channels flagged SkipChannel are still read
                // and stored to keep the stream position right.
                for (int j = 0; j < configurationAndData.NumberOfAnalogueChannels; j++)
                {
                    short analogValueInChannel = ReadShortBinary(dataBaseStream);
                    configurationAndData.AnalogueSignals[j].Data.Add(analogValueInChannel);
                }

                // Digital channels are packed A2D_NORMALIZATION_ANALOG_FACTOR to a word, and this
                // with the next step rounds the word count up. With N = 2 × factor + 1 channels,
                // three words are read and only the top bit of the last one is used.
                int numOfTwoBytesReading = (configurationAndData.NumberOfDigitalChannels / A2D_NORMALIZATION_ANALOG_FACTOR);

                if (configurationAndData.NumberOfDigitalChannels % A2D_NORMALIZATION_ANALOG_FACTOR != 0)
                {
                    numOfTwoBytesReading++;
                }

                for (int j = 0; j < numOfTwoBytesReading; j++)
                {
                    int bitsData = ReadShortBinary(dataBaseStream);
                    // The mask starts at the highest bit of the group, so the first channel of
                    // each word comes from its top bit and later channels from lower bits.
                    int bitShiftCounter = 1 << (A2D_NORMALIZATION_ANALOG_FACTOR - 1);
                    for (int channelIndexInBitsSequence = 0; channelIndexInBitsSequence < A2D_NORMALIZATION_ANALOG_FACTOR; channelIndexInBitsSequence++)
                    {
                        // Positions past NumberOfDigitalChannels in the last word are ignored. The
                        // mask only moves inside this branch, which is enough because once the
                        // test fails it fails for the rest of the word.
                        if (j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence < configurationAndData.NumberOfDigitalChannels)
                        {
                            int tempTwoBit = bitsData & bitShiftCounter;

                            // Shifting right by the mask's distance from bit 0 leaves tempTwoBit
                            // as exactly 0 or 1.
                            tempTwoBit >>= ((A2D_NORMALIZATION_ANALOG_FACTOR - 1) - channelIndexInBitsSequence);

                            // Each sample shifts the channel's accumulator left and ORs in the new
                            // bit, so after eight samples the oldest sample is in bit 7 and the
                            // newest in bit 0. The byte cast would drop older bits, but the byte
                            // is flushed and cleared every eight samples.
                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] << 1);
                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] | tempTwoBit);
                            // OriginalData gets the single bit of every sample.
                            configurationAndData.DigitalSignals[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence].OriginalData.Add((byte)tempTwoBit);

                            bitShiftCounter >>= 1;
                        }
                    }
                }

                // bitsCounter counts samples in the current partial byte. When the record count is
                // not a multiple of eight, the last few bits stay in the caller's buffer instead
                // of reaching Data.
                bitsCounter++;
                configurationAndData.NumOfSamplesCounterInDataFile++;
                if (bitsCounter == 8) // We reach to 8 counter - collect all the bits from all digital channels to one byte
                {
                    // Each digital channel gets one packed byte per eight samples; for example, 24
                    // samples give three bytes per channel in Data.
                    for (int j = 0; j < configurationAndData.NumberOfDigitalChannels; j++)
                    {
                        configurationAndData.DigitalSignals[j].Data.Add(dataInBitsInChannels[j]);
                        dataInBitsInChannels[j] = 0;
                    }

                    bitsCounter = 0;

                }

            }
        }

        /// <summary>
        /// Same record layout, digital unpacking and eight-sample packing as ParseBinary, with the
        /// same preconditions on the buffer and signal lists. Each analogue value is read as an
        /// int, and no bits are added to OriginalData.
        /// </summary>
        private void ParseBinary32(COMTRADEParsedConfAndData configurationAndData, byte[] dataInBitsInChannels, ref int bitsCounter, ref int valuesCounter, Stream dataBaseStream)
        {
            for (int i = 0; i < configurationAndData.EndSample; i++)
            {
                valuesCounter++;

                int samplesNumber = ReadInt(dataBaseStream);
                configurationAndData.SamplesNumberDataFile.Add(samplesNumber);
                int timeInMicroSec = ReadInt(dataBaseStream);
                configurationAndData.TimeStampsDataFile.Add(timeInMicroSec);

                for (int j = 0; j < configurationAndData.NumberOfAnalogueChannels; j++)
                {
                    // ReadIntBinary gives 32-bit analogue values here; the digital words below are
                    // still read with ReadShortBinary.
                    int analogValueInChannel = ReadIntBinary(dataBaseStream);
                    configurationAndData.AnalogueSignals[j].Data.Add(analogValueInChannel);
                }

                int numOfTwoBytesReading = (configurationAndData.NumberOfDigitalChannels / A2D_NORMALIZATION_ANALOG_FACTOR);

                if (configurationAndData.NumberOfDigitalChannels % A2D_NORMALIZATION_ANALOG_FACTOR != 0)
                {
                    numOfTwoBytesReading++;
                }

                for (int j = 0; j < numOfTwoBytesReading; j++)
                {
                    int bitsData = ReadShortBinary(dataBaseStream);
                    int bitShiftCounter = 1 << (A2D_NORMALIZATION_ANALOG_FACTOR - 1);
                    for (int channelIndexInBitsSequence = 0; channelIndexInBitsSequence < A2D_NORMALIZATION_ANALOG_FACTOR; channelIndexInBitsSequence++)
                    {
                        if (j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence < configurationAndData.NumberOfDigitalChannels)
                        {
                            int tempTwoBit = bitsData & bitShiftCounter;

                            tempTwoBit >>= ((A2D_NORMALIZATION_ANALOG_FACTOR - 1) - channelIndexInBitsSequence);

                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] << 1);
                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] | tempTwoBit);

                            bitShiftCounter >>= 1;
                        }
                    }
                }

                // As in ParseBinary, a final group of fewer than eight samples stays in the
                // caller's buffer.
                bitsCounter++;
                configurationAndData.NumOfSamplesCounterInDataFile++;
                if (bitsCounter == 8) // We reach to 8 counter - collect all the bits from all digital channels to one byte
                {
                    for (int j = 0; j < configurationAndData.NumberOfDigitalChannels; j++)
                    {
                        configurationAndData.DigitalSignals[j].Data.Add(dataInBitsInChannels[j]);
                        dataInBitsInChannels[j] = 0;
                    }

                    bitsCounter = 0;

                }

            }
        }

        /// <summary>
        /// Same record layout and digital packing as ParseBinary32, but each analogue value is read
        /// as a float with ReadFloatBinary, and no bits are added to OriginalData.
        /// </summary>
        private void ParseFloat32(COMTRADEParsedConfAndData configurationAndData, byte[] dataInBitsInChannels, ref int bitsCounter, ref int valuesCounter, Stream dataBaseStream)
        {
            for (int i = 0; i < configurationAndData.EndSample; i++)
            {
                valuesCounter++;

                int samplesNumber = ReadInt(dataBaseStream);
                configurationAndData.SamplesNumberDataFile.Add(samplesNumber);
                int timeInMicroSec = ReadInt(dataBaseStream);
                configurationAndData.TimeStampsDataFile.Add(timeInMicroSec);

                for (int j = 0; j < configurationAndData.NumberOfAnalogueChannels; j++)
                {
                    // Float values go straight into Data with no scaling here.
                    float analogValueInChannel = ReadFloatBinary(dataBaseStream);
                    configurationAndData.AnalogueSignals[j].Data.Add(analogValueInChannel);
                }

                int numOfTwoBytesReading = (configurationAndData.NumberOfDigitalChannels / A2D_NORMALIZATION_ANALOG_FACTOR);

                if (configurationAndData.NumberOfDigitalChannels % A2D_NORMALIZATION_ANALOG_FACTOR != 0)
                {
                    numOfTwoBytesReading++;
                }

                for (int j = 0; j < numOfTwoBytesReading; j++)
                {
                    int bitsData = ReadShortBinary(dataBaseStream);
                    int bitShiftCounter = 1 << (A2D_NORMALIZATION_ANALOG_FACTOR - 1);
                    for (int channelIndexInBitsSequence = 0; channelIndexInBitsSequence < A2D_NORMALIZATION_ANALOG_FACTOR; channelIndexInBitsSequence++)
                    {
                        if (j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence < configurationAndData.NumberOfDigitalChannels)
                        {
                            int tempTwoBit = bitsData & bitShiftCounter;

                            tempTwoBit >>= ((A2D_NORMALIZATION_ANALOG_FACTOR - 1) - channelIndexInBitsSequence);

                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] << 1);
                            dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] = (byte)(dataInBitsInChannels[j * A2D_NORMALIZATION_ANALOG_FACTOR + channelIndexInBitsSequence] | tempTwoBit);

                            bitShiftCounter >>= 1;
                        }
                    }
                }

                bitsCounter++;
                configurationAndData.NumOfSamplesCounterInDataFile++;
                // Flushes one packed byte per digital channel every eight samples and clears the
                // buffer, exactly as the other two readers do.
                if (bitsCounter == 8) // We reach to 8 counter - collect all the bits from all digital channels to one byte
                {
                    for (int j = 0; j < configurationAndData.NumberOfDigitalChannels; j++)
                    {
                        configurationAndData.DigitalSignals[j].Data.Add(dataInBitsInChannels[j]);
                        dataInBitsInChannels[j] = 0;
                    }

                    bitsCounter = 0;
                }
            }
        }

        /// <summary>
        /// Reads the configuration strictly in order, one ReadLine per field group, so every line
        /// up to the file type line must be present. Before that point, a missing line makes
        /// ReadLine return null and the following Split throw a NullReferenceException. The
        /// phase-presence flags are engine fields that this method only ever sets to true, never
        /// clears.
        /// </summary>
        private COMTRADEParsedConfAndData ParseConfigurationFile(StreamReader confReader)
        {
            COMTRADEParsedConfAndData cnfigurationAndData = new COMTRADEParsedConfAndData();

            // First line: up to three comma fields for station name, device id and revision year;
            // missing trailing fields leave those properties unset.
            string[] firstConfLineObjs = confReader.ReadLine().Split(new char[] { ',' });
            if (firstConfLineObjs.Length > 0)
            {
                cnfigurationAndData.StationName = firstConfLineObjs[0];
            }

            if (firstConfLineObjs.Length > 1)
            {
                cnfigurationAndData.RecDevID = firstConfLineObjs[1];
            }

            if (firstConfLineObjs.Length > 2)
            {
                cnfigurationAndData.revYear = firstConfLineObjs[2];
            }

            string[] secConfLyneObjs = confReader.ReadLine().Split(new char[] { ',' });

            // Second line: total count, then analogue and digital counts, each with its last
            // character cut off before parsing, so "12,4A,8D" gives 12, 4 and 8.
            cnfigurationAndData.NumberOfChannels = int.Parse(secConfLyneObjs[0], CultureInfo.InvariantCulture);
            string ot_ST_Str = secConfLyneObjs[1].Substring(0, secConfLyneObjs[1].Length - 1);

            cnfigurationAndData.NumberOfAnalogueChannels = int.Parse(ot_ST_Str, CultureInfo.InvariantCulture);

            string dt_ST_Str = secConfLyneObjs[2].Substring(0, secConfLyneObjs[2].Length - 1);

            cnfigurationAndData.NumberOfDigitalChannels = int.Parse(dt_ST_Str, CultureInfo.InvariantCulture);

            // A mismatch such as "12,4A,7D" aborts with a plain Exception, not a ParsingException.
            if (cnfigurationAndData.NumberOfChannels != (cnfigurationAndData.NumberOfAnalogueChannels + cnfigurationAndData.NumberOfDigitalChannels))
            {
                throw new Exception("Number Of Channels not equal to analogue + digital number of channels");
            }

            for (int i = 0; i < cnfigurationAndData.NumberOfAnalogueChannels; i++)
            {
                // One line per analogue channel. Any exception inside the try, including one from
                // ParseOneAnalogueChannel, is replaced by a ParsingException with a generic
                // message and no inner exception.
                string[] analogueLineObjs = confReader.ReadLine().Split(new char[] { ',' });
                try
                {
                    ComtradeAnalogueSignal tempComtradeAnalogueSignal = ParseOneAnalogueChannel(analogueLineObjs);
                    tempComtradeAnalogueSignal.NumberOfChannels = cnfigurationAndData.NumberOfAnalogueChannels;
                    // A channel tagged Freq or Frequency becomes FrequencySignal and also stays in
                    // AnalogueSignals; if several match, the last one is kept.
                    if (tempComtradeAnalogueSignal.ChannelIdentifier == ComtradeSignalsTags.Freq || tempComtradeAnalogueSignal.ChannelIdentifier == ComtradeSignalsTags.Frequency)
                    {
                        cnfigurationAndData.FrequencySignal = tempComtradeAnalogueSignal;
                    }

                    cnfigurationAndData.AnalogueSignals.Add(tempComtradeAnalogueSignal);
                }
                catch
                {
                    throw new ParsingException("Unable to parse analogue channel from file");
                }
            }

            // Second pass over the parsed channels, skipping those with SkipChannel set. Untagged
            // channels get a physical tag from their units, and tagged ones set engine-wide
            // presence flags.
            foreach (ComtradeAnalogueSignal analogueSignal in cnfigurationAndData.AnalogueSignals)
            {
                if (!analogueSignal.SkipChannel)
                {
                    #region initialize analog signal associate state
                    if (analogueSignal.ChannelIdentifier == ComtradeSignalsTags.Unknown)
                    {
                        // Units are tested for "V" before "A", so a unit string containing both,
                        // such as "kVA", becomes a voltage channel. Units with neither letter
                        // abort the whole parse with NotSupportedException.
                        if (analogueSignal.ChannelUnits.ToUpper().Contains("V"))
                        {
                            analogueSignal.ChannelIdentifier = ComtradeSignalsTags.VOLTAGE_PHYSICAL;
                            analogueSignal.IsOnlyPhysical = true;
                        }
                        else if (analogueSignal.ChannelUnits.ToUpper().Contains("A"))
                        {
                            analogueSignal.ChannelIdentifier = ComtradeSignalsTags.CURRENT_PHYSICAL;
                            analogueSignal.IsOnlyPhysical = true;
                        }
                        else
                        {
                            throw new NotSupportedException("Not supported signal tag");
                        }
                    }
                    else
                    {
                        // The first case group sets _isL1Exissts, the second _isSinglePhaseExists
                        // and the third _isL12Exissts. The fourth sets _isDeltaPhaseExists, and
                        // the last sets both delta flags. Tags in no group, such as Freq, leave
                        // all flags unchanged.
                        switch (analogueSignal.ChannelIdentifier)
                        {
                            case ComtradeSignalsTags.VA:
                            case ComtradeSignalsTags.VAN:
                            case ComtradeSignalsTags.VL1:
                            case ComtradeSignalsTags.VL1N:
                            case ComtradeSignalsTags.UL1:
                            case ComtradeSignalsTags.UL1E:
                            case ComtradeSignalsTags.UR:
                            case ComtradeSignalsTags.VOLTAGE_V1:
                            case ComtradeSignalsTags.V1:
                            case ComtradeSignalsTags.IR:
                            case ComtradeSignalsTags.IA:
                            case ComtradeSignalsTags.IL1:
                            case ComtradeSignalsTags.CURRENT_I1:
                            case ComtradeSignalsTags.I1:
                            case ComtradeSignalsTags.IS:
                            case ComtradeSignalsTags.A:
                            case ComtradeSignalsTags.a:
                                _isL1Exissts = true;
                                break;
                            case ComtradeSignalsTags.VB:
                            case ComtradeSignalsTags.VBN:
                            case ComtradeSignalsTags.VL2:
                            case ComtradeSignalsTags.VL2N:
                            case ComtradeSignalsTags.UL2:
                            case ComtradeSignalsTags.UL2E:
                            case ComtradeSignalsTags.VOLTAGE_V2:
                            case ComtradeSignalsTags.US:
                            case ComtradeSignalsTags.V2:
                            case ComtradeSignalsTags.VC:
                            case ComtradeSignalsTags.VCN:
                            case ComtradeSignalsTags.VL3:
                            case ComtradeSignalsTags.VL3N:
                            case ComtradeSignalsTags.UL3:
                            case ComtradeSignalsTags.UL3E:
                            case ComtradeSignalsTags.VOLTAGE_V3:
                            case ComtradeSignalsTags.UT:
                            case ComtradeSignalsTags.V3:
                            case ComtradeSignalsTags.U:
                            case ComtradeSignalsTags.VS:
                            case ComtradeSignalsTags.Uen:
                            case ComtradeSignalsTags.VOLTAGE_VN:
                            case ComtradeSignalsTags.VN:
                            case ComtradeSignalsTags.Vn:
                            case ComtradeSignalsTags.V4:
                            case ComtradeSignalsTags.V5:
                            case ComtradeSignalsTags.VOLTAGE_V5:
                            case ComtradeSignalsTags.VDC:
                            case ComtradeSignalsTags.IB:
                            case ComtradeSignalsTags.IL2:
                            case ComtradeSignalsTags.CURRENT_I2:
                            case ComtradeSignalsTags.I2:
                            case ComtradeSignalsTags.IT:
                            case ComtradeSignalsTags.IC:
                            case ComtradeSignalsTags.IL3:
                            case ComtradeSignalsTags.CURRENT_I3:
                            case ComtradeSignalsTags.I3:
                            case ComtradeSignalsTags.IY:
                            case ComtradeSignalsTags.I:
                            case ComtradeSignalsTags.IG:
                            case ComtradeSignalsTags.IN:
                            case ComtradeSignalsTags.IE:
                            case ComtradeSignalsTags.IEP:
                            case ComtradeSignalsTags.CURRENT_IE:
                            case ComtradeSignalsTags.CURRENT_IN:
                            case ComtradeSignalsTags.B:
                            case ComtradeSignalsTags.b:
                            case ComtradeSignalsTags.C:
                            case ComtradeSignalsTags.c:
                            case ComtradeSignalsTags.N:
                            case ComtradeSignalsTags.n:
                            case ComtradeSignalsTags.Neutral:
                            case ComtradeSignalsTags.NEUTRAL:
                                _isSinglePhaseExists = true;
                                break;
                            case ComtradeSignalsTags.VAB:
                            case ComtradeSignalsTags.UL12:
                            case ComtradeSignalsTags.VOLTAGE_V12:
                            case ComtradeSignalsTags.VL12:
                            case ComtradeSignalsTags.V12:
                            case ComtradeSignalsTags.VRY:
                            case ComtradeSignalsTags.IL12:
                            case ComtradeSignalsTags.CURRENT_I12:
                            case ComtradeSignalsTags.I12:
                                _isL12Exissts = true;
                                break;
                            case ComtradeSignalsTags.VBC:
                            case ComtradeSignalsTags.VCA:
                            case ComtradeSignalsTags.UL23:
                            case ComtradeSignalsTags.VOLTAGE_V23:
                            case ComtradeSignalsTags.VL23:
                            case ComtradeSignalsTags.V23:
                            case ComtradeSignalsTags.VYB:
                            case ComtradeSignalsTags.UL31:
                            case ComtradeSignalsTags.VOLTAGE_V31:
                            case ComtradeSignalsTags.VL31:
                            case ComtradeSignalsTags.VBR:
                            // I23 is in this group, so it sets only _isDeltaPhaseExists, unlike
                            // IL23 and CURRENT_I23 below, which also set _isDeltaCurrentExists.
                            case ComtradeSignalsTags.I23:
                            case ComtradeSignalsTags.V31:
                                _isDeltaPhaseExists = true;
                                break;
                            case ComtradeSignalsTags.CURRENT_I23:
                            case ComtradeSignalsTags.IL23:
                            case ComtradeSignalsTags.IL31:
                            case ComtradeSignalsTags.CURRENT_I31:
                            case ComtradeSignalsTags.I31:
                                _isDeltaCurrentExists = true;
                                _isDeltaPhaseExists = true;
                                break;
                        }
                    }
                    #endregion
                }
            }

            //digital channels
            for (int i = 0; i < cnfigurationAndData.NumberOfDigitalChannels; i++)
            {
                // Digital lines follow the analogue ones directly. The one-based position i + 1 is
                // used as the index when the line has no index field. Any failure, including the
                // specific state-status ParsingException, is replaced here by a generic one.
                string[] digitalLineObjs = confReader.ReadLine().Split(new char[] { ',' });
                try
                {
                    cnfigurationAndData.DigitalSignals.Add(ParseOneDigitalChannel(i + 1, digitalLineObjs));
                }
                catch
                {
                    throw new ParsingException("Unable to parse digital channel from file");
                }
            }

            // Line frequency is the first field, parsed with the invariant culture, so '.' is the
            // decimal separator.
            string[] lNomFreqStrArr = confReader.ReadLine().Split(new char[] { ',' });
            cnfigurationAndData.Frequency = float.Parse(lNomFreqStrArr[0], CultureInfo.InvariantCulture);

            // The first field is stored as NumberOfSamples. After it exactly one line is read as
            // the rate line, whatever that number is.
            string[] numberOfSamplesStrArr = confReader.ReadLine().Split(new char[] { ',' });
            cnfigurationAndData.NumberOfSamples = int.Parse(numberOfSamplesStrArr[0], CultureInfo.InvariantCulture);

            string[] sampleRateAndEndSampleNumberStrArr = confReader.ReadLine().Split(new char[] { ',' });
            // GetSampleInfo gives the samples per second and the end sample number; EndSample sets
            // the record count of the data readers.
            Tuple<float, int> tup = GetSampleInfo(sampleRateAndEndSampleNumberStrArr);

            cnfigurationAndData.SampleRatePerSec = tup.Item1;
            cnfigurationAndData.EndSample = tup.Item2;
            
            string[] startTimeStrArr = confReader.ReadLine().Split(new char[] { ',' });
            cnfigurationAndData.StartTime = ConvertTimeSTRToPQZDateTime(startTimeStrArr);

            // The line after the start time is read and discarded.
            confReader.ReadLine();

            // EndTime is the time of the last sample. With EndSample 1000 and 5000 samples per
            // second it is StartTime plus 999 / 5000 = 0.1998 s. With a zero rate EndTime is not
            // set here.
            if (cnfigurationAndData.SampleRatePerSec != 0)
            {
                cnfigurationAndData.EndTime =
                cnfigurationAndData.StartTime +
                    TelroLor.PQZTimeSpan.FromSeconds(((double)(cnfigurationAndData.EndSample - 1) / cnfigurationAndData.SampleRatePerSec));
            }

            // In local-time mode, the zone's UTC offset at each instant is subtracted from that
            // time, so start and end on opposite sides of a daylight-saving change get different
            // offsets. EndTime must already be computed so both are shifted.
            if (_isSaveInLocalTime)
            {
                var offset = _timeZoneInfo.GetUtcOffset(cnfigurationAndData.StartTime.DateTime);
                cnfigurationAndData.StartTime = new PQZDateTime(cnfigurationAndData.StartTime.DateTime - offset);
                offset = _timeZoneInfo.GetUtcOffset(cnfigurationAndData.EndTime.DateTime);
                cnfigurationAndData.EndTime = new PQZDateTime(cnfigurationAndData.EndTime.DateTime - offset);
            }

            string[] dataFile = confReader.ReadLine().Split(new char[] { ',' });
            cnfigurationAndData.DataFileType = GetDataFileType(dataFile);            

            string timeMultFactor;
            float d;

            // The time multiplier line is optional: a missing line (null), an empty one, or one
            // that does not parse as a number gives 1.
            timeMultFactor = confReader.ReadLine();

            // The whole line is tested with NumberStyles.Any, which also accepts thousands
            // separators. Only its first comma field is then parsed as the factor.
            bool isFloat = float.TryParse(timeMultFactor, System.Globalization.NumberStyles.Any, CultureInfo.InvariantCulture, out d);

            if (String.IsNullOrEmpty(timeMultFactor) || !isFloat)
            {
                cnfigurationAndData.TimeStampMultFactor = 1;
            }
            else
            {
                string[] stTiMulFacStrArr = timeMultFactor.Split(new char[] { ',' });
                cnfigurationAndData.TimeStampMultFactor = float.Parse(stTiMulFacStrArr[0], CultureInfo.InvariantCulture);
            }

            // A parsed factor of 0 is also replaced by 1, so the factor is never 0 when this
            // method returns.
            if (cnfigurationAndData.TimeStampMultFactor == 0)
            {
                cnfigurationAndData.TimeStampMultFactor = 1;
            }

            // Offset line: the first field is the UTC offset and the second the local offset. Both
            // times then move back by the UTC offset, on top of any local-time shift above.
            var offsetStr = confReader.ReadLine();

            if (!String.IsNullOrEmpty(offsetStr))
            {
                // If the second field is missing or either conversion throws, this happens before
                // the times are shifted. The catch then leaves StartTime and EndTime as they were
                // and sets both offsets to zero.
                try
                {
                    var offsetStrList = offsetStr.Split(new char[] { ',' });
                    cnfigurationAndData.UTCOffset = ConvertOffsetSTRToPQZTimeSpane(offsetStrList[0]);
                    cnfigurationAndData.LocalOffset = ConvertOffsetSTRToPQZTimeSpane(offsetStrList[1]);
                    cnfigurationAndData.StartTime -= cnfigurationAndData.UTCOffset;
                    cnfigurationAndData.EndTime -= cnfigurationAndData.UTCOffset;
                }
                catch
                {
                    cnfigurationAndData.UTCOffset = PQZTimeSpan.Zero;
                    cnfigurationAndData.LocalOffset = PQZTimeSpan.Zero;
                }
            }
            else
            {
                cnfigurationAndData.UTCOffset = PQZTimeSpan.Zero;
                cnfigurationAndData.LocalOffset = PQZTimeSpan.Zero;
            }

            return cnfigurationAndData;
        }

        /// <summary>
        /// Builds one digital channel from its comma-split line. Exactly five fields are read as
        /// index, identifier, phase, component and state status. Any other count takes the index
        /// from digitalIndex and sets the state to NormalState.
        /// </summary>
        private ComtradeDigitalSignal ParseOneDigitalChannel(int digitalIndex, string[] digitalLineObjs)
        {
            ComtradeDigitalSignal oneDigitalSignal = new ComtradeDigitalSignal();

            if (digitalLineObjs.Length == 5)
            {
                // A non-numeric index makes int.Parse throw, which the caller replaces with its
                // generic ParsingException.
                oneDigitalSignal.ChannelIndex = int.Parse(digitalLineObjs[0], CultureInfo.InvariantCulture);
                oneDigitalSignal.ChannelIdentifier = digitalLineObjs[1];
                oneDigitalSignal.PhaseIdentifier = digitalLineObjs[2];
                oneDigitalSignal.ComponentMonitored = digitalLineObjs[3];
                StateStatus resultOfStringParseFromStateStatus;
                // Enum.TryParse here is case-sensitive and also accepts a numeric string. A name
                // matching no StateStatus member gives the ParsingException below, whose message
                // the caller then replaces.
                bool isSuccessStateStatus = System.Enum.TryParse(digitalLineObjs[4], out resultOfStringParseFromStateStatus);
                if (!isSuccessStateStatus)
                {
                    throw new ParsingException(@"Channel State Status must be from { NotNormalState, NormalState }");
                }
                else
                {
                    oneDigitalSignal.StateStatus = resultOfStringParseFromStateStatus;
                }
            }

            else
            {
                oneDigitalSignal.ChannelIndex = digitalIndex;
                // Split always returns at least one field, so the default case handles six or
                // more. Fields after the third are ignored, and a missing phase or component
                // becomes an empty string; for example "TRIP,A" gives identifier TRIP, phase A and
                // an empty component.
                switch (digitalLineObjs.Length)
                {
                    case 1:
                        oneDigitalSignal.ChannelIdentifier = digitalLineObjs[0];
                        oneDigitalSignal.PhaseIdentifier = "";
                        oneDigitalSignal.ComponentMonitored = "";
                        oneDigitalSignal.StateStatus = StateStatus.NormalState;
                        break;
                    case 2:
                        oneDigitalSignal.ChannelIdentifier = digitalLineObjs[0];
                        oneDigitalSignal.PhaseIdentifier = digitalLineObjs[1];
                        oneDigitalSignal.ComponentMonitored = "";
                        oneDigitalSignal.StateStatus = StateStatus.NormalState;
                        break;
                    case 3:
                        oneDigitalSignal.ChannelIdentifier = digitalLineObjs[0];
                        oneDigitalSignal.PhaseIdentifier = digitalLineObjs[1];
                        oneDigitalSignal.ComponentMonitored = digitalLineObjs[2];
                        oneDigitalSignal.StateStatus = StateStatus.NormalState;
                        break;
                    case 4:
                        oneDigitalSignal.ChannelIdentifier = digitalLineObjs[0];
                        oneDigitalSignal.PhaseIdentifier = digitalLineObjs[1];
                        oneDigitalSignal.ComponentMonitored = digitalLineObjs[2];
                        oneDigitalSignal.StateStatus = StateStatus.NormalState;
                        break;
                    default:
                        oneDigitalSignal.ChannelIdentifier = digitalLineObjs[0];
                        oneDigitalSignal.PhaseIdentifier = digitalLineObjs[1];
                        oneDigitalSignal.ComponentMonitored = digitalLineObjs[2];
                        oneDigitalSignal.StateStatus = StateStatus.NormalState;
                        break;
                }


            }

            return oneDigitalSignal;
        }
        #endregion
    }
}
