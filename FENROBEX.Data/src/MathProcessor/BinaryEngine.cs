/*
 * Estimates the frequency of sampled AC waveforms, encodes it as fixed-point frequency channels,
 * and turns per-cycle waveforms into harmonic channels and back. The main estimator compares the
 * fundamental phase of two consecutive nominal-length cycles (FindFreqDev) and converts the phase
 * step into a frequency offset. It then refines that offset by cubic-spline resampling the samples
 * so that one cycle at the current estimate fits the nominal sample count, and measuring again.
 * Zero-crossing routines offer a second estimator that works in 0.2 s blocks. Harmonic builders
 * take a DFT or FFT of each cycle, scale bins by √2/N into RMS phasors, and append per-harmonic
 * cycle records. Some methods change their inputs: FindFrequencyForCycleFromSampleDuration
 * consumes the caller's list, and ConvertToComtradeSamples removes key 0 from the caller's
 * dictionary.
 */
using FENROBEX.Data.Binary.Chunks.Data.Channels.HarmonicAverage;
using FENROBEX.Data.Binary.Chunks.Data.Channels.SimpleAnalogue;
using FENROBEX.Data.Common.Data;
using FENROBEX.Data.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Numerics;
using FENROBEX.Data.MathProcessor.FFT;
using FENROBEX.Data.Common;
using FENROBEX.Data.FileProcess;
using MathNet.Numerics;

namespace FENROBEX.Data.MathProcessor
{
    public static class BinaryEngine
    {
        #region FrequencyBinaryChannel
        /// <summary>
        /// Serves two purposes. It is the divisor of the fixed-point frequency code, where
        /// frequency*(2^31-1)/100 maps 0–100 Hz onto the positive int range. It is also the percent
        /// divisor in the ±30% gates. Example: 50 Hz gives 50*2147483647/100 = 1073741823.5, which
        /// truncates to 1073741823.
        /// </summary>
        private const double FREQ_MULTIPLY_FACTOR = 100.0;

        /// <summary>
        /// Read as a cycle count in three places: the number of accepted periods
        /// FindFrequencyNominalFromZeroCrossing gathers, the cycles per record for 50 Hz in
        /// BuildFrequencyChannel, and the starting per-block count in the zero-crossing channel
        /// builder.
        /// </summary>
        private const int NUMBER_OF_CYCLES_TO_FIND_NOMINAL = 10;

        /// <summary>
        /// A percent applied through FREQ_MULTIPLY_FACTOR. A period reading is kept only if it lies
        /// strictly inside reference ±30%, for example between 35 and 65 Hz when the reference is
        /// 50 Hz.
        /// </summary>
        private const double MAXIMUM_DIFF_FROM_LAST_FREQUENCY_SAMPLE_PERCENTAGE = 30;

        private const ushort NUMBER_OF_CYCLES_FOR_50_HZ = 10;

        /// <summary>
        /// 12 cycles at 60 Hz and 10 cycles at 50 Hz both span 0.2 s, so every record in
        /// BuildFrequencyChannel covers the same time.
        /// </summary>
        private const ushort NUMBER_OF_CYCLES_FOR_60_HZ = 12;

        /// <summary>
        /// Used by GetAngleBetweenPIAndMinusPI as the wrap step when folding angles into [-π, π].
        /// </summary>
        public static double TWOPI = 2 * Math.PI;
        /// <summary>
        /// Converts microsecond sample durations into rates. For example, 1e6 / 156.25 µs = 6400
        /// samples per second.
        /// </summary>
        private static double MICROSECONDS_IN_SECONDS = 1000000;

        private static double SQRT_2_DOUBLE = Math.Sqrt(2);

        /// <summary>
        /// Divides the DC term in ConvertToComtradeSamples before it is added as an offset to every
        /// output sample.
        /// </summary>
        private static float SQRT_2_FLOAT = (float)Math.Sqrt(2);

        /// <summary>
        /// 2^31. Subtracting 1 gives int.MaxValue, the full positive span of the fixed-point
        /// frequency code.
        /// </summary>
        private static double TWOIN31 = Math.Pow(2, 31);

        /// <summary>
        /// Compared with a relative difference, not a percentage. A cycle RMS is accepted when
        /// |mean - cycle| / mean ≤ 0.1, which is within 10% of the running mean.
        /// </summary>
        private const double MAX_RMS_VALUE_IN_PERECNTAGE = 0.1;

        /// <summary>
        /// When both the real and imaginary parts of a bin fall below this value,
        /// BuildHarmonicsWithMultFactor treats the cycle as unchanged and extends the previous run
        /// instead of starting a new record.
        /// </summary>
        private const double MIN_VALUE_FOR_REAL_IMAGE = 0.00000000000001;
        /// <summary>
        /// find frequency rms from more than one vector
        /// </summary>
        /// <param name="sampleVectors">list of vector of samples</param>
        /// <param name="numOfSampleForCycle">number of samples for cycle</param>
        /// <param name="numOfIteration">number of iterations for nominator</param>
        /// <returns>frequency</returns>
        public static double FindFrequencyFromManySignalsBySamplePerCycle(List<List<double>> sampleVectors, int numOfSampleForCycle,
            double frequencyNominal, int numOfIteration = 3)
        {
            // Snaps the nominal to a grid standard: anything below 57 becomes 50 and anything else
            // becomes 60. For example, 55 becomes 50 and 58 becomes 60. The same snap appears in
            // every estimator that follows.
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
            }
            else
            {
                frequencyNominal = 60;
            }

            // Of all the vectors, the one whose first analysed cycle has the largest fundamental
            // amplitude supplies the result. With an empty list the loop never runs and the result
            // is NaN.
            double maxamp = double.MinValue;
            double retFreq = double.NaN;
            // numOfSampleForCycle*nominal is the sample rate in Hz, and dividing it again by the
            // sample count gives back the nominal as the start point. For example, 128*50 = 6400
            // and 6400/128 = 50.
            double firstFreq3 = numOfSampleForCycle * frequencyNominal;

            foreach (List<double> item in sampleVectors)
            {
                double firstCycleAmplitude = double.MinValue;
                double firstFreq = 1 / (double)numOfSampleForCycle * firstFreq3;
                // The phase step of the fundamental between cycle 1 and cycle 2 becomes a
                // frequency offset: Δf = Δφ / (2π·T), where T = 1/firstFreq. Example at 50 Hz: Δφ
                // = 0.0628 rad gives 0.0628 / (2π·0.02) = 0.5 Hz, so the estimate becomes 50.5 Hz.
                double freqDev3 = FindFreqDev(item, numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));

                firstFreq += freqDev3;

                // Each pass resamples the original vector so that numOfSampleForCycle samples span
                // one cycle at the current estimate, then adds the remaining deviation. The
                // default of 3 gives one direct estimate and two refinements. With numOfIteration
                // ≤ 1 only the direct estimate is used.
                for (int i = 1; i < numOfIteration; i++)
                {
                    // The original time grid is rebuilt as numOfSampleForCycle*nominal samples per
                    // second. Each call starts again from the unmodified samples, not from the
                    // previous resampled output.
                    freqDev3 = FindFreqDev(ResampleVector(item, numOfSampleForCycle, (int)frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                        / (2 * Math.PI * (1 / firstFreq));
                    firstFreq += freqDev3;
                }

                // Strict comparison, so when two vectors have equal amplitude the earlier one
                // wins. The amplitude tested is the one from the last refinement pass.
                if (firstCycleAmplitude > maxamp)
                {
                    maxamp = firstCycleAmplitude;
                    retFreq = firstFreq;
                }
            }
            return retFreq;
        }


        /// <summary>
        /// find frequency rms from more than one vector
        /// </summary>
        /// <param name="sampleVectors">list of vector of samples</param>
        /// <param name="numOfSampesInSecond">number of samples in second</param>
        /// <param name="numOfIteration">number of iterations for nominator</param>
        /// <returns>frequency</returns>
        public static double FindFrequencyFromManySignalsBySamplePerSecond(List<List<double>> sampleVectors, int numOfSampesInSecond,
            double frequencyNominal, int numOfIteration = 3)
        {
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
            }
            else
            {
                frequencyNominal = 60;
            }

            double maxamp = double.MinValue;
            double retFreq = double.NaN;
            // Samples per cycle are derived from the rate and truncated. For example, 6400/50 =
            // 128, and 1000/60 = 16.67, which becomes 16.
            int numOfSampleForCycle = (int)(numOfSampesInSecond / frequencyNominal);
            foreach (List<double> item in sampleVectors)
            {
                double firstCycleAmplitude = double.MinValue;
                // Starts the estimate directly at the snapped nominal. The refinement that follows
                // is the same as in the per-cycle variant.
                double firstFreq = frequencyNominal;
                double freqDev3 = FindFreqDev(item, numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));

                firstFreq += freqDev3;

                for (int i = 1; i < numOfIteration; i++)
                {
                    freqDev3 = FindFreqDev(ResampleVector(item, numOfSampleForCycle, (int)frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                        / (2 * Math.PI * (1 / firstFreq));
                    firstFreq += freqDev3;
                }

                if (firstCycleAmplitude > maxamp)
                {
                    maxamp = firstCycleAmplitude;
                    retFreq = firstFreq;
                }
            }
            return retFreq;
        }

        /// <summary>
        /// find frequency rms from vector
        /// </summary>
        /// <param name="sampleVector">vectof samples</param>
        /// <param name="numOfSampleForCycle">number of samples for cycle</param>
        /// <param name="numOfIteration">number of iterations for nominator</param>
        /// <returns>frequency</returns>
        public static double FindFrequencyFromSamplesPerCycle(List<double> sampleVector, int numOfSampleForCycle,
            double frequencyNominal, int numOfIteration = 3)
        {
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
            }
            else
            {
                frequencyNominal = 60;
            }

            // Single-vector form of the per-cycle estimator. There is no amplitude selection, and
            // the result of the last refinement is returned as is.
            double firstFreq2 = numOfSampleForCycle * frequencyNominal;
            double firstCycleAmplitude;

            double firstFreq = 1 / (double)numOfSampleForCycle * firstFreq2;
            double freqDev3 = FindFreqDev(sampleVector, numOfSampleForCycle, out firstCycleAmplitude)
                / (2 * Math.PI * (1 / firstFreq));

            firstFreq += freqDev3;

            for (int i = 1; i < numOfIteration; i++)
            {
                freqDev3 = FindFreqDev(ResampleVector(sampleVector, numOfSampleForCycle, (int)frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));
                firstFreq += freqDev3;
            }

            return firstFreq;
        }

        /// <summary>
        /// find frequency for sample vector
        /// </summary>
        /// <param name="sampleVector">vector of sample</param>
        /// <param name="sampleDuraionInMicroSecond">sample rate in microsecond</param>
        /// <returns>frequency</returns>
        public static double FindFrequencyFromSampleDuration(List<double> sampleVector, double sampleDuraionInMicroSecond, double frequencyNominal, int numOfIteration = 3)
        {
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
            }
            else
            {
                frequencyNominal = 60;
            }

            // Samples in one nominal cycle from the sample duration. For example, 50 Hz at 156.25
            // µs gives 20000 / 156.25 = 128. The result is truncated toward zero.
            int numOfSampleForCycle = (int)(((1 / (double)frequencyNominal) * 1000000) / (double)sampleDuraionInMicroSecond);

            double firstCycleAmplitude;

            // Unlike the per-cycle variants, the raw phase step is taken first and converted into
            // hertz on the next lines.
            double freqDev3 = FindFreqDev(sampleVector, numOfSampleForCycle, out firstCycleAmplitude);

            double firstFreq = frequencyNominal;
            double firstFreq2 = freqDev3 / (2 * Math.PI * (1 / firstFreq));
            firstFreq += firstFreq2;

            // Only the first estimate is checked for NaN. A NaN there is reported as a COMTRADE
            // frequency failure through ErrorException.
            if (Double.IsNaN(firstFreq))
            {
                throw new ErrorException(PQZStatus.COMTRADE_FAIL_TO_FIND_FREQUENCY, ParseErrorEnum.FrequencyNotFound.ToString());
            }

            for (int i = 1; i < numOfIteration; i++)
            {
                freqDev3 = FindFreqDev(ResampleVector(sampleVector, numOfSampleForCycle, (int)frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));
                firstFreq += freqDev3;
            }

            return firstFreq;
        }

        /// <summary>
        /// find frequency for sample vector
        /// </summary>
        /// <param name="sampleVector">vector of sample</param>
        /// <param name="sampleDuraionInMicroSecond">sample rate in microsecond</param>
        /// <returns>frequency</returns>
        public static List<double> FindFrequencyForCycleFromSampleDuration(List<double> sampleVector, double sampleDuraionInMicroSecond, double frequencyNominal, int numOfIteration = 3)
        {
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
            }
            else
            {
                frequencyNominal = 60;
            }

            int numOfSampleForCycle = (int)(((1 / (double)frequencyNominal) * 1000000) / (double)sampleDuraionInMicroSecond);

            // Collects one frequency per nominal-length cycle of the input.
            List<double> BinaryFreqChanTemp = new List<double>();

            double firstCycleAmplitude;
            double firstFreq = frequencyNominal;
            double freqDev3 = FindFreqDev(sampleVector, numOfSampleForCycle, out firstCycleAmplitude)
                / (2 * Math.PI * (1 / firstFreq));

            firstFreq += freqDev3;

            if (Double.IsNaN(firstFreq))
            {
                throw new ErrorException(PQZStatus.COMTRADE_FAIL_TO_FIND_FREQUENCY, ParseErrorEnum.FrequencyNotFound.ToString());
            }

            // Consumes the caller's list in place. Each pass analyses the front of what remains,
            // then removes one cycle with RemoveRange, so on return the list holds at most one
            // cycle's worth of samples.
            while (sampleVector.Count > numOfSampleForCycle)
            {
                // The estimate is carried over from the previous cycle, so each cycle is refined
                // from its neighbour's value. With numOfIteration = 1 every entry equals the first
                // estimate.
                for (int i = 1; i < numOfIteration; i++)
                {
                    freqDev3 = FindFreqDev(ResampleVector(sampleVector, numOfSampleForCycle, (int)frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                        / (2 * Math.PI * (1 / firstFreq));
                    firstFreq += freqDev3;
                }
                BinaryFreqChanTemp.Add(firstFreq);
                sampleVector.RemoveRange(0, numOfSampleForCycle);
            }
            // A leftover partial cycle gets a copy of the last computed value, so the output count
            // equals the number of cycles rounded up.
            if (sampleVector.Count > 0)
            {
                BinaryFreqChanTemp.Add(BinaryFreqChanTemp.Last());
            }

            return BinaryFreqChanTemp;
        }

        /// <summary>
        /// build frequency channel with a single frequency value
        /// </summary>
        /// <param name="frequency">frequenct</param>
        /// <param name="numOfCycles">number of cycles in analog channel</param>
        /// <returns>frequency channel</returns>
        public static ChannelSimpleAnalogue32 BuildFrequencyChannel(double frequency, int numOfCycles)
        {
            ChannelSimpleAnalogue32 BinaryFreqChan = new ChannelSimpleAnalogue32(true, 1.0f, null, null, null, null, null);
            // Fixed-point encoding of the frequency: value*(2^31-1)/100, truncated to int.
            int freqInt = (int)((frequency * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);
            // With zero or negative numOfCycles the channel is returned without Data being
            // assigned.
            if (numOfCycles > 0)
            {
                // This cast is unchecked, so values above 65535 wrap modulo 65536.
                ushort numOfcycles = (ushort)numOfCycles;
                ChannelSimpleAnalogue32FormatedData channelData = new ChannelSimpleAnalogue32FormatedData(new List<ushort> { numOfcycles }, new List<int> { freqInt });
                BinaryFreqChan.Data = channelData.GetRawData();
            }

            return BinaryFreqChan;
        }

        /// <summary>
        /// build frequency channel from vector of samples
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="sampleDuraionInMicroSecond">sample duration in microsecond</param>
        /// <param name="frequencyNominal">nominal frequency</param>
        /// <param name="realFrequency">measured frequency</param>
        /// <param name="numberOfCycles">number of cycles in analog channel</param>
        /// <param name="numOfIteration">number of iterations</param>
        /// <returns>frequency channel</returns>
        public static ChannelSimpleAnalogue32 BuildFrequencyChannel(List<double> sampleVector, double sampleDuraionInMicroSecond, int frequencyNominal,
            double realFrequency, out int numberOfCycles, int numOfIteration = 3)
        {
            numberOfCycles = 0;
            ushort numOfcycles;
            // Chooses both the snapped nominal and the cycles per record, 10 at 50 Hz and 12 at 60
            // Hz, so each record covers 0.2 s.
            if (frequencyNominal < 57)
            {
                frequencyNominal = 50;
                numOfcycles = NUMBER_OF_CYCLES_TO_FIND_NOMINAL;
            }
            else
            {
                frequencyNominal = 60;
                numOfcycles = NUMBER_OF_CYCLES_FOR_60_HZ;
            }

            // Parallel lists: entry k pairs a cycle count with the fixed-point frequency measured
            // over those cycles.
            List<ushort> nmbOfSamples = new List<ushort>();
            List<int> BinaryFreq = new List<int>();
            // The samples per cycle come from the measured realFrequency, not the nominal. For
            // example, 49.9 Hz at 156.25 µs gives 20040.08 / 156.25 = 128.26, which becomes 128.
            int numOfSampleForCycle = (int)(((1 / (double)realFrequency) * 1000000) / (double)sampleDuraionInMicroSecond);
            // Block length in samples. For example, 128 samples × 10 cycles = 1280.
            int numOfSamplePerDataType = (int)(numOfSampleForCycle * numOfcycles);

            // For example, 1e6 / 156.25 = 6400 samples per second.
            double sampleRatePerSec = MICROSECONDS_IN_SECONDS / (double)sampleDuraionInMicroSecond;

            int indx = 0;
            // Strict comparison, so a block that would end exactly at the last sample is left to
            // the tail branch below.
            while (indx + numOfSamplePerDataType < sampleVector.Count)
            {
                List<double> sampleOfFreq = sampleVector.GetRange(indx, numOfSamplePerDataType);

                // The start point is the frequency whose cycle exactly fills the truncated sample
                // count. For example, 6400 / 128 = 50 Hz.
                double firstFreq = (1 / (double)numOfSampleForCycle) * sampleRatePerSec;
                double firstCycleAmplitude;
                double freqDev3 = FindFreqDev(sampleOfFreq, numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));

                firstFreq += freqDev3;
                //calculate iteratively
                for (int i = 1; i < numOfIteration; i++)
                {
                    // Refinement works on the current block only, so each record reflects its own
                    // 0.2 s of signal.
                    freqDev3 = FindFreqDev(ResampleVector(sampleOfFreq, numOfSampleForCycle, frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                        / (2 * Math.PI * (1 / firstFreq));
                    firstFreq += freqDev3;
                }

                // Same fixed-point code as the single-value overload.
                int tmpFreqInt32 = (int)((firstFreq * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);
                nmbOfSamples.Add(numOfcycles);
                BinaryFreq.Add(tmpFreqInt32);

                indx += numOfSamplePerDataType;
                numberOfCycles += numOfcycles;
            }
            // A tail is encoded only when more than one cycle of samples is left. A shorter
            // remainder adds no record and no cycles.
            if (indx + numOfSampleForCycle < sampleVector.Count)
            {
                List<double> sampleOfFreq = sampleVector.GetRange(indx, sampleVector.Count - indx);

                double firstFreq = (1 / (double)numOfSampleForCycle) * sampleRatePerSec;
                double firstCycleAmplitude;
                double freqDev3 = FindFreqDev(sampleOfFreq, numOfSampleForCycle, out firstCycleAmplitude)
                    / (2 * Math.PI * (1 / firstFreq));

                firstFreq += freqDev3;
                //calculate iteratively
                for (int i = 1; i < numOfIteration; i++)
                {
                    freqDev3 = FindFreqDev(ResampleVector(sampleOfFreq, numOfSampleForCycle, frequencyNominal, firstFreq), numOfSampleForCycle, out firstCycleAmplitude)
                        / (2 * Math.PI * (1 / firstFreq));
                    firstFreq += freqDev3;
                }
                // The tail record claims only whole cycles. For example, 300 leftover samples at
                // 128 per cycle give 2.
                ushort size = (ushort)((sampleVector.Count - indx) / numOfSampleForCycle);
                int tmpFreqInt32 = (int)((firstFreq * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);
                nmbOfSamples.Add(size);
                BinaryFreq.Add(tmpFreqInt32);

                numberOfCycles += size;
            }

            // The records are serialised through the formatted-data helper, and its raw bytes
            // become the channel's Data.
            ChannelSimpleAnalogue32 BinaryFreqChan = new ChannelSimpleAnalogue32(true, 1.0f, null, null, null, null, null);
            ChannelSimpleAnalogue32FormatedData nlf = new ChannelSimpleAnalogue32FormatedData(nmbOfSamples, BinaryFreq);
            BinaryFreqChan.Data = nlf.GetRawData();

            return BinaryFreqChan;
        }

        /// <summary>
        /// find frequency for sample vector
        /// </summary>
        /// <param name="sampleVector">vector of sample</param>
        /// <param name="sampleDuraionInSecond">sample duration in second</param>
        /// <returns>frequency</returns>
        public static double FindFrequencyNominalFromZeroCrossing(List<double> sampleVector, double sampleDuraionInSecond)
        {
            // Returns the running mean of up to 10 accepted period readings, or NaN if no full
            // period is found.
            int counter = 0;
            int lastIndexZeroCross = 1;
            int countSamples = 0;
            double retVal = double.NaN;
            bool wasZero = true;
            bool isFirst = false;

            //jump out first desendent
            while (wasZero)
            {
                // A rising crossing is a sign change or a zero (product ≤ 0) with the earlier
                // sample lower. This loop moves the index to the first such crossing before any
                // counting starts.
                if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] < sampleVector[lastIndexZeroCross])
                {
                    wasZero = false;
                }
                else
                {
                    lastIndexZeroCross++;
                }
            }
            // State machine: after a rising crossing it waits for a falling crossing, which sets
            // isFirst and wasZero. At the next rising crossing, countSamples holds exactly one
            // period.
            while (counter < NUMBER_OF_CYCLES_TO_FIND_NOMINAL && lastIndexZeroCross < sampleVector.Count)
            {
                if (wasZero == true)
                {
                    if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] < sampleVector[lastIndexZeroCross])
                    {
                        if (isFirst)
                        {
                            // Period in seconds is the sample count × sample duration. For
                            // example, 128 samples × 1/6400 s = 0.02 s, which gives 50 Hz.
                            double freqetemp = 1 / (countSamples * sampleDuraionInSecond);
                            // The first reading seeds the mean. Later readings are averaged in
                            // only if they lie inside ±30% of the current mean.
                            if (double.IsNaN(retVal))
                            {
                                retVal = freqetemp;
                            }
                            else if (retVal - ((retVal * MAXIMUM_DIFF_FROM_LAST_FREQUENCY_SAMPLE_PERCENTAGE) / FREQ_MULTIPLY_FACTOR) < freqetemp &&
                                retVal + ((retVal * MAXIMUM_DIFF_FROM_LAST_FREQUENCY_SAMPLE_PERCENTAGE) / FREQ_MULTIPLY_FACTOR) > freqetemp)
                            {
                                // Running mean weighted by counter. Example: with retVal = 50 and
                                // counter = 1, a reading of 50.5 gives (50·1 + 50.5) / 2 = 50.25.
                                retVal = (retVal * counter + freqetemp) / (counter + 1);
                            }
                            // The counter advances for every measured period, including rejected
                            // ones. A rejected reading therefore still uses up one of the 10
                            // cycles and raises the weight of the mean in later updates.
                            counter++;
                            countSamples = 0;
                            isFirst = false;
                        }
                        wasZero = false;
                    }
                }
                else if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] > sampleVector[lastIndexZeroCross])
                {
                    isFirst = true;
                    wasZero = true;
                }
                lastIndexZeroCross++;
                countSamples++;
            }
            return retVal;
        }

        /// <summary>
        /// build frequency channel from vector of samples using zero crossing
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="sampleDuraionInSecond">sample duration in second</param>
        /// <param name="frequencyNominal">nominal frequency</param>
        /// <param name="sampleRatePerSecond">number of samples per second</param>
        /// <param name="expectedNumberOfCycles">expected number of cycles in analog channel</param>
        /// <returns>frequency channel</returns>
        public static ChannelSimpleAnalogue32 BuildFrequencyChannelFromZeroCrossing(List<double> sampleVector, double sampleDuraionInSecond, double frequencyNominal, double sampleRatePerSecond, out int expectedNumberOfCycles)
        {
            ushort numOfCyclesPerData = NUMBER_OF_CYCLES_TO_FIND_NOMINAL; //DEFAULT VALUE
            if (frequencyNominal > 51 && frequencyNominal < 69) // nominal 60
            {
                numOfCyclesPerData = NUMBER_OF_CYCLES_FOR_60_HZ;  //12 cycles per 0.2 second
            }
            int lastIndexZeroCross = 1;
            int numberOfCycles = 0;

            List<ushort> numOfCylces = new List<ushort>();
            List<int> BinaryFreqChanTemp = new List<int>();

            // Samples in 0.2 s, rounded up. For example, a duration of 1/6400 s gives 1280.
            int numberOfSamplesPer0_2Sec = (int)Math.Ceiling(0.2 / sampleDuraionInSecond);
            //jump out first desendent
            int numOfSampleForCycle = (int)Math.Ceiling(1 / frequencyNominal / sampleDuraionInSecond);
            // Cycles credited to each full block, by integer division. For example, 1280 / 128 =
            // 10 at 50 Hz, and 1280 / 107 = 11 at 60 Hz.
            numOfCyclesPerData = (ushort)(numberOfSamplesPer0_2Sec / numOfSampleForCycle);
            // Total cycles the recording should hold. For example, 6400 samples at 6400/s and 50
            // Hz give ceil(6400 / 128) = 50.
            expectedNumberOfCycles = (int)Math.Ceiling(sampleVector.Count / Math.Ceiling(sampleRatePerSecond / frequencyNominal));

            // In recordings shorter than one block, the per-block credit is limited to the
            // expected total.
            if (numOfCyclesPerData > expectedNumberOfCycles)
            {
                numOfCyclesPerData = (ushort)expectedNumberOfCycles;
            }

            // Starts the block walk at the first rising crossing. Samples before it belong to no
            // record, and any cycle shortfall is made up by the padding further down.
            while (true)
            {
                if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] < sampleVector[lastIndexZeroCross])
                {
                    break;
                }
                lastIndexZeroCross++;
            }

            // Each full block is measured by zero crossings but credited with the fixed
            // numOfCyclesPerData. The measured cycle count from FindFrequency is ignored here.
            while (lastIndexZeroCross + numberOfSamplesPer0_2Sec < sampleVector.Count)
            {
                int retUint32;
                double retVal = FindFrequency(sampleVector.GetRange(lastIndexZeroCross, numberOfSamplesPer0_2Sec), sampleDuraionInSecond, frequencyNominal,  out retUint32);

                int freqTemp32 = (int)((retVal * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);

                numOfCylces.Add(numOfCyclesPerData);
                BinaryFreqChanTemp.Add(freqTemp32);

                lastIndexZeroCross += numberOfSamplesPer0_2Sec;
                numberOfCycles += numOfCyclesPerData;
            }
            // The tail is credited with the number of accepted periods FindFrequency found in it,
            // which can be 0. In that case the record carries the nominal frequency.
            if (lastIndexZeroCross < sampleVector.Count)
            {
                int retUint32;
                double retVal = FindFrequency(sampleVector.GetRange(lastIndexZeroCross, sampleVector.Count - lastIndexZeroCross), sampleDuraionInSecond, frequencyNominal, out retUint32);
                int freqTemp32 = (int)((retVal * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);

                numOfCylces.Add((ushort)retUint32);
                BinaryFreqChanTemp.Add(freqTemp32);
                numberOfCycles += (int)retUint32;
            }

            // Pads with a nominal-frequency record so the credited cycles reach the expected
            // total. For example, expected 50 and credited 48 give a 2-cycle record. An excess is
            // left as it is.
            if (expectedNumberOfCycles > numberOfCycles)
            {
                int freqTemp32 = (int)((frequencyNominal * (TWOIN31 - 1)) / FREQ_MULTIPLY_FACTOR);

                numOfCylces.Add((ushort)(expectedNumberOfCycles - numberOfCycles));
                BinaryFreqChanTemp.Add(freqTemp32);
            }

            ChannelSimpleAnalogue32 BinaryFreqChan = new ChannelSimpleAnalogue32(true, 1.0f, null, null, null, null, null);
            ChannelSimpleAnalogue32FormatedData nlf = new ChannelSimpleAnalogue32FormatedData(numOfCylces, BinaryFreqChanTemp);
            BinaryFreqChan.Data = nlf.GetRawData();

            return BinaryFreqChan;
        }

        /// <summary>
        /// find frequency for sample vector
        /// </summary>
        /// <param name="sampleVector">vector of sample</param>
        /// <param name="sampleDuraionInSecond">sample duration in second</param>
        /// <returns>frequency</returns>
        private static double FindFrequency(List<double> sampleVector, double sampleDuraionInSecond, double frequencyNominal,  out int cycleCounter)
        {
            // Averages every period in the slice that lies strictly inside nominal ±30% and
            // reports in cycleCounter how many were accepted. The nominal is returned when none
            // are accepted.
            int lastIndexZeroCross = 1;
            int countSamples = 0;
            // There is no skip to a first rising crossing here. Counting starts at the slice
            // start, so the first reading is a whole period only when the slice begins at a rising
            // crossing; otherwise the ±30% gate may drop it.
            bool wasZero = false;
            bool isFirst = false;

            cycleCounter = 0;
            double counter = 0;
            while (lastIndexZeroCross < sampleVector.Count)
            {
                if (wasZero == true)
                {
                    if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] < sampleVector[lastIndexZeroCross])
                    {
                        if (isFirst)
                        {
                            double freqetemp = 1 / (countSamples * sampleDuraionInSecond);

                            // Unlike FindFrequencyNominalFromZeroCrossing, the gate is fixed
                            // around the nominal rather than a running value, and only accepted
                            // readings are counted.
                            if (frequencyNominal - ((frequencyNominal * MAXIMUM_DIFF_FROM_LAST_FREQUENCY_SAMPLE_PERCENTAGE) / FREQ_MULTIPLY_FACTOR) < freqetemp &&
                                frequencyNominal + ((frequencyNominal * MAXIMUM_DIFF_FROM_LAST_FREQUENCY_SAMPLE_PERCENTAGE) / FREQ_MULTIPLY_FACTOR) > freqetemp)
                            {
                                counter += freqetemp;
                                cycleCounter = cycleCounter + 1;
                            }

                            countSamples = 0;
                            isFirst = false;
                        }
                        wasZero = false;
                    }
                }
                else if (sampleVector[lastIndexZeroCross - 1] * sampleVector[lastIndexZeroCross] <= 0 && sampleVector[lastIndexZeroCross - 1] > sampleVector[lastIndexZeroCross])
                {
                    isFirst = true;
                    wasZero = true;
                }
                lastIndexZeroCross++;
                countSamples++;
            }
            // With no accepted period, the nominal is returned and cycleCounter stays 0.
            if (cycleCounter == 0)
            {
                return frequencyNominal;
            }
            return counter / cycleCounter;
        }

        /// <summary>
        /// resampling vector of data
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="numOfSampleForCycle">number of samples for cycle</param>
        /// <param name="sampleFrequency">frequency of the samples</param>
        /// <param name="newFrequency">resampling metching new newFrequency</param>
        /// <returns>resampled list</returns>
        public static List<double> ResampleVector(List<double> sampleVector, int numOfSampleForCycle, int sampleFrequency, double newFrequency)
        {
            // Despite its name, oldPeriodDusration holds samples per second. For example, 128 × 50
            // = 6400, giving 156.25 µs between input samples.
            double oldPeriodDusration = numOfSampleForCycle * sampleFrequency;
            double timeBetweenTwoSamples = MICROSECONDS_IN_SECONDS / oldPeriodDusration;
            // New spacing chosen so that numOfSampleForCycle outputs span one cycle of
            // newFrequency. For example, 1e6 / (50.5 × 128) = 154.70 µs.
            double newSamplePeriod = MICROSECONDS_IN_SECONDS / (newFrequency * numOfSampleForCycle);

            // Time axis in microseconds, used as the spline knots. It starts at 0, as the output
            // grid does.
            List<double> timeDim = new List<double>();
            double tempTime = 0;

            for (int i = 0; i < sampleVector.Count; i++)
            {
                timeDim.Add(tempTime);
                tempTime += timeBetweenTwoSamples;
            }

            List<double> resampleVector = new List<double>(sampleVector.Count);

            // Both grids start at t = 0, so the first input sample is copied directly.
            resampleVector.Add(sampleVector[0]);

            int i2 = 0;
            int i3 = 1;
            double prevTime = 0;
            double nextTime = 0;
            double gridTime = newSamplePeriod;

            // A cubic spline through every input sample supplies the values at the new grid times.
            MathNet.Numerics.Interpolation.CubicSpline linSpline = (MathNet.Numerics.Interpolation.CubicSpline)MathNet.Numerics.Interpolate.CubicSpline(timeDim, sampleVector);


            // i2 selects the input interval [prevTime, nextTime]. Each grid time inside that
            // interval is interpolated. Once the grid passes the interval end, the walk moves to
            // the next interval, and it stops at the last input sample.
            while (i2 < sampleVector.Count - 1)
            {

                nextTime = (i2 + 1) * timeBetweenTwoSamples;
                if (gridTime >= prevTime && gridTime <= nextTime)
                {



                    double samp = linSpline.Interpolate(gridTime);

                    resampleVector.Add(samp);

                    i3++;
                    // The grid time is recomputed as i3 × period instead of being accumulated, so
                    // rounding does not build up over long vectors.
                    gridTime = i3 * newSamplePeriod;


                }
                if (gridTime > nextTime)
                {
                    prevTime = nextTime;
                    i2++;
                }


            }
            // When the new grid is coarser, fewer points fit the input span. The spline is then
            // extrapolated past the last sample until the output has as many samples as the input.
            // A finer grid can leave the output longer than the input.
            while (resampleVector.Count < sampleVector.Count)
            {

                double samp = linSpline.Interpolate(gridTime);
                resampleVector.Add(samp);
                gridTime += newSamplePeriod;
            }


            return resampleVector;
        }

        /// <summary>
        /// resampling vector of data
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="numOfSampleForCycle">number of samples for cycle</param>
        /// <param name="sampleFrequency">frequency of the samples</param>
        /// <param name="newFrequency">resampling metching new newFrequency</param>
        /// <param name="peakValue">peak absolute value of resampled data</param>
        /// <returns>resampled list</returns>
        public static List<double> ResampleVectorAndCutNotFullCycles(List<double> sampleVector, int numOfSampleForCycle, int sampleFrequency, double newFrequency, out double peakValue)
        {
            // Same grid walk as ResampleVector, but without the padding loop. It also tracks the
            // largest absolute interpolated value and trims the result to whole cycles.
            double oldPeriodDusration = numOfSampleForCycle * sampleFrequency;
            double timeBetweenTwoSamples = MICROSECONDS_IN_SECONDS / oldPeriodDusration;
            double newSamplePeriod = MICROSECONDS_IN_SECONDS / (newFrequency * numOfSampleForCycle); // micro second

            // The copied first sample is never compared, so with no interpolated points peakValue
            // stays double.MinValue.
            peakValue = double.MinValue;

            List<double> timeDim = new List<double>();
            double tempTime = 0;

            for (int i = 0; i < sampleVector.Count; i++)
            {
                timeDim.Add(tempTime);
                tempTime += timeBetweenTwoSamples;
            }

            List<double> resampleVector = new List<double>(sampleVector.Count);

            resampleVector.Add(sampleVector[0]);

            int i2 = 0;
            int i3 = 1;
            double prevTime = 0;
            double nextTime = 0;
            double gridTime = newSamplePeriod;

            MathNet.Numerics.Interpolation.CubicSpline linSpline = (MathNet.Numerics.Interpolation.CubicSpline)MathNet.Numerics.Interpolate.CubicSpline(timeDim, sampleVector);

            while (i2 < sampleVector.Count - 1)
            {
                nextTime = (i2 + 1) * timeBetweenTwoSamples;
                if (gridTime >= prevTime && gridTime <= nextTime)
                {
                    double samp = linSpline.Interpolate(gridTime);
                    resampleVector.Add(samp);

                    double absSamp = Math.Abs(samp);
                    if (absSamp > peakValue)
                    {
                        peakValue = absSamp;
                    }

                    i3++;
                    gridTime = i3 * newSamplePeriod;
                }
                if (gridTime > nextTime)
                {
                    prevTime = nextTime;
                    i2++;
                }
            }

            // arrange cycles - cut rest sampled data
            int rest = resampleVector.Count % numOfSampleForCycle;
            // Drops the incomplete final cycle. For example, 1290 samples at 128 per cycle leave
            // 10 over, so 1280 are kept.
            if (rest != 0)
            {
                resampleVector.RemoveRange(resampleVector.Count - rest, rest);
            }
            return resampleVector;
        }

        /// <summary>
        /// Resamples so that each cycle has the next power of two of samples at or above
        /// sampleRatePerCycle. For example, 100 gives log2 = 6.64, ceil 7, so 128, while 128 stays
        /// 128.
        /// </summary>
        public static List<double> ResampleVectorWithSampleRatePowerOf2(List<double> sampleVector, int sampleRatePerCycle, bool resampleUp, out int newSamplePerCycle)
        {
            //get pow of 2
            double logVal = Math.Log(sampleRatePerCycle, 2);
            newSamplePerCycle = (int)Math.Pow(2, Math.Ceiling(logVal));

            // Returns the same list instance, not a copy, when the count is already a power of two
            // and the vector holds whole cycles.
            if (sampleRatePerCycle == newSamplePerCycle &&
                sampleVector.Count % sampleRatePerCycle == 0)
            {
                return sampleVector;
            }

            // Cycles are truncated, unless resampleUp is set and a partial cycle remains, which
            // adds one. For example, 1050 samples at 100 per cycle give 10, or 11 with resampleUp.
            int numOfCycles = sampleVector.Count / sampleRatePerCycle;
            if (resampleUp &&
                sampleVector.Count % sampleRatePerCycle != 0)
            {
                numOfCycles += 1;
            }

            // The whole input, any partial cycle included, is spread over the new length. For
            // example, 1050 samples become 10 × 128 = 1280.
            return SimpleResample(sampleVector, (newSamplePerCycle) * numOfCycles);
        }

        /// <summary>
        /// resampling vector of data
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="newNumOfTotalSamples">total number of samples after resampling</param>
        /// <returns>resampled list</returns>
        public static List<double> SimpleResample(List<double> sampleVector, int newNumOfTotalSamples)
        {
            // Uses sample indexes 0..Count-1 as the time axis, so only the ratio of the two
            // lengths matters.
            List<double> timeDim = new List<double>(sampleVector.Count);
            for (int i = 0; i < sampleVector.Count; i++)
            {
                timeDim.Add(i);
            }

            MathNet.Numerics.Interpolation.LinearSpline linSpline = (MathNet.Numerics.Interpolation.LinearSpline)MathNet.Numerics.Interpolate.Linear(timeDim, sampleVector);
            List<double> resampleVector = new List<double>(newNumOfTotalSamples);

            // Output step in input-index units. For example, 1000 samples into 1280 gives a step
            // of 0.78125.
            double timeBetweenTwoSamples = sampleVector.Count / (double)newNumOfTotalSamples;

            double gridTime = 0;

            // The last grid point is Count - step. When the step is below 1 this lies past the
            // last knot, for example 999.21875 against 999, and the linear spline extrapolates
            // there.
            for (int i = 0; i < newNumOfTotalSamples; i++)
            {
                double samp = linSpline.Interpolate(gridTime);
                resampleVector.Add(samp);

                gridTime += timeBetweenTwoSamples;
            }


            return resampleVector;
        }

        #endregion

        #region HarmonicChannel

        /// <summary>
        /// convert harmonic vector in two trends to comtrade samples vector
        /// </summary>
        /// <param name="harmonicDataInCycle">harmonic values</param>
        /// <param name="numOfSamplesInCycle">number of samples in cycle</param>
        /// <returns>vector of values</returns>
        public static List<double> ConvertToComtradeSamples(Dictionary<int, HarmonicValue> harmonicDataInCycle, int numOfSamplesInCycle)
        {
            // Key 0 is treated as DC. It is divided by √2 and later added to every output sample.
            HarmonicValue hormonicDC;
            float sqrt2_2 = 0;
            if (harmonicDataInCycle.TryGetValue(0, out hormonicDC))
            {
                sqrt2_2 = ((float)hormonicDC.XParam) / SQRT_2_FLOAT;
                // Removes the DC entry from the caller's dictionary, so a second call with the
                // same dictionary sees no DC term.
                harmonicDataInCycle.Remove(0);
            }

            float[] binaryData = new float[numOfSamplesInCycle];

            List<double> retList = new List<double>(binaryData.Length);

            //fill vector
            foreach (KeyValuePair<int, HarmonicValue> item in harmonicDataInCycle)
            {
                // Harmonic k is written to slots 2k-1 (X) and 2k (Y), and slot 0 stays zero. A key
                // needs 2k < numOfSamplesInCycle, otherwise the array write throws
                // IndexOutOfRangeException.
                binaryData[item.Key * 2 - 1] = item.Value.XParam;
                binaryData[item.Key * 2] = item.Value.YParam;
            }

            binaryData = IntelFFT.Instance.IFFT(binaryData);

            // Each inverse-transform sample is scaled by √2/2 and then the DC offset is added.
            double sqrt2_2_double = Math.Sqrt(2) / 2;
            for (int i = 0; i < binaryData.Length; i++)
            {
                retList.Add(binaryData[i] * sqrt2_2_double + sqrt2_2);
            }
            return retList;
        }

        /// <summary>
        /// build channel for harmonic data
        /// </summary>
        /// <param name="signalWaveform">sample in new conversion</param>
        /// <param name="sampleDuraionInMicroSecond">sample duration in microsecond</param>
        /// <param name="frequency">fequency</param>
        /// <param name="a2dFactor">a2d</param>
        /// <param name="multFactor">factor number</param>
        /// <returns>harmonic channel</returns>
        public static ChannelHarmonicsAverage BuildChannelHarmonicData(List<double> signalWaveform, double sampleDuraionInMicroSecond,
            double frequency, int a2dFactor, double multFactor)
        {
            // Samples per cycle at the given frequency, truncated. For example, 50 Hz at 156.25 µs
            // gives 128.
            int numOfSampleForCycle = (int)(((1 / (double)frequency) * 1000000) / (double)sampleDuraionInMicroSecond);
            
            //resample to 2^
            int newSamplePerCycle;
            // Resampling without rounding up, so any trailing partial cycle is absorbed into whole
            // power-of-two cycles.
            List<double> data = ResampleVectorWithSampleRatePowerOf2(signalWaveform, 
                numOfSampleForCycle, false, out newSamplePerCycle);
            
            // One harmonic slot for each of the first half of the FFT bins, DC included. For
            // example, 128 samples give 64 slots.
            int numberOfHarmonics = newSamplePerCycle / 2;
            int countNumOfCycles = data.Count / newSamplePerCycle;
            ChannelHarmonicsAverageXYFormatedData hfd = new ChannelHarmonicsAverageXYFormatedData();
            List<HarmonicData> harmonicData = new List<HarmonicData>();

            // All harmonic entries are created and registered before any cycle is processed.
            // BuildHarmonics then appends one record per cycle to each of them.
            for (int i = 0; i < numberOfHarmonics; i++)
            {
                HarmonicData hd = new HarmonicData();
                harmonicData.Add(hd);
                hfd.AddHarmonic(i, hd);
            }

            // Each whole cycle is transformed on its own. The per-cycle RMS is computed but not
            // used here.
            for (int i = 0; i < countNumOfCycles; i++)
            {
                double cycleRMS;
                BuildHarmonics(data.GetRange(newSamplePerCycle * i, newSamplePerCycle), a2dFactor, multFactor, ref harmonicData, out cycleRMS);
            }

            ChannelHarmonicsAverage BinaryHarmonicChan = new ChannelHarmonicsAverage(false, 1.0f, null, null, null, null)
            {
                Data = hfd.GetRawData()
            };

            return BinaryHarmonicChan;
        }

        /// <summary>
        /// Works on any samples per cycle, because it uses the direct DFT. A trailing partial cycle
        /// is ignored. Repeated harmonic values are merged into multi-cycle records, and the mean
        /// RMS of stable cycles is returned in channelNominal.
        /// </summary>
        public static ChannelHarmonicsAverage BuildChannelHarmonicDataWithMultFactor(List<double> signalWaveform, int numOfSampleForCycle, 
            double multFactor, out double channelNominal, double rmsMult = 1.0f, float rmsOffset = 0)
        {
            int numberOfHarmonics = numOfSampleForCycle / 2;
            int countNumOfCycles = signalWaveform.Count / numOfSampleForCycle;
            ChannelHarmonicsAverageXYFormatedData hfd = new ChannelHarmonicsAverageXYFormatedData();
            List<HarmonicData> harmonicData = new List<HarmonicData>();
            // isAllZero marks harmonics that were zero in every cycle, and prevHarmonicData holds
            // the last stored value of each harmonic for the run merging. Both carry over across
            // cycles.
            List<bool> isAllZero = new List<bool>();

            for (int i = 0; i < numberOfHarmonics; i++)
            {
                HarmonicData hd = new HarmonicData();
                harmonicData.Add(hd);
                isAllZero.Add(true);
            }
            List<HarmonicValue> prevHarmonicData = new List<HarmonicValue>();
            double lastRMS = double.NaN;
            double totalRMS = 0;
            int numOfIntervalCalulcuate = 0;
            for (int i = 0; i < countNumOfCycles; i++)
            {
                double cycleRMS;
                BuildHarmonicsWithMultFactor(signalWaveform.GetRange(numOfSampleForCycle * i, numOfSampleForCycle), multFactor, rmsMult, rmsOffset,
                    ref prevHarmonicData, ref isAllZero, ref harmonicData, out cycleRMS);

                // The first cycle is always accepted. Later cycles count only when within 10% of
                // the mean of the accepted ones. For example, with a mean of 230, a value of 250
                // (8.7%) is accepted and 260 (13%) is rejected.
                if (double.IsNaN(lastRMS) ||
                    Math.Abs((lastRMS - cycleRMS) / lastRMS) <= MAX_RMS_VALUE_IN_PERECNTAGE)
                {
                    totalRMS += cycleRMS;
                    numOfIntervalCalulcuate++;
                    lastRMS = totalRMS / numOfIntervalCalulcuate;

                }
            }

            // Harmonics that were zero throughout are left out of the channel. DC (index 0) is
            // always included.
            bool foundAtLeastOneChannel = false;
            for (int i = 0; i < harmonicData.Count; i++)
            {
                if (isAllZero[i] &&
                    i != 0)
                {
                    continue;
                }
                hfd.AddHarmonic(i, harmonicData[i]);
                foundAtLeastOneChannel = true;
            }

            if (!foundAtLeastOneChannel &&
                harmonicData.Count > 0)
            {
                hfd.AddHarmonic(1, harmonicData[1]);
            }

            ChannelHarmonicsAverage BinaryHarmonicChan = new ChannelHarmonicsAverage(false, 1.0f, null, null, null, null)
            {
                Data = hfd.GetRawData()
            };

            // Mean RMS of the accepted cycles. With no whole cycle this is 0/0, which gives NaN
            // for doubles.
            channelNominal = totalRMS / numOfIntervalCalulcuate;
            return BinaryHarmonicChan;
        }


        #endregion

        #region DFTVector

        /// <summary>
        /// perform dft to vector
        /// </summary>
        /// <param name="input">input vector</param>
        /// <returns>vector of samples</returns>
        public static Tuple<double[], double[]> DFT(double[] input, int partials = 0)
        {
            // Direct O(N × partials) transform. It returns N/2+1 bins, so 128 samples give 65.
            // Neither sum is scaled, and image holds the plain sum of x·sin with no sign change.
            int N = input.Length;
            double[] real = new double[N / 2 + 1];
            double[] image = new double[N / 2 + 1];

            // A value of 0 means every bin up to N/2 (Nyquist) is computed. Bins above a smaller
            // partials value stay zero.
            if (partials == 0)
            {
                partials = N / 2;
            }

            for (int k = 0; k <= partials; k++)  // For each output element
            {
                double sumreal = 0;
                double sumimag = 0;
                for (int t = 0; t < N; t++)  // For each input element
                {
                    sumreal += input[t] * Math.Cos(2 * Math.PI * k / N * t);
                    sumimag += input[t] * Math.Sin(2 * Math.PI * k / N * t);
                }
                real[k] = sumreal;
                image[k] = sumimag;
            }
            return new Tuple<double[], double[]>(real, image);
        }

        /// <summary>
        /// convert idft to vector of samples
        /// </summary>
        /// <param name="cos">real data</param>
        /// <param name="sin">image data</param>
        /// <param name="len">length</param>
        /// <returns>vector of samples</returns>
        public static double[] IDFT(double[] cos, double[] sin, int len = 0)
        {

            // Reports a length mismatch between the cosine and sine arrays with ArgumentException.
            if (cos.Length != sin.Length)
            {
                throw new ArgumentException("cos.Length and sin.Length bust match!");
            }

            if (len == 0)
            {
                // Default output length inverts the DFT layout. For example, 65 bins give (65 - 1)
                // × 2 = 128 samples.
                len = (cos.Length - 1) * 2;
            }
            double[] outData = new double[len];

            int partial = sin.Length;
            if (partial > len / 2)
            {
                partial = len / 2;
            }

            // Adds each bin's cosine and sine terms to every output sample with no scaling.
            for (int k = 0; k <= partial; k++)  // For each output element
            {
                for (int t = 0; t < len; t++)  // For each input element
                {
                    outData[t] += Math.Cos(2 * Math.PI * k / len * t) * cos[k];
                    outData[t] += Math.Sin(2 * Math.PI * k / len * t) * sin[k];
                }
            }

            return outData;
        }

        #endregion

        #region Utils

        /// <summary>
        /// converts one cycle bytes to matrix of booleans
        /// and resample them
        /// </summary>
        /// <param name="cycle">1 bit</param>
        /// <param name="numOfRequiredSamplesInCycle">number of samples</param>
        /// <returns>matrix</returns>
        public static List<bool> ResampleBytes(byte[] cycle, int numOfRequiredSamplesInCycle)
        {
            // Expands the bits of each byte and reduces them to the requested count by OR-ing
            // windows, so a set bit anywhere in a window makes that output true.
            List<bool> retMatrix = new List<bool>(numOfRequiredSamplesInCycle);
            List<bool> allSamples = new List<bool>(cycle.Length * 8);

            foreach (byte b in cycle)
            {
                // Bits are taken least significant first. For example, 0x05 gives true, false,
                // true, followed by five false.
                for (int i = 1; i <= 8; i++)
                {
                    int orVal = b & (1 << i - 1);
                    allSamples.Add(orVal > 0);
                }
            }

            // Bits per output sample, kept as a fraction so that windows stay aligned. For
            // example, 16 bits into 8 samples gives 2.
            double numOfSubArrays = ((double)allSamples.Count) / numOfRequiredSamplesInCycle;

            double start = 0;
            double end = numOfSubArrays;

            for (int i = 0; i < numOfRequiredSamplesInCycle; i++)
            {
                int startInt = (int)start;
                int endInt = (int)end;
                bool tmpRet = false;
                // The window runs from floor(start) to floor(end) inclusive, so neighbouring
                // windows share their boundary bit. For example, with a ratio of 2, output 0 reads
                // bits 0, 1 and 2.
                for (int j = startInt; j <= endInt; j++)
                {
                    // When the window reaches one past the last bit, tmpRet is replaced by the
                    // last bit instead of being OR-ed with it.
                    if (j == allSamples.Count)
                    {
                        tmpRet = allSamples[allSamples.Count - 1];
                    }
                    else
                    {
                        tmpRet = tmpRet || allSamples[j];
                    }
                }
                retMatrix.Add(tmpRet);
                start = end;
                end += numOfSubArrays;
            }

            return retMatrix;
        }

        /// <summary>
        /// calculate fft of cycle samples
        /// </summary>
        /// <param name="samplesOfCycle">samples of cycle</param>
        /// <param name="result">scaled spectrum</param>
        public static void PerformFFT(List<double> samplesOfCycle, out System.Numerics.Complex[] result)
        {
            result = null;
            // Runs the MathNet forward FFT without scaling, then keeps the first N/2 bins
            // multiplied by √2/N. For a sine of amplitude A in bin k, |X| = A·N/2, which becomes
            // A/√2, its RMS. The DC bin becomes √2 × mean.
            System.Numerics.Complex[] input = new System.Numerics.Complex[samplesOfCycle.Count];
            for (int i = 0; i < samplesOfCycle.Count; i++)
            {
                input[i] = new System.Numerics.Complex(samplesOfCycle[i], 0);
            }

            MathNet.Numerics.IntegralTransforms.Fourier.Forward(input, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);

            System.Numerics.Complex[] output = new System.Numerics.Complex[samplesOfCycle.Count / 2];
            float probdiv = (float)Math.Sqrt(2) / samplesOfCycle.Count;
            for (int i = 0; i < input.Length / 2; i++)
            {
                System.Numerics.Complex tmpVal = input[i];
                output[i] = new System.Numerics.Complex(tmpVal.Real * probdiv, tmpVal.Imaginary * probdiv);
            }

            result = output;
        }

        /// <summary>
        /// Returns only bin 1 as an RMS phasor, for example about 70.71 for a 100-peak cosine.
        /// Slots 2 and 3 of the interleaved array hold bin 1, so at least 4 samples are needed.
        /// </summary>
        public static void PerformFFTAndReturnOnlyFundamental(List<double> samplesOfCycle, out double fundReal, out double fundImage)
        {
            fundReal = 0;
            fundImage = 0;
            System.Numerics.Complex[] input = new System.Numerics.Complex[samplesOfCycle.Count];
            for (int i = 0; i < samplesOfCycle.Count; i++)
            {
                input[i] = new System.Numerics.Complex(samplesOfCycle[i], 0);
            }

            MathNet.Numerics.IntegralTransforms.Fourier.Forward(input, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);

            // Bins are interleaved as real and imaginary pairs: bin i goes to slots 2i and 2i+1.
            double[] output = new double[samplesOfCycle.Count];
            for (int i = 0; i < input.Length / 2; i++)
            {
                output[i * 2] = input[i].Real;
                output[i * 2 + 1] = input[i].Imaginary;
            }

            float probdiv = (float)Math.Sqrt(2) / samplesOfCycle.Count;
            fundReal = output[2] *= probdiv;
            fundImage = output[3] *= probdiv;
        }

        /// <summary>
        /// Same bin-1 extraction, but divided by N only. For example, a 100-peak cosine gives a
        /// magnitude of 50.
        /// </summary>
        public static void PerformFFTAndReturnOnlyFundamentalNotRMS(List<double> samplesOfCycle, out double fundReal, out double fundImage)
        {
            fundReal = 0;
            fundImage = 0;
            System.Numerics.Complex[] input = new System.Numerics.Complex[samplesOfCycle.Count];
            for (int i = 0; i < samplesOfCycle.Count; i++)
            {
                input[i] = new System.Numerics.Complex(samplesOfCycle[i], 0);
            }

            MathNet.Numerics.IntegralTransforms.Fourier.Forward(input, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);

            double[] output = new double[samplesOfCycle.Count];
            for (int i = 0; i < input.Length / 2; i++)
            {
                output[i * 2] = input[i].Real;
                output[i * 2 + 1] = input[i].Imaginary;
            }

            float probdiv = samplesOfCycle.Count;
            fundReal = output[2] /= probdiv;
            fundImage = output[3] /= probdiv;
        }


        /// <summary>
        /// finds freq dev between 2 cycle serieses
        /// </summary>
        /// <param name="sampleVector">vector of samples</param>
        /// <param name="numOfSampleForCycle">number of samples for cycle</param>
        /// <param name="firstCycleAmplitude">amplitude of the first cycle</param>
        /// <returns>phase difference between the two cycles</returns>
        private static double FindFreqDev(List<double> sampleVector, int numOfSampleForCycle, out double firstCycleAmplitude)
        {
            // Needs at least two full cycles of samples, otherwise GetRange throws
            // ArgumentException. Each cycle's bin-1 phase is measured on its own window.
            List<double> firstCycleSamples = sampleVector.GetRange(0, numOfSampleForCycle);
            List<double> secCycleSamples = sampleVector.GetRange(numOfSampleForCycle, numOfSampleForCycle);
            double amp1; double phase1;
            FindAmpPhaseOfCycle(firstCycleSamples, out amp1, out phase1);
            double amp2; double phase2;
            FindAmpPhaseOfCycle(secCycleSamples, out amp2, out phase2);
            firstCycleAmplitude = amp1;
            // The phase difference is wrapped into [-π, π]. One step can therefore correct at most
            // half a cycle per cycle, which is ±25 Hz at 50 Hz, since π / (2π × 0.02) = 25.
            double deltaPhase = phase2 - phase1;


            return GetAngleBetweenPIAndMinusPI(deltaPhase);
        }

        /// <summary>
        /// Gives the RMS magnitude and phase of the fundamental of one cycle window, using its bin
        /// 1.
        /// </summary>
        private static void FindAmpPhaseOfCycle(List<double> cycleSamples, out double amplitude, out double phase)
        {
            double fundReal; double fundImage;
            PerformFFTAndReturnOnlyFundamental(cycleSamples, out fundReal, out fundImage);
            amplitude = Math.Sqrt(fundReal * fundReal + fundImage * fundImage);
            phase = GetAngleBetweenPIAndMinusPI(Math.Atan2(fundImage, fundReal));
        }


        /// <summary>
        /// Compute and return frequency and sample rate
        /// </summary>
        /// <param name="data">list of amps</param>
        private static void GetFrequencyAndSampleRate(List<double> data, double sampleDurationInMicroseconds,
            out double frequency, out int sampleRate, out uint numberOfCycles)
        {
            if (data.Count < 50)
            {
                throw new ArgumentException("data vector must have minimum number of values");
            }

            int index = 0;

            for (; (data.Count - 1) > index; index++)
            {
                if (data[index] * data[index + 1] <= 0)
                {
                    break;
                }
            }
            sampleRate = 0;
            index++;
            while ((data.Count - 1) > index && data[index] * data[index + 1] > 0)
            {
                index++;
                sampleRate++;
            }
            index++;

            while ((data.Count - 1) > index && data[index] * data[index + 1] > 0)
            {
                index++;
                sampleRate++;
            }

            sampleRate += 2;

            double period = sampleDurationInMicroseconds * sampleRate / 1000000;// second
            frequency = 1 / period;

            numberOfCycles = (uint)Math.Ceiling((double)data.Count / sampleRate);
        }

        /// <summary>
        /// Takes an FFT of one cycle and appends a one-cycle record to every harmonic slot.
        /// harmonics must have N/2 entries, one per interleaved pair. cycleRMS is the root of the
        /// summed squared RMS bins, DC included.
        /// </summary>
        private static void BuildHarmonics(List<double> samplesOfCycle, int a2dFactor, double multFactor, ref List<HarmonicData> harmonics, out double cycleRMS)
        {
            cycleRMS = 0;
            Complex[] input = new Complex[samplesOfCycle.Count];
            for (int i = 0; i < samplesOfCycle.Count; i++)
            {
                input[i] = new Complex(samplesOfCycle[i], 0);
            }
            MathNet.Numerics.IntegralTransforms.Fourier.Forward(input, MathNet.Numerics.IntegralTransforms.FourierOptions.NoScaling);
            // Only the first N/2 bins are copied, as interleaved real and imaginary pairs.
            double[] output = new double[samplesOfCycle.Count];
            for (int i = 0; i < input.Length / 2; i++)
            {
                output[i * 2] = input[i].Real;
                output[i * 2 + 1] = input[i].Imaginary;
            }
            float probdiv = (float)Math.Sqrt(2) / samplesOfCycle.Count;

            // i steps over pairs, so i/2 is the harmonic index. For example, slots 2 and 3 hold
            // harmonic 1.
            for (int i = 0; i + 1 < (samplesOfCycle.Count); i += 2)
            {
                output[i] *= probdiv;
                output[i + 1] *= probdiv;
                double real = output[i];
                double imag = output[i + 1];
                cycleRMS += (real * real) + (imag * imag);
                int intdex = i / 2;
                // Scales to integer A/D counts: a value equal to multFactor maps to
                // 2^(a2dFactor-1) - 1, for example 32767 at 16 bits. The later int cast truncates
                // toward zero.
                real = (real / multFactor) * (Math.Pow(2, a2dFactor - 1) - 1);
                imag = (imag / multFactor) * (Math.Pow(2, a2dFactor - 1) - 1);

                harmonics[intdex].Cycles.Add(1);
                harmonics[intdex].XParams.Add((int)real);
                harmonics[intdex].YParams.Add((int)imag);
            }

            cycleRMS = Math.Sqrt(cycleRMS);
        }

        /// <summary>
        /// DFT-based variant that merges repeated values. A harmonic whose value matches its last
        /// stored value, or whose parts are both below MIN_VALUE_FOR_REAL_IMAGE, extends its last
        /// record's cycle count instead of adding a new record.
        /// </summary>
        private static void BuildHarmonicsWithMultFactor(List<double> samplesOfCycle, double multFactor, double rmsMultFactor, double rmsDCOffset,
            ref List<HarmonicValue> harmonicsLastValues, ref List<bool> isAllZero, ref List<HarmonicData> harmonics, out double cycleRMS)
        {

            cycleRMS = 0;
            //create DFT
            Tuple<double[], double[]> tupleDFT = DFT(samplesOfCycle.ToArray(), 0);

            // Same √2/N scaling as the FFT routines, turning bins into RMS phasors.
            float probdiv = (float)Math.Sqrt(2) / samplesOfCycle.Count;

            // Length - 1 equals N/2, so bins 0..N/2-1 are used and the Nyquist bin is dropped.
            for (int i = 0; i < tupleDFT.Item1.Length - 1; i++)
            {
                double real = tupleDFT.Item1[i] * probdiv;
                double imag = tupleDFT.Item2[i] * probdiv;
                if (i == 0)
                {// calulcuate rms seperatly for DC
                    // Works out to real × rmsMultFactor + rmsDCOffset. For example, real 0.5,
                    // multiplier 2 and offset 1 give a DC of 2.0.
                    double DC = (real - ((-rmsDCOffset) / rmsMultFactor)) * rmsMultFactor;
                    cycleRMS += DC * DC;
                }
                else
                {
                    double realRMS = real * rmsMultFactor;
                    double imagRMS = imag * rmsMultFactor;
                    cycleRMS += (realRMS * realRMS) + (imagRMS * imagRMS);
                }

                bool isDifFromLast = true;
                HarmonicValue lastVal;
                // The first time a harmonic index is seen, its value is stored and isDifFromLast
                // stays true. Every harmonic therefore has at least one record before any
                // extension happens.
                if (harmonicsLastValues.Count <= i)
                {
                    lastVal = new HarmonicValue((float)real, (float)imag);
                    harmonicsLastValues.Add(lastVal);
                }
                else
                {
                    lastVal = harmonicsLastValues[i];
                    // The last stored value is updated only when a new record starts, so merged
                    // cycles are compared with the value that opened the run.
                    if ((lastVal.XParam == real && lastVal.YParam == imag) ||
                        (real < MIN_VALUE_FOR_REAL_IMAGE && imag < MIN_VALUE_FOR_REAL_IMAGE))
                    {
                        isDifFromLast = false;
                    }
                    else
                    {
                        harmonicsLastValues[i] = new HarmonicValue((float)real, (float)imag);
                    }
                }

                // Tests the unscaled values, so any non-zero cycle keeps the harmonic in the
                // channel.
                if (real != 0 || imag != 0)
                {
                    isAllZero[i] = false;
                }

                // Dividing by multFactor converts the value into stored units, and Math.Round then
                // rounds half to even. For example, 2.5 becomes 2 and 3.5 becomes 4.
                float realInt32Flt = (float)(real / multFactor);
                float imagInt32Flt = (float)(imag / multFactor);

                if (isDifFromLast)
                {
                    harmonics[i].Cycles.Add((ushort)1);
                    harmonics[i].XParams.Add((int)Math.Round((double)realInt32Flt));
                    harmonics[i].YParams.Add((int)Math.Round((double)imagInt32Flt));
                }
                else
                {
                    // Extends the current run by one cycle. The list is non-empty because the
                    // first sighting always added a record.
                    harmonics[i].Cycles[harmonics[i].Cycles.Count - 1] += 1;
                }
            }

            cycleRMS = Math.Sqrt(cycleRMS);
        }

        /// <summary>
        /// Adds or subtracts 2π until the angle lies in [-π, π]. For example, 4 rad becomes 4 -
        /// 6.283 = -2.283. NaN fails both comparisons and is returned unchanged.
        /// </summary>
        public static double GetAngleBetweenPIAndMinusPI(double angle)
        {
            while (angle < -Math.PI)
            {
                angle += TWOPI;
            }

            while (angle > Math.PI)
            {
                angle -= TWOPI;
            }
            return angle;
        }

        #endregion
    }
}
