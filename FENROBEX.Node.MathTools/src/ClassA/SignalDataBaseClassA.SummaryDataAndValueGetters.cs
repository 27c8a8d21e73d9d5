using System;
using System.Collections.Generic;
using System.Linq;

using FENROBEX.Logger;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Node.Common.Data;
using FENROBEX.Node.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// This class is a very similar structure as the "ClassSignalData", but this class is only use for the harmonics inter harmonics monitorings
    /// This class has a better perfomance.
    /// </summary>
    public abstract partial class SignalDataBaseClassA : ISIgnalBaseClassA
    {
        #region Initialize Functions

        /// <summary>
        /// Initialize one inter harmonic (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterNumber"></param>
        /// <param name="Attribute"></param>
        /// <param name="AvgType"></param>
        public void InitializeSummaryInterHarmonic3SecAggregation(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            //Initialize Dictionary for to save the Inter harmonic amplitude
            _IsInterHarmonicAmplitudeNeeded = true;

            // The dictionary is created lazily, and only when some inter harmonic aggregation is
            // requested.
            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();

            // The key is seeded with NaN, so a number that has been configured but not yet
            // measured reads NaN rather than 0. The ContainsKey check lets the 3 s and 10 min
            // initialisers both run for the same number without Add throwing on a duplicate key.
            if (_InterHarmonicAmplitude.ContainsKey(InterNumber) != true)
                _InterHarmonicAmplitude.Add(InterNumber, double.NaN);

            // The local dictionary entry is prepared before the aggregation is registered, so the
            // amplitude slot exists when the first 3 s value arrives.
            _AggregationCollection.InitializeSummaryInterHarmonic3SecAggregation(InterNumber, Attribute, AvgType);
        }
        public void InitializeSummaryInterHarmonicAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            //Initialize Dictionary for to save the Inter harmonic amplitude
            _IsInterHarmonicAmplitudeNeeded = true;

            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();

            // All numbers from 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1 are seeded. Entries already
            // added by the single-number initialisers are kept unchanged.
            for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
            {
                if (_InterHarmonicAmplitude.ContainsKey(i) != true)
                    _InterHarmonicAmplitude.Add(i, double.NaN);
            }

            _AggregationCollection.InitializeSummaryInterHarmonicAll3SecAggregation(Attribute, AvgType);
        }

        /// <summary>
        /// This does the same as the 3 s variant but registers a 10 min aggregation. The dictionary
        /// entry is shared between both periods.
        /// </summary>
        public void InitializeSummaryInterHarmonic10MinAggregation(int InterNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            //Initialize Dictionary for to save the Inter harmonic amplitude
            _IsInterHarmonicAmplitudeNeeded = true;

            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();

            if (_InterHarmonicAmplitude.ContainsKey(InterNumber) != true)
                _InterHarmonicAmplitude.Add(InterNumber, double.NaN);

            _AggregationCollection.InitializeSummaryInterHarmonic10MinAggregation(InterNumber, Attribute, AvgType);            
        }

        public void InitializeSummaryInterHarmonicAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            //Initialize Dictionary for to save the Inter harmonic amplitude
            _IsInterHarmonicAmplitudeNeeded = true;

            if (_InterHarmonicAmplitude == null)
                _InterHarmonicAmplitude = new Dictionary<int, double>();

            // These keys are the same 0 to MAX_NUMBER_OF_INTER_HARMONICS - 1 range as in the 3 s
            // variant, so calling both adds no duplicates.
            for (int i = 0; i < MAX_NUMBER_OF_INTER_HARMONICS; i++)
            {
                if (_InterHarmonicAmplitude.ContainsKey(i) != true)
                    _InterHarmonicAmplitude.Add(i, double.NaN);
            }

            _AggregationCollection.InitializeSummaryInterHarmonicAll10MinAggregation(Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicGroup3SecAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The group and subgroup flags only switch calculation on. No call in this file
            // switches them off again.
            _CalcInterHarmonicGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicGroup3SecAggregation(InterHarmonicNumber, Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicGroupAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicGroupAll3SecAggregation(Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicGroup10MinAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicGroup10MinAggregation(InterHarmonicNumber, Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicGroupAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicGroupAll10MinAggregation(Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The subgroup flag is independent of the group flag, so either calculation can run
            // without the other.
            _CalcInterHarmonicSubGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicSubGroup3SecAggregation(InterHarmonicNumber, Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicSubGroupAll3SecAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicSubGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicSubGroupAll3SecAggregation(Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber, CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicSubGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicSubGroup10MinAggregation(InterHarmonicNumber, Attribute, AvgType);
        }

        public void InitializeSummaryInterHarmonicSubGroupAll10MinAggregation(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            _CalcInterHarmonicSubGroup = true;
            _AggregationCollection.InitializeSummaryInterHarmonicSubGroupAll10MinAggregation(Attribute, AvgType);
        }

        /// <summary>
        /// Initialize a Frequency 10 Sec Aggregation
        /// </summary>
        /// <param name="Attribute"></param>
        /// <param name="AvgType"></param>
        public void InitializeSummaryFrequency10SecAvg(CodesAttribute Attribute, AvgCalculationType AvgType)
        {
            // The objects are created only on the first call. Later calls keep the running 10 s
            // aggregation and only reset the summary.
            if (!_IsFrequency10SecAvgNeedd)
            {
                _SummaryDataFrequency10SecAvg = new SummaryDataAggregation(AvgType);
                _Frequency10SecAvg = new RMSTenSecondsAggregation();
                _IsFrequency10SecAvgNeedd = true;
                _IsSummUpFrequency10SecAvgNeeded = true;
            }

            // Every call clears the summary before the attribute is added, including the first
            // one.
            _SummaryDataFrequency10SecAvg.Clear();
            _SummaryDataFrequency10SecAvg.AddAttribute(Attribute);
        }

        /// <summary>
        /// Summ Up the Frequency Avg (group of 255 Periods is full)
        /// </summary>
        private void SummUpFrequency10SecAvg()
        {
            // A group is summed up when it is full. When a flush is requested, it is also summed
            // up as long as it holds at least one value, so a partial group is not lost, and an
            // empty one is never summed.
            if (_Frequency10SecAvg.IsGroupFull ||
                (_DoFlush && !_Frequency10SecAvg.IsEmpty))
            {
                // Get All Group Values
                double TenSecondValue = _Frequency10SecAvg.AvgValue;
                long TenSecondStartTime = _Frequency10SecAvg.StartTime;
                long TenSecondEndTime = _Frequency10SecAvg.EndTime;
                // The duration is in ticks of 100 ns. For example, a group lasting 10 s gives
                // 100,000,000 ticks, which becomes 10.0 seconds.
                long TenSecondDuration = TenSecondEndTime - TenSecondStartTime;
                double TenSecondSeconds = TimeSpan.FromTicks(TenSecondDuration).TotalSeconds;

                // The aggregation is cleared before the summary is updated. This is possible
                // because its average and time stamps have already been copied into locals.
                _Frequency10SecAvg.Clear();

                // The average is weighted by the real duration of the group, so a shortened
                // flushed group counts less than a full one.
                _SummaryDataFrequency10SecAvg.SummUp(TenSecondValue, TenSecondSeconds);
                _SummaryDataFrequency10SecAvg.AddStartAndEndTimeStamp(TenSecondStartTime, TenSecondEndTime);
                // The status is set to OK only after the value and time stamps are in place.
                _SummaryDataFrequency10SecAvg.Status = SummaryStatus.Ok;
            }
        }
        #endregion

        #region Rms Statistic Functions

        /// <summary>
        /// Initialize the RMS Statistic
        /// </summary>
        public void InitializeSummaryRMSStatistics()
        {
            // The statistics object is created once. Calling this initialiser again keeps what has
            // already been accumulated.
            if (_RMSStatistics == null)
                _RMSStatistics = new SummaryDataStatistics(StatisticDataStep.Step_10);
             
            _IsRMSNeeded = true;
            _DoRMSStatistics = true;
        }

        /// <summary>
        /// Summ the RMS Sample for RMS Statistic (with minmax and time)
        /// </summary>
        private void SummUpRMSStatistics(double CurrentDataDuration)
        {
            // Each RMS value is added with the duration of the data it came from, so the
            // statistics are weighted by time.
            _RMSStatistics.AddValue(_RMSValue, CurrentDataDuration);
            // The start and end times are overwritten on every call, so they always show the
            // latest data block.
            _RMSStatistics.StartTime = _CurrentData.StartTime;
            _RMSStatistics.EndTime = _CurrentData.EndTime;
        }
        #endregion

        #region Summary Data Classes classes

        /// <summary>
        /// The summary of the rms, this is the summary without a filter. The summary contains the min, max and so on.
        /// The filter is set in the constructor of this class
        /// </summary>
        public SummaryDataClassA SummaryRMS
        {
            get { return _SummaryDataRMS; }
        }

        /// <summary>
        /// The summary of the harmonic rms  , this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryHRMS
        {
            get { return _SummaryDataHRMS; }
        }

        /// <summary>
        /// The summary of the under deviation, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryUnderDeviation
        {
            get { return _SummaryDataUnderDeviation; }
        }

        /// <summary>
        /// The summary of the over deviation, this is the summary without a filter. The summary contains the min, max and so on
        /// </summary>
        public SummaryDataClassA SummaryOverDeviation
        {
            get { return _SummaryDataOverDeviation; }
        }

        /// <summary>
        /// The summary of the THD rms  , this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryTHD
        {
            get { return _SummaryDataTHD; }
        }

        /// <summary>
        /// The summary of the KFactor rms  , this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryKFactor
        {
            get { return _SummaryDataKFactor; }
        }

        /// <summary>
        /// The summary of the CrestFactor rms  , this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryCrestFactor
        {
            get { return _SummaryDataCrestFactor; }
        }

        /// <summary>
        /// The summary of the frequency AVG, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataFrequency SummaryFrequency
        {
            get { return _SummaryDataFrequency; }
        }

        /// <summary>
        /// The summary of the frequency AVG, this is the summary WITH a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataFrequency SummaryFrequencyWithFilter
        {
            get { return _SummaryDataFrequencyWithFilter; }
        }

        /// <summary>
        /// The summary of the frequency AVG, this is the summary WITH a digital filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataFrequency SummaryFrequencyWithDigitalFilter
        {
            get { return _SummaryDataFrequencyWithDigitalFilter; }
        }

        /// <summary>
        /// The summary of the waveform Min, Max and Avg, this is the summary without a filter. 
        /// </summary>
        public SummaryDataWaveformClassA SummaryWaveform
        {
            get { return _SummaryDataWaveform; }
        }

        /// <summary>
        /// The summary of the waveform Min and Max, this is the summary WITH a filter.
        /// </summary>
        public SummaryDataWaveformClassA SummaryWaveformWithFilter
        {
            get { return _SummaryDataWaveformWithFilter; }
        }

        /// <summary>
        /// The summary of the waveform Min and Max, this is the summary WITH a digital filter.
        /// </summary>
        public SummaryDataWaveformClassA SummaryWaveformWithDigitalFilter
        {
            get { return _SummaryDataWaveformWithDigitalFilter; }
        }

        /// <summary>
        /// The summary of the rms from a harmonic of a harmonic group, this is the summary without a filter. The summary contains the min, max and so on. 
        /// </summary>
        /// <param name="HarmonicNumber">Harmonic for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataRMSSingleHarmonicGroup(int HarmonicNumber)
        {
            // All single-number lookups throw ArgumentException for a number that was never
            // initialised, rather than returning null.
            if (_SummaryDataRMSSignaleHarmonicGroup.ContainsKey(HarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataRMSSignaleHarmonicGroup[HarmonicNumber];
        }

        /// <summary>
        /// The summary of the rms from a harmonic of a harmonic subgroup, this is the summary without a filter. The summary contains the min, max and so on. 
        /// </summary>
        /// <param name="HarmonicNumber">Harmonic for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataRMSSingleHarmonicSubGroup(int HarmonicNumber)
        {
            if (_SummaryDataRMSSignaleHarmonicSubGroup.ContainsKey(HarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataRMSSignaleHarmonicSubGroup[HarmonicNumber];
        }

        /// <summary>
        /// The summary of the rms percentage from a harmonic of a harmonic group, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="HarmonicNumber">Harmonic for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataRMSPercentageSingleHarmonicGroup(int HarmonicNumber)
        {
            if (_SummaryDataRMSPercentageSignaleHarmonicGroup.ContainsKey(HarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataRMSPercentageSignaleHarmonicGroup[HarmonicNumber];
        }

        /// <summary>
        /// The summary of the rms percentage from a harmonic of a harmonic subgroup, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="HarmonicNumber">Harmonic for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataRMSPercentageSingleHarmonicSubGroup(int HarmonicNumber)
        {
            if (_SummaryDataRMSPercentageSignaleHarmonicSubGroup.ContainsKey(HarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + HarmonicNumber + " was not initialized");

            return _SummaryDataRMSPercentageSignaleHarmonicSubGroup[HarmonicNumber];
        }

        /// <summary>
        /// The summary of the amplitude of an inter harmonic, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="InterHarmonicNumber">Inter harmonic number for the Summary</param>
        /// <returns></returns>
        public SummaryDataInterHarmonicBase SummaryDataInterHarmonicAmplitude(int InterHarmonicNumber)
        {
            if (_SummaryDataInterHarmonic.ContainsKey(InterHarmonicNumber) != true)
                throw new ArgumentException("The inter harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonic[InterHarmonicNumber];
        }

        /// <summary>
        /// The summary of the angle of an inter harmonic, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="InterHarmonicNumber">Inter harmonic number for the Summary</param>
        /// <returns></returns>
        public SummaryDataInterHarmonicBase SummaryDataInterHarmonicAngle(int InterHarmonicNumber)
        {
            // The amplitude, angle and phasor angle lookups all return the same summary object
            // from _SummaryDataInterHarmonic.
            if (_SummaryDataInterHarmonic.ContainsKey(InterHarmonicNumber) != true)
                throw new ArgumentException("The inter harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonic[InterHarmonicNumber];
        }

        /// <summary>
        /// The summary of the phase angle an inter harmonic, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="InterHarmonicNumber">Inter harmonic number for the Summary</param>
        /// <returns></returns>
        public SummaryDataInterHarmonicBase SummaryDataInterHarmonicPhasorAngle(int InterHarmonicNumber)
        {
            if (_SummaryDataInterHarmonic.ContainsKey(InterHarmonicNumber) != true)
                throw new ArgumentException("The inter harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonic[InterHarmonicNumber];
        }

        /// <summary>
        /// The Summary of an Inter Harmonic Group, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="InterHarmonicNumber">Interharmonic number for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataInterHarmonicGroup(int InterHarmonicNumber)
        {
            if (_SummaryDataInterHarmonicGroup.ContainsKey(InterHarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicGroup[InterHarmonicNumber];
        }

        /// <summary>
        /// The Summary of an Inter Harmonic SubGroup, this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        /// <param name="InterHarmonicNumber">Interharmonic number for the Summary</param>
        /// <returns></returns>
        public SummaryDataClassA SummaryDataInterHarmonicSubGroup(int InterHarmonicNumber)
        {
            if (_SummaryDataInterHarmonicSubGroup.ContainsKey(InterHarmonicNumber) != true)
                throw new ArgumentException("The harmonic " + InterHarmonicNumber + " was not initialized");

            return _SummaryDataInterHarmonicSubGroup[InterHarmonicNumber];
        }

        /// <summary>
        /// The summary of the flagging rms  , this is the summary without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataClassA SummaryFlagging
        {
            get { return _SummaryDataFlagging; }
        }

        /// <summary>
        /// The Summary of the RMS from all Harmonic Group without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataRMSAllHarmonicGroup
        {
            get { return _SummaryDataRMSAllHarmonicGroup; }
        }

        /// <summary>
        /// The Summary of the RMS from all Harmonic SubGroup without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataRMSAllHarmonicSubGroup
        {
            get { return _SummaryDataRMSAllHarmonicSubGroup; }
        }

        /// <summary>
        /// The Summary of the RMS Percentage from all Harmonic Group without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataRMSPercentageAllHarmonicGroup
        {
            get { return _SummaryDataRMSPercentageAllHarmonicGroup; }
        }

        /// <summary>
        /// The Summary of the RMS Percentage from all Harmonic SubGroup without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataRMSPercentageAllHarmonicSubGroup
        {
            get { return _SummaryDataRMSPercentageAllHarmonicSubGroup; }
        }

        /// <summary>
        /// The Summary of the RMS from all Inter harmonic without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataInterHarmonicAll SummaryDataInterHarmonicAmplitudeAll
        {
            get { return _SummaryDataInterHarmonicAll; }
        }

        /// <summary>
        /// The Summary of the angle from all Inter harmonic without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataInterHarmonicAll SummaryDataInterHarmonicAngleAll
        {
            // The amplitude, angle and phasor angle "All" properties return the same
            // _SummaryDataInterHarmonicAll instance.
            get { return _SummaryDataInterHarmonicAll; }
        }

        /// <summary>
        /// The Summary of the phasor angle from all Inter harmonic without a filter. The summary contains the min, max and so on.
        /// </summary>
        public SummaryDataInterHarmonicAll SummaryDataInterHarmonicPhasorAngleAll
        {
            get { return _SummaryDataInterHarmonicAll; }
        }

        /// <summary>
        /// The Summary of the inter harmonic group all
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataInterHarmonicGroupAll
        {
            get { return _SummaryDataInterHarmonicGroupAll; }
        }

        /// <summary>
        /// The Summary of the inter harmonic subgroup all
        /// </summary>
        public SummaryDataHarmonicClassA SummaryDataInterHarmonicSubGroupAll
        {
            get { return _SummaryDataInterHarmonicSubGroupAll; }
        }

        /// <summary>
        /// The Aggregation of the RMS 3 Seconds Value, this is the AggregationCollection for the SummaryDataRMS3Sec
        /// </summary>
        public SummaryDataAggregation SummaryRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryRMS3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the RMS 10 Minutes Value, this is the AggregationCollection for the SummaryDataRMS10Min
        /// </summary>
        public SummaryDataAggregation SummaryRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryRMS10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the HRMS 3 Seconds Value, this is the AggregationCollection for the SummaryDataHRMS3Sec
        /// </summary>
        public SummaryDataAggregation SummaryHRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryHRMS3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the HRMS 10 Minutes Value, this is the AggregationCollection for the SummaryDataHRMS10Min
        /// </summary>
        public SummaryDataAggregation SummaryHRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryHRMS10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the THD 3 Seconds Value, this is the AggregationCollection for the SummaryDataTHD3Sec
        /// </summary>
        public SummaryDataAggregation SummaryTHD3SecAggregation
        {
            get { return _AggregationCollection.SummaryTHD3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the THD 10 Minutes Value, this is the AggregationCollection for the SummaryDataTHD10Min
        /// </summary>
        public SummaryDataAggregation SummaryTHD10MinAggregation
        {
            get { return _AggregationCollection.SummaryTHD10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the KFactor 3 Seconds Value, this is the AggregationCollection for the SummaryDataKFactor3Sec
        /// </summary>
        public SummaryDataAggregation SummaryKFactor3SecAggregation
        {
            get { return _AggregationCollection.SummaryKFactor3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the KFactor 10 Minutes Value, this is the AggregationCollection for the SummaryDataKFactor10Min
        /// </summary>
        public SummaryDataAggregation SummaryKFactor10MinAggregation
        {
            get { return _AggregationCollection.SummaryKFactor10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of theCrestFactor 3 Seconds Value, this is the AggregationCollection for the SummaryDataCrestFactor3Sec
        /// </summary>
        public SummaryDataAggregation SummaryCrestFactor3SecAggregation
        {
            get { return _AggregationCollection.SummaryCrestFactor3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the CrestFactor 10 Minutes Value, this is the AggregationCollection for the SummaryDataCrestFactor10Min
        /// </summary>
        public SummaryDataAggregation SummaryCrestFactor10MinAggregation
        {
            get { return _AggregationCollection.SummaryCrestFactor10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the Undervoltage Deviation 3 Seconds Value, this is the AggregationCollection of SummaryDataUnderDeviation3Sec
        /// </summary>
        public SummaryDataAggregation SummaryUnderDeviation3SecAggregation
        {
            get { return _AggregationCollection.SummaryUnderDeviation3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the Undervoltage Deviation 10 Minutes Value, this is the AggregationCollection of SummaryDataUnderDeviation10Min
        /// </summary>
        public SummaryDataAggregation SummaryUnderDeviation10MinAggregation
        {
            get { return _AggregationCollection.SummaryUnderDeviation10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the Overvoltage Deviation 3 Seconds Value, this is the AggregationCollection of SummaryDataOverDeviation3Sec
        /// </summary>
        public SummaryDataAggregation SummaryOverDeviation3SecAggregation
        {
            get { return _AggregationCollection.SummaryOverDeviation3SecAggregation; }
        }

        /// <summary>
        /// The Aggregation of the Overvoltage Deviation 10 Minutes Value, this is the AggregationCollection of SummaryDataOverDeviation10Min
        /// </summary>
        public SummaryDataAggregation SummaryOverDeviation10MinAggregation
        {
            get { return _AggregationCollection.SummaryOverDeviation10MinAggregation; }
        }

        /// <summary>
        /// The Aggregation of the Frequency 10 Seconds Value, this is the AggregationCollection for the SummaryDataFrequency10Sec
        /// </summary>
        public SummaryDataAggregation SummaryFrequency10SecAvg
        {
            // This property returns the summary object held in this class, not an entry of
            // _AggregationCollection. It stays null until InitializeSummaryFrequency10SecAvg has
            // run.
            get { return _SummaryDataFrequency10SecAvg; }
        }
          
        /// <summary>
        /// The aggregation of a SummaryDataRMSSingleHarmonicGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSSingleHarmonicGroup  (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS3SecAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicGroupRMS3SecAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSSingleHarmonicGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSSingleHarmonicGroupg (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMS10MinAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicGroupRMS10MinAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSSingleHarmonicSubGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSSingleHarmonicSubGroup  (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS3SecAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicSubGroupRMS3SecAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSSingleHarmonicSubGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSSingleHarmonicSubGroupg (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMS10MinAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicSubGroupRMS10MinAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageSingleHarmonicGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSSingleHarmonicGroup  (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicGroupRMSPercentage3SecAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageSingleHarmonicGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSSingleHarmonicGroupg (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicGroupRMSPercentage10MinAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageSingleHarmonicSubGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSSingleHarmonicSubGroup  (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicSubGroupRMSPercentage3SecAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageSingleHarmonicSubGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSSingleHarmonicSubGroupg (Harmonic Monitoring)
        /// </summary>
        /// <param name="HarmonicNumber">The harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation(int HarmonicNumber)
        {
            return _AggregationCollection.SummaryDataHarmonicSubGroupRMSPercentage10MinAggregation(HarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic Amplitude, Angle, PhasorAngle 3 Seconds Value, this is the AggregationCollection of SummaryDataXXXX3Sec (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonic3SecAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonic3SecAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic Amplitude, Angle, PhasorAngle 10 Minute Value, this is the AggregationCollection of SummaryDataXXXX10Min (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonic10MinAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonic10MinAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic SummaryDataInterHarmonicGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataInterHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonicGroup3SecAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonicGroup3SecAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic SummaryDataInterHarmonicGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataInterHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonicGroup10MinAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonicGroup10MinAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic SummaryDataInterHarmonicSubGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataInterHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup3SecAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonicSubGroup3SecAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a inter harmonic SummaryDataInterHarmonicSubGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataInterHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        /// <param name="InterHarmonicNumber">The Inter harmonic number</param>
        /// <returns></returns>
        public SummaryDataAggregation SummaryDataInterHarmonicSubGroup10MinAggregation(int InterHarmonicNumber)
        {
            return _AggregationCollection.SummaryDataInterHarmonicSubGroup10MinAggregation(InterHarmonicNumber);
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSAllHarmonicGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSAllHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicGroupAllRMS3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSAllHarmonicGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSAllHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicGroupAllRMS10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSAllHarmonicSubGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSAllHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicSubGroupAllRMS3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSAllHarmonicSubGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSAllHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicSubGroupAllRMS10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageAllHarmonicGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSAllHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicGroupAllRMSPercentage3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageAllHarmonicGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSAllHarmonicGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicGroupAllRMSPercentage10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageAllHarmonicSubGroup 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataRMSAllHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicSubGroupAllRMSPercentage3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataRMSPercentageAllHarmonicSubGroup 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataRMSAllHarmonicSubGroup (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataHarmonicSubGroupAllRMSPercentage10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of all inter harmonic (Amplitude, Angle, PhasorAngle) 3 Seconds Value, this is the AggregationCollection of SummaryDataXXXXAll3Sec (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicAll3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of all inter harmonic (Amplitude, Angle, PhasorAngle) 10 Minutes Value, this is the AggregationCollection of SummaryDataXXXXAll10Min (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicAll10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicAll10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataInterHarmonicGroupAll 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataInterHarmonicGroupAll (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicGroupAllRMS3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataInterHarmonicGroupAll 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataInterHarmonicGroupAll (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicGroupAllRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicGroupAllRMS10MinAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataInterHarmonicSubGroupAll 3 Seconds Value, this is the AggregationCollection for 3 Seconds SummaryDataInterHarmonicSubGroupAll (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicSubGroupAllRMS3SecAggregation; }
        }

        /// <summary>
        /// The aggregation of a SummaryDataInterHarmonicSubGroupAll 10 Minutes Value, this is the AggregationCollection for 10 Minutes SummaryDataInterHarmonicSubGroupAll (Harmonic Monitoring)
        /// </summary>
        public SummaryDataHarmonicAggregation SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation
        {
            get { return _AggregationCollection.SummaryDataInterHarmonicSubGroupAllRMS10MinAggregation; }
        }

        /// <summary>
        /// The Summary RMS Statistic
        /// </summary>
        public SummaryDataStatistics SummaryRMSStatistics
        {
            // This is null until InitializeSummaryRMSStatistics has been called.
            get { return _RMSStatistics; }
        }
        #endregion

        #region Value getter
        
        /// <summary>
        /// The rms value
        /// </summary>
        public double RMS
        {
            get { return _RMSValue; }
        }

        /// <summary>
        /// The harmonic rms value
        /// </summary>
        public double HRMS
        {
            get { return _HRMSValue; }
        }

        /// <summary>
        /// The rms value for the fundamental harmonic
        /// </summary>
        public double RMSFundamental
        {
            // This property is the harmonic subgroup of order 1: the fundamental and its two
            // neighbouring lines, not the single fundamental line.
            get { return HarmonicSubGroup[0]; }
        }

        /// <summary>
        /// The THD value
        /// </summary>
        public double THD
        {
            get { return _THDValue; }
        }

        /// <summary>
        /// The KFactor value
        /// </summary>
        public double KFactor
        {
            get { return _KFactorValue; }
        }

        /// <summary>
        /// The CrestFactor value
        /// </summary>
        public double CrestFactor
        {
            get { return _CrestFactorValue; }
        }

        /// <summary>
        /// Diccionary for inter harmonic angle (hint: don't use thiscall out of the eventhandler!)
        /// </summary>
        public Dictionary<int, double> InterHarmonicAngle
        {
            get { return _InterHarmonicAngle; }
        }

        /// <summary>
        /// The real amplitude of the fundamental harmonic
        /// </summary>
        public float FundamentalReal
        {
            get
            {
                // The fundamental is read from the current data block, so the value changes with
                // every new block.
                float[] Harmonics = _CurrentData.Harmonics;

                if (Harmonics == null)
                    throw new Exception("SampleInterval can't be null");

                // The real part of a line always sits at an even position and the imaginary part
                // at the following odd position.
                if (_IndexOfFundamental >= Harmonics.Length)
                    throw new Exception("_IndexOfFundamental is not in the list");

                // Get the fundamental Real part
                return Harmonics[_IndexOfFundamental];
            }
        }

        /// <summary>
        /// The imaginary amplitude of the fundamental harmonic
        /// </summary>
        public float FundamentalImage
        {
            get
            {
                float[] Harmonics = _CurrentData.Harmonics;

                if (Harmonics == null)
                    throw new Exception("SampleInterval can't be null");

                // The imaginary part sits directly after the real part, so one more entry must
                // exist past the fundamental index.
                if (_IndexOfFundamental + 1 >= Harmonics.Length)
                    throw new Exception("_IndexOfFundamental is not in the list");

                return Harmonics[_IndexOfFundamental + 1];
            }
        }

        /// <summary>
        /// The angle of the fundamental harmonic
        /// </summary>
        public double FundamentalAngle
        {
            get { return _FundamentalAngle; }
        }
        
        /// <summary>
        /// The angle of the fundamental harmonic from the voltage phase 1 for the current
        /// </summary>
        public double FundamentalAngleV1
        {
            get { return _FundamentalAngleV1; }
            // This is the only value getter here that can also be set from outside, so the angle
            // of voltage phase 1 can be supplied for a current signal.
            set { _FundamentalAngleV1 = value; }
        }

        /// <summary>
        /// The phase from the Signal (should give always back a base phase like PhaseA, NOT PhaseA1 or so on
        /// </summary>
        public BinaryBasedBasicCodesType Phase
        {
            get { return _Phase; }
        }

        /// <summary>
        /// The current base data of this signal.
        /// </summary>
        public ClassABaseData BaseData
        {
            get { return _CurrentData; }
        }

        /// <summary>
        /// The system frequency (nominal) of the signal 
        /// </summary>
        public BaseFrequency FrequencyNominal
        {
            get { return _SystemFrequency; }
        }

        /// <summary>
        /// The system frequency (nominal) of the last data package
        /// </summary>
        public double Nominal
        {
            get { return _CurrentData.Nominal; }
        }

        /// <summary>
        /// The duration of the current Group. Which is 10 cycles * 255 = 255 * 200ms = 51s 
        /// </summary>
        public virtual long CurrentGroupDuration
        {
            // The duration comes from the group of the current data block and is expressed in
            // ticks.
            get { return _CurrentData.Group.Duration; }
        }

        /// <summary>
        /// The duration of the current Group in Senconds. Which is 10 cycles * 255 = 51s
        /// </summary>
        public virtual double CurrentGroupDurationInSeconds
        {
            // This is the same duration as CurrentGroupDuration, expressed in seconds.
            get { return _CurrentData.Group.DurationInSeconds; }
        }

        /// <summary>
        /// Harmonic group from the sample
        /// (Square Means envelope amplitude RMS)
        /// Hints: DO NOT USE OUT OF AN EVENT HANDLER !!!
        /// So don't save it as a link va pointer or something else!
        ///        use the values direktly! 
        ///        or copy it!
        /// ---
        /// Because, was up to a new sample the harmonic group is recalc. and this can be a dangerous point for your memory psace or threading.
        /// </summary>
        public float[] HarmonicGroup
        {
            get
            {
                // The array is only computed while the field is null. After that the same cached
                // instance is returned to every caller, which is why the summary says to copy
                // values instead of holding the reference.
                if (_HarmonicsGroupWithSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;

                    // The result holds one slot per multiple of the fundamental index that fits in
                    // the array. For example, 400 entries with a fundamental at index 20 give 20
                    // slots.
                    int NumberOfHarmonicGroups = Harmonics.Length / _IndexOfFundamental;
                    _HarmonicsGroupWithSquare = new float[NumberOfHarmonicGroups];

                    int HarmonicNumber = 1;
                    int NextFundamentalFrequency = _IndexOfFundamental;
                    
                    int i = 0;

                    // Harmonics holds interleaved real and imaginary pairs, so each spectral line
                    // uses two slots and i always moves in steps of 2. Group h is written to slot
                    // h-1. The loop stops before HarmonicNumber reaches the array length, so the
                    // last slot is never written here and keeps its default 0.
                    while (HarmonicNumber < NumberOfHarmonicGroups)
                    {
                        // The start index is the fundamental index minus
                        // _NumberOfInterHarmonicsForGrouping. i only takes even values, so both
                        // numbers must be even or this test is never true and i runs past the end
                        // of Harmonics. For example, a fundamental at index 20 with an offset of
                        // 10 starts the group at index 10.
                        if (i == NextFundamentalFrequency - _NumberOfInterHarmonicsForGrouping)
                        {
                            float TempHGSquare = 0;

                            // TempImaginaryNumber starts with the power of the first edge line.
                            // The power of the last edge line is added later, and the sum is
                            // halved before it is added to TempHGSquare.
                            float TempImaginaryNumber = Harmonics[i] * Harmonics[i];

                            TempImaginaryNumber += Harmonics[i + 1] * Harmonics[i + 1];

                            // TempHGSquare starts at zero, because the first edge line is
                            // already carried in TempImaginaryNumber.
                            TempHGSquare = 0;

                            i += 2;

                            // This loop adds the full power of the
                            // _NumberOfInterHarmonicsForGrouping - 1 lines between the two edges.
                            // Together with the two edges, the group covers the offset plus one
                            // line. With offset 10 and fundamental index 20, that is indices 10,
                            // 12, ... 30, centred on 20.
                            for (int j = _NumberOfInterHarmonicsForGrouping - 1; j > 0; j--)
                            {
                                float TempImaginaryNumberSumm2 = Harmonics[i + 1];
                                TempImaginaryNumberSumm2 *= TempImaginaryNumberSumm2;

                                float TempImaginaryNumberSumm1 = Harmonics[i];
                                TempImaginaryNumberSumm1 *= TempImaginaryNumberSumm1;

                                TempHGSquare += TempImaginaryNumberSumm1;
                                TempHGSquare += TempImaginaryNumberSumm2;

                                i += 2;
                            }

                            // After the inner loop, i points at the last edge line, which is as
                            // far above the harmonic as the first edge is below it.
                            TempImaginaryNumber += Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1];
                            TempImaginaryNumber /= 2;

                            TempHGSquare += TempImaginaryNumber;

                            // The group value is the square root of the summed power, an RMS-like
                            // amplitude of the whole group and not of one line.
                            _HarmonicsGroupWithSquare[HarmonicNumber - 1] = Convert.ToSingle(Math.Sqrt(TempHGSquare));

                            HarmonicNumber++;

                            // The next group is centred on the next integer multiple of the
                            // fundamental index. For harmonic 3 with a fundamental at 20, the
                            // centre is 60.
                            NextFundamentalFrequency = _IndexOfFundamental * HarmonicNumber;
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _HarmonicsGroupWithSquare;
            }
        }

        /// <summary>
        /// Inter harmonic group from the sample
        /// (Square Means envelope amplitude RMS)
        /// Hints: DO NOT USE OUT OF AN EVENT HANDLER !!!
        /// So don't save it as a link va pointer or something else!
        ///        use the values direktly! 
        ///        or copy it!
        /// ---
        /// Because, was up to a new sample the harmonic group is recalc. and this can be a dangerous point for your memory psace or threading.
        /// </summary>
        public float[] InterHarmonicGroup
        {
            get
            {
                if (_InterHarmonicsGroupWithSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;

                    // The number of slots is derived the same way as for the harmonic groups, so
                    // index h-1 in both arrays refers to the band at or above harmonic h.
                    int NumberOfHarmonicGroups = Harmonics.Length / _IndexOfFundamental;
                    _InterHarmonicsGroupWithSquare = new float[NumberOfHarmonicGroups];

                    int HarmonicNumber = 1;
                    int CurrentFundamentalFrequency = _IndexOfFundamental;

                    // The window is the half-open range (h × index, (h+1) × index) in array
                    // positions.
                    int NextFundamentalFrequency = _IndexOfFundamental * (HarmonicNumber + 1);

                    int i = 0;

                    // Inter harmonic group h is stored in slot h-1, and the last slot is not
                    // written by this loop. Lines below the fundamental are walked over and never
                    // summed.
                    while (HarmonicNumber < NumberOfHarmonicGroups)
                    {
                        // Only lines strictly between harmonic h and harmonic h+1 take part.
                        // Because i is even and the harmonic index is even, the first line used is
                        // the harmonic index plus 2. For example, with a fundamental at 20, inter
                        // harmonic group 1 sums indices 22 to 38.
                        if (i > CurrentFundamentalFrequency && i < NextFundamentalFrequency)
                        {
                            float TempInterHGSquareSumm = 0;

                            //skip fundamental this is the HarmonicGroup (50Hz, 60Hz)
                            while (i < NextFundamentalFrequency)
                            {
                                // Unlike the harmonic group, every line inside the gap is taken at
                                // full power with no halving.
                                float TempInterHGSquare = (Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1]);

                                TempInterHGSquareSumm += TempInterHGSquare;

                                //goto next harmonic
                                i += 2;
                            }

                            _InterHarmonicsGroupWithSquare[HarmonicNumber - 1] = Convert.ToSingle(Math.Sqrt(TempInterHGSquareSumm));

                            HarmonicNumber++;
                            CurrentFundamentalFrequency = _IndexOfFundamental * HarmonicNumber;

                            // Current and next move together, so each gap is visited once and the
                            // inner while leaves i exactly on the next harmonic line, which the
                            // outer test then steps over.
                            NextFundamentalFrequency = _IndexOfFundamental * (HarmonicNumber + 1);
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _InterHarmonicsGroupWithSquare;
            }
        }

        /// <summary>
        /// Harmonic sub group from the sample
        /// (Square Means envelope amplitude RMS)
        /// Hints: DO NOT USE OUT OF AN EVENT HANDLER !!!
        /// So don't save it as a link va pointer or something else!
        ///        use the values direktly! 
        ///        or copy it!
        /// ---
        /// Because, was up to a new sample the harmonic group is recalc. and this can be a dangerous point for your memory psace or threading.
        /// </summary>
        public float[] HarmonicSubGroup
        {
            get
            {
                if (_HarmonicsSubGroupWithSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;

                    // The number of slots is the array length divided by the fundamental index.
                    // A subgroup is only written when its upper neighbour still lies inside
                    // Harmonics; otherwise the slot keeps its default 0.
                    int NumberOfHarmonicSubGroups = Harmonics.Length / _IndexOfFundamental;
                    _HarmonicsSubGroupWithSquare = new float[NumberOfHarmonicSubGroups];

                    int HarmonicNumber = 1;
                    int NextFundamentalFrequency = _IndexOfFundamental;

                    int i = 0;

                    // This loop runs up to and including the slot count, unlike the other three,
                    // as long as the subgroup lines fit in the array. Slot 0 is the fundamental
                    // subgroup that RMSFundamental returns.
                    while (HarmonicNumber <= NumberOfHarmonicSubGroups && NextFundamentalFrequency + 3 < Harmonics.Length)
                    {
                        // A subgroup is the harmonic line plus its direct neighbour on each side:
                        // indices next-2, next and next+2. For example, with a fundamental at 20,
                        // subgroup 1 sums indices 18, 20 and 22.
                        if (i == NextFundamentalFrequency - 2)
                        {
                            float TempHSGSquare = 0;

                            // Exactly three lines are summed at full power. Three is fixed here
                            // and does not follow _NumberOfInterHarmonicsForGrouping.
                            for (int j = 0; j < 3; j++)
                            {
                                TempHSGSquare += Harmonics[i] * Harmonics[i] +
                                                 Harmonics[i + 1] * Harmonics[i + 1];
                                i += 2;
                            }
                            _HarmonicsSubGroupWithSquare[HarmonicNumber - 1] = Convert.ToSingle(Math.Sqrt(TempHSGSquare));

                            HarmonicNumber++;

                            // After the three lines i sits at next+4. That is below the following
                            // harmonic minus 2 whenever the fundamental index is larger than 6, so
                            // the next subgroup start can still be reached.
                            NextFundamentalFrequency = _IndexOfFundamental * HarmonicNumber;
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _HarmonicsSubGroupWithSquare;
            }
        }

        /// <summary>
        /// Inter harmonic sub Group from the sample
        /// (Square Means envelope amplitude RMS)
        /// Hints: DO NOT USE OUT OF AN EVENT HANDLER !!!
        /// So don't save it as a link va pointer or something else!
        ///        use the values direktly! 
        ///        or copy it!
        /// ---
        /// Because, was up to a new sample the harmonic group is recalc. and this can be a dangerous point for your memory psace or threading.
        /// </summary>
        public float[] InterHarmonicSubGroup
        {
            get
            {
                if (_InterHarmonicsSubGroupWithSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;

                    int NumberOfHarmonicGroups = Harmonics.Length / _IndexOfFundamental;
                    _InterHarmonicsSubGroupWithSquare = new float[NumberOfHarmonicGroups];

                    int HarmonicNumber = 1;
                    int NextFundamentalFrequency = _IndexOfFundamental;

                    int i = 0;

                    while (HarmonicNumber < NumberOfHarmonicGroups)
                    {
                        // The inter harmonic subgroup starts two lines above the harmonic, at
                        // next+4. This leaves out the harmonic line and its upper neighbour, which
                        // belong to the harmonic subgroup.
                        if (i == NextFundamentalFrequency + 4)
                        {
                            float TempInterHSGSquare = 0;

                            int NextFundFreq = _IndexOfFundamental * (HarmonicNumber + 1);

                            //skip the first 5 harmonics after a integer harmonic
                            while (i < NextFundFreq - 2)
                            {
                                TempInterHSGSquare += Harmonics[i] * Harmonics[i] +
                                                      Harmonics[i + 1] * Harmonics[i + 1];
                                i += 2;
                            }

                            // Slot h-1 holds the subgroup above harmonic h. The last slot stays at
                            // its default 0 because the loop stops one short of the slot count.
                            _InterHarmonicsSubGroupWithSquare[HarmonicNumber - 1] = Convert.ToSingle(Math.Sqrt(TempInterHSGSquare));

                            HarmonicNumber++;

                            // The next start is taken from NextFundFreq, so i, which is now at
                            // NextFundFreq-2, reaches the new start after three more steps of 2.
                            NextFundamentalFrequency = NextFundFreq;
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _InterHarmonicsSubGroupWithSquare;
            }
        }

        #endregion
    }
}
