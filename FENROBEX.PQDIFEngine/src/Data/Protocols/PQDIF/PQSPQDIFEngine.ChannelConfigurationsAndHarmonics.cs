/*
 * Builds configuration entries and channel data blocks for a PQDIF engine from a sampled waveform.
 * The configuration helpers add key/value pairs to a ConfigurationParameterAndValueContainer; most
 * keys carry a channel number, while the frequency nominal uses a StandardConfiguration with no
 * channel number. GetFrequencyAndSampleRate finds the samples per cycle from sign changes in one
 * channel's waveform, then derives the frequency and the number of whole cycles.
 * BuildChannelHarmonics runs an FFT on each cycle, stores every bin as scaled integers and
 * estimates the channel's steady RMS. BuildFrequencyChannel encodes one frequency value repeated
 * over runs of cycles.
 */
using MathNet.Numerics.IntegralTransforms;
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using System;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Data.Protocols.PQDIF
{
    public partial class PQSPQDIFEngine
    {
        /// <summary>
        /// Adds eight entries for one virtual channel, each keyed by a ChannelConfiguration that
        /// carries virtualChannelNumber. Only the tag, the name, the nominal and the phase come
        /// from the arguments; the in-use flag, both gains and the quantity measured are fixed
        /// values.
        /// </summary>
        private static void BuildVirtualChannelConfigurations(ConfigurationParameterAndValueContainer configurationContianer
                                                            , UInt32 virtualChannelNumber
                                                            , TagConfigEnum channelTag
                                                            , ChannelTypeEnum channelType
                                                            , double channelNominal)
        {
            ChannelConfiguration cv_channelConfigurationCommon_channelInUse = new ChannelConfiguration(StandardConfigurationEnum.ChannelInUse
                                                                                                        , FENROBEXType.BOOL
                                                                                                        , virtualChannelNumber);
            FENROBEXValue<bool> v_channelValue_channelInUse = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);

            configurationContianer.Add(cv_channelConfigurationCommon_channelInUse, v_channelValue_channelInUse);

            //////////////////////////////////////////

            ChannelConfiguration cv_channelConfiguration_physicalChannelType = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelTag  //269
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , virtualChannelNumber);
            // The (byte) cast keeps only the low eight bits of the enum's value, which matches the
            // UINT1 type declared on the key.
            FENROBEXValue<byte> v_channelValue_physicalChannelType = new FENROBEXValue<byte>((byte)channelTag, FENROBEXType.UINT1);

            configurationContianer.Add(cv_channelConfiguration_physicalChannelType, v_channelValue_physicalChannelType);

            //////////////////////////////////////////

            ChannelConfiguration cv_channelConfiguration_physicalChannelName = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelName  //359
                                                                                                        , FENROBEXType.STRING
                                                                                                        , virtualChannelNumber);
            // Enum.ToString gives the member's identifier text, and a value with no named member
            // gives its number as text.
            FENROBEXValue<string>  v_channelValue_physicalChannelName = new FENROBEXValue<string>(channelTag.ToString(), FENROBEXType.STRING);

            configurationContianer.Add(cv_channelConfiguration_physicalChannelName, v_channelValue_physicalChannelName);

            //////////////////////////////////////////

            ChannelConfiguration cv_channelConfiguration_channelNominalValue = new ChannelConfiguration(StandardConfigurationEnum.ChannelNominalValue  //271
                                                                                                        , FENROBEXType.REAL8
                                                                                                        , virtualChannelNumber);
            FENROBEXValue<double> v_channelValue_channelNominalValue = new FENROBEXValue<double>(channelNominal, FENROBEXType.REAL8);

            configurationContianer.Add(cv_channelConfiguration_channelNominalValue, v_channelValue_channelNominalValue);

            ///////////////////////////////////////// COMMONS                      

            ChannelConfiguration cv_channelConfiguration_gainValueAppliedToChannel = new ChannelConfiguration(StandardConfigurationEnum.GainValueAppliedToChannelData  //267
                                                                                                        , FENROBEXType.UINT4
                                                                                                        , virtualChannelNumber);
            // Gain value and gain units are both fixed at 1, whatever the channel arguments are.
            FENROBEXValue<UInt32> v_channelValue_gainValueAppliedToChannel = new FENROBEXValue<UInt32>(1, FENROBEXType.UINT4);

            configurationContianer.Add(cv_channelConfiguration_gainValueAppliedToChannel, v_channelValue_gainValueAppliedToChannel);

            ChannelConfiguration cv_channelConfiguration_gainUnitsAppliedToChannel = new ChannelConfiguration(StandardConfigurationEnum.GainUnitsAppliedToChannelData  //268
                                                                                                        , FENROBEXType.UINT4
                                                                                                        , virtualChannelNumber);
            FENROBEXValue<UInt32> v_channelValue_gainUnitsAppliedToChannel = new FENROBEXValue<UInt32>(1, FENROBEXType.UINT4);

            configurationContianer.Add(cv_channelConfiguration_gainUnitsAppliedToChannel, v_channelValue_gainUnitsAppliedToChannel);

            ChannelConfiguration cv_channelConfiguration_quantityMeasured = new ChannelConfiguration(StandardConfigurationEnum.QuantityMeasured  //276
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , virtualChannelNumber);
            FENROBEXValue<byte> v_channelValue_quantityMeasured = new FENROBEXValue<byte>(0x03, FENROBEXType.UINT1);

            configurationContianer.Add(cv_channelConfiguration_quantityMeasured, v_channelValue_quantityMeasured);

            ChannelConfiguration cv_channelConfiguration_phase = new ChannelConfiguration(StandardConfigurationEnum.Phase  //270
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , virtualChannelNumber);
            // The phase entry is the ChannelTypeEnum value narrowed to a byte, so the channel type
            // serves as the phase code.
            FENROBEXValue<byte> v_channelValue_phase = new FENROBEXValue<byte>((byte)channelType, FENROBEXType.UINT1);

            configurationContianer.Add(cv_channelConfiguration_phase, v_channelValue_phase);
        }

        /// <summary>
        /// Links a virtual channel to a physical channel number and sets its ideal-to-nominal
        /// scaling factor to 1.0. Both keys carry virtualChannelNumber; physicalChannelNumber is
        /// only the stored value.
        /// </summary>
        private static void BuildVIRAndCOEF(ConfigurationParameterAndValueContainer configurationContianer
                                            , UInt32 physicalChannelNumber
                                            , UInt32 virtualChannelNumber)
        {
            ChannelConfiguration cv_channelConfiguration_physicalChannelNumberAssociatedWithChannel = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelNumberAssociatedWithChannel
                                                                                                            , FENROBEXType.UINT4
                                                                                                            , virtualChannelNumber);
            ChannelConfiguration cv_channelConfiguration_scalingFactorForIdealRangeToNominalRange = new ChannelConfiguration(StandardConfigurationEnum.ScalingFactorForIdealRangeToNominalRange
                                                                                                            , FENROBEXType.REAL4
                                                                                                            , virtualChannelNumber);
            FENROBEXValue<UInt32> v_channelValue_physicalChannelNumberAssociatedWithChannel = new FENROBEXValue<UInt32>(physicalChannelNumber, FENROBEXType.UINT4);
            FENROBEXValue<float> v_channelValue_scalingFactorForIdealRangeToNominalRange = new FENROBEXValue<float>((float)1, FENROBEXType.REAL4);

            configurationContianer.Add(cv_channelConfiguration_physicalChannelNumberAssociatedWithChannel, v_channelValue_physicalChannelNumberAssociatedWithChannel);
            configurationContianer.Add(cv_channelConfiguration_scalingFactorForIdealRangeToNominalRange, v_channelValue_scalingFactorForIdealRangeToNominalRange);
        }

        /// <summary>
        /// Adds the entries for the dedicated FREQUENCY_CHANNEL. It is a set like the one for
        /// virtual channels, but it adds a units entry and a reference-channel entry and has no
        /// name, no gains and no per-channel nominal.
        /// </summary>
        private void BuildFrequencyConfigurations(ref ConfigurationParameterAndValueContainer configurationContainer, double frequencyNominal)
        {
            //277
            ChannelConfiguration cv_channelConfiguration_quantityUnits = new ChannelConfiguration(StandardConfigurationEnum.QuantityUnits
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , FREQUENCY_CHANNEL);
            // The quantity-units code 0x04 and the quantity-measured code 0x03 below are fixed;
            // the caller supplies only the nominal.
            FENROBEXValue<byte> v_channelValue_quantityUnits = new FENROBEXValue<byte>(0x04, FENROBEXType.UINT1);

            configurationContainer.Add(cv_channelConfiguration_quantityUnits, v_channelValue_quantityUnits);

            //265
            ChannelConfiguration cv_channelConfigurationCommon_channelInUse = new ChannelConfiguration(StandardConfigurationEnum.ChannelInUse
                                                                                                        , FENROBEXType.BOOL
                                                                                                        , FREQUENCY_CHANNEL);
            FENROBEXValue<bool> v_channelValue_channelInUse = new FENROBEXValue<bool>(true, FENROBEXType.BOOL);

            configurationContainer.Add(cv_channelConfigurationCommon_channelInUse, v_channelValue_channelInUse);

            //269
            ChannelConfiguration cv_channelConfiguration_physicalChannelType = new ChannelConfiguration(StandardConfigurationEnum.PhysicalChannelTag  //269
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , FREQUENCY_CHANNEL);
            FENROBEXValue<byte> v_channelValue_physicalChannelType = new FENROBEXValue<byte>((byte)TagConfigEnum.FREQUENCY, FENROBEXType.UINT1);

            configurationContainer.Add(cv_channelConfiguration_physicalChannelType, v_channelValue_physicalChannelType);

            //281
            StandardConfiguration cv_channelConfiguration_channelNominalValue = new StandardConfiguration(StandardConfigurationEnum.NominalValue
                                                                                                        , FENROBEXType.REAL8);
            // Unlike the other entries, the nominal frequency is keyed by a StandardConfiguration
            // with no channel number, so it is not tied to FREQUENCY_CHANNEL or any other channel.
            FENROBEXValue<double> v_channelValue_channelNominalValue = new FENROBEXValue<double>(frequencyNominal, FENROBEXType.REAL8);

            configurationContainer.Add(cv_channelConfiguration_channelNominalValue, v_channelValue_channelNominalValue);

            //276
            ChannelConfiguration cv_channelConfiguration_quantityMeasured = new ChannelConfiguration(StandardConfigurationEnum.QuantityMeasured  //276
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , FREQUENCY_CHANNEL);
            FENROBEXValue<byte> v_channelValue_quantityMeasured = new FENROBEXValue<byte>(0x03, FENROBEXType.UINT1);

            configurationContainer.Add(cv_channelConfiguration_quantityMeasured, v_channelValue_quantityMeasured);

            //270
            ChannelConfiguration cv_channelConfiguration_phase = new ChannelConfiguration(StandardConfigurationEnum.Phase  //270
                                                                                                        , FENROBEXType.UINT1
                                                                                                        , FREQUENCY_CHANNEL);
            FENROBEXValue<byte> v_channelValue_phase = new FENROBEXValue<byte>((byte)ChannelTypeEnum.Freq, FENROBEXType.UINT1);

            configurationContainer.Add(cv_channelConfiguration_phase, v_channelValue_phase);

            //282
            ChannelConfiguration cv_channelConfiguration_frequencyReferenceChannel = new ChannelConfiguration(StandardConfigurationEnum.FrequencyReferenceChannel
                                                                                                        , FENROBEXType.UINT2
                                                                                                        , FREQUENCY_CHANNEL);
            // The reference channel is the fixed number 192 and is not taken from any argument.
            FENROBEXValue<UInt16> v_channelValue_frequencyReferenceChannel = new FENROBEXValue<UInt16>(192, FENROBEXType.UINT2);

            configurationContainer.Add(cv_channelConfiguration_frequencyReferenceChannel, v_channelValue_frequencyReferenceChannel);
        }

        /// <summary>
        /// Unwraps the values in order. Each element must be a FENROBEXValue&lt;float&gt;; any
        /// other element, including null, makes the loop throw. An empty list gives an empty
        /// result.
        /// </summary>
        private List<float> ConvertBaseValueToListFload(List<BaseValue> values)
        {
            List<float> cv_result = new List<float>();

            foreach (BaseValue cv_item in values)
            {
                cv_result.Add(((FENROBEXValue<float>)cv_item).Value);
            }

            return cv_result;
        }

        /// <summary>
        /// The recieved waveform data must be from a single channel
        /// </summary>       
        private void GetFrequencyAndSampleRate(List<float> data, List<TelroLor.PQZDateTime> timeStamps, out double frequency, out Int32 sampleRate, out UInt32 numberOfCycles)
        {
            // Samples and time stamps are indexed by the same position later, so a length mismatch
            // is rejected up front.
            if (data.Count != timeStamps.Count)
            {
                throw new ArgumentException("data and time stamps must have same number of values");
            }

            if (data.Count < PQSPQDIFEngine.MIN_NUMBER_FOR_SAMPLE_WAVEFORM)
            {
                throw new ArgumentException("data vector must have minimum number of values");
            }                    

            // Moves to the first sign change. The loop stops at the i where data[i] and data[i+1]
            // differ in sign or one of them is zero, since their product is then not positive.
            int i = 0;
            for (; i < data.Count - 1 && data[i] * data[i + 1] > 0; i++)
            {
            }

            sampleRate = 0;

            //Check the sample rate use full cycles
            i++;
            //count the fill cycle sample rate
            for (; i < data.Count - 1 && data[i] * data[i + 1] > 0; i++)
            {
                // Each step counts one same-sign neighbour pair inside the first complete half
                // cycle after the crossing.
                sampleRate++;
            }

            // Steps past the second crossing and adds the next half cycle's pairs to the same
            // total, so sampleRate then holds the pairs of two consecutive half cycles.
            i++;
            //count last in complacated sample rate
            for (; i < data.Count - 1 && data[i] * data[i + 1] > 0; i++)
            {
                sampleRate++;
            }

            //Because of binning
            sampleRate += 2;

            // A half cycle of n samples has n−1 same-sign pairs, so adding 2 turns the pair count
            // of two half cycles into samples per cycle. Example [-1,-1,1,1,1,1,-1,-1,-1,-1,1]:
            // the first loop stops at i=1, the second counts 3 pairs (indices 2–5), the third 3
            // more (6–9), and 6+2=8. The span is timed from the first stamp, not from the
            // crossing, so it equals one period only for evenly spaced stamps.
            double duration = (timeStamps[sampleRate] - timeStamps[0]).TotalSeconds;            

            // The frequency is the reciprocal of that one-cycle span; for example, 8 samples
            // spanning 0.02 s give 50 Hz.
            frequency = 1 / duration;

            // Whole cycles in the buffer, rounded down: 256 samples at 8 per cycle give 32, and
            // 260 samples also give 32.
            UInt32 sampRateEven = (UInt32)Math.Floor((double)data.Count / sampleRate);

            numberOfCycles = sampRateEven;
        }       

        /// <summary>
        /// Splits data into consecutive windows of numOfSamplesPerCycle samples and transforms each
        /// with an FFT. It appends every bin's real and imaginary parts, as scaled integers, to
        /// that bin's series. multFactor is the divisor used for those integers. channelNominal is
        /// the mean RMS over the leading run of windows whose RMS stays close to the previous one.
        /// The method returns null, with both outs NaN, when a cycle has fewer than
        /// MIN_NUM_OF_SAMPLES_IN_CYCLE samples.
        /// </summary>
        public ChannelHarmonicsAverage BuildChannelHarmonics(List<float> data, double freqNominal, int numOfSamplesPerCycle, out float multFactor, out double channelNominal)
        {
            multFactor = float.NaN;
            channelNominal = double.NaN;
            double m_dRmsValue = 0;

            if (numOfSamplesPerCycle < MIN_NUM_OF_SAMPLES_IN_CYCLE)
            {
                return null;
            }

            ChannelHarmonicsAverageXYFormatedData cv_harmonicsData = new ChannelHarmonicsAverageXYFormatedData();
           
            List<HarmonicData> cv_harmonicsDataSeries = new List<HarmonicData>();                      

            // Creates one series per FFT bin from 0 up to numOfSamplesPerCycle/2 − 1 (integer
            // division). For example, 128 samples give 64 series, and bin 0 holds the DC
            // component.
            for (int i = 0; i < (numOfSamplesPerCycle / 2); i++)
            {
                HarmonicData cv_harmonicData = new HarmonicData();

                cv_harmonicsDataSeries.Add(cv_harmonicData);
            }

            // The factor is computed once from the whole data list, so the integers of every
            // window share one scale.
            multFactor = BuildMultiFactor(data);

            int count = 0;
            double oldRms = double.NaN;
            for (int i = 0; i < data.Count; i += numOfSamplesPerCycle)
            {
                // Stops before a window that would run past the end; for example, 300 samples at
                // 128 per cycle give two windows and drop the last 44 samples.
                if (data.Count - i < numOfSamplesPerCycle)
                    break;

                double rms = 0;

                float[] cv_arrayOfData = new float[numOfSamplesPerCycle];

                for (int j = 0; j < numOfSamplesPerCycle; j++)
                {
                    cv_arrayOfData[j] = data[i + j];
                }

                System.Numerics.Complex[] fft = new System.Numerics.Complex[cv_arrayOfData.Length];

                for (int j = 0; j < cv_arrayOfData.Length; j++)
                {
                    fft[j] = new System.Numerics.Complex((double)cv_arrayOfData[j], 0.0);
                }

                // With NoScaling, bin k of a sine with amplitude A that completes k cycles in the
                // window has magnitude N·A/2 (for 0 < k < N/2). The sqrt(2)/N factor below relies
                // on this unscaled form.
                Fourier.Forward(fft, FourierOptions.NoScaling);

                double[] cv_harmonicsValues = new double[cv_arrayOfData.Length];

                // Packs bins 0 to N/2−1 as interleaved pairs: index 2k holds bin k's real part and
                // 2k+1 its imaginary part. The upper half of the spectrum, which is a mirror of
                // the lower half for real input, is dropped.
                for (int i1 = 0; i1 < fft.Length/2; i1++)
                {                    
                    cv_harmonicsValues[i1 * 2] = fft[i1].Real;
                    cv_harmonicsValues[i1 * 2 + 1] = fft[i1].Imaginary;

                }
                // sqrt(2)/N turns an unscaled bin into an RMS value. For example, amplitude 100
                // over N=128 gives magnitude 6400, and 6400·1.4142/128 ≈ 70.71, which is 100/√2.
                float multValue = (float)(Math.Sqrt(2)) / cv_arrayOfData.Length;

                for (int i1 = 0; i1 + 1 < cv_arrayOfData.Length; i1 += 2)
                {                  
                    //Calculate value and multiply by sqrt*2 and divaide by num of harmonics
                    cv_harmonicsValues[i1] = cv_harmonicsValues[i1] * multValue;
                    cv_harmonicsValues[i1 + 1] = cv_harmonicsValues[i1 + 1] * multValue;

                    double real = cv_harmonicsValues[i1];
                    double im = cv_harmonicsValues[i1 + 1];                    
                                           

                    // Bin 0 is the DC component, so it is left out. Bins 1 and up add their
                    // squared RMS, and the later square root gives the window's RMS from these
                    // bins.
                    if (i1 != 0)
                    {
                        var x = real * real + im * im;                        
                        rms += x;
                    }

                    int cv_convertReal, cv_convertImaginary;
                    // A NaN sample enters every FFT sum and makes the outputs NaN, so those parts
                    // are stored as 0 instead of being converted.
                    if (double.IsNaN(real) || double.IsNaN(im))
                    {
                        cv_convertReal = 0;
                        cv_convertImaginary = 0;
                    }
                    else if ( multFactor != 0)
                    {
                        // multFactor is ten times the peak absolute sample, and an RMS-scaled part
                        // can't exceed √2 times the peak, so each ratio stays within about ±0.14
                        // before it is multiplied by TWO23 − 1.
                        cv_convertReal = (int)((real / multFactor) * (TWO23 - 1));
                        cv_convertImaginary = (int)((im / multFactor) * (TWO23 - 1));
                    }
                    else
                    {
                        // This branch is reached only when every sample is 0, so the bins and the
                        // stored integers are 0 too.
                        cv_convertReal = (int)(real * (TWO23 - 1));
                        cv_convertImaginary = (int)(im * (TWO23 - 1));
                    }

                    // Each window adds one entry with a cycle count of 1 to every bin's series, so
                    // after W windows each series holds W X/Y pairs.
                    cv_harmonicsDataSeries[i1 / 2].Cycles.Add((UInt16)1);
                    cv_harmonicsDataSeries[i1 / 2].XParams.Add(cv_convertReal);
                    cv_harmonicsDataSeries[i1 / 2].YParams.Add(cv_convertImaginary);  
                }

                // The nominal is settled only once; after that, windows are still transformed, but
                // their RMS is no longer tracked.
                if (double.IsNaN(channelNominal))
                {
                    rms = Math.Sqrt(rms);
                    // A window is accepted while |old − new| / old stays within
                    // MAX_RMS_VALUE_IN_PERECNTAGE; for example, 230 then 231 gives about 0.0043.
                    // The first window beyond that fixes the nominal as the mean of the windows
                    // accepted so far.
                    if (double.IsNaN(oldRms) || Math.Abs((oldRms - rms) / oldRms) <= MAX_RMS_VALUE_IN_PERECNTAGE)
                    {
                        oldRms = rms;
                        m_dRmsValue += rms;
                        count++;
                    }
                    else
                    {
                        channelNominal = m_dRmsValue / count;
                    }
                }
                
            }

            // The series are registered in bin order, so index i is the harmonic number.
            for (int i = 0; i < cv_harmonicsDataSeries.Count; i++)
            {
                cv_harmonicsData.AddHarmonic(i, cv_harmonicsDataSeries[i]);
            }

            // If no window broke the run, the nominal is the mean RMS of all windows. With no
            // complete window, count is 0 and 0/0 leaves it NaN.
            if (double.IsNaN(channelNominal))
            {
                channelNominal = (m_dRmsValue / count);
            }                      
           
            // The block is built with FREQUENCY_CHANNEL and multFactor, and the serialised
            // harmonic series become its Data.
            ChannelHarmonicsAverage cv_channelHarmonicsAverage = new ChannelHarmonicsAverage(
                                                                                                    false
                                                                                                    , 1
                                                                                                    , null
                                                                                                    , FREQUENCY_CHANNEL
                                                                                                    , multFactor
                                                                                                    , 0)
            {
                Data = cv_harmonicsData.GetRawData()
            };

            return cv_channelHarmonicsAverage;
        }

        /// <summary>
        /// Encodes one frequency value for a chunk and repeats it over runs of cycles. The value is
        /// derived by comparing how long the chunk lasted with the time numberOfCycles nominal
        /// cycles should take. With zero cycles, the channel is returned without Data.
        /// </summary>
        public ChannelSimpleAnalogue32 BuildFrequencyChannel(UInt32 numberOfCycles ,double frequenctNominal, double chunkDuration)
        {
            ChannelSimpleAnalogue32 cv_channelSimple = new
                                            ChannelSimpleAnalogue32(true
                                                                                                    , 1
                                                                                                    , null
                                                                                                    , FREQUENCY_CHANNEL
                                                                                                    , null
                                                                                                    , null
                                                                                                    , null);

            // Despite its name, this is the span of all numberOfCycles nominal cycles in
            // nanoseconds: 50 Hz and 10 cycles give 0.02 · 1e9 · 10 = 2e8.
            double fTimeForOneCycleInNanoSec = 1 / frequenctNominal * 1e+9 * numberOfCycles;            

            // This is the ratio of the chunk's duration to that expected span. It is a plain
            // number only if chunkDuration is in nanoseconds; for example, 2.02e8 against 2e8
            // gives 1.01.
            double partOfOneSec = chunkDuration / fTimeForOneCycleInNanoSec;

            // Dividing the nominal by the ratio gives the frequency the chunk implies (50 / 1.01 ≈
            // 49.5). That frequency is then scaled by (2^31 − 1) / FREQ_MULTIPLY_FACTOR and
            // truncated toward zero into an Int32.
            int cv_valueToAdd = (int)((frequenctNominal / partOfOneSec) * (Math.Pow(2.0, 31.0) - 1) / FREQ_MULTIPLY_FACTOR);

            if (numberOfCycles > 0)
            {
                // Each run's cycle count is a UInt16, so long spans are split: 70000 cycles give
                // runs of 65535 and 4465, all carrying the same value.
                UInt16 cyclesCanBeWritten = UInt16.MaxValue;

                List<UInt16> cv_cycleCounts = new List<UInt16>();
                List<Int32> cv_cycleValues = new List<int>();

                while (numberOfCycles > 0)
                {
                    // Only the last run can be shorter. Once lowered, the cap equals the
                    // remainder, so the next subtraction ends the loop.
                    if (numberOfCycles < cyclesCanBeWritten)
                    {
                        cyclesCanBeWritten = (UInt16)numberOfCycles;
                    }

                    cv_cycleCounts.Add(cyclesCanBeWritten);
                    cv_cycleValues.Add(cv_valueToAdd);
                    numberOfCycles -= cyclesCanBeWritten;
                }

                // Counts and values pair up by position, one value per run.
                ChannelSimpleAnalogue32FormatedData cv_simleData = new ChannelSimpleAnalogue32FormatedData(cv_cycleCounts, cv_cycleValues);

                cv_channelSimple.Data = cv_simleData.GetRawData();
            }           

            return cv_channelSimple;
        }

        /// <summary>
        /// Returns ten times the largest absolute non-NaN sample, or NaN when the list is empty or
        /// all NaN; for example, samples from −325 to 310 give 3250.
        /// </summary>
        private float BuildMultiFactor(List<float> data)
        {
            var x = data.Where(p => !float.IsNaN(p));

            if (x.Count() == 0)
            {
                return float.NaN;
            }

            float max = x.Max();
            float min = x.Min();                      

            return (float)(Math.Max(Math.Abs(max), Math.Abs(min)) * 10);
        }
    }
}
