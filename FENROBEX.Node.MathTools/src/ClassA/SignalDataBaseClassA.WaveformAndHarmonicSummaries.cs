using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// <para>This class is inherent SETTING SummaryDataClassA and SummaryDataHarmonicClassA (and others)for root mean square group, subgroup flagging and waveform</para>
    /// </summary>
    public abstract partial class SignalDataBaseClassA : ISIgnalBaseClassA
    {
        /// <summary>
        /// Initilize the Waveform summary to be created and by which delegate the process of creating the summary is needed to perform 
        /// </summary>
        /// <param name="Attribute">The code</param>
        public void InitializeSummaryWaveform(CodesAttribute Attribute)
        {
            // Only the first call creates the summary and registers its delegate, so calling this
            // again never makes SummUpWaveform run twice per interval. Every call, including the
            // first, clears what has been collected so far.
            if (_SummaryDataWaveform == null)
            {
                _SummaryDataWaveform = new SummaryDataWaveformClassA();
                _IsWaveformNeeded = true;
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpWaveform);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            // Reset runs on every call, so initializing again throws away any waveform data
            // gathered since the last initialization.
            _SummaryDataWaveform.Reset();
        }

        /// <summary>
        /// Add the waveform data to the SummaryDataWaveform object that holds 1-second intervals
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpWaveform(double CurrentGroupDuration)
        {
            // Each interval ends where the next one starts, so the end times are the start times
            // shifted left by one. The last end is extrapolated by repeating the final step. For
            // example, starts [100, 110, 125] give ends [110, 125, 140]. At least two start times
            // are needed, because the last step reads the last two entries.
            long[] StartTimeList = _CurrentData.TimeInterval;
            int StartTimeLength = StartTimeList.Length;

            long[] EndTimeList = new long[StartTimeLength];
            for (int index = 1; index < StartTimeLength; index++)
            {
                EndTimeList[index - 1] = StartTimeList[index];
            }
            // The last interval has no following start time, so it is assumed to be as long as the
            // one before it.
            long LastElement = StartTimeList[StartTimeLength - 1] - StartTimeList[StartTimeLength - 2];
            EndTimeList[StartTimeLength - 1] = StartTimeList[StartTimeLength - 1] + LastElement;
            //Aggregated each 10/12 cycle the waveform collects 256 samples
            _SummaryDataWaveform.AddWaveform(_WaveformValue);
            // The start and end vectors are added right after the waveform block they belong to,
            // so the three stay aligned entry for entry.
            _SummaryDataWaveform.AddStartVector(StartTimeList);
            _SummaryDataWaveform.AddEndVector(EndTimeList);
        }

        /// <summary>
        /// Initilize the Waveform with filter summary to be created and by which delegate the process of creating the summary is needed to perform 
        /// </summary>
        /// <param name="Attribute">The code</param>
        public void InitializeSummaryWaveformWithFilter(CodesAttribute Attribute)
        {
            // Same pattern as the raw waveform. The summary and its delegate are created once, and
            // every later call only resets the collected data.
            if (_SummaryDataWaveformWithFilter == null)
            {
                _SummaryDataWaveformWithFilter = new SummaryDataWaveformClassA();
                _IsWaveWithFilterformNeeded = true;
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpWaveformWithFilter);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataWaveformWithFilter.Reset();
        }

        /// <summary>
        /// Add the waveform with filter data to the SummaryDataWaveformWithFilter object that holds 1-second intervals
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpWaveformWithFilter(double CurrentGroupDuration)
        {
            // The end times are built the same way as for the raw waveform: each end is the next
            // start, and the last end repeats the previous step. This needs at least two
            // timestamps in _CurrentData.TimeInterval.
            long[] StartTimeList = _CurrentData.TimeInterval;
            int StartTimeLength = StartTimeList.Length;

            long[] EndTimeList = new long[StartTimeLength];
            for (int index = 1; index < StartTimeLength; index++)
            {
                EndTimeList[index - 1] = StartTimeList[index];
            }
            long LastElement = StartTimeList[StartTimeLength - 1] - StartTimeList[StartTimeLength - 2];
            EndTimeList[StartTimeLength - 1] = StartTimeList[StartTimeLength - 1] + LastElement;
            //Aggregated each 10/12 cycle the waveform collects 256 samples
            _SummaryDataWaveformWithFilter.AddWaveform(_WaveformWithFilterValue);
            _SummaryDataWaveformWithFilter.AddStartVector(StartTimeList);
            _SummaryDataWaveformWithFilter.AddEndVector(EndTimeList);
        }

        /// <summary>
        /// Initilize the Waveform with digital filter summary to be created and by which delegate the process of creating the summary is needed to perform 
        /// </summary>
        /// <param name="Attribute">The code</param>
        public void InitializeSummaryWaveformWithDigitalFilter(CodesAttribute Attribute)
        {
            // Same create-once pattern. A repeated call never adds a second
            // SummUpWaveformWithDigitalFilter delegate.
            if (_SummaryDataWaveformWithDigitalFilter == null)
            {
                _SummaryDataWaveformWithDigitalFilter = new SummaryDataWaveformClassA();
                _IsWaveformWithDigitalFilterNeeded = true;
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpWaveformWithDigitalFilter);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataWaveformWithDigitalFilter.Reset();
        }

        /// <summary>
        /// Add the waveform with digital filter data to the SummaryDataWaveformWithDigitalFilter object that holds 1-second intervals
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpWaveformWithDigitalFilter(double CurrentGroupDuration)
        {
            // Nothing is added for an interval in which no digitally filtered samples were
            // collected. Only the sample list's count is checked, so the time list is expected to
            // hold at least two entries whenever samples are present.
            if (_WaveFormDataWithDigitalFilter.Count > 0)
            {
                // Timestamps come from the digital filter's own time list, not from _CurrentData,
                // because these samples are collected separately from the raw waveform.
                long[] StartTimeList = _WaveFormTimeWithDigitalFilter.ToArray();
                int StartTimeLength = StartTimeList.Length;

                long[] EndTimeList = new long[StartTimeLength];
                for (int index = 1; index < StartTimeLength; index++)
                {
                    EndTimeList[index - 1] = StartTimeList[index];
                }
                // The last end time repeats the final start-to-start step. For example, starts [0,
                // 40, 80] give ends [40, 80, 120].
                long LastElement = StartTimeList[StartTimeLength - 1] - StartTimeList[StartTimeLength - 2];
                EndTimeList[StartTimeLength - 1] = StartTimeList[StartTimeLength - 1] + LastElement;
                //Aggregated each 10/12 cycle the waveform collects 256 samples
                _SummaryDataWaveformWithDigitalFilter.AddWaveform(_WaveFormDataWithDigitalFilter.ToArray());
                _SummaryDataWaveformWithDigitalFilter.AddStartVector(StartTimeList);
                _SummaryDataWaveformWithDigitalFilter.AddEndVector(EndTimeList);
            }
        }

        /// <summary>
        /// Initialize Summary flagging
        /// </summary>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryFlagging(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The averaging type is fixed when the summary is first created. Later calls with a
            // different AvgType keep the original averaging and only reset the data and add the
            // attribute.
            if (_SummaryDataFlagging == null)
            {
                _SummaryDataFlagging = new SummaryDataClassA(AvgType);
                _IsFlaggingNeeded = true;
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpFlagging);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataFlagging.Reset();
            // The attribute is added after Reset, so the reset does not wipe the code just
            // registered.
            _SummaryDataFlagging.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize the Flagging of the event
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpFlagging(double CurrentGroupDuration)
        {
            // The flagging value of the current interval is weighted by the group duration passed
            // in by the delegate loop.
            _SummaryDataFlagging.SummUp(_FlaggingValue, CurrentGroupDuration);
        }

        /// <summary>
        /// Initialize Summary for single harmonic group rms
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic (value < 51)</param>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSSingleHarmonicGroup(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The set and the dictionary are created only on the first call for any harmonic.
            // Later calls add to them instead of replacing them, so harmonics initialized earlier
            // are kept. No delegate is registered here. This path is switched on through
            // _IsSummUpRMSSingleHarmonicGroup instead.
            if (!_IsRMSSingleHarmonicGroupNeeded)
            {
                _SingleHarmonicGroupRMS = new HashSet<int>();
                _SummaryDataRMSSignaleHarmonicGroup = new Dictionary<int, SummaryDataClassA>();
                _IsRMSSingleHarmonicGroupNeeded = true;
                _IsSummUpRMSSingleHarmonicGroup = true;
            }
            // A repeated harmonic number does not create a second summary. It only resets that
            // harmonic's existing summary, and the first AvgType stays in force.
            if (!_SingleHarmonicGroupRMS.Contains(HarmonicNumber))
            {
                SummaryDataClassA NewHarmonic = new SummaryDataClassA(AvgType);
                _SingleHarmonicGroupRMS.Add(HarmonicNumber);
                _SummaryDataRMSSignaleHarmonicGroup.Add(HarmonicNumber, NewHarmonic);
            }
            // Only the requested harmonic is reset. The other single-harmonic summaries keep their
            // data.
            _SummaryDataRMSSignaleHarmonicGroup[HarmonicNumber].Reset();
            _SummaryDataRMSSignaleHarmonicGroup[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize the rms based on the group for a given harmonic
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic</param>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpRMSSingleHarmonicGroup(int HarmonicNumber, double CurrentGroupDuration)
        {
            // A harmonic that was never initialized has no summary entry, so it is rejected with
            // an ArgumentException rather than a dictionary lookup failure.
            if (!_SingleHarmonicGroupRMS.Contains(HarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }
            SummaryDataClassA CurrentHarmonicSubSummarize = _SummaryDataRMSSignaleHarmonicGroup[HarmonicNumber];
            double Val;
            // HarmonicGroup index 0 holds harmonic 1, so harmonic n is read at n - 1. A number
            // outside 1..MAX_NUMBER_OF_HARMONICS, including 0, is summed up as 0 rather than
            // throwing.
            if (HarmonicNumber > 0 && HarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
            {
                Val = HarmonicGroup[HarmonicNumber - 1];
            }
            else
            {
                Val = 0;
            }
            // The nominal-percentage check is applied to the out-of-range 0 as well as to real
            // readings.
            Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
            CurrentHarmonicSubSummarize.SummUp(Val, CurrentGroupDuration);
        }

        /// <summary>
        /// Initialize summary for single harmonic sub-group rms
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic (value < 51)</param>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSSingleHarmonicSubGroup(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same rule as the group version. Storage is created once, later harmonics are added
            // to it, and no delegate is registered.
            if (!_IsRMSSingleHarmonicSubGroupNeeded)
            {
                _SingleHarmonicSubGroupRMS = new HashSet<int>();
                _SummaryDataRMSSignaleHarmonicSubGroup = new Dictionary<int, SummaryDataClassA>();
                _IsRMSSingleHarmonicSubGroupNeeded = true;
                _IsSummUpRMSSingleHarmonicSubGroup = true;
            }
            // A duplicate harmonic number reuses the existing summary, and its first AvgType is
            // kept.
            if (!_SingleHarmonicSubGroupRMS.Contains(HarmonicNumber))
            {
                SummaryDataClassA NewHarmonic = new SummaryDataClassA(AvgType);
                _SingleHarmonicSubGroupRMS.Add(HarmonicNumber);
                _SummaryDataRMSSignaleHarmonicSubGroup.Add(HarmonicNumber, NewHarmonic);
            }
            _SummaryDataRMSSignaleHarmonicSubGroup[HarmonicNumber].Reset();
            _SummaryDataRMSSignaleHarmonicSubGroup[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize the rms based on the sub-group for a given harmonic
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic</param>
        /// <param name="CurrentSubGroupDuration"></param>
        private void SummUpRMSSingleHarmonicSubGroup(int HarmonicNumber, double CurrentSubGroupDuration)
        {
            // Rejects harmonics that were never initialized before the dictionary lookup.
            if (!_SingleHarmonicSubGroupRMS.Contains(HarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }
            SummaryDataClassA CurrentHarmonicSubSummarize = _SummaryDataRMSSignaleHarmonicSubGroup[HarmonicNumber];
            double Val;
            // Reads from HarmonicSubGroup with the same offset: harmonic n sits at index n - 1.
            // Numbers out of range give 0.
            if (HarmonicNumber > 0 && HarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
            {
                Val = HarmonicSubGroup[HarmonicNumber - 1];
            }
            else
            {
                Val = 0;
            }
            Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
            CurrentHarmonicSubSummarize.SummUp(Val, CurrentSubGroupDuration);
        }

        /// <summary>
        /// Initialize summary for single harmonic group percentage rms
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic (value < 51)</param>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSPercentageSingleHarmonicGroup(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Storage is created on the first call only. No delegate is added, because the
            // single-harmonic percentage is driven by _IsSummUpRMSPercentageSingleHarmonicGroup.
            if (!_IsRMSPercentageSingleHarmonicGroupNeeded)
            {
                _SingleHarmonicGroupRMSPercentage = new HashSet<int>();
                _SummaryDataRMSPercentageSignaleHarmonicGroup = new Dictionary<int, SummaryDataClassA>();
                _IsRMSPercentageSingleHarmonicGroupNeeded = true;
                _IsSummUpRMSPercentageSingleHarmonicGroup = true;
            }
            // Reinitializing a harmonic that already exists only resets it and adds the attribute
            // again.
            if (!_SingleHarmonicGroupRMSPercentage.Contains(HarmonicNumber))
            {
                SummaryDataClassA NewHarmonic = new SummaryDataClassA(AvgType);
                _SingleHarmonicGroupRMSPercentage.Add(HarmonicNumber);
                _SummaryDataRMSPercentageSignaleHarmonicGroup.Add(HarmonicNumber, NewHarmonic);
            }
            _SummaryDataRMSPercentageSignaleHarmonicGroup[HarmonicNumber].Reset();
            _SummaryDataRMSPercentageSignaleHarmonicGroup[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize the rms as a percentage from the main V1 harmonic group rms for a given harmonic 
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic</param>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpRMSPercentageSingleHarmonicGroup(int HarmonicNumber, double CurrentGroupDuration)
        {
            // Uninitialized harmonics are rejected the same way as in the absolute versions.
            if (!_SingleHarmonicGroupRMSPercentage.Contains(HarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }
            SummaryDataClassA CurrentHarmonicSubSummarize = _SummaryDataRMSPercentageSignaleHarmonicGroup[HarmonicNumber];
            float[] Array = HarmonicGroup;
            // Element 0 is harmonic 1, the fundamental, and the reference for the percentage.
            double HarmonikOne = Array[0];
            double Val;
            // The zero-fundamental check comes first, so a zero fundamental gives NaN even for an
            // out-of-range harmonic number, which would otherwise give 0.
            if (HarmonikOne == 0.0)
            {
                //Prevent from dividing by zero
                Val = double.NaN;
            }
            else if (HarmonicNumber > 0 && HarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
            {
                Val = Array[HarmonicNumber - 1];
                // The nominal check is applied to the harmonic before dividing. The fundamental
                // itself is used unchecked as the divisor.
                Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
                // The ratio is relative to the fundamental. For example, 11.5 over a fundamental
                // of 230 gives 0.05, which is then multiplied by THD_MAX_VALUE. Requesting
                // harmonic 1 always gives a ratio of 1 when its checked value equals the raw one.
                Val = Val / HarmonikOne;
            }
            else
            {
                Val = 0;
            }
            // The scaling is applied to every branch. NaN stays NaN, and 0 stays 0.
            CurrentHarmonicSubSummarize.SummUp(Val * THD_MAX_VALUE, CurrentGroupDuration);
        }

        /// <summary>
        /// Initialize summary for single harmonic sub-group percentage rms
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic (value < 51)</param>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSPercentageSingleHarmonicSubGroup(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Create-once storage for sub-group percentages, with no delegate registered.
            if (!_IsRMSPercentageSingleHarmonicSubGroupNeeded)
            {
                _SingleHarmonicSubGroupRMSPercentage = new HashSet<int>();
                _SummaryDataRMSPercentageSignaleHarmonicSubGroup = new Dictionary<int, SummaryDataClassA>();
                _IsRMSPercentageSingleHarmonicSubGroupNeeded = true;
                _IsSummUpRMSPercentageSingleHarmonicSubGroup = true;
            }
            if (!_SingleHarmonicSubGroupRMSPercentage.Contains(HarmonicNumber))
            {
                SummaryDataClassA NewHarmonic = new SummaryDataClassA(AvgType);
                _SingleHarmonicSubGroupRMSPercentage.Add(HarmonicNumber);
                _SummaryDataRMSPercentageSignaleHarmonicSubGroup.Add(HarmonicNumber, NewHarmonic);
            }
            _SummaryDataRMSPercentageSignaleHarmonicSubGroup[HarmonicNumber].Reset();
            _SummaryDataRMSPercentageSignaleHarmonicSubGroup[HarmonicNumber].AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize the rms as a percentage  from the main V1 harmonic sub-group rms for a given harmonic 
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic</param>
        /// <param name="CurrentSubGroupDuration"></param>
        private void SummUpRMSPercentageSingleHarmonicSubGroup(int HarmonicNumber, double CurrentSubGroupDuration)
        {
            if (!_SingleHarmonicSubGroupRMSPercentage.Contains(HarmonicNumber))
            {
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");
            }
            SummaryDataClassA CurrentHarmonicSubSummarize = _SummaryDataRMSPercentageSignaleHarmonicSubGroup[HarmonicNumber];
            // The sub-group fundamental at index 0 is the divisor. A value of 0 leads to NaN
            // instead of a division.
            double HarmonikOne = HarmonicSubGroup[0];
            double Val;
            if (HarmonikOne == 0.0)
            {
                //Prevent from dividing by zero
                Val = double.NaN;
            }
            else if (HarmonicNumber > 0 && HarmonicNumber <= MAX_NUMBER_OF_HARMONICS)
            {
                // Harmonic n is read from index n - 1, checked against nominal, and then divided
                // by the sub-group fundamental.
                Val = HarmonicSubGroup[HarmonicNumber - 1];
                Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
                Val = Val / HarmonikOne;
            }
            else
            {
                Val = 0;
            }
            // The result is scaled by THD_MAX_VALUE for every branch, so NaN and 0 pass through
            // unchanged.
            CurrentHarmonicSubSummarize.SummUp(Val * THD_MAX_VALUE, CurrentSubGroupDuration);
        }

        /// <summary>
        /// Initialize summary for all harmonic group rms
        /// </summary>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSAllHarmonicGroup(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The full-spectrum summary and its delegate are created once. A later call resets the
            // data and adds the attribute.
            if (_SummaryDataRMSAllHarmonicGroup == null)
            {
                _SummaryDataRMSAllHarmonicGroup = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpRMSAllHarmonicGroup);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataRMSAllHarmonicGroup.Reset();
            _SummaryDataRMSAllHarmonicGroup.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize all the harmonics values of rms from the received array that containes 50 harmonic values- Harmonic ZERO(for offst present in the system)
        /// and Interharmonic ZERO are not added to the List - Harmonic group
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpRMSAllHarmonicGroup(double CurrentGroupDuration)
        {
            // The list holds one leading NaN followed by MAX_NUMBER_OF_HARMONICS values, so it
            // ends up with MAX_NUMBER_OF_HARMONICS + 1 entries. The capacity passed in is only a
            // starting size.
            List<double> HarmonicList = new List<double>(MAX_NUMBER_OF_HARMONICS);
            //The first element in the list ie Interharmonic harmonic ZERO is empty (NaN) - Set to double.NaN to indicate that the element is empty
            HarmonicList.Add(Double.NaN);
            // List position k holds harmonic k, because the leading NaN shifts HarmonicGroup index
            // k - 1 to position k.
            float[] Array = HarmonicGroup;
            for (int Index = 0; Index < MAX_NUMBER_OF_HARMONICS; Index++)
            {
                // Every harmonic, including the fundamental, goes through the nominal-percentage
                // check before it is stored.
                double Val = CheckPercentageFromNominal(Array[Index], _CurrentMinimumNominalPercentage);
                HarmonicList.Add(Val);
            }
            _SummaryDataRMSAllHarmonicGroup.SummUp(HarmonicList, CurrentGroupDuration);
        }

        /// <summary>
        /// Initialize summary for all harmonic sub-group rms
        /// </summary>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSAllHarmonicSubGroup(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Same create-once pattern as the group version, using the sub-group spectrum.
            if (_SummaryDataRMSAllHarmonicSubGroup == null)
            {
                _SummaryDataRMSAllHarmonicSubGroup = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpRMSAllHarmonicSubGroup);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataRMSAllHarmonicSubGroup.Reset();
            _SummaryDataRMSAllHarmonicSubGroup.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize all the harmonics values of rms from the received array that containes 50 harmonic values- Harmonic ZERO(for offst present in the system)
        /// and Interharmonic ZERO are not added to the List - Harmonic sub-group
        /// </summary>
        /// <param name="CurrentSubGroupDuration"></param>
        private void SummUpRMSAllHarmonicSubGroup(double CurrentSubGroupDuration)
        {
            // The layout matches the group list: NaN at position 0, then harmonic k at position k.
            List<double> HarmonicList = new List<double>(MAX_NUMBER_OF_HARMONICS);
            //The first element in the list ie Interharmonic harmonic ZERO is empty (NaN) - Set to double.NaN to indicate that the element is empty
            HarmonicList.Add(Double.NaN);
            float[] Array = HarmonicSubGroup;
            for (int Index = 0; Index < MAX_NUMBER_OF_HARMONICS; Index++)
            {
                double Val = CheckPercentageFromNominal(Array[Index], _CurrentMinimumNominalPercentage);
                HarmonicList.Add(Val);
            }
            _SummaryDataRMSAllHarmonicSubGroup.SummUp(HarmonicList, CurrentSubGroupDuration);
        }

        /// <summary>
        /// Initialize summary for all harmonic group percentage rms
        /// </summary>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSPercentageAllHarmonicGroup(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The summary and its delegate are created once, and each call resets the data and
            // adds the attribute.
            if (_SummaryDataRMSPercentageAllHarmonicGroup == null)
            {
                _SummaryDataRMSPercentageAllHarmonicGroup = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpRMSPercentageAllHarmonicGroup);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataRMSPercentageAllHarmonicGroup.Reset();
            _SummaryDataRMSPercentageAllHarmonicGroup.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize all the harmonics values of rms as a percentage from the received array that containes 50 harmonic values- 
        /// Harmonic ZERO(for offst present in the system) and Interharmonic ZERO are not added to the List - Harmonic group
        /// </summary>
        /// <param name="CurrentGroupDuration"></param>
        private void SummUpRMSPercentageAllHarmonicGroup(double CurrentGroupDuration)
        {
            // Two leading NaNs are added, and the loop starts at index 1, which skips the
            // fundamental. Position k therefore still holds harmonic k, and the list has the same
            // length as the absolute list: 2 + (MAX_NUMBER_OF_HARMONICS - 1) entries.
            List<double> HarmonicList = new List<double>(MAX_NUMBER_OF_HARMONICS);
            //The second element in the list ie
            //Interharmonic harmonic ZERO is empty (NaN) - Set to double.NaN to indicate that the element is empty
            //and Harmonic Zero is empty (NaN) - Set to double.NaN to indicate that the element is empty
            HarmonicList.Add(Double.NaN);
            HarmonicList.Add(Double.NaN);
            float[] Array = HarmonicGroup;
            // Every entry is divided by the fundamental. The fundamental's own slot is left as
            // NaN, because relative to itself it would always be 1.
            double HarmonikOne = Array[0];
            for (int Index = 1; Index < MAX_NUMBER_OF_HARMONICS; Index++)
            {
                double Val;
                // With a zero fundamental, every entry in this interval becomes NaN, not just one.
                if (HarmonikOne == 0)
                {
                    //Prevent from dividing by zero
                    Val = double.NaN;
                }
                else
                {
                    Val = Array[Index];
                    Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
                    Val = Val / HarmonikOne;
                }
                // The fundamental ratio is multiplied by THD_MAX_VALUE. For example, 0.05 becomes
                // 0.05 × THD_MAX_VALUE.
                double NewVal = Val * THD_MAX_VALUE;
                HarmonicList.Add(NewVal);
            }
            _SummaryDataRMSPercentageAllHarmonicGroup.SummUp(HarmonicList, CurrentGroupDuration);
        }

        /// <summary>
        /// Initialize summary for all harmonic sub-group percentage rms
        /// </summary>
        /// <param name="Attribute">The code</param>
        /// <param name="AvgType">The average calculation type- one second, three second or ten minutes</param>
        public void InitializeSummaryRMSPercentageAllHarmonicSubGroup(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // Create-once pattern for the sub-group percentage spectrum.
            if (_SummaryDataRMSPercentageAllHarmonicSubGroup == null)
            {
                _SummaryDataRMSPercentageAllHarmonicSubGroup = new SummaryDataHarmonicClassA(AvgType);
                delegate_SummUpBaseParameters OneSecondDelegate = new delegate_SummUpBaseParameters(SummUpRMSPercentageAllHarmonicSubGroup);
                _BaseDelegetas.Add(OneSecondDelegate);
            }
            _SummaryDataRMSPercentageAllHarmonicSubGroup.Reset();
            _SummaryDataRMSPercentageAllHarmonicSubGroup.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summarize all the harmonics values of rms as a percentage from the received array that containes 50 harmonic values- 
        /// Harmonic ZERO(for offst present in the system) and Interharmonic ZERO are not added to the List - Harmonic sub-group
        /// </summary>
        /// <param name="CurrentSubGroupDuration"></param>
        private void SummUpRMSPercentageAllHarmonicSubGroup(double CurrentSubGroupDuration)
        {
            // Two NaNs are added first so that harmonic k lands at position k. The fundamental
            // itself is not listed.
            List<double> HarmonicList = new List<double>(MAX_NUMBER_OF_HARMONICS);
            //The second element in the list ie
            //Interharmonic harmonic ZERO is empty (NaN) - Set to double.NaN to indicate that the element is empty
            //and Harmonic Zero is empty (NaN) - Set to double.NaN to indicate that the element is empty
            HarmonicList.Add(Double.NaN);
            HarmonicList.Add(Double.NaN);
            float[] Array = HarmonicSubGroup;
            // The sub-group fundamental is the divisor for the whole spectrum. If it is zero,
            // every entry becomes NaN.
            double HarmonikOne = Array[0];
            for (int Index = 1; Index < MAX_NUMBER_OF_HARMONICS; Index++)
            {
                double Val;
                if (HarmonikOne == 0)
                {
                    //Prevent from dividing by zero
                    Val = double.NaN;
                }
                else
                {
                    Val = Array[Index];
                    Val = CheckPercentageFromNominal(Val, _CurrentMinimumNominalPercentage);
                    Val = Val / HarmonikOne;
                }
                double NewVal = Val * THD_MAX_VALUE;
                HarmonicList.Add(NewVal);
            }
            _SummaryDataRMSPercentageAllHarmonicSubGroup.SummUp(HarmonicList, CurrentSubGroupDuration);
        }


        /// <summary>
        /// Each aggregation initializer forwards the request to the aggregation collection and then
        /// sets the flag that makes the matching quantity get calculated. Without the flag, the
        /// aggregation would have no input.
        /// </summary>
        public void InitializeSummaryRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryRMS3SecAggregation(Attribute, AvgType);
            _IsRMSNeeded = true;
        }
        public void InitializeSummaryRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryRMS10MinAggregation(Attribute, AvgType);
            _IsRMSNeeded = true;
        }

        /// <summary>
        /// The 3-second and 10-minute variants share one flag, so turning on either one enables the
        /// HRMS calculation.
        /// </summary>
        public void InitializeSummaryHRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHRMS3SecAggregation(Attribute, AvgType);
            _IsHRMSNeeded = true;
        }
        public void InitializeSummaryHRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHRMS10MinAggregation(Attribute, AvgType);
            _IsHRMSNeeded = true;
        }

        /// <summary>
        /// THD is calculated when either aggregation period asks for it.
        /// </summary>
        public void InitializeSummaryTHD3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryTHD3SecAggregation(Attribute, AvgType);
            _IsTHDNeeded = true;
        }
        public void InitializeSummaryTHD10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryTHD10MinAggregation(Attribute, AvgType);
            _IsTHDNeeded = true;
        }
        /// <summary>
        /// The K-factor flag is shared by the 3-second and 10-minute aggregations.
        /// </summary>
        public void InitializeSummaryKFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryKFactor3SecAggregation(Attribute, AvgType);
            _IsKFactorNeeded = true;
        }

        public void InitializeSummaryKFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryKFactor10MinAggregation(Attribute, AvgType);
            _IsKFactorNeeded = true;
        }

        /// <summary>
        /// The crest factor flag is shared by both aggregation periods.
        /// </summary>
        public void InitializeSummaryCrestFactor3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryCrestFactor3SecAggregation(Attribute, AvgType);
            _IsCrestFactorNeeded = true;
        }

        public void InitializeSummaryCrestFactor10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryCrestFactor10MinAggregation(Attribute, AvgType);
            _IsCrestFactorNeeded = true;
        }

        /// <summary>
        /// The under-deviation flag is shared by both aggregation periods.
        /// </summary>
        public void InitializeSummaryUnderDeviation3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryUnderDeviation3SecAggregation(Attribute, AvgType);
            _IsUnderDeviationNeeded = true;
        }
        public void InitializeSummaryUnderDeviation10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryUnderDeviation10MinAggregation(Attribute, AvgType);
            _IsUnderDeviationNeeded = true;
        }

        /// <summary>
        /// The over-deviation flag is shared by both aggregation periods.
        /// </summary>
        public void InitializeSummaryOverDeviation3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryOverDeviation3SecAggregation(Attribute, AvgType);
            _IsOverDeviationNeeded = true;
        }
        public void InitializeSummaryOverDeviation10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryOverDeviation10MinAggregation(Attribute, AvgType);
            _IsOverDeviationNeeded = true;
        }

        /// <summary>
        /// Single-harmonic and full-spectrum group aggregations, absolute or percentage, all depend
        /// on the same _CalcHarmonicGroup flag. Any one of them turns on the harmonic group
        /// calculation.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMS3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupRMS3SecAggregation(HarmonicNumber,Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

        public void InitializeSummaryHarmonicGroupAllRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
             _AggregationCollection.InitializeSummaryHarmonicGroupAllRMS3SecAggregation(Attribute, AvgType);
             _CalcHarmonicGroup = true;
        }
        public void InitializeSummaryHarmonicGroupRMS10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupRMS10MinAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

        public void InitializeSummaryHarmonicGroupAllRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupAllRMS10MinAggregation(Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

         /// <summary>
         /// All sub-group aggregations depend on _CalcHarmonicSubGroup, separately from the group
         /// flag. Turning on one of them does not enable the other spectrum.
         /// </summary>
         public void InitializeSummaryHarmonicSubGroupRMS3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
         {
             _AggregationCollection.InitializeSummaryHarmonicSubGroupRMS3SecAggregation(HarmonicNumber, Attribute, AvgType);
             _CalcHarmonicSubGroup = true;
         }

        public void InitializeSummaryHarmonicSubGroupAllRMS3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupAllRMS3SecAggregation(Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }

        public void InitializeSummaryHarmonicSubGroupRMS10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupRMS10MinAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }

        public void InitializeSummaryHarmonicSubGroupAllRMS10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupAllRMS10MinAggregation(Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }

        /// <summary>
        /// The percentage aggregations use the same group spectrum, so they set the same flag as
        /// the absolute ones.
        /// </summary>
        public void InitializeSummaryHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupRMSPercentage3SecAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

        public void InitializeSummaryHarmonicGroupAllRMSPercentage3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupAllRMSPercentage3SecAggregation(Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }
        public void InitializeSummaryHarmonicGroupRMSPercentage10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupRMSPercentage10MinAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

        public void InitializeSummaryHarmonicGroupAllRMSPercentage10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicGroupAllRMSPercentage10MinAggregation(Attribute, AvgType);
            _CalcHarmonicGroup = true;
        }

        /// <summary>
        /// Sub-group percentage aggregations also rely only on _CalcHarmonicSubGroup.
        /// </summary>
        public void InitializeSummaryHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupRMSPercentage3SecAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }

        public void InitializeSummaryHarmonicSubGroupAllRMSPercentage3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupAllRMSPercentage3SecAggregation(Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }

        public void InitializeSummaryHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupRMSPercentage10MinAggregation(HarmonicNumber, Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }


        public void InitializeSummaryHarmonicSubGroupAllRMSPercentage10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _AggregationCollection.InitializeSummaryHarmonicSubGroupAllRMSPercentage10MinAggregation(Attribute, AvgType);
            _CalcHarmonicSubGroup = true;
        }
    }
}
