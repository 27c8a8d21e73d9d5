/*
 * Turns the per-cycle harmonic spectra of one signal, across a group of consecutive cycles, into a
 * fixed-length vector of time samples. It then runs a forward real FFT over those samples to give
 * a scaled spectrum of the whole group. Sample evaluates the Fourier series directly at evenly
 * spaced times. BasicSample and BasicSampleIntel rebuild each cycle's waveform by inverse FFT and
 * then decimate it. SampleIntelQuickBuild gathers every harmonic term into flat stack buffers so
 * cosine and sine run as batched calls. All four read Real, Image and HarmonicIndex from the
 * cycle's SignalCycleVirtualChannel data, take the harmonic limit from the first cycle's 50 or 60
 * Hz nominal, and report the smallest and largest sample produced.
 */
using MathNet.Numerics;
using MathNet.Numerics.Integration;
using MathNet.Symbolics;
using mkl;
using Npgsql;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.MathProcessor.FFT;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.Data;
using System;
using System.Linq;
using System.Runtime.ExceptionServices;
using uFourierWrapper = FENROBEX.Node.MathTools.uFourierWrapper;

namespace FENROBEX.Server.MathProcessor.ClassACalculation.GroupBuilder
{
    /// <summary>
    /// sample group according to sample count and sample times
    /// </summary>
    public class SampleGroup
    {
        /// <summary>
        /// Sample with FFT and inverse FFT
        /// </summary>
        /// <param name="cycleGroup"></param>
        /// <param name="signalID"></param>
        /// <param name="numOfPoints"></param>
        /// <param name="maxFrequency"></param>
        /// <param name="isTimeVectorNeeded"></param>
        /// <param name="harmonics"></param>
        /// <param name="timeInterval"></param>
        /// <param name="minPeak"></param>
        /// <param name="maxPeak"></param>
        // ReSharper disable once CyclomaticComplexity
        public static unsafe void Sample(CycleGroup cycleGroup, SignalIdentifier signalID,
            int numOfPoints, double maxFrequency, bool isTimeVectorNeeded,
            out float[] harmonics, out long[] timeInterval, out float minPeak, out float maxPeak)
        {
            // harmonics always gets numOfPoints slots and timeInterval stays null unless the
            // caller asks for it; arr first holds the rebuilt time samples and is later
            // overwritten in place by the FFT.
            timeInterval = null;
            float[] arr = new float[numOfPoints];
            harmonics = new float[numOfPoints];
            if (isTimeVectorNeeded)
                timeInterval = new long[numOfPoints];

            // The peaks start at the opposite extremes so the first sample sets both; they keep
            // these extremes only when numOfPoints is zero and no sample is produced.
            minPeak = float.MaxValue;
            maxPeak = float.MinValue;

            // Define initial variables
            double groupDuration = cycleGroup.EndTime - cycleGroup.StartTime;
            // Sample times are counted from the group start, which may lie inside the first cycle
            // rather than at its start.
            long groupStartTime = cycleGroup.StartTime;
            int numberOfCyclesInGroup = cycleGroup.Count;

            int cycleCounter = 0;

            // These locals describe the cycle the current sample falls in; they start at the first
            // cycle and are replaced together inside the loop whenever the sample time crosses the
            // cycle end.
            SignalsCycle currentCycles = cycleGroup[cycleCounter];
            long cycleStartTime = currentCycles.StartTime;
            long cycleEndTime = currentCycles.EndTime;
            double cycleDuration = currentCycles.Duration;
            // The signal must be a SignalCycleVirtualChannel: for any other type the as-cast gives
            // null, and reading CycleData then throws NullReferenceException.
            SignalCycleData cycleData = (currentCycles.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
            int[] harmonicsIndex = cycleData.HarmonicIndex;
            double[] reals = cycleData.Real;
            double[] images = cycleData.Image;

            double numOfPointsD = numOfPoints;
            // The spacing is truncated to whole time units; for example, 200000 units over 1024
            // points is 195.3125, truncated to 195, so the last sample falls at 1023 × 195 =
            // 199485, before the group end.
            long durationBetweenPointsAvg = (long)(groupDuration / numOfPointsD);

            // Turns time elapsed within the cycle into the phase of the fundamental, so one full
            // cycle duration maps to 2π radians.
            double pi2_div_cycleDuration = PI2 / cycleDuration;
            int index_Of_DC = cycleData.IndexOfDC;
            int index_Of_First_Harmonic_Grater_Than_DC = cycleData.IndexOfFirstHarmonicGraterThanDC;

            double harmFrequency;
            // Only 50 and 60 Hz nominals are accepted and any other value throws before sampling;
            // the first cycle's nominal sets the limit for the whole group.
            if (currentCycles.FrequencyNominal == BaseFrequencyEnum.Base50Freq)
                harmFrequency = 50;
            else if (currentCycles.FrequencyNominal == BaseFrequencyEnum.Base60Freq)
                harmFrequency = 60;
            else
                throw new InvalidCastException("Invalid Frequency Nominal");

            bool isMaxHarmFound = false;
            int maxHarmonic = cycleData.HarmonicIndex.Length - 1;
            int maxHarm = 0;

            // The highest harmonic number that maxFrequency allows, truncated; for example, 2500
            // Hz gives 50 at 50 Hz and 41 at 60 Hz (41.67 truncated).
            int maxPosibleHarmonic = (int)(maxFrequency / harmFrequency);

            // Scans HarmonicIndex from the end for the last position whose harmonic number is
            // within the limit, so maxHarm holds a position, not a harmonic number; for example,
            // [0,1,2,3,5,7] with limit 4 gives position 3. If no position qualifies,
            // isMaxHarmFound stays false and every sample taken from this cycle is zero.
            for (int i = maxHarmonic; i >= 0; i--)
            {
                if (cycleData.HarmonicIndex[i] <= maxPosibleHarmonic)
                {
                    maxHarm = i;
                    isMaxHarmFound = true;
                    break;
                }
            }

            for (int i = 0; i < numOfPoints; i++)
            {
                // Each sample time is recomputed from i times the truncated spacing rather than
                // built up step by step.
                long currentSampleTime = groupStartTime + (durationBetweenPointsAvg * i);
                if (isTimeVectorNeeded)
                {
                    timeInterval[i] = currentSampleTime;
                }

                // Moves to the next cycle once the sample time reaches the current cycle's end,
                // but by at most one cycle per sample; after the last cycle, its data keeps
                // serving any later samples.
                if (currentSampleTime >= cycleEndTime && cycleCounter + 1 < numberOfCyclesInGroup)
                {
                    cycleCounter++;
                    currentCycles = cycleGroup[cycleCounter];
                    cycleStartTime = currentCycles.StartTime;
                    cycleEndTime = currentCycles.EndTime;
                    cycleDuration = currentCycles.Duration;
                    pi2_div_cycleDuration = PI2 / cycleDuration;
                    cycleData = (currentCycles.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
                    harmonicsIndex = cycleData.HarmonicIndex;
                    reals = cycleData.Real;
                    images = cycleData.Image;
                    index_Of_DC = cycleData.IndexOfDC;
                    index_Of_First_Harmonic_Grater_Than_DC = cycleData.IndexOfFirstHarmonicGraterThanDC;

                    // The cut-off position is searched again because each cycle can list a
                    // different set of harmonics; maxPosibleHarmonic itself keeps the first
                    // cycle's value.
                    isMaxHarmFound = false;
                    maxHarmonic = cycleData.HarmonicIndex.Length - 1;

                    for (int j = maxHarmonic; j >= 0; j--)
                    {
                        if (cycleData.HarmonicIndex[j] <= maxPosibleHarmonic)
                        {
                            maxHarm = j;
                            isMaxHarmFound = true;
                            break;
                        }
                    }
                }

                double currentSampleValueD = 0;

                float currentSampleValue;
                if (isMaxHarmFound)
                {
                    // Phase of the fundamental at this sample; for example, a sample a quarter of
                    // the cycle duration after the cycle start gives π/2.
                    double timeFromStart = (currentSampleTime - cycleStartTime) * pi2_div_cycleDuration;

                    //Start points
                    if (index_Of_DC != -1)
                    {
                        // DC is halved and divided by √2 here; the final multiplication by √2
                        // below cancels the division, so DC enters the sample as Real[DC]/2.
                        currentSampleValueD += reals[index_Of_DC] / 2;
                        currentSampleValueD /= SQRT_2;
                    }

                    // A value of -1 marks a cycle with no harmonic above DC, in which case only
                    // the DC term is used.
                    if (index_Of_First_Harmonic_Grater_Than_DC != -1)
                    {
                        // Pins the three arrays so the inner loop can read them through raw
                        // pointers.
                        fixed (int* harmonicsIndexP = harmonicsIndex)
                        {
                            fixed (double* realsP = reals, imagesP = images)
                            {
                                for (int j = index_Of_First_Harmonic_Grater_Than_DC; j <= maxHarm; j++)
                                {
                                    // Each term is Re·cos(hθ) − Im·sin(hθ), the real part of the
                                    // complex coefficient times e^{ihθ}; for example, h = 3 at θ =
                                    // π/2 uses the angle 3π/2.
                                    double currHarm = harmonicsIndexP[j] * timeFromStart;
                                    currentSampleValueD += realsP[j] * Math.Cos(currHarm) - imagesP[j] * Math.Sin(currHarm);
                                }
                            }
                        }
                    }
                }

                // Applies √2 to the harmonic sum, and cancels the earlier DC division; a sample
                // stays 0 when no harmonic qualified and no DC exists.
                currentSampleValueD *= SQRT_2;
                currentSampleValue = (float)currentSampleValueD;
                arr[i] = currentSampleValue;
                if (minPeak > currentSampleValue)
                    minPeak = currentSampleValue;
                if (maxPeak < currentSampleValue)
                    maxPeak = currentSampleValue;
            }

            // Normalisation for the forward transform is √2/numOfPoints, about 0.001381 for 1024
            // points.
            float fftDivider = (float)Math.Sqrt(2.0) / numOfPoints;
            fixed (float* arrP = arr)
            {
                // FFTReal transforms arr in place, so arr no longer holds time samples afterwards;
                // this is why the peaks are collected before this call.
                uFourierWrapper.FFTReal(arrP, numOfPoints);
            }
            // Copies the transform output in pairs, scaling every value and flipping the sign of
            // each odd-index entry; the pair step assumes numOfPoints is even.
            for (int j = 0; j < numOfPoints; j += 2)
            {
                harmonics[j] = arr[j] * fftDivider;
                harmonics[j + 1] = (-arr[j + 1]) * fftDivider;
            }
        }

        /// <summary>
        /// Sample without FFT or inverse FFT
        /// </summary>
        /// <param name="cycleGroup"></param>
        /// <param name="signalID"></param>
        /// <param name="numOfPoints"></param>
        /// <param name="maxFrequency"></param>
        /// <param name="isTimeVectorNeeded"></param>
        /// <param name="harmonics"></param>
        /// <param name="timeInterval"></param>
        /// <param name="minPeak"></param>
        /// <param name="maxPeak"></param>
        // ReSharper disable once CyclomaticComplexity
        public static unsafe void BasicSample(CycleGroup cycleGroup, SignalIdentifier signalID,
            int numOfPoints, double maxFrequency, bool isTimeVectorNeeded,
            out float[] harmonics, out long[] timeInterval, out float minPeak, out float maxPeak)
        {
            // Same outputs as Sample, but here the samples are taken from waveforms rebuilt by
            // inverse FFT instead of being summed term by term.
            timeInterval = null;
            float[] arr = new float[numOfPoints];
            harmonics = new float[numOfPoints];
            if (isTimeVectorNeeded)
                timeInterval = new long[numOfPoints];

            minPeak = float.MaxValue;
            maxPeak = float.MinValue;

            // Define initial variables
            var groupDuration = cycleGroup.EndTime - cycleGroup.StartTime;
            var groupStartTime = cycleGroup.StartTime;
            var numberOfCyclesInGroup = cycleGroup.Count;

            int cycleCounter = 0;

            SignalsCycle firstCycle = cycleGroup[cycleCounter];
            var cycleStartTime = firstCycle.StartTime;
            var cycleEndTime = firstCycle.EndTime;
            var cycleDuration = firstCycle.Duration;
            SignalCycleData cycleData = (firstCycle.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;

            double harmFrequency;
            // Decimation step: every 10th rebuilt sample at 50 Hz and every 12th at 60 Hz. Each
            // cycle then yields about numOfPoints/step samples, so the output spans 10 or 12
            // cycles, 200 ms of nominal time in both cases.
            int numberOfSamplesToSkip = 10;

            if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base50Freq)
                harmFrequency = 50;
            else if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base60Freq)
            {
                harmFrequency = 60;
                numberOfSamplesToSkip = 12;
            }
            else
                throw new InvalidCastException("Invalid Frequency Nominal");

            var maxHarmonic = cycleData.HarmonicIndex.Length - 1;
            // Harmonic limit handed to CalculateWaveform for every cycle, derived from the first
            // cycle's nominal frequency.
            var maxPosibleHarmonic = (int)(maxFrequency / harmFrequency);

            for (int i = maxHarmonic; i >= 0; i--)
            {
                if (cycleData.HarmonicIndex[i] <= maxPosibleHarmonic)
                {
                    break;
                }
            }

            // ReSharper disable once PossibleLossOfFraction
            var numberOfSamplesFromStart = (int)((groupStartTime - firstCycle.StartTime) / (firstCycle.Duration / numOfPoints));

            float[] sampledVector;

            var samplesInArrayCounter = 0;
            var currentCycleSample = numberOfSamplesFromStart;

            // Each cycle except the last is rebuilt in full at numOfPoints samples and read at the
            // decimation step; the last cycle is handled afterwards so that it can fill the output
            // up to numOfPoints.
            for (int i = 0; i < cycleGroup.Count - 1; i++)
            {
                cycleData = (cycleGroup[i].GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
                // Returns numOfPoints samples spanning exactly one cycle, with harmonics above
                // maxPosibleHarmonic left out.
                sampledVector = CalculateWaveform(cycleData, numOfPoints, maxPosibleHarmonic);

                while (currentCycleSample < numOfPoints)
                {
                    if (isTimeVectorNeeded)
                        timeInterval[samplesInArrayCounter] = (long)(cycleGroup[i].StartTime + currentCycleSample * (double)cycleGroup[i].Duration / numOfPoints);
                    float currentSampleValue = sampledVector[currentCycleSample];
                    arr[samplesInArrayCounter] = currentSampleValue;

                    if (currentSampleValue < minPeak)
                        minPeak = currentSampleValue;
                    if (currentSampleValue > maxPeak)
                        maxPeak = currentSampleValue;

                    samplesInArrayCounter += 1;
                    currentCycleSample += numberOfSamplesToSkip;
                }
                // Carries the decimation phase across the cycle boundary; the expression reduces
                // to currentCycleSample − numOfPoints. For example, with 1024 points and step 10
                // the last index read is 1020, the counter reaches 1030, and the next cycle starts
                // at index 6.
                currentCycleSample = (numberOfSamplesToSkip - (numOfPoints - (currentCycleSample - numberOfSamplesToSkip)));
            }

            cycleData = (cycleGroup[cycleGroup.Count - 1].GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
            sampledVector = CalculateWaveform(cycleData, numOfPoints, maxPosibleHarmonic);
            // The last cycle supplies samples until exactly numOfPoints have been written, however
            // many the earlier cycles gave.
            while (samplesInArrayCounter < numOfPoints)
            {
                if (isTimeVectorNeeded)
                    timeInterval[samplesInArrayCounter] = (long)(cycleGroup[cycleGroup.Count - 1].StartTime + currentCycleSample * (double)cycleGroup[cycleGroup.Count - 1].Duration / numOfPoints);
                float currentSampleValue = sampledVector[currentCycleSample];
                arr[samplesInArrayCounter] = currentSampleValue;

                if (currentSampleValue < minPeak)
                    minPeak = currentSampleValue;
                if (currentSampleValue > maxPeak)
                    maxPeak = currentSampleValue;

                samplesInArrayCounter += 1;
                currentCycleSample += numberOfSamplesToSkip;
            }

            // Same √2/numOfPoints normalisation and sign handling as Sample.
            var fftDivider = (float)Math.Sqrt(2.0) / numOfPoints;
            fixed (float* arrP = arr)
            {
                uFourierWrapper.FFTReal(arrP, numOfPoints);
            }
            for (int i = 0; i < numOfPoints; i += 2)
            {
                harmonics[i] = arr[i] * fftDivider;
                harmonics[i + 1] = (-arr[i + 1]) * fftDivider;
            }
        }

        /// <summary>
        /// Sample without FFT or inverse FFT using intel lib (WinRT compatible)
        /// </summary>
        /// <param name="cycleGroup"></param>
        /// <param name="signalID"></param>
        /// <param name="numOfPoints"></param>
        /// <param name="maxFrequency"></param>
        /// <param name="isTimeVectorNeeded"></param>
        /// <param name="harmonics"></param>
        /// <param name="timeInterval"></param>
        /// <param name="minPeak"></param>
        /// <param name="maxPeak"></param>
        // ReSharper disable once CyclomaticComplexity
        public static unsafe void BasicSampleIntel(CycleGroup cycleGroup, SignalIdentifier signalID,
            int numOfPoints, double maxFrequency, bool isTimeVectorNeeded,
            out float[] harmonics, out long[] timeInterval, out float minPeak, out float maxPeak)
        {
            timeInterval = null;
            // The sample buffer lives on the stack and is released when the method returns; only
            // the heap arrays harmonics and timeInterval leave the method.
            float* arr = stackalloc float[numOfPoints];
            harmonics = new float[numOfPoints];
            if (isTimeVectorNeeded)
                timeInterval = new long[numOfPoints];

            minPeak = float.MaxValue;
            maxPeak = float.MinValue;

            // Define initial variables
            var groupDuration = cycleGroup.EndTime - cycleGroup.StartTime;
            var groupStartTime = cycleGroup.StartTime;
            var numberOfCyclesInGroup = cycleGroup.Count;

            int cycleCounter = 0;

            SignalsCycle firstCycle = cycleGroup[cycleCounter];
            var cycleStartTime = firstCycle.StartTime;
            var cycleEndTime = firstCycle.EndTime;
            var cycleDuration = firstCycle.Duration;
            SignalCycleData cycleData = (firstCycle.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;

            double harmFrequency;
            int numberOfSamplesToSkip = 10;

            if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base50Freq)
                harmFrequency = 50;
            else if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base60Freq)
            {
                harmFrequency = 60;
                numberOfSamplesToSkip = 12;
            }
            else
                throw new InvalidCastException("Invalid Frequency Nominal");

            var maxHarmonic = cycleData.HarmonicIndex.Length - 1;
            var maxPosibleHarmonic = (int)(maxFrequency / harmFrequency);

            for (int i = maxHarmonic; i >= 0; i--)
            {
                if (cycleData.HarmonicIndex[i] <= maxPosibleHarmonic)
                {
                    break;
                }
            }

            var numberOfSamplesFromStart = (int)((groupStartTime - firstCycle.StartTime) / (firstCycle.Duration / numOfPoints));

            float[] sampledVector;

            var samplesInArrayCounter = 0;
            var currentCycleSample = numberOfSamplesFromStart;

            for (int i = 0; i < cycleGroup.Count - 1; i++)
            {
                cycleData = (cycleGroup[i].GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;

                // Same decimation as BasicSample, but each cycle's waveform comes from
                // CalculateWaveformIntel, which uses a different spectrum layout and scaling.
                sampledVector = CalculateWaveformIntel(cycleData, numOfPoints, maxPosibleHarmonic);

                while (currentCycleSample < numOfPoints)
                {
                    if (isTimeVectorNeeded)
                        timeInterval[samplesInArrayCounter] = (long)(cycleGroup[i].StartTime + currentCycleSample * (double)cycleGroup[i].Duration / numOfPoints);
                    float currentSampleValue = sampledVector[currentCycleSample];
                    arr[samplesInArrayCounter] = currentSampleValue;

                    if (currentSampleValue < minPeak)
                        minPeak = currentSampleValue;
                    if (currentSampleValue > maxPeak)
                        maxPeak = currentSampleValue;

                    samplesInArrayCounter += 1;
                    currentCycleSample += numberOfSamplesToSkip;
                }
                // Same boundary carry as BasicSample: the next cycle starts at currentCycleSample
                // − numOfPoints.
                currentCycleSample = (numberOfSamplesToSkip - (numOfPoints - (currentCycleSample - numberOfSamplesToSkip)));
            }

            cycleData = (cycleGroup[cycleGroup.Count - 1].GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
            sampledVector = CalculateWaveformIntel(cycleData, numOfPoints, maxPosibleHarmonic);

            while (samplesInArrayCounter < numOfPoints)
            {
                if (isTimeVectorNeeded)
                    timeInterval[samplesInArrayCounter] = (long)(cycleGroup[cycleGroup.Count - 1].StartTime + currentCycleSample * (double)cycleGroup[cycleGroup.Count - 1].Duration / numOfPoints);
                float currentSampleValue = sampledVector[currentCycleSample];
                arr[samplesInArrayCounter] = currentSampleValue;

                if (currentSampleValue < minPeak)
                    minPeak = currentSampleValue;
                if (currentSampleValue > maxPeak)
                    maxPeak = currentSampleValue;

                samplesInArrayCounter += 1;
                currentCycleSample += numberOfSamplesToSkip;
            }

            var fftDivider = (float)(SQRT_2 / numOfPoints);
            // The transform result is taken as the returned pointer instead of being assumed to be
            // written back into the stack buffer.
            arr = IntelFFT.Instance.FFT(arr, numOfPoints);

            // Reorders the transform output: element 0 stays first, the final element moves to
            // slot 1, and each later pair shifts one slot right. With 8 points, inputs
            // 0,7,1,2,3,4,5,6 fill outputs 0 to 7. Unlike Sample, no sign flip is applied.
            harmonics[0] = (*arr) * fftDivider;
            harmonics[1] = (arr[numOfPoints - 1]) * fftDivider;
            for (int i = 1; i < (numOfPoints - 1); i += 2)
            {
                harmonics[i + 1] = arr[i] * fftDivider;
                harmonics[i + 2] = arr[i + 1] * fftDivider;
            }
        }

        /// <summary>
        /// Sample and quick FFT using intel lib (WinRT compatible)
        /// </summary>
        /// <param name="cycleGroup"></param>
        /// <param name="signalID"></param>
        /// <param name="numOfPoints"></param>
        /// <param name="maxFrequency"></param>
        /// <param name="isTimeVectorNeeded"></param>
        /// <param name="harmonics"></param>
        /// <param name="timeInterval"></param>
        /// <param name="minPeak"></param>
        /// <param name="maxPeak"></param>
        [HandleProcessCorruptedStateExceptions]
        // ReSharper disable once CyclomaticComplexity
        public static unsafe void SampleIntelQuickBuild(CycleGroup cycleGroup, SignalIdentifier signalID,
            int numOfPoints, double maxFrequency, bool isTimeVectorNeeded,
        out float[] harmonics, out long[] timeInterval, out float minPeak, out float maxPeak)
        {
            // The outputs start as null and NaN and are replaced once the time-range check below
            // passes.
            harmonics = null;
            timeInterval = null;
            minPeak = float.NaN;
            maxPeak = float.NaN;

            // Rejects a group whose end comes before its start; equal times pass with zero
            // duration.
            if (cycleGroup.EndTime < cycleGroup.StartTime)
                throw new Exception("End time bigger then start time.");

            timeInterval = null;
            harmonics = new float[numOfPoints];
            if (isTimeVectorNeeded)
                timeInterval = new long[numOfPoints];

            minPeak = float.MaxValue;
            maxPeak = float.MinValue;

            // Define initial variables
            var groupDuration = cycleGroup.EndTime - cycleGroup.StartTime;
            // The sample spacing is truncated to whole time units, as in Sample; every sample time
            // later comes from adding this value.
            var durationBetweenPointsAvg = (long)(groupDuration / numOfPoints);
            var cyclesInGroup = 0;
            var groupStartTime = cycleGroup.StartTime;
            var groupEndTime = cycleGroup.EndTime;
            var numberOfCyclesInGroup = cycleGroup.Count;

            // Harmonic limit taken from the first cycle's nominal frequency and applied to every
            // cycle in the group.
            var maxPosibleHarmonic = FindMaxPosibleHarmonic(cycleGroup, maxFrequency);

            int total = 0;
            // One record per cycle: the first pass fills them, and the second and third passes
            // read them back in the same cycle order.
            var cycleInGroupData = stackalloc CycleInGroupData[cycleGroup.Count];

            // Set when a cycle's span does not hold a whole number of spacings; it then holds how
            // far past the next cycle's start that cycle's first sample falls.
            long addedTime = 0;

            //fill cycle group data
            for (int i = 0; i < cycleGroup.Count; i++)
            {
                SignalsCycle cycle = cycleGroup[i];
                SignalCycleData cycleData = (cycle.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
                // Clips the cycle to the group window, so partial first and last cycles only
                // contribute samples inside the group.
                var currStartTime = Math.Max(cycle.StartTime, groupStartTime);
                var currEndTime = Math.Min(cycle.EndTime, groupEndTime);
                var currStartTimeNew = currStartTime + addedTime;
                var currentDurationD = currEndTime - currStartTimeNew;

                if (currentDurationD < 0)
                {
                    throw new Exception("Fail to build group, the end time is smaller than start time. Start time - " + currStartTimeNew);
                }

                // Number of spacings that fit in the clipped span; the truncated count is
                // corrected below when there is a remainder.
                var numberOfSamplesInCycleD = (double)currentDurationD / durationBetweenPointsAvg;
                var numberOfSamplesInCycle = (int)numberOfSamplesInCycleD;

                // With a remainder, and not on the last cycle, one more sample is taken and a
                // carry is set so the next cycle stays on the same grid. For example, spacing 195
                // over 0 to 20000 gives 102.56, truncated to 102. The sample at 102 × 195 = 19890
                // is counted, making 103 samples. The next cycle starts at 20000, giving a gap of
                // 110 and a carry of 85, so the next sample is at 20085 = 103 × 195.
                if (numberOfSamplesInCycle != numberOfSamplesInCycleD && i < numberOfCyclesInGroup - 1)
                {
                    var endOfCurrentSampleD = currStartTimeNew + (numberOfSamplesInCycle * durationBetweenPointsAvg);
                    var additionalTime = cycleGroup[i + 1].StartTime - endOfCurrentSampleD;
                    addedTime = durationBetweenPointsAvg - additionalTime;
                    numberOfSamplesInCycle += 1;
                }

                int index_Of_DC = cycleData.IndexOfDC;
                int index_Of_First_Harmonic_Grater_Than_DC = cycleData.IndexOfFirstHarmonicGraterThanDC;
                int maxHarmonicIndex = FindMaxHarmonicIndex(maxPosibleHarmonic, cycleData);
                // Number of harmonic terms each sample of this cycle needs; for example, positions
                // 1 to 5 give 5 terms.
                int harmonicsInGroupNum = maxHarmonicIndex - index_Of_First_Harmonic_Grater_Than_DC + 1;
                float dcVal = 0;
                // DC is stored as Real[DC]/(2√2) and becomes the sample's starting value; later
                // only the harmonic sum is multiplied by √2.
                if (index_Of_DC != -1)
                {
                    dcVal = (float)cycleData.Real[index_Of_DC] / 2;
                    dcVal /= SQRT_2;
                }

                // Caps the running total at numOfPoints, since cyclesInGroup counts the samples
                // already assigned; for example, with 1024 points and 1000 assigned, this cycle
                // gets at most 24.
                numberOfSamplesInCycle = Math.Min(numberOfSamplesInCycle, numOfPoints - cyclesInGroup);
                cycleInGroupData[i].NumOfSamplesInCycle = numberOfSamplesInCycle;
                // total sizes the flat term buffers as the sum over all cycles of samples × terms.
                total += numberOfSamplesInCycle * harmonicsInGroupNum;
                cyclesInGroup += numberOfSamplesInCycle;

                var cycleDuration = cycle.Duration;
                var pi2_div_cycleDuration = (float)(PI2 / cycleDuration);

                // Float copies of the coefficients go on the stack, which lasts until the method
                // returns, so the pointers stored below stay valid through the later passes. The
                // copy loop reads all three arrays up to Real.Length, so they must be the same
                // length.
                var realArray = stackalloc float[cycleData.Real.Length];
                var imageArray = stackalloc float[cycleData.Image.Length];
                var harmArray = stackalloc float[cycleData.Image.Length];

                for (int j = 0; j < cycleData.Real.Length; j++)
                {
                    realArray[j] = (float)cycleData.Real[j];
                    imageArray[j] = (float)cycleData.Image[j];
                    harmArray[j] = cycleData.HarmonicIndex[j];
                }

                cycleInGroupData[i].RealArray = realArray;
                cycleInGroupData[i].ImageArray = imageArray;
                cycleInGroupData[i].HarmArray = harmArray;
                cycleInGroupData[i].DCVal = dcVal;
                cycleInGroupData[i].IndexOfDC = index_Of_DC;
                cycleInGroupData[i].MaxHarmonicIndex = maxHarmonicIndex;
                cycleInGroupData[i].Pi2_div_cycleDuration = pi2_div_cycleDuration;
                cycleInGroupData[i].CycleStartTime = cycle.StartTime;
                cycleInGroupData[i].IndexOfFirstHarmonicGraterThanDC = index_Of_First_Harmonic_Grater_Than_DC;
            }

            // Rejects a negative term count before it is used as a stackalloc size.
            if (total < 0)
                throw new Exception("Not valid group");

            // Six flat buffers of total floats each, one slot per (sample, harmonic) term; for
            // example, 1024 samples with 40 terms each need 40960 floats per buffer.
            var realVal = stackalloc float[total];
            var imageVal = stackalloc float[total];
            var angles = stackalloc float[total];
            var harmVal = stackalloc float[total];
            var trigVal = stackalloc float[total];
            var samTime = stackalloc float[total];

            var currentSampleValues = stackalloc float[numOfPoints];

            // Sample times restart at the group start and step by the spacing; the carry in the
            // first pass only decided how many samples each cycle receives.
            long currentSampleTime = groupStartTime;

            var harmKindsinCurcleGroup = 0;
            var samplesInGroup = 0;

            for (int i = 0; i < cycleGroup.Count; i++)
            {
                CycleInGroupData currCycleInGroup = cycleInGroupData[i];

                int maxHarmIndex = currCycleInGroup.MaxHarmonicIndex;

                // A cycle with no harmonic within the limit has no samples or times written in
                // this pass.
                if (maxHarmIndex >= 0)
                {
                    var indexOfFirstHarmonicGraterThanDC = currCycleInGroup.IndexOfFirstHarmonicGraterThanDC;
                    if (indexOfFirstHarmonicGraterThanDC != -1)
                    {
                        for (int j = 0; j < currCycleInGroup.NumOfSamplesInCycle; j++)
                        {
                            // Phase is measured from the cycle's own start, not its clipped start,
                            // so it lines up with that cycle's coefficients.
                            float timeFromStart = (currentSampleTime - currCycleInGroup.CycleStartTime) * currCycleInGroup.Pi2_div_cycleDuration;
                            float dc = currCycleInGroup.DCVal;
                            currentSampleValues[samplesInGroup] = dc;
                            if (isTimeVectorNeeded)
                            {
                                timeInterval[samplesInGroup] = currentSampleTime;
                            }

                            // Writes one term per harmonic in the order the third pass reads them
                            // back; the imaginary part is negated so that a later add gives Re·cos
                            // − Im·sin.
                            for (int k = indexOfFirstHarmonicGraterThanDC; k <= maxHarmIndex; k++)
                            {
                                realVal[harmKindsinCurcleGroup] = currCycleInGroup.RealArray[k];
                                imageVal[harmKindsinCurcleGroup] = (-currCycleInGroup.ImageArray[k]);
                                harmVal[harmKindsinCurcleGroup] = currCycleInGroup.HarmArray[k];
                                angles[harmKindsinCurcleGroup] = timeFromStart;
                                harmKindsinCurcleGroup += 1;
                            }

                            currentSampleTime += durationBetweenPointsAvg;
                            samplesInGroup += 1;
                        }
                    }
                    else if (currCycleInGroup.IndexOfDC != -1)
                    {
                        // A cycle with DC but no harmonic above it fills its samples with the DC
                        // value and adds no terms.
                        for (int j = 0; j < currCycleInGroup.NumOfSamplesInCycle; j++)
                        {
                            currentSampleValues[samplesInGroup] = currCycleInGroup.DCVal;

                            if (isTimeVectorNeeded)
                            {
                                timeInterval[samplesInGroup] = currentSampleTime;
                            }

                            currentSampleTime += durationBetweenPointsAvg;
                            samplesInGroup++;
                        }
                    }
                }
            }

            IntelMathLib.SetMode(3);
            // Evaluates every term in batch: angle × harmonic, then its cosine times Re, then its
            // sine times −Im, and the sum goes into samTime. harmVal and angles are reused as
            // outputs only after their inputs have been consumed, so this call order must be kept.
            IntelMathLib.Mult(total, angles, harmVal, samTime);//angle*harmIndex
            IntelMathLib.Cos(total, samTime, trigVal); //sample values 
            IntelMathLib.Mult(total, trigVal, realVal, harmVal); //complex value,part real
            IntelMathLib.Sin(total, samTime, trigVal); //sample values
            IntelMathLib.Mult(total, trigVal, imageVal, angles); //complex value,part imaginal
            IntelMathLib.Add(total, harmVal, angles, samTime);//real+imaginal
            // itr walks the flat term buffer and itrs the sample buffer; both follow the cycle and
            // sample order of the second pass.
            int itr = 0;
            int itrs = 0;
            for (int i = 0; i < cycleGroup.Count; i++)
            {
                int sizeHarmAdd = 0;
                // A cycle with DC only has no terms, so nothing is read from samTime for its
                // samples.
                if (cycleInGroupData[i].IndexOfFirstHarmonicGraterThanDC == -1 && cycleInGroupData[i].IndexOfDC != -1)
                {
                    sizeHarmAdd = 0;
                }
                else
                {
                    sizeHarmAdd = cycleInGroupData[i].MaxHarmonicIndex - cycleInGroupData[i].IndexOfFirstHarmonicGraterThanDC + 1;
                }
                for (int j = 0; j < cycleInGroupData[i].NumOfSamplesInCycle; j++)
                {
                    float total_val = 0;
                    for (int k = 0; k < sizeHarmAdd; k++)
                    {
                        total_val = total_val + samTime[itr];
                        itr += 1;
                    }

                    // Adds √2 times the harmonic sum to the DC value placed in the second pass,
                    // then updates the peaks with the finished sample.
                    currentSampleValues[itrs] += total_val * SQRT_2;
                    total_val = currentSampleValues[itrs];
                    if (minPeak > total_val) minPeak = total_val;
                    if (maxPeak < total_val) maxPeak = total_val;
                    itrs += 1;
                }
            }
            // Same √2/numOfPoints normalisation and output reordering as BasicSampleIntel.
            var fftDivider = (float)(SQRT_2 / numOfPoints);
            currentSampleValues = IntelFFT.Instance.FFT(currentSampleValues, numOfPoints);
            harmonics[0] = (*currentSampleValues) * fftDivider;
            harmonics[1] = (currentSampleValues[numOfPoints - 1]) * fftDivider;
            for (int i = 1; i < (numOfPoints - 1); i += 2)
            {
                harmonics[i + 1] = currentSampleValues[i] * fftDivider;
                harmonics[i + 2] = currentSampleValues[i + 1] * fftDivider;
            }
        }

        /// <summary>
        /// Find the max harm in cycle 
        /// </summary>
        /// <param name="maxPosibleHarmonic"></param>
        /// <param name="cycleData"></param>
        /// <returns></returns>
        private static int FindMaxHarmonicIndex(int maxPosibleHarmonic, SignalCycleData cycleData)
        {
            // Returns -1 when no listed harmonic is within the limit, and SampleIntelQuickBuild
            // skips such cycles. For example, [0,2,4,6] with limit 5 checks 6, then 4, and returns
            // position 2.
            int maxHarmonicIndex = -1;
            for (int i = cycleData.HarmonicIndex.Length - 1; i >= 0; i--)
            {
                if (cycleData.HarmonicIndex[i] <= maxPosibleHarmonic)
                {
                    maxHarmonicIndex = i;
                    break;
                }
            }
            return maxHarmonicIndex;
        }
        /// <summary>
        /// Find the max harm in the group
        /// </summary>
        /// <param name="cycleGroup"></param>
        /// <param name="maxFrequency"></param>
        /// <returns></returns>
        private static int FindMaxPosibleHarmonic(CycleGroup cycleGroup, double maxFrequency)
        {
            double harmFrequency;
            // First() throws InvalidOperationException on an empty cycle list; the first cycle's
            // nominal decides the limit for the whole group.
            SignalsCycle firstCycle = cycleGroup.CycleList.First();
            if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base50Freq)
                harmFrequency = 50;
            else if (firstCycle.FrequencyNominal == BaseFrequencyEnum.Base60Freq)
                harmFrequency = 60;
            else
                throw new InvalidCastException("Invalid Frequency Nominal");

            // Truncating division; for example, 2000 Hz at 60 Hz gives 33.
            return (int)(maxFrequency / harmFrequency);
        }

        /// <summary>
        /// Find the max harm in the cycle
        /// </summary>
        /// <param name="currentCycles"></param>
        /// <param name="maxFrequency"></param>
        /// <returns></returns>
        private static int FindMaxPosibleHarmonic(SignalsCycle currentCycles, double maxFrequency)
        {
            double harmFrequency;
            if (currentCycles.FrequencyNominal == BaseFrequencyEnum.Base50Freq)
                harmFrequency = 50;
            else if (currentCycles.FrequencyNominal == BaseFrequencyEnum.Base60Freq)
                harmFrequency = 60;
            else
                throw new InvalidCastException("Invalid Frequency Nominal");

            // Same rule applied to a single cycle's own nominal frequency.
            return (int)(maxFrequency / harmFrequency);
        }

        
        /// <summary>
        /// Initiate buffer arrays with cycle indexed data
        /// </summary>
        /// <param name="currentCycles"></param>
        /// <param name="signalID"></param>
        /// <param name="cycleStartTime"></param>
        /// <param name="cycleEndTime"></param>
        /// <param name="harmonicsIndex"></param>
        /// <param name="reals"></param>
        /// <param name="images"></param>
        /// <param name="pi2_div_cycleDuration"></param>
        /// <param name="index_Of_DC"></param>
        /// <param name="index_Of_First_Harmonic_Grater_Than_DC"></param>
        /// <param name="maxHarmonic"></param>
        /// <param name="maxPosibleHarmonic"></param>
        // ReSharper disable once CyclomaticComplexity
        // ReSharper disable once TooManyArguments
        private static void InitiateNextCycleData(SignalsCycle currentCycles, SignalIdentifier signalID, out long cycleStartTime, out long cycleEndTime,
            out int[] harmonicsIndex, out double[] reals, out double[] images, out float pi2_div_cycleDuration,
            out int index_Of_DC, out int index_Of_First_Harmonic_Grater_Than_DC, out int maxHarmonic, int maxPosibleHarmonic)
        {
            // Gathers the same per-cycle values that Sample refreshes inline, except that the
            // phase scale is a float and the cut-off comes from FindMaxHarmonicIndex, so it can be
            // -1.
            cycleStartTime = currentCycles.StartTime;
            cycleEndTime = currentCycles.EndTime;
            double cycleDuration = currentCycles.Duration;
            pi2_div_cycleDuration = (float)(PI2 / cycleDuration);
            SignalCycleData cycleData = (currentCycles.GetSignal(signalID) as SignalCycleVirtualChannel).CycleData;
            harmonicsIndex = cycleData.HarmonicIndex;
            reals = cycleData.Real;
            images = cycleData.Image;
            index_Of_DC = cycleData.IndexOfDC;
            index_Of_First_Harmonic_Grater_Than_DC = cycleData.IndexOfFirstHarmonicGraterThanDC;
            maxHarmonic = FindMaxHarmonicIndex(maxPosibleHarmonic, cycleData);
        }

        /// <summary>
        /// cycle group data structure
        /// </summary>
        public struct CycleInGroupData
        {
            /// <summary>
            /// Output samples this cycle contributes, already capped so the group total stays
            /// within numOfPoints.
            /// </summary>
            public int NumOfSamplesInCycle;
            /// <summary>
            /// Points into stack buffers made by SampleIntelQuickBuild, so these pointers are only
            /// usable while that call is running.
            /// </summary>
            public unsafe float* RealArray;
            public unsafe float* ImageArray;
            public unsafe float* HarmArray;
            /// <summary>
            /// DC value, already divided by 2√2, used as each sample's starting value.
            /// </summary>
            public float DCVal;
            public int IndexOfDC;
            public int MaxHarmonicIndex;
            public int IndexOfFirstHarmonicGraterThanDC;
            /// <summary>
            /// 2π divided by the cycle duration, turning elapsed time into fundamental phase.
            /// </summary>
            public float Pi2_div_cycleDuration;
            /// <summary>
            /// Unclipped cycle start; phases are measured from it even when the group starts inside
            /// this cycle.
            /// </summary>
            public long CycleStartTime;
        }

        /// <summary>
        /// Sine approx function
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double Sin(double x)
        {
            // Zero returns 0 directly, skipping the polynomial.
            if (x == 0)
                return 0;
            double retval = 0;

            // A single ±2π shift brings inputs from about (−3π, 3π) into [−π, π]; larger
            // magnitudes are not reduced further.
            if (x < -3.14159265)
                x += 6.28318531;
            else if (x > 3.14159265)
                x -= 6.28318531;

            // A parabola with the same sign as x, refined as r + 0.225(r·|r| − r); the two sign
            // branches differ only in keeping the squared term's sign. For example, x ≈ −0.5236
            // gives −0.55556 and then −0.5000.
            if (x < 0)
            {
                retval = 1.27323954 * x + 0.405284735 * x * x;
                if (retval < 0)
                    retval = 0.225 * (retval * -retval - retval) + retval;
                else
                    retval = 0.225 * (retval * retval - retval) + retval;
            }
            else
            {
                // For example, x ≈ 0.5236 gives 0.66667 − 0.11111 = 0.55556, then 0.55556 +
                // 0.225(0.30864 − 0.55556) = 0.5000; x ≈ 1.5708 gives 1.0000, which the refinement
                // leaves unchanged.
                retval = 1.27323954 * x - 0.405284735 * x * x;
                if (retval < 0)
                    retval = 0.225 * (retval * -retval - retval) + retval;
                else
                    retval = 0.225 * (retval * retval - retval) + retval;
            }
            return retval;
        }

        /// <summary>
        /// Cos approx function
        /// </summary>
        /// <param name="x"></param>
        /// <returns></returns>
        public static double Cos(double x)
        {
            // Zero returns 1 directly, skipping the polynomial.
            if (x == 0)
                return 1;
            double retval = 0;

            // Reuses the sine approximation on x shifted by a quarter turn; only values above π
            // after the shift are wrapped, so inputs from about −3π/2 to 5π/2 land in range. For
            // example, x ≈ 1.0472 becomes 2.6180, giving 3.3333 − 2.7778 = 0.5556 and then 0.5000.
            x += 1.57079632;

            if (x > 3.14159265)
                x -= 6.28318531;

            if (x < 0)
            {
                retval = 1.27323954 * x + 0.405284735 * x * x;
                if (retval < 0)
                    retval = 0.225 * (retval * -retval - retval) + retval;
                else
                    retval = 0.225 * (retval * retval - retval) + retval;
            }
            else
            {
                retval = 1.27323954 * x - 0.405284735 * x * x;
                if (retval < 0)
                    retval = 0.225 * (retval * -retval - retval) + retval;
                else
                    retval = 0.225 * (retval * retval - retval) + retval;
            }
            return retval;
        }

        /// <summary>
        /// Calculate waveform from cycle with inverse FFT
        /// </summary>
        /// <param name="cycleData"></param>
        /// <param name="numberOfSamplesInWaveform"></param>
        /// <param name="maxHarmonic"></param>
        /// <returns></returns>
        public static unsafe float[] CalculateWaveform(SignalCycleData cycleData, int numberOfSamplesInWaveform, int maxHarmonic)
        {
            float[] arr = new float[numberOfSamplesInWaveform];
            // Spectrum slots cap the usable harmonic at half the sample count; for example, 1024
            // samples keeps maxHarmonic 50, but a maxHarmonic of 600 is cut to 512.
            int maxHarm = numberOfSamplesInWaveform / 2;

            if (maxHarmonic < maxHarm)
                maxHarm = maxHarmonic;

            float dcVal = 0;

            var reals = cycleData.Real;
            var images = cycleData.Image;
            var harmInd = cycleData.HarmonicIndex;
            var indexOfDC = cycleData.IndexOfDC;
            var indexOfFirstHarmonicGraterThanDC = cycleData.IndexOfFirstHarmonicGraterThanDC;

            if (indexOfDC != -1)
            {
                // DC is not placed in the spectrum; after the transform it is added to every time
                // sample as Real[DC]/√2.
                dcVal = (float)reals[indexOfDC];
                dcVal /= SQRT_2_FLOAT;
            }

            if (indexOfFirstHarmonicGraterThanDC != -1)
            {
                // If every listed harmonic is below the cap, all of them are copied. Otherwise the
                // do-while copies from the first harmonic above DC while the next harmonic number
                // stays within the cap, so that first harmonic is always copied.
                if (maxHarm > harmInd[harmInd.Length - 1])
                {
                    for (int i = indexOfFirstHarmonicGraterThanDC; i < harmInd.Length; i++)
                    {
                        // Harmonic h fills slots 2h (real) and 2h+1 (negated imaginary); for
                        // example, h = 3 fills arr[6] and arr[7]. A harmonic whose slot falls
                        // outside the array is dropped.
                        if ((harmInd[i] << 1) < arr.Length)
                        {
                            arr[harmInd[i] << 1] = (float)reals[i];
                            arr[(harmInd[i] << 1) + 1] = -(float)images[i];
                        }
                    }
                }
                else
                {
                    int i = indexOfFirstHarmonicGraterThanDC;
                    do
                    {
                        if ((harmInd[i] << 1) < arr.Length)
                        {
                            arr[harmInd[i] << 1] = (float)reals[i];
                            arr[(harmInd[i] << 1) + 1] = -(float)images[i];
                        }
                        i++;
                    }
                    while ((i < harmInd.Length) && (harmInd[i] <= maxHarm));
                }
            }

            fixed (float* arrP = arr)
            {
                // IFFTReal works in place on the pinned array, so afterwards arr holds one cycle
                // of time samples.
                uFourierWrapper.IFFTReal(arrP, arr.Length);
            }

            //FFT gives bias then we need multiply with factor 2/arr.Length * N
            //Because sqrt is float op and 1/sqrt is double op, its is more accurate that mult floats eg: arr.Length/Sqrt(2) * sqrt(2)/b => arr.Length * 1/sqrt(2) * 1/b
            var sampDiv = (float)(SQRT_2_DOUBLE * (arr.Length / 2.0));//one minus because of IFFT
            // Scales by √2·N/2, about 724.08 for 1024 samples, before DC is added, so DC itself is
            // not scaled.
            for (int i = 0; i < arr.Length; i++)
            {
                arr[i] *= sampDiv;
                arr[i] += dcVal;
            }
            return arr;
        }

        /// <summary>
        /// Calculate waveform from cycle with inverse FFT using intel lib (WinRT compatible)
        /// </summary>
        /// <param name="cycleData"></param>
        /// <param name="numberOfSamplesInWaveform"></param>
        /// <param name="maxHarmonic"></param>
        /// <returns></returns>
        public static unsafe float[] CalculateWaveformIntel(SignalCycleData cycleData, int numberOfSamplesInWaveform, int maxHarmonic)
        {
            float[] arr = new float[numberOfSamplesInWaveform];
            var indexOfDC = cycleData.IndexOfDC;
            var indexOfFirstHarmonicGraterThanDC = cycleData.IndexOfFirstHarmonicGraterThanDC;
            // With no harmonic above DC the result is all zeros, DC included, because the return
            // happens before DC is read.
            if (indexOfFirstHarmonicGraterThanDC == -1)
                return arr;

            var arr1 = stackalloc float[numberOfSamplesInWaveform];
            int maxHarm = numberOfSamplesInWaveform / 2;
            if (maxHarmonic < maxHarm)
                maxHarm = maxHarmonic;

            var reals = cycleData.Real;
            var images = cycleData.Image;
            var harmInd = cycleData.HarmonicIndex;
            float dcVal = 0;
            if (indexOfDC != -1)
            {
                dcVal = (float)reals[indexOfDC];
                dcVal /= SQRT_2_FLOAT;
            }

            // The layout differs from CalculateWaveform: harmonic h fills slots 2h−1 (real) and 2h
            // (imaginary, not negated). For example, h = 3 fills arr1[5] and arr1[6], and slot 0
            // stays unused.
            if (indexOfFirstHarmonicGraterThanDC != -1)
            {
                if (maxHarm > harmInd[harmInd.Length - 1])
                {
                    for (int i = indexOfFirstHarmonicGraterThanDC; i < harmInd.Length; i++)
                    {
                        if (((harmInd[i] << 1) - 1) < numberOfSamplesInWaveform)
                        {
                            arr1[(harmInd[i] << 1) - 1] = (float)reals[i];
                            arr1[(harmInd[i] << 1)] = (float)images[i];
                        }
                    }
                }
                else
                {
                    int i = indexOfFirstHarmonicGraterThanDC;
                    do
                    {
                        if ((harmInd[i] << 1) < numberOfSamplesInWaveform)
                        {
                            arr1[(harmInd[i] << 1) - 1] = (float)reals[i];
                            arr1[(harmInd[i] << 1)] = (float)images[i];
                        }
                        i++;
                    } while ((i < harmInd.Length) && (harmInd[i] <= maxHarm));
                }
            }
            // The returned pointer replaces arr1, and its values are then copied into the managed
            // result array.
            arr1 = IntelFFT.Instance.IFFT(arr1, numberOfSamplesInWaveform);
            //FFT gives bias then we need multiply with factor 2/arr.Length * N
            //Because sqrt is float op and 1/sqrt is double op, its is more accurate that mult floats eg: arr.Length/Sqrt(2) * sqrt(2)/b => arr.Length * 1/sqrt(2) * 1/b
            var sampDiv = SQRT_2_FLOAT / 2.0f;//one minus because of IFFT
            // The scale is fixed at √2/2 ≈ 0.7071 whatever the sample count, and DC is added after
            // scaling.
            for (int i = 0; i < numberOfSamplesInWaveform; i++)
            {

                float b = arr1[i] * sampDiv + dcVal;
                arr[i] = b;
            }
            return arr;
        }

        /// <summary>
        /// √2 as a float, used for DC scaling, the harmonic sum and the forward FFT normalisation
        /// in Sample and the Intel paths.
        /// </summary>
        private static readonly float SQRT_2 = (float)Math.Sqrt(2);
        private static double SQRT_2_DOUBLE = Math.Sqrt(2);
        private static float SQRT_2_FLOAT = (float)Math.Sqrt(2);
        /// <summary>
        /// 2π in double; dividing it by a cycle duration gives the phase scale of that cycle.
        /// </summary>
        private const double PI2 = 2 * Math.PI;
        private const double PI = Math.PI;


    }
}
