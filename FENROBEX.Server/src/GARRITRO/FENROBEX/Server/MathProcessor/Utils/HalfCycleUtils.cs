using System;
using System.Collections.Generic;
using System.Linq;
using uFourierWrapper = FENROBEX.Node.MathTools.uFourierWrapper;
using FENROBEX.Server.MathProcessor.CycleCalculations.OneCycleSignals.BaseSignals;
using FENROBEX.Server.MathProcessor.CycleCollections.OneCycleSignals.BaseSignals;

namespace FENROBEX.Server.MathProcessor.Utils
{
    /// <summary>
    /// A Utility class for dealing with building synchronized waveform and half cycle signals
    /// </summary>
    public static class HalfCycleUtils
    {
        /// <summary>
        /// The Half Cycle threshold difference between rmsValue and halfRmsValue in percentage
        /// </summary>
        private const int HALF_CYCLE_DIFFRENCE_THRESHOLD_IN_PERCENTAGE = 10;

        /// <summary>
        /// The threshold for half cycle signal harmonics
        /// </summary>
        private const double THRESHOLD_FOR_HALF_CYCLE_HARMONICS = 0.0001;
        
        /// <summary>
        /// Check if need to build half cycle waveform
        /// </summary>
        /// <param name="signal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="followSignal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="isForceHalfCycleWaveformCalc">isForce</param>
        /// <param name="includeDCInRMS">Send calc dc</param>
        /// <returns>True in case that the difference of the two RMSvalues return True</returns>
        public static bool CheckIfNeedToBuildHalfCycleWaveForm(SignalCycleVirtualChannel signal, SignalCycleVirtualChannel followSignal, bool isForceHalfCycleWaveformCalc, bool includeDCInRMS)
        {
            //Optionally take the DC calculation into account in the RMSValueWithDC
            signal.CalculateRMS(includeDCInRMS);
            // Both RMS values are recalculated with the same DC setting so the comparison is like
            // for like.
            followSignal.CalculateRMS(includeDCInRMS);
            double differenceInPercentage;
            // The difference is a percentage of the first RMS, or of the follow RMS when the first
            // is zero. For example, 100 against 88 gives 12%. Two zeros give 0% and never build.
            if (signal.RMSValueWithDC != 0.0)
            {
                differenceInPercentage = Math.Abs((Math.Abs(signal.RMSValueWithDC - followSignal.RMSValueWithDC)  * 100) / signal.RMSValueWithDC);
            }
            else if (followSignal.RMSValueWithDC != 0)
            {
                differenceInPercentage = Math.Abs((Math.Abs(signal.RMSValueWithDC - followSignal.RMSValueWithDC)  * 100) / followSignal.RMSValueWithDC);
            }
            else
            {
                differenceInPercentage = 0;
            }
            // Both a relative difference of at least 10% and an absolute difference above 1.0 are
            // needed, so small signals with large percentage changes do not trigger.
            var isBuild = differenceInPercentage >= HALF_CYCLE_DIFFRENCE_THRESHOLD_IN_PERCENTAGE && Math.Abs(signal.RMSValueWithDC - followSignal.RMSValueWithDC) > MINIMUM_DIFFERENCE_VALUE_FOR_RMS;
            return isForceHalfCycleWaveformCalc || isBuild;
        }
        
        /// <summary>
        /// Build a synchronized waveform
        /// </summary>
        /// <param name="signal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="followSignal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="numberOfSamplesInWaveform"> The number of samples in waveform </param>
        /// <param name="requestStartTime"> The request start time </param>
        /// <param name="requestEndTime"> The request end time </param>
        /// <param name="isFirstCycleInFirstDataObject">indicate if the channel is the first in request</param>
        /// <param name="isLastCycleInLastDataObject">indicate if the channel is the last in request</param>
        /// <param name="isEqualSignals"> <value>true</value> if signal = followSignal; <value>false</value> if signal != followSignal; </param>
        /// <param name="isBinaryResulotion"> Indicates if the waveform builded for binary resulotion request </param>
        /// <returns>Synchronized waveForm</returns>
        public static float[] BuildSyncWaveEqualSignals(SignalCycleVirtualChannelWithFreqAndTime signal, SignalCycleVirtualChannelWithFreqAndTime followSignal, int numberOfSamplesInWaveform, long requestStartTime, long requestEndTime, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isEqualSignals, bool isBinaryResulotion)
        {
            // Samples the cycle at the fixed 1024-sample rate, whatever numberOfSamplesInWaveform
            // is.
            var firstSignalWave = signal.SignalCycleWithFreq.SignalCycleVirtualChannel.ForceCalculateWaveform(signal.StartTime, signal.EndTime, DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE);

            // To check the case signal = followSignal
            float[] fllowSignalWave;
            // When the two signals are the same, the first wave is reused so it is only calculated
            // once.
            if(isEqualSignals){
                fllowSignalWave = firstSignalWave; 
            }else{
                fllowSignalWave = followSignal.SignalCycleWithFreq.SignalCycleVirtualChannel.ForceCalculateWaveform(followSignal.StartTime, followSignal.EndTime, DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE);
            }

            return BuildSyncWaveForm(signal, 
                                    followSignal, 
                                    firstSignalWave,
                                    fllowSignalWave, 
                                    requestStartTime, 
                                    requestEndTime, 
                                    isFirstCycleInFirstDataObject, 
                                    isLastCycleInLastDataObject, 
                                    numberOfSamplesInWaveform, 
                                    isBinaryResulotion);
        }
        
        /// <summary>
        /// Build a synchronized waveform
        /// </summary>
        /// <param name="signal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="followSignal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="numberOfSamplesInWaveform"> The number of samples in waveform </param>
        /// <param name="requestStartTime"> The request start time </param>
        /// <param name="requestEndTime"> The request end time </param>
        /// <param name="isFirstCycleInFirstDataObject">indicate if the channel is the first in request</param>
        /// <param name="isLastCycleInLastDataObject">indicate if the channel is the last in request</param>
        /// <param name="isEqualSignals"> <value>true</value> if signal = followSignal; <value>false</value> if signal != followSignal; </param>
        /// <param name="isBinaryResulotion"> Indicates if the waveform builded for binary resulotion request </param>
        /// <returns>Synchronized waveForm</returns>
        public static float[] BuildSyncWaveDiffrentSignals(SignalCycleVirtualChannelWithFreqAndTime signal, SignalCycleVirtualChannelWithFreqAndTime followSignal, int numberOfSamplesInWaveform, long requestStartTime, long requestEndTime, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, bool isEqualSignals, bool isBinaryResulotion)
        {
            var firstSignalWave = signal.SignalCycleWithFreq.SignalCycleVirtualChannel.ForceCalculateWaveform(signal.StartTime, signal.EndTime, DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE);

            // To check the case signal = followSignal
            float[] fllowSignalWave;
            if(isEqualSignals){
                fllowSignalWave = firstSignalWave; 
            }else{
                fllowSignalWave = followSignal.SignalCycleWithFreq.SignalCycleVirtualChannel.ForceCalculateWaveform(followSignal.StartTime, followSignal.EndTime, DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE);
            }

            return BuildSyncWaveForm(signal, 
                                    followSignal, 
                                    firstSignalWave,
                                    fllowSignalWave, 
                                    requestStartTime, 
                                    requestEndTime, 
                                    isFirstCycleInFirstDataObject, 
                                    isLastCycleInLastDataObject, 
                                    numberOfSamplesInWaveform, 
                                    isBinaryResulotion);
        }

        private static float[] BuildSyncWaveForm(SignalCycleVirtualChannelWithFreqAndTime signal, SignalCycleVirtualChannelWithFreqAndTime followSignal, float[] firstSignalWave, float[] fllowSignalWave, long requestStartTime, long requestEndTime, bool isFirstCycleInFirstDataObject, bool isLastCycleInLastDataObject, int numberOfSamplesInWaveform, bool isBinaryResulotion)
        {
            //CASE1: The cycle is reach the request start time 
            long[] starTimes, endTimes;
            // The search starts from the last sample of the follow wave and moves back to the last
            // sample that ends within the request.
            int iFollowSignalIndex = fllowSignalWave.Length - 1;

            if (isFirstCycleInFirstDataObject)
            {
                // For the first cycle, the index first moves back to before the request start; the
                // end-time trim below then continues from that index.
                followSignal.GetWaveFormTimes(DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE, out starTimes, out endTimes);
                while (iFollowSignalIndex >= 0 && endTimes[iFollowSignalIndex] > requestStartTime)
                    iFollowSignalIndex--;
            }

            followSignal.GetWaveFormTimes(DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE, out starTimes, out endTimes);
            while (iFollowSignalIndex > 0 && endTimes[iFollowSignalIndex] > requestEndTime)
                iFollowSignalIndex--;
            // The cached times are released once the index is known.
            followSignal.RemoveWaveformTimes();
            starTimes = null;
            endTimes = null;
            var waveForm = new float[numberOfSamplesInWaveform];

            // Check if the first sampleis non positive signal
            // Check if the zero crossing point is in the second sample
            // In that case just return the array
            int firstSignalSign = Math.Sign(firstSignalWave[0]);
            // When the first zero crossing is already between samples 0 and 1, the raw 1024-sample
            // wave is returned as is, with no trimming or time check.
            if (firstSignalSign != 1 && Math.Sign(firstSignalWave[1]) == 1)
            {
                return firstSignalWave;
            }

            // Loop setup
            int prevSamplesSign = firstSignalSign;
            int curSampleSign = firstSignalSign;
            int sampleIndex = 0;
            // Moves forward to the first sample that turns positive after a non-positive one. The
            // increment reads a sample before advancing the index, which is why 2 is subtracted
            // below.
            for (;
                 sampleIndex < numberOfSamplesInWaveform && (curSampleSign != 1 || curSampleSign == prevSamplesSign) ;
                 prevSamplesSign = curSampleSign, curSampleSign = Math.Sign(firstSignalWave[sampleIndex]), sampleIndex++)
            {
            }
            // For example, if samples 0 to 4 are negative and sample 5 is positive, the loop stops
            // at 7 and this gives 5. With no crossing the loop stops at numberOfSamplesInWaveform.
            int firstSignalCycleStartIndex = sampleIndex - 2; // minus plus one , because it is crossing Zero point - then last iteration index is 2 samples after the crossing point 
            //Copy from first signal the samples
            int offset = 0;
            // The whole tail of the first wave is copied from the crossing point;
            // numberOfSamplesInWaveform must be at least 1024 minus that point, or the copy
            // throws.
            int length = firstSignalWave.Length - firstSignalCycleStartIndex;
            Array.Copy(firstSignalWave, firstSignalCycleStartIndex, waveForm, offset, length);
            offset = offset + length;
            // The rest of the output is filled from the start of the follow wave.
            length = numberOfSamplesInWaveform - offset;
            int lastSample = length - 1;

            //Failure in case of binary resulotion
            if (isBinaryResulotion)
            {
                // The calc returns null signal in several cases
                if (((length == 0 && isFirstCycleInFirstDataObject && signal.EndTime < requestStartTime)) ||
                    ((!isFirstCycleInFirstDataObject && length > 0 && lastSample > iFollowSignalIndex) ||
                     (isFirstCycleInFirstDataObject && length > 0 && lastSample < iFollowSignalIndex)))
                {
                    // In binary-resolution requests, a result that falls outside the request
                    // window gives null, and callers must handle it.
                    return null;
                }

            }

            //Copy from follow signal the samples
            Array.Copy(fllowSignalWave, 0, waveForm, offset, length);
           
            return waveForm;
        }
        
        /// <summary>
        /// The default number of samples for waveform
        /// </summary>
        private const int DEFULT_NUMBER_OF_SAMPLES_FOR_WAVE = 1024;
		
		/// <summary>
        /// This constant save a sqrt(2) value constant
        /// for HRMS calculation
        /// </summary>
        private static readonly float SQRT_2 = (float)Math.Sqrt(2);

        /// <summary>
        /// The minimum RMS value that produce HalfCycle signal
        /// </summary>
        private const double MINIMUM_DIFFERENCE_VALUE_FOR_RMS = 1.0;

		/// <summary>
        /// Build a Half Cycle signal
        /// </summary>
        /// <param name="signal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <param name="followSignal"> The relevant BaseSignal (Channels, Events, Transient) </param>
        /// <returns> A half cycle signal</returns>
        public static SignalCycleVirtualChannel BuildHalfCycleSignal(SignalCycleVirtualChannel signal,
            SignalCycleVirtualChannel followSignal)
        {
            //Calculate Fourier Transform
            int firstSignalSamplePerCycle = signal.GetWaveformSamplePerCycle();
            int followSignalSamplePerCycle = followSignal.GetWaveformSamplePerCycle();
            //Calculated cycle need the same number of samples
            int fourierTransformSampleCounter = Math.Max(firstSignalSamplePerCycle, followSignalSamplePerCycle);

            //Extract phaseA's signal values from previous cycle with calculated cycle calc
            unsafe
            {
                // Both cycles are resampled to the larger samples-per-cycle count so the halves
                // join at the same rate. The stack buffers grow with that count.
                float* previousCycleSampleValuesArray = stackalloc float[fourierTransformSampleCounter];
                float* calculatedCycleSampleValuesArray = stackalloc float[fourierTransformSampleCounter];
                signal.CalculateWaveformForHalfCycleCalculations(previousCycleSampleValuesArray, fourierTransformSampleCounter);
                followSignal.CalculateWaveformForHalfCycleCalculations(calculatedCycleSampleValuesArray, fourierTransformSampleCounter);

                float* cycleSumSampleValuesArray = stackalloc float[fourierTransformSampleCounter];
                // The scale of sqrt(2)/N is applied before the FFT so the bins come out as
                // RMS-scaled harmonic amplitudes.
                var multiplyFunctionConstant = (float)(SQRT_2 / fourierTransformSampleCounter);

                // The result joins the second half of the previous cycle with the first half of
                // the next cycle; for an odd N, the last sample comes from index N/2.
                var halfSampleCounter = fourierTransformSampleCounter / 2;
                for (int i = 0; i < halfSampleCounter; i++)
                {
                    cycleSumSampleValuesArray[i] = previousCycleSampleValuesArray[halfSampleCounter + i] * multiplyFunctionConstant;
                }

                for (int i = halfSampleCounter; i < fourierTransformSampleCounter; i++)
                {
                    cycleSumSampleValuesArray[i] = calculatedCycleSampleValuesArray[i - halfSampleCounter] * multiplyFunctionConstant;
                }

                //process half cycle harmonics
                uFourierWrapper.FFTReal(cycleSumSampleValuesArray, fourierTransformSampleCounter);

                // a0 = 0, ak - ibk --> ak + ibk
                for (int i = 0; i < fourierTransformSampleCounter; i += 2)
                {
                    *(cycleSumSampleValuesArray + i + 1) *= -1f;
                }

                // store values
                var harmonicsValuesList = new List<int>();
                var iHarmsList = new List<double>();
                var qHarmsList = new List<double>();

                // Harmonics number has one array 'k' and two arrays for A_k ('i'=in-phase amplitude) and B_k ('q'=quadrature amplitude)
                // i.e. Fourier transform result array hold this numbers in alternate manner (as I and Q):
                // A_0, B_0, A_1, B_1, A_2, B_2, ..., A_(k-1), B_(k-1)
                for (int i = 0; i < fourierTransformSampleCounter; i += 2)
                {
                    float iHarmonicsValue = cycleSumSampleValuesArray[i];
                    float qHarmonicsValue = cycleSumSampleValuesArray[i + 1];

                    // In case of noise values < individual background noise
                    if (Math.Abs(iHarmonicsValue) > THRESHOLD_FOR_HALF_CYCLE_HARMONICS ||
                        Math.Abs(qHarmonicsValue) > THRESHOLD_FOR_HALF_CYCLE_HARMONICS)
                    {
                        harmonicsValuesList.Add(i/2); //since value added twice!
                        iHarmsList.Add(iHarmonicsValue);
                        qHarmsList.Add(qHarmonicsValue);
                    }
                }

                // Only the harmonics above the threshold are passed on; nominal values come from
                // the first signal.
                return new SignalCycleVirtualChannel(iHarmsList.ToArray(), qHarmsList.ToArray(),
                    harmonicsValuesList.ToArray(), signal.Nominal, signal.FreqNomianl);
            }
        }
        
        /// <summary>
        /// Calculate wighted half cycle value (see Matlab code for more info)
        /// </summary>
        /// <param name="firstValue"> The first value </param>
        /// <param name="secondValue"> The second value </param>
        /// <param name="freqFirstValue"> The frequancy of first cycle </param>
        /// <param name="freqSecondValue"> The frequency of second cycle </param>
        /// <returns> A half cycle value</returns>
        public static double CalcWightedHalfCycleValue(double firstValue, double secondValue, double freqFirstValue, double freqSecondValue)
        {
            // Each value is weighted by the other cycle's frequency. For example, 10 at 50 Hz and
            // 20 at 60 Hz give (10*60+20*50)/110, which is about 14.5. Zero total frequency gives
            // NaN or infinity.
            return (firstValue * freqSecondValue + secondValue * freqFirstValue) / (freqFirstValue + freqSecondValue);
        }

        /// <summary>
        /// Calculate wighted half cycle values for harmonis H-RMS (see Matlab code for more info)
        /// </summary>
        /// <param name="firstValues"> The harmonic values of first cycle</param>
        /// <param name="firstHarmonics"> The harmonic indexes of first cycle </param>
        /// <param name="secondValues"> The harmonic values of second cycle</param>
        /// <param name="secondHarmonics"> The harmonic indexes of second cycle </param>
        /// <param name="freqFirstValue"> Frequency of fisrt cycle</param>
        /// <param name="freqSecondValue">  Frequency of second cycle</param>
        /// <param name="halfCycleHarmonicsValues">[out]Result harmonic values</param>
        /// <param name="halfCycleHarmonicsIndexes">[out] Result harmonic indexes</param>
        public static void CalcWightedHalfCycleValueForHRMS(double[] firstValues, int[] firstHarmonics, double[] secondValues, int[] secondHarmonics, double freqFirstValue, double freqSecondValue, out double[] halfCycleHarmonicsValues, out int[] halfCycleHarmonicsIndexes)
        {
            // Keys are harmonic numbers. Each harmonic from the first cycle is first weighted
            // against 0, then replaced when the second cycle also has it.
            System.Collections.Generic.Dictionary<int, double> halfCycleHarmonics = new System.Collections.Generic.Dictionary<int, double>();

            for (int valuesIndex = 0; valuesIndex < firstHarmonics.Length; valuesIndex++)
            {
                int currentHarmonic = firstHarmonics[valuesIndex];
                double firstHarmonicValue = firstValues[valuesIndex];

                if (firstHarmonicValue != 0) // Save on time...
                {
                    double secondHarmonicValue = 0;

                    Double halfCycleHarmonicValue = CalcWightedHalfCycleValue(firstHarmonicValue, secondHarmonicValue, freqFirstValue, freqSecondValue);
                    // Add throws if firstHarmonics holds the same harmonic twice.
                    halfCycleHarmonics.Add(currentHarmonic, halfCycleHarmonicValue);
                }
            }

            // Now for the second harmonics array.
            for (int valuesIndex = 0; valuesIndex < secondHarmonics.Length; valuesIndex++)
            {
                int currentHarmonic = secondHarmonics[valuesIndex];
                double secondHarmonicValue = secondValues[valuesIndex];
                if (secondHarmonicValue != 0) // Save on time...
                {
                    // The binary search needs firstHarmonics in ascending order, or matches may be
                    // missed and 0 used instead.
                    double firstHarmonicValue = FindHarmonicValue(currentHarmonic, firstHarmonics, firstValues);

                    Double halfCycleHarmonicValue = CalcWightedHalfCycleValue(firstHarmonicValue, secondHarmonicValue, freqFirstValue, freqSecondValue);
                    halfCycleHarmonics[currentHarmonic] = halfCycleHarmonicValue;
                }
            }
            // Set the outs.
            halfCycleHarmonicsIndexes = halfCycleHarmonics.Keys.ToArray();
            halfCycleHarmonicsValues = halfCycleHarmonics.Values.ToArray();
        }

        private static double FindHarmonicValue(int harmonicNum, int[] harmonicIndexes, double[] harmonicsValue)
        {
            int index = Array.BinarySearch(harmonicIndexes, harmonicNum);
            if (index >= 0)
            {
                return harmonicsValue[index];
            }

            // A harmonic missing from the first cycle counts as 0.
            return 0;
        }
    }
}
