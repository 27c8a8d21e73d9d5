using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Server.Common;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    ///     The Signal data base class of 61000-4-30 Class A algorithms which handle the caculations
    /// </summary>
    public abstract partial class SignalDataBaseClassA : ISIgnalBaseClassA
    {
        #region ISignalData methods
        /// <summary>
        /// Sets the next sample group calculations.
        /// This method is responsible for reseting temporary variables, so that caching will not occure (because caching tempporary variables is incorrect for the next group of samples)
        /// </summary>
        /// <param name="BaseData">The base data of the sample</param>
        /// <exception cref="System.ArgumentNullException">BaseData Can't be null</exception>
        public void SetNextGroup(ClassABaseData BaseData)
        {
            if (BaseData == null)
            {
                throw new ArgumentNullException("BaseData Can't be null");
            }

            // Update the local base data
            _CurrentData = BaseData;

            // Update the Minimum nominal value which will not filter the harmonics
            _CurrentMinimumNominalPercentage = BaseData.Nominal * NOMINAL_ZERO_THRESHOLD / THD_MAX_VALUE;

            // Intialize the Groups and subGroups
            InitialteGroupAndSubGroup();

            // Initialize all temporary variables that used for caching during the caluclations (and need to be reset before the caluclations)
            // Intialize the Validation flgs
            InitializeValidationFlgs();

            // Intialize the Frequency lists
            InitialateFrequencyLists();

            // Do the sampling
            _CurrentData.DoAllSampling(_IsCrestFactorNeeded);

            // Once a group starting at a 10-minute boundary has been seen, the flag stays true.
            // The suppress-mode methods do nothing until then.
            if (BaseData.IsStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }

            // Update the aggergation collection
            _AggregationCollection.NextGroup(BaseData);
        }

        /// <summary>
        /// This does the same as SetNextGroup except that DoAllSampling is not called. The caller
        /// must make sure the harmonics and samples in BaseData are already in place.
        /// </summary>
        public void SetNextGroupNoSample(ClassABaseData BaseData)
        {
            if (BaseData == null)
            {
                throw new ArgumentNullException("BaseData Can't be null");
            }

            // Update the local base data
            _CurrentData = BaseData;

            // Update the Minimum nominal value which will not filter the harmonics
            _CurrentMinimumNominalPercentage = BaseData.Nominal * NOMINAL_ZERO_THRESHOLD / THD_MAX_VALUE;

            // Intialize the Groups and subGroups
            InitialteGroupAndSubGroup();

            // Initialize all temporary variables that used for caching during the caluclations (and need to be reset before the caluclations)
            // Intialize the Validation flgs
            InitializeValidationFlgs();

            // Intialize the Frequency lists
            InitialateFrequencyLists();

            if (BaseData.IsStartAt10Min)
            {
                _Found10MinDataForAggregation = true;
            }

            // Update the aggergation collection
            _AggregationCollection.NextGroup(BaseData);
        }

        /// <summary>
        /// Calculates this instance.
        /// This method is responsible for performing calculations on the current object
        /// </summary>
        public virtual void  Calculate()
        {
 	        // Calculate RMS and HRMS if needed
            if (_IsRMSNeeded || _IsHRMSNeeded)
            {
                CalculateRMSAndHRMS(_IsRMSNeeded, _IsHRMSNeeded);
            }

            // Calcualte THD if needed
            if (_IsTHDNeeded)
            {
                CalculateTHD(_IsTHDNeeded);
            }

            // Calculate K factor if needed
            if (_IsKFactorNeeded)
            {
                CalculateKfactor(_IsKFactorNeeded);
            }

            // Calculat CrestFactor if needed
            if (_IsCrestFactorNeeded)
            {
                CalculateCrestFactor(_IsCrestFactorNeeded);
            }

            // Calcualte the Inter Harmonic if needed
            if (_IsInterHarmonicAmplitudeNeeded || _IsInterHarmonicAngleNeeded || _IsFundamentalAngleNeeded)
            {
                CalculateInterHarmonic(_IsInterHarmonicAmplitudeNeeded, _IsInterHarmonicAngleNeeded, _IsFundamentalAngleNeeded);
            }

            // Calculate Under and Over deviation if needed
            if (_IsUnderDeviationNeeded || _IsOverDeviationNeeded)
            {
                CalculateUnderAndOverDeviation(_IsUnderDeviationNeeded, _IsOverDeviationNeeded);
            }

            // Calcualte the waveform if needed
            if (_IsWaveformNeeded)
            {
                CalculateWaveform(_IsWaveformNeeded);
            }

            // Calcualte the waveform with filter if needed
            if (_IsWaveWithFilterformNeeded)
            {
                CalculateWaveformWithFiltering(_IsWaveWithFilterformNeeded);
            }

            // Calculate the frequency if needed
            if (_IsFrequencyeeded)
            {
                CalculateFrequency(_IsFrequencyeeded);
            }

            // Calcualte the Frequency with filter if needed
            if (_IsFrequencyeededWithFilter)
            {
                CalculateFrequencyWithFilter(_IsFrequencyeededWithFilter);
            }

            // Calcualte the Frequency with the digital filter
            if (_IsFrequencyeededWithDigitalFilter)
            {
                CalculateFrequencyWithDigitalFilter(_IsFrequencyeededWithDigitalFilter);
            }

            // Do the flagging if needed 
            if (_IsFlaggingNeeded)
            {
                CalculateFlagging(_IsFlaggingNeeded);
            }

            // Calcualte the waveform with the digital filter
            if (_IsWaveformWithDigitalFilterNeeded)
            {
                CalculateWaveformWithDigitalFilter(_IsWaveformWithDigitalFilterNeeded);
            }

            // Calcuate the groups from subgroups
            CalculateGroups(_CalcHarmonicGroup,
                            _CalcHarmonicSubGroup,
                            _CalcInterHarmonicGroup,
                            _CalcInterHarmonicSubGroup);

            // Calculate the aggregation data
            _AggregationCollection.Calculate();

            // Calculate Frequency10SecAvg if needed
            if (_IsFrequency10SecAvgNeedd)
            {
                CalculateFrequency10SecAvg(_IsFrequency10SecAvgNeedd);
            }
        }

        /// <summary>
        /// This runs the same sequence as Calculate but leaves out
        /// _AggregationCollection.Calculate. It is meant to be paired with CalculateAggregation.
        /// </summary>
        public virtual void CalculateWithoutAggregation()
        {
            // Calculate RMS and HRMS if needed
            if (_IsRMSNeeded || _IsHRMSNeeded)
            {
                CalculateRMSAndHRMS(_IsRMSNeeded, _IsHRMSNeeded);
            }

            // Calcualte THD if needed
            if (_IsTHDNeeded)
            {
                CalculateTHD(_IsTHDNeeded);
            }

            // Calculate K factor if needed
            if (_IsKFactorNeeded)
            {
                CalculateKfactor(_IsKFactorNeeded);
            }

            // Calculat CrestFactor if needed
            if (_IsCrestFactorNeeded)
            {
                CalculateCrestFactor(_IsCrestFactorNeeded);
            }

            // Calcualte the Inter Harmonic if needed
            if (_IsInterHarmonicAmplitudeNeeded || _IsInterHarmonicAngleNeeded || _IsFundamentalAngleNeeded)
            {
                CalculateInterHarmonic(_IsInterHarmonicAmplitudeNeeded, _IsInterHarmonicAngleNeeded, _IsFundamentalAngleNeeded);
            }

            // Calculate Under and Over deviation if needed
            if (_IsUnderDeviationNeeded || _IsOverDeviationNeeded)
            {
                CalculateUnderAndOverDeviation(_IsUnderDeviationNeeded, _IsOverDeviationNeeded);
            }

            // Calcualte the waveform if needed
            if (_IsWaveformNeeded)
            {
                CalculateWaveform(_IsWaveformNeeded);
            }

            // Calcualte the waveform with filter if needed
            if (_IsWaveWithFilterformNeeded)
            {
                CalculateWaveformWithFiltering(_IsWaveWithFilterformNeeded);
            }

            // Calculate the frequency if needed
            if (_IsFrequencyeeded)
            {
                CalculateFrequency(_IsFrequencyeeded);
            }

            // Calcualte the Frequency with filter if needed
            if (_IsFrequencyeededWithFilter)
            {
                CalculateFrequencyWithFilter(_IsFrequencyeededWithFilter);
            }

            // Calcualte the Frequency with the digital filter
            if (_IsFrequencyeededWithDigitalFilter)
            {
                CalculateFrequencyWithDigitalFilter(_IsFrequencyeededWithDigitalFilter);
            }

            // Do the flagging if needed 
            if (_IsFlaggingNeeded)
            {
                CalculateFlagging(_IsFlaggingNeeded);
            }

            // Calcualte the waveform with the digital filter
            if (_IsWaveformWithDigitalFilterNeeded)
            {
                CalculateWaveformWithDigitalFilter(_IsWaveformWithDigitalFilterNeeded);
            }

            CalculateGroups(_CalcHarmonicGroup,
                            _CalcHarmonicSubGroup,
                            _CalcInterHarmonicGroup,
                            _CalcInterHarmonicSubGroup);

            // Calculate Frequency10SecAvg if needed
            if (_IsFrequency10SecAvgNeedd)
            {
                CalculateFrequency10SecAvg(_IsFrequency10SecAvgNeedd);
            }
        }

        public virtual void CalculateAggregation()
        {
            // Update the factored _VoltageAngleData with the relation between the first voltage channel and the current voltage channel.
            double AngleToDivide = _FundamentalAngle - _FundamentalAngleV1;
            // The channel angle minus the channel 1 angle is folded once into [0, 2pi). Both
            // inputs are expected to be in that range already, so one step is enough. For example,
            // 1.0 - 5.0 = -4.0 becomes about 2.283.
            if (AngleToDivide < 0)
            {
                AngleToDivide = AngleToDivide + TWOPI;
            }
            if (AngleToDivide >= TWOPI)
            {
                AngleToDivide = AngleToDivide - TWOPI;
            }
            _AggregationCollection.PhasorAngleData = AngleToDivide;

            // Calculate the Aggregation collection
            _AggregationCollection.Calculate();
        }

        public virtual void CalculateInSuppressMode()
        {
            // Do not calculate till 10 minute data has been found
            if (_Found10MinDataForAggregation)
            {
                Calculate();
            }
        }

        public virtual void CalculateWithoutAggregationInSuppressMode()
        {
            // Do not calculate till 10 minute data has been found
            if (_Found10MinDataForAggregation)
            {
                CalculateWithoutAggregation();
            }
        }

        public virtual void CalculateAggregationInSuppressMode()
        {
            // Do not calculate till 10 minute data has been found
            if (_Found10MinDataForAggregation)
            {
                CalculateAggregation();
            }
        }

        /// <summary>
        /// Caculates the fundamental angle.
        /// </summary>
        public void CalculateFundamentalAngle()
        {
            // Get the harmonics
            float[] Harmonics = _CurrentData.Harmonics;

            // Get the real and imaginary values for the fundamental
            float RealFundamental = Harmonics[_IndexOfFundamental];
            float ImaginaryFundamental = Harmonics[_IndexOfFundamental + 1];

            // Calculate the amplitude
            _FundamentalAmplitude = Math.Sqrt(RealFundamental * RealFundamental + ImaginaryFundamental * ImaginaryFundamental);
            _FundamentalAmplitude = CheckPercentageFromNominal(_FundamentalAmplitude, _CurrentMinimumNominalPercentage);
            _FundamentalAngle = double.NaN;
            
            // Calculate the angle, if there is an amplitude
            if (_FundamentalAmplitude != 0)
            {
                double FundamentalPhaseAngle = Math.Atan2(ImaginaryFundamental, RealFundamental);

                FundamentalPhaseAngle = MathProcessor.GetAngleBetweenZeroAnd2PI(FundamentalPhaseAngle);
                _FundamentalAngle = FundamentalPhaseAngle;
            }

        }

        public virtual void SummUp()
        {
            double DurationInSeconds = CurrentGroupDurationInSeconds;

            // Do summ-up for basic parameters
            foreach (delegate_SummUpBaseParameters currentDelegate in _BaseDelegetas)
            {
                currentDelegate(DurationInSeconds);
            }

            // Do summ-up for RMS single harmonic groups
            if (_IsSummUpRMSSingleHarmonicGroup)
            {
                foreach (int currentGroup in _SingleHarmonicGroupRMS)
                {
                    SummUpRMSSingleHarmonicGroup(currentGroup, DurationInSeconds);
                }
            }

            // Do summ-up for RMS single harmonic sub groups
            if (_IsSummUpRMSSingleHarmonicSubGroup)
            {
                foreach (int currentSubGroup in _SingleHarmonicSubGroupRMS)
                {
                    SummUpRMSSingleHarmonicSubGroup(currentSubGroup, DurationInSeconds);
                }
            }

            // Do summ-up for RMSPercentage single harmonic groups
            if (_IsSummUpRMSPercentageSingleHarmonicGroup)
            {
                foreach (int currentGroup in _SingleHarmonicGroupRMSPercentage)
                {
                    SummUpRMSPercentageSingleHarmonicGroup(currentGroup, DurationInSeconds);
                }
            }

            // Do summ-up for RMSPercentage single harmonic sub groups
            if (_IsSummUpRMSPercentageSingleHarmonicSubGroup)
            {
                foreach (int currentSubGroup in _SingleHarmonicSubGroupRMSPercentage)
                {
                    SummUpRMSPercentageSingleHarmonicSubGroup(currentSubGroup, DurationInSeconds);
                }
            }

            // Do summ-up for inter-harmonic
            if (_IsSummUpInterHarmonic)
            {
                List<int> currentInterHarmonic = new List<int>(_SummaryDataInterHarmonic.Keys);
                // The keys are copied to a list before looping, so SummUpInterHarmonic may change
                // _SummaryDataInterHarmonic without breaking the enumeration.
                foreach (int index in currentInterHarmonic)
                {
                    SummUpInterHarmonic(index, DurationInSeconds);
                }
            }

            // Do summ-up for inter-harmonic groups
            if (_IsSummUpInterHarmonicGroup)
            {
                foreach (int groupIndex in _InterHarmonicGroup)
                {
                    SummUpInterHarmonicGroup(groupIndex, DurationInSeconds);
                }
            }

            // Do summ-up for inter-harmonic sub groups
            if (_IsSummUpInterHarmonicSubGroup)
            {
                foreach (int subGroupIndex in _InterHarmonicSubGroup)
                {
                    SummUpInterHarmonicSubGroup(subGroupIndex, DurationInSeconds);
                }
            }

            // Summp up the Aggregation 
            _AggregationCollection.SummUp();

            // Do summ-up for Frequency10SecAvg
            if (_IsSummUpFrequency10SecAvgNeeded)
            {
                SummUpFrequency10SecAvg();
            }

            // Do summ-up for statistics if needed
            if (_DoRMSStatistics)
            {
                SummUpRMSStatistics(DurationInSeconds);
            }
        }

        public virtual void SummUpInSuppressMode()
        {
            // Do not summ-up till 10 minute data has been found
            if (_Found10MinDataForAggregation)
            {
                // Summp up the Aggregation with Mising data
                _AggregationCollection.SummUp();
            }
        }

        public virtual void SummUpFlush()
        {
            // Do summ-up
            double DurationInSeconds = CurrentGroupDurationInSeconds;
            // Both flags are raised before SummUp so the aggregation flushes its partial interval
            // instead of waiting for the interval to complete.
            _DoFlush = true;
            _AggregationCollection.DoFlush = true;

            // Summp up the Aggregation with Mising data
            _AggregationCollection.SummUp();

            // Do summ-up for statistics
            if (_DoRMSStatistics)
            {
                SummUpRMSStatistics(DurationInSeconds);
            }
        }

        #endregion

        #region ISignalleCalculations methods
        public void CalculateRMSAndHRMS(bool DoRMS, bool DoHRMS)
        {
            // Check if RMS or HRMS needed
            if (!DoRMS && !DoHRMS)
            {
                return;
            }

            // Get the data
            float[] Harmonics = _CurrentData.Harmonics;

            // Calcualte RMS
            if (DoRMS && !_IsRMSValid)
            {
                // Calculate all haromincs
                _RMSValue = 0;
                for (int index = 0; index < Harmonics.Length; index++)
                {
                    _RMSValue += Harmonics[index] * Harmonics[index];
                }
                // RMS is the root of the sum of squares over every stored value, real and
                // imaginary parts alike. Values of 3 and 4 give 5.
                _RMSValue = Math.Sqrt(_RMSValue);

                _IsRMSValid = true;
                // Update the RMS in the aggregation collection
                _AggregationCollection.RMSData = _RMSValue;
            }

            // Calcualte HRMS
            if (DoHRMS && !_IsHRMSValid)
            {
                // Calculate all harmonics from the second one
                int HarmonicIndex = _IndexOfFundamental + 10;
                _HRMSValue = 0;
                for (int index = HarmonicIndex; index < Harmonics.Length; index++)
                {
                    _HRMSValue += Harmonics[index] * Harmonics[index];
                }
                _HRMSValue = Math.Sqrt(_HRMSValue);

                _IsHRMSValid = true;
                // Update the RMS in the aggregation collection
                _AggregationCollection.HRMSData = _HRMSValue;
            }
        }

        /// <summary>
        /// From 61000-4-30, hence the use of power 2 in the calculations and then the use of square root
        /// </summary>
        public void CalculateTHD(bool DoTHD)
        {
            if (!DoTHD || _IsTHDValid)
            {
                return;
            }

            // Get THD data
            float[] Harmonics = HarmonicSubGroupWithoutSquare;
            // Entry 0 is taken as the fundamental subgroup and entries 1 to
            // MAX_NUMBER_OF_HARMONICS - 1 as the higher subgroups. These entries are already
            // squared, so one square root of their ratio gives THD. The result is scaled by
            // THD_MAX_VALUE and capped at it.
            double Fundamental = Harmonics[0];

            // Run the percentage filter
            Fundamental = CheckPercentageFromNominal(Fundamental, _CurrentMinimumNominalPercentage);

            // Calcualte the THD only if the Fundamental is not zero
            if (Fundamental != 0)
            {
                // Calculate the harmonic sum
                double SumHarmonics = 0;
                for (int index = 1; index < MAX_NUMBER_OF_HARMONICS; index++)
                {
                    SumHarmonics += Harmonics[index];
                }

                // Get the THD - remember to raise it to the power of 0.5 (aka. square root)
                _THDValue = THD_MAX_VALUE * Math.Sqrt(SumHarmonics / Fundamental);

                // Filter the maximum value
                if (_THDValue > THD_MAX_VALUE)
                {
                    _THDValue = THD_MAX_VALUE;
                }
            }
            else
            {
                // A fundamental filtered to zero makes THD NaN instead of dividing by zero. The
                // flag is still set so the group is not recalculated.
                _THDValue = double.NaN;
            }

            _IsTHDValid = true;

            // Update the THD in the aggregation collection
            _AggregationCollection.THDData = _THDValue;
        }

        public void CalculateKfactor(bool DoKfactor)
        {
            if (!DoKfactor || _IsKFactorValid)
            {
                return;
            }

            // Get K-factor harmonics data
            float[] Harmonics = HarmonicGroupWithoutSquare;
            double Harmnoic2to40 = 0;
            double SumEverythingElse = 0;

            // Run on all harmonics in the list
            for (int index = 0; index < MAX_HARMONIC_FOR_K_FACTOR; index++)
            {
                // Index 0 is harmonic 1. K = sum(h^2 * value(h)) / sum(value(h)). For example,
                // values 1 at h=1 and 1 at h=3 give (1 + 9) / 2 = 5.
                int CurrentHarmonic = index + 1;

                // Calculate h*h*value(h) and sum it up
                Harmnoic2to40 += ((double)CurrentHarmonic) * ((double)CurrentHarmonic) * (double)Harmonics[index];

                // Sum up all value(h)
                SumEverythingElse += (double)Harmonics[index];
            }

            // Calculate the K-factor
            _KFactorValue = Harmnoic2to40 / SumEverythingElse;

            // Filter the  K-factor
            if (double.IsNaN(_KFactorValue))
            {
                _KFactorValue = 0;
            }

            _IsKFactorValid = true;

            // Update the K-factor in the aggregation collection
            _AggregationCollection.KFactorData = _KFactorValue;
        }

        private void CalculateCrestFactor(bool DoCrestFactor)
        {
            if (DoCrestFactor && !_IsCrestFactorValid)
            {
                float MinValue = _CurrentData.MinPeak;
                float MaxValue = _CurrentData.MaxPeak;

                // Check if need to calculate the min it and the max value
                if (float.IsNaN(MinValue) || float.IsNaN(MaxValue))
                {
                    float MinSampleValue = 0;
                    float MaxSampleValue = 0;
                    float[] InterVal = _CurrentData.SampleInterval;

                    // For every value inside the interval
                    for (int index = 0; index < InterVal.Length; index++)
                    {
                        // Update max value if bigger than max value
                        if (MaxSampleValue < InterVal[index])
                        {
                            MaxSampleValue = InterVal[index];
                        }

                        // Update Min value if smaller than min value
                        if (MinSampleValue > InterVal[index])
                        {
                            MinSampleValue = InterVal[index];
                        }
                    }

                    MinValue = MinSampleValue;
                    MaxValue = MaxSampleValue;
                }

                // Check if RSM has been calculated
                if (!_IsRMSValid)
                {
                    CalculateRMSAndHRMS(true, false);
                }

                // Check if Should calculate the crest factor
                if (_RMSValue != 0)
                {
                    // Calculate Crest Factor
                    _CrestFactorValue = Math.Max(Math.Abs(MaxValue), Math.Abs(MinValue)) / _RMSValue;
                }
                else
                {
                    _CrestFactorValue = double.NaN;
                }
                _IsCrestFactorValid = true;

                // Update Crest Factor in the aggregation collection
                _AggregationCollection.CrestFactorData = _CrestFactorValue;
            }
        }

        private void CalculateUnderAndOverDeviation(bool DoUnderDeviation, bool DoOverDeviation)
        {
            if (!DoUnderDeviation && !DoOverDeviation)
            {
                return;
            }

            // Check if RMS has been cualcuated already
            if (!_IsRMSValid)
            {
                CalculateRMSAndHRMS(true, false);
            }

            double CurrentNominal = Nominal;

            // Check Under deviation
            if (DoUnderDeviation)
            {
                // The under deviation is RMS clamped to at most nominal, and the over deviation is
                // RMS clamped to at least nominal. At nominal 230, an RMS of 220 gives under 220
                // and over 230.
                if (_RMSValue > CurrentNominal)
                {
                    _UnderDeviationValue = CurrentNominal;
                }
                else
                {
                    _UnderDeviationValue = _RMSValue;
                }

                _AggregationCollection.UnderDeviationData = _UnderDeviationValue;
            }

            // Check Over deviation
            if (DoOverDeviation)
            {
                if (_RMSValue < CurrentNominal)
                {
                    _OverDeviationValue = CurrentNominal;
                }
                else
                {
                    _OverDeviationValue = _RMSValue;
                }

                _AggregationCollection.OverDeviationData = _OverDeviationValue;
            }
        }

        public void CalculateInterHarmonic(bool IsInterHarmonicAmlitudeNeeded,
                                           bool IsInterHarmonicAngleNeeded,
                                           bool IsFundamentalAngleNeeded
                                          )
        {
            // Check if anything is needed
            if (!IsInterHarmonicAmlitudeNeeded && !IsInterHarmonicAngleNeeded && !IsFundamentalAngleNeeded)
            {
                return;
            }

            // Get the fourier vector
            float[] Harmonics = _CurrentData.Harmonics;

            // Claculate the load values for the fundamental
            float RealFundamental = Harmonics[_IndexOfFundamental];
            float ImaginaryFundamental = Harmonics[_IndexOfFundamental + 1];

            // Calcualte the Fundamejntal amplitude
            _FundamentalAmplitude = Math.Sqrt(RealFundamental * RealFundamental + ImaginaryFundamental * ImaginaryFundamental);
            _FundamentalAmplitude = CheckPercentageFromNominal(_FundamentalAmplitude, _CurrentMinimumNominalPercentage);

            // Both angles start as NaN, so a filtered-out fundamental (amplitude 0) leaves NaN
            // rather than the previous group's angle.
            _FundamentalAngle = double.NaN;
            _FundamentalPhasorAngle = double.NaN;
            // Check if the fundamental angle needs to be calculated
            if (_FundamentalAmplitude != 0)
            {
                // Calcualte the fundamental phase angle
                double FundamentalPhaseAngle = Math.Atan2(ImaginaryFundamental, RealFundamental);

                /* Fit angle between 0 and 2*pi  */
                FundamentalPhaseAngle = MathProcessor.GetAngleBetweenZeroAnd2PI(FundamentalPhaseAngle);

                _FundamentalAngle = FundamentalPhaseAngle;

                // Angle factored with the 1st Ch
                _FundamentalPhasorAngle = _FundamentalAngle - _FundamentalAngleV1;
            }

            // Calculate the inter harmonics with angles only if Angle is needed
            if (IsInterHarmonicAngleNeeded && !_IsInterHarmonicValid)
            {
                // The keys are copied into a set first because the loop writes into
                // _InterHarmonicAmplitude itself. Enumerating that dictionary's keys directly
                // while writing to it would throw.
                HashSet<int> CurrentInterHarmonics = new HashSet<int>();

                // Get all interharmonics
                CurrentInterHarmonics.UnionWith(_InterHarmonicAmplitude.Keys);

                // Cache all interharmonics amplitude
                foreach (int CurrentInterHarmonics1 in CurrentInterHarmonics)
                {
                    /* The HarmonicIndex holds the start of the wanted place in the Harmonics array */
                    int HarmonicIndex = CurrentInterHarmonics1 * 2;

                    // Get the real and imaginary for the current interharmonic
                    float RealPoint = Harmonics[HarmonicIndex];
                    float ImaginaryPoint = Harmonics[HarmonicIndex + 1];

                    // Claculate the interharmonic amplitude
                    double CurrentAmplitude = Math.Sqrt(RealPoint * RealPoint + ImaginaryPoint * ImaginaryPoint);

                    // Filter the amplitude
                    CurrentAmplitude = CheckPercentageFromNominal(CurrentAmplitude, _CurrentMinimumNominalPercentage);

                    // Cache the amplitude
                    _InterHarmonicAmplitude[CurrentInterHarmonics1] = CurrentAmplitude;

                    // An angle is produced only when the amplitude survived the nominal filter and
                    // CheckPercentageFromFundamental accepts it against the fundamental with the
                    // 0.5 argument. Otherwise the angle and the phasor angle are both stored as
                    // NaN.
                    bool IsFundamentalAngleValid = CheckPercentageFromFundamental(CurrentAmplitude, _FundamentalAmplitude, 0.5);
                    // Calculate the angle if the amplitude is not zero
                    if (CurrentAmplitude != 0 && IsFundamentalAngleValid != false)
                    {
                        // Calculate the angle of the inter harmonic
                        double idealPhaseAngle = Math.Atan2(ImaginaryPoint, RealPoint);

                        // Calculate the multiplier of each harmonic in case it is not the fundamental(50Hz or 60Hz), then calculate the angle
                        double iMultiplyerFundAngle = CurrentInterHarmonics1 / (_IndexOfFundamental / 2d);
                        // The angle is taken relative to the fundamental. The fundamental angle is
                        // subtracted once per multiple, and a further (m - 1) * pi / 2 offset is
                        // removed. For example, m = 3 removes 3 * fundamental angle and pi.
                        double FundamentalPhaseAngle = idealPhaseAngle - (_FundamentalAngle * iMultiplyerFundAngle) - ((iMultiplyerFundAngle - 1) * (Math.PI)) / 2;
                        // When the multiplier is exactly 1 the bin is the fundamental itself. Its
                        // phasor angle is then the fundamental's angle offset against channel 1,
                        // wrapped into [0, 2pi).
                        if(iMultiplyerFundAngle == 1)
                        { 
                            double HarmonicFundPhasorAngle =  MathProcessor.GetAngleBetweenZeroAnd2PI(_FundamentalPhasorAngle);
                            _InterHarmonicPhasorAngle[CurrentInterHarmonics1] = HarmonicFundPhasorAngle;
                        }
                        else
                        {
                            double harmonicPhasorAngle = FundamentalPhaseAngle + _FundamentalPhasorAngle;
                            harmonicPhasorAngle = MathProcessor.GetAngleBetweenZeroAnd2PI(harmonicPhasorAngle);

                            //cache the phasor angle
                            _InterHarmonicPhasorAngle[CurrentInterHarmonics1] = harmonicPhasorAngle;
                        }
                        

                        // Fit angle between 0 and 2*pi
                        FundamentalPhaseAngle = MathProcessor.GetAngleBetweenZeroAnd2PI(FundamentalPhaseAngle);

                        // Cache the angle
                        _InterHarmonicAngle[CurrentInterHarmonics1] = FundamentalPhaseAngle;
                    }
                    else
                    {
                        // Load NAN
                        _InterHarmonicAngle[CurrentInterHarmonics1] = double.NaN;
                        _InterHarmonicPhasorAngle[CurrentInterHarmonics1] = double.NaN;
                    }
                }
                _IsInterHarmonicValid = true;

                // Update the inter harmonic in the aggregation collection
                _AggregationCollection.InterHarmonicData = _InterHarmonicAmplitude;
            }
            else
            {
                // The amplitude-only path checks the field _IsInterHarmonicAmplitudeNeeded, not
                // the parameter. Either path sets _IsInterHarmonicValid, so each group computes
                // interharmonics once.
                if (_IsInterHarmonicAmplitudeNeeded && !_IsInterHarmonicValid)
                {
                    HashSet<int> CurrentInterHarmonics = new HashSet<int>();

                    // Handle the case only if amplitude is needed
                    // Get all interharmonics
                    CurrentInterHarmonics.UnionWith(_InterHarmonicAmplitude.Keys);

                    // Cache all interharmonics amplitude
                    foreach (int CurrentInterHarmonics1 in CurrentInterHarmonics)
                    {
                        /* The HarmonicIndex holds the start of the wanted place in the Harmonics array */
                        int HarmonicIndex = CurrentInterHarmonics1 * 2;

                        // Get the real and imaginary for the current interharmonic
                        float RealPoint = Harmonics[HarmonicIndex];
                        float ImaginaryPoint = Harmonics[HarmonicIndex + 1];

                        // Claculate the interharmonic amplitude
                        double CurrentAmplitude = Math.Sqrt(RealPoint * RealPoint + ImaginaryPoint * ImaginaryPoint);

                        // Filter the amplitude
                        CurrentAmplitude = CheckPercentageFromNominal(CurrentAmplitude, _CurrentMinimumNominalPercentage);

                        // Cache the amplitude
                        _InterHarmonicAmplitude[CurrentInterHarmonics1] = CurrentAmplitude;
                    }
                    _IsInterHarmonicValid = true;

                    // Update the inter harmonic in the aggregation collection
                    _AggregationCollection.InterHarmonicData = _InterHarmonicAmplitude;
                }
            }
        }

        private void CalculateWaveform(bool DoWaveform)
        {
            // Check if Should calculate the waveform
            if (!DoWaveform)
            {
                return;
            }

            // Check if the waveform is already valid
            if (!_IsWaveformValid)
            {
                if (_CurrentData == null)
                {
                    throw new ArgumentNullException("_CurrentData Can't be null");
                }

                // Calculate the waveform
                _WaveformValue = _CurrentData.SampleInterval;

                _IsWaveformValid = true;
            }
        }

        private void CalculateWaveformWithFiltering(bool DoWaveform)
        {
            // Check if Should calculate the filtered waveform
            if (!DoWaveform)
            {
                return;
            }

            // Check if the filtered waveform is already valid
            if (!_IsWaveformWithFilterValid)
            {
                if (_CurrentData == null)
                {
                    throw new ArgumentNullException("_CurrentData Can't be null");
                }

                float[] Harmonics = _CurrentData.Harmonics;
                float[] PartialHarmonicsFourier = new float[Harmonics.Length];
                // The spectrum is copied first because zeroing bins directly would corrupt the
                // shared _CurrentData.Harmonics, which later RMS and harmonic steps still read.
                Harmonics.CopyTo(PartialHarmonicsFourier, 0);

                // replace the harmonic data that outside the 50 Hz or 60 Hz harmonics with 0
                int Index = _IndexOfFundamental - 6;
                int IndexToFill = _IndexOfFundamental + 8;
                for (int i = 0; i < Index; i += 2)
                {
                    PartialHarmonicsFourier[i] = 0;
                    PartialHarmonicsFourier[i + 1] = 0;
                }
                for (int i = IndexToFill + 2; i < PartialHarmonicsFourier.Length; i += 2)
                {
                    PartialHarmonicsFourier[i] = 0;
                    PartialHarmonicsFourier[i + 1] = 0;
                }

                // Run inverse real to real data
                FourierWrapper.IFFTReal(ref PartialHarmonicsFourier);

                // Scale the waveform by sqrt(2) * N / 2
                float SqrtTwo = (float)Math.Sqrt(2) * ((float)(PartialHarmonicsFourier.Length / 2.0f));
                for (int i = 0; i < PartialHarmonicsFourier.Length; i++)
                {
                    PartialHarmonicsFourier[i] = (1.0f * SqrtTwo) * PartialHarmonicsFourier[i];
                }

                // Set the parameteres
                _WaveformWithFilterValue = PartialHarmonicsFourier;

                _IsWaveformWithFilterValid = true;
            }
        }

        private void CalculateWaveformWithDigitalFilter(bool CalculateDigitalFilter)
        {
            if (_CurrentData == null)
            {
                throw new ArgumentNullException("_CurrentData Can't be null");
            }

            // Check if Should calculate the digitally filtered waveform
            if (!CalculateDigitalFilter)
            {
                return;
            }

            // Check if the digitally filtered waveform is already valid
            if (!_IsWaveformWithDigitalFilterValid)
            {
                // Reset cached values
                _WaveFormDataWithDigitalFilter = null;
                _WaveFormTimeWithDigitalFilter = null;

                //Sample the group
                float[] NormalizedMeaserments = null;
                long[] NormalizedTimeMeasurments = null;

                // The group is resampled to 1024 points with 50000 as the rate argument before
                // filtering. The filter output replaces both cached arrays.
                SampleGroup.Sample(_CurrentData.Group,
                                   1024,
                                   50000d,
                                   out NormalizedMeaserments,
                                   out NormalizedTimeMeasurments);

                // Run the filter on the waveform
                _Filter.FilterVector(NormalizedMeaserments, NormalizedTimeMeasurments, out _WaveFormDataWithDigitalFilter, out _WaveFormTimeWithDigitalFilter);

                _IsWaveformWithDigitalFilterValid = true;
            }
        }

        private void CalculateFrequency(bool DoFrequency)
        {
            if (!DoFrequency)
            {
                return;
            }

            if (_CurrentData == null)
            {
                throw new ArgumentNullException("_CurrentData Can't be null");
            }

            // Reset the lists of frequencies
            _FrequencyInterval.Clear();
            _StartFrequencyInterval.Clear();
            _EndFrequencyInterval.Clear();

            // Check if this group is a new group and need to reset cache - use start time and Last return the same time
            if (_LastPointTime > 0 && _LastPointTime > _CurrentData.StartTime)
            {
                // Reset the crossing point
                _ZeroCrossingUporDown.Clear();
                _ZeroCrossingTimeInterval.Clear();

                _LastPointValue = float.NaN;
            }

            // Get the data
            long[] TimeInterval = _CurrentData.TimeInterval;

            // Calcualte the waveform
            if (!_IsWaveformValid)
            {
                CalculateWaveform(true);
            }

            int StartIndex = 0;
            // Continue from last group of samples
            if (float.IsNaN(_LastPointValue))
            {
                // The first sample only seeds the last point, and the scan starts at index 1.
                // Because _LastPointValue and _LastPointTime carry over between calls, crossings
                // that span two consecutive groups are still detected.
                _LastPointValue = _WaveformValue[0];
                _LastPointTime = TimeInterval[0];
                StartIndex = 1;
            }

            // Each sign change between the previous sample and this one is one zero crossing. The
            // crossing time is interpolated linearly: t1 + |v1| / (|v1| + |v2|) * (t2 - t1). For
            // example, v1 = -1 at t1 = 0 and v2 = 3 at t2 = 400 ticks give a crossing at 0 + 1/4 *
            // 400 = 100 ticks.
            for (int index = StartIndex; index < _WaveformValue.Length; index++)
            {
                // Run on all values - this means to deter,ine the values that needed to be observed to check the frequency.
                if ((_LastPointValue * _WaveformValue[index]) < 0)
                {
                    // Calculate the time the crossing occured with the force vector formula: (value1/(value1 + value2 )) * (time2-time1)  + time1
                    float Value1 = Math.Abs(_LastPointValue);
                    long TimeDiff = TimeInterval[index] - _LastPointTime;
                    double Value2 = Math.Abs(_WaveformValue[index]);
                    double TotalValue = Value1 + Value2;

                    // Playing with the mass distribution
                    double FirstResult = ((double)Value1) * ((double)TimeDiff);
                    double SecondResult = FirstResult / TotalValue;
                    long CurrentCrossingTime = _LastPointTime + (long)SecondResult;
                    _ZeroCrossingTimeInterval.Add(CurrentCrossingTime);

                    // Save if this is a start up falling or rising
                    if (_LastPointValue < 0)
                    {
                        _ZeroCrossingUporDown.Add(true);
                    }
                    else
                    {
                        _ZeroCrossingUporDown.Add(false);
                    }
                }

                // Cache the last point
                _LastPointValue = _WaveformValue[index];
                _LastPointTime = TimeInterval[index];
            }

            // For a 1 phase circut, it is handled as if the negative phase is started first
            bool FilterFactor = false;

            // Calculate the frequency if there is enough crossing values
            {
                // Leading falling crossings are discarded so that a period is always measured from
                // a rising crossing.
                while (_ZeroCrossingUporDown.Count > 0 && _ZeroCrossingUporDown[0] == false)
                {
                    _ZeroCrossingUporDown.RemoveAt(0);
                    _ZeroCrossingTimeInterval.RemoveAt(0);
                }

                // Process all entries avaialble
                while (_ZeroCrossingTimeInterval.Count >= 3)
                {
                    // Check if 1st position is up/rise trend  And 2nd position is down/fall trend and 3rd position is up trend , so that a two point of zero crossing are in hand
                    if (_ZeroCrossingUporDown[0] == true && _ZeroCrossingUporDown[1] == false && _ZeroCrossingUporDown[2] == true)
                    {
                        long TotalTimeDifference = _ZeroCrossingTimeInterval[2] - _ZeroCrossingTimeInterval[0];

                        // Calculate the period in seconds 
                        double PeriodInSeconds = TotalTimeDifference / TICKS_IN_SECONDS;

                        // Calcualte the frequency
                        double Frequency = 1 / PeriodInSeconds;

                        // Filter the frequency
                        if (Frequency <= 20d || Frequency >= 80d || FilterFactor)
                        {
                            Frequency = double.NaN;
                        }

                        // Add the frequency to the list
                        _FrequencyInterval.Add(Frequency);

                        // Add the starting time and ending time of the frequency
                        _StartFrequencyInterval.Add(_ZeroCrossingTimeInterval[0]);
                        _EndFrequencyInterval.Add(_ZeroCrossingTimeInterval[2]);

                        // Remove from the two up/rise trends
                        _ZeroCrossingTimeInterval.RemoveRange(0, 2);
                        _ZeroCrossingUporDown.RemoveRange(0, 2);
                    }
                    else
                    {
                        // Two rising crossings in a row mean the first one cannot start a valid
                        // period, so only the first is dropped.
                        if (_ZeroCrossingUporDown[0] == true && _ZeroCrossingUporDown[1] == true)
                        {
                            // Remove the 1st value, as a second up/rise trend follows it
                            _ZeroCrossingTimeInterval.RemoveAt(0);
                            _ZeroCrossingUporDown.RemoveAt(0);
                        }
                        else if (_ZeroCrossingUporDown[0] == true)
                        {
                            // Remove 3, because although we have a down/fall to begin and a second down/fall to end
                            // We do not have the third point on a way to up/rise trend
                            _ZeroCrossingTimeInterval.RemoveRange(0, 3);
                            _ZeroCrossingUporDown.RemoveRange(0, 3);
                        }
                        else
                        {
                            // Remove a leading down/fall trend
                            _ZeroCrossingTimeInterval.RemoveAt(0);
                            _ZeroCrossingUporDown.RemoveAt(0);
                        }
                    }
                }
            }
        }

        private void CalculateFrequencyWithFilter(bool DoFrequency)
        {
            if (!DoFrequency)
            {
                return;
            }

            if (_CurrentData == null)
            {
                throw new ArgumentNullException("_CurrentData Can't be null");
            }

            // Reset the lists of frequencies
            _FrequencyIntervalWithFilter.Clear();
            _StartFrequencyIntervalWithFilter.Clear();
            _EndFrequencyIntervalWithFilter.Clear();

            // Check if this group is a new group and need to reset cache - use start time and Last return the same time
            if (_LastPointTimeWithFilter > 0 && _LastPointTimeWithFilter > _CurrentData.StartTime)
            {
                // Reset the crossing point
                _ZeroCrossingUporDownWithFilter.Clear();
                _ZeroCrossingTimeIntervalWithFilter.Clear();

                _LastPointValueWithFilter = float.NaN;
            }


            // Calcualte the waveform
            if (!_IsWaveformWithFilterValid)
            {
                CalculateWaveformWithFiltering(true);
            }

            // Get the waveform and TimeInterval
            float[] ValueInterval = _WaveformWithFilterValue;
            long[] TimesIntervals = _CurrentData.TimeInterval;

            // Continue from last group of samples
            if (ValueInterval.Length > 0)
            {
                int StartIndex = 0;
                if (float.IsNaN(_LastPointValueWithFilter))
                {
                    _LastPointValueWithFilter = ValueInterval[0];
                    _LastPointTimeWithFilter = TimesIntervals[0];
                    StartIndex = 1;
                }

                for (int index = StartIndex; index < ValueInterval.Length; index++)
                {
                    // Run on all values
                    // this means to deter,ine the values that needed to be observed to check the frequency.
                    if ((_LastPointValueWithFilter * ValueInterval[index]) < 0)
                    {
                        // Calculate the time the crossing occured with the force vector formula: 
                        // (value1/(value1 + value2 )) * (time2-time1)  + time1
                        float Value1 = Math.Abs(_LastPointValueWithFilter);
                        long TimeDiff = TimesIntervals[index] - _LastPointTimeWithFilter;
                        double Value2 = Math.Abs(ValueInterval[index]);
                        double TotalValue = Value1 + Value2;

                        // Playing with the mass distribution
                        double FirstResult = ((double)Value1) * ((double)TimeDiff);
                        double SecondResult = FirstResult / TotalValue;
                        long CurrentCrossingTime = _LastPointTimeWithFilter + (long)SecondResult;
                        _ZeroCrossingTimeIntervalWithFilter.Add(CurrentCrossingTime);

                        // Save if this is a start up falling or rising
                        if (_LastPointValueWithFilter < 0)
                        {
                            _ZeroCrossingUporDownWithFilter.Add(true);
                        }
                        else
                        {
                            _ZeroCrossingUporDownWithFilter.Add(false);
                        }
                    }

                    // Cache the last point
                    _LastPointValueWithFilter = ValueInterval[index];
                    _LastPointTimeWithFilter = TimesIntervals[index];
                }

                // For a 1 phase circut, it is handled as if the negative phase is started first
                bool FilterFactor = false;

                // Calculate the frequency if there is enough crossing values
                {
                    // This is the same state machine as CalculateFrequency, but it runs on the
                    // harmonic-band filtered waveform and keeps its own crossing lists and last
                    // point. Because the state is separate, the two frequency paths never share
                    // pending crossings.
                    while ((_ZeroCrossingUporDownWithFilter.Count > 0) && (_ZeroCrossingUporDownWithFilter[0] == false))
                    {
                        _ZeroCrossingUporDownWithFilter.RemoveAt(0);
                        _ZeroCrossingTimeIntervalWithFilter.RemoveAt(0);
                    }
                    // At least three crossings are needed: rising, falling, rising. Two entries
                    // are removed per period so the closing rising crossing starts the next
                    // period.
                    while (_ZeroCrossingTimeIntervalWithFilter.Count >= 3)
                    {
                        // Check if 1st position is up/rise trend  And 2nd position is down/fall trend and 3rd position is up trend , so that a two point of zero crossing are in hand
                        if (_ZeroCrossingUporDownWithFilter[0] == true && _ZeroCrossingUporDownWithFilter[1] == false && _ZeroCrossingUporDownWithFilter[2] == true)
                        {
                            long TotalTimeDifference = _ZeroCrossingTimeIntervalWithFilter[2] - _ZeroCrossingTimeIntervalWithFilter[0];

                            // Calculate the period in seconds 
                            double PeriodInSeconds = TotalTimeDifference / TICKS_IN_SECONDS;

                            // Calcualte the frequency
                            double Frequency = 1 / PeriodInSeconds;

                            // Filter the frequency
                            if (Frequency <= 20d || Frequency >= 80d || FilterFactor)
                            {
                                Frequency = double.NaN;
                            }

                            // Add the frequency to the list
                            _FrequencyIntervalWithFilter.Add(Frequency);

                            // Add the starting time and ending time of the frequency
                            _StartFrequencyIntervalWithFilter.Add(_ZeroCrossingTimeIntervalWithFilter[0]);
                            _EndFrequencyIntervalWithFilter.Add(_ZeroCrossingTimeIntervalWithFilter[2]);

                            // Remove from the two up/rise trends
                            _ZeroCrossingTimeIntervalWithFilter.RemoveRange(0, 2);
                            _ZeroCrossingUporDownWithFilter.RemoveRange(0, 2);
                        }
                        else
                        {
                            if (_ZeroCrossingUporDownWithFilter[0] == true && _ZeroCrossingUporDownWithFilter[1] == true)
                            {
                                // Remove the 1st value, as a second up/rise trend follows it
                                _ZeroCrossingTimeIntervalWithFilter.RemoveAt(0);
                                _ZeroCrossingUporDownWithFilter.RemoveAt(0);
                            }
                            else if (_ZeroCrossingUporDownWithFilter[0] == true)
                            {
                                // Remove 3, because although we have a down/fall to begin and a second down/fall to end
                                // We do not have the third point on a way to up/rise trend
                                _ZeroCrossingTimeIntervalWithFilter.RemoveRange(0, 3);
                                _ZeroCrossingUporDownWithFilter.RemoveRange(0, 3);
                            }
                            else
                            {
                                // Remove a leading down/fall trend
                                _ZeroCrossingTimeIntervalWithFilter.RemoveAt(0);
                                _ZeroCrossingUporDownWithFilter.RemoveAt(0);
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
