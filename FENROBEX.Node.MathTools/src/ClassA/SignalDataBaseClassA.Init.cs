using System;
using System.Collections.Generic;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;
using FENROBEX.Server.Common.Data.Enums;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Written for the build: the members of SignalDataBaseClassA that its pieces call and none of
    /// them holds (the constructor, the per-group resets, the nominal and fundamental filters, the
    /// squared group arrays and the zero-crossing state).
    /// </summary>
    public abstract partial class SignalDataBaseClassA
    {
        /// <summary>
        /// Ticks of the group time stamps (100 ns) in one second.
        /// </summary>
        protected const double TICKS_IN_SECONDS = TimeSpan.TicksPerSecond;

        /// <summary>
        /// Last sample of the previous group for each zero-crossing path. NaN means no previous
        /// sample, so the first sample only seeds the state.
        /// </summary>
        protected float _LastPointValue;
        protected float _LastPointValueWithFilter;
        protected float _LastPointValueWithDigitalFilter;

        /// <summary>
        /// The spectrum of a 10 (50 Hz) or 12 (60 Hz) cycle group has one bin every 5 Hz, stored as
        /// real and imaginary pairs, so the fundamental starts at index 20 (50 Hz) or 24 (60 Hz).
        /// A harmonic group reaches half a harmonic spacing to each side: 10 indexes at 50 Hz.
        /// The digital filter (_Filter) is not created here: its coefficients are not in the part.
        /// </summary>
        protected SignalDataBaseClassA(BaseFrequency SystemFrequency, NetworkTopology Topology, BinaryBasedBasicCodesType Phase)
        {
            _SystemFrequency = SystemFrequency;
            _Topology = Topology;
            _Phase = Phase;

            if (_SystemFrequency == BaseFrequency.Freq50Hz)
            {
                _FrequencyNominal = 50;
                MAX_NUMBER_OF_HARMONICS = MAX_HARMONICS_IN_50HZ;
            }
            else
            {
                _FrequencyNominal = 60;
                MAX_NUMBER_OF_HARMONICS = MAX_HARMONICS_IN_60HZ;
            }

            _IndexOfFundamental = (int)_FrequencyNominal / FREQUENCY_OF_BIN * 2;
            _NumberOfInterHarmonicsForGrouping = (int)_FrequencyNominal / 10 * 2;

            _BaseDelegetas = new HashSet<delegate_SummUpBaseParameters>();
            _AggregationCollection = new AggregationCollection();
            _AggregationCollection.MaxNumberOFHarmonics = MAX_NUMBER_OF_HARMONICS;

            _LastPointValue = float.NaN;
            _LastPointValueWithFilter = float.NaN;
            _LastPointValueWithDigitalFilter = float.NaN;

            _DoFlush = false;
            _Found10MinDataForAggregation = false;

            InitialteGroupAndSubGroup();
            InitializeValidationFlgs();
        }

        /// <summary>
        /// Drops the group arrays of the previous group; each is computed again on first read.
        /// </summary>
        private void InitialteGroupAndSubGroup()
        {
            _HarmonicsGroupWithSquare = null;
            _InterHarmonicsGroupWithSquare = null;
            _HarmonicsSubGroupWithSquare = null;
            _InterHarmonicsSubGroupWithSquare = null;

            _HarmonicsGroupWithoutSquare = null;
            _InterHarmonicsGroupWithoutSquare = null;
            _HarmonicsSubGroupWithoutSquare = null;
            _InterHarmonicsSubGroupWithoutSquare = null;
        }

        /// <summary>
        /// Every cached result of the previous group becomes invalid.
        /// </summary>
        private void InitializeValidationFlgs()
        {
            _IsRMSValid = false;
            _IsHRMSValid = false;
            _IsTHDValid = false;
            _IsKFactorValid = false;
            _IsWaveformValid = false;
            _IsWaveformWithFilterValid = false;
            _IsWaveformWithDigitalFilterValid = false;
            _IsCrestFactorValid = false;
            _IsInterHarmonicValid = false;
        }

        /// <summary>
        /// Empties the per-group frequency results of each frequency path that was initialized.
        /// The zero-crossing lists are kept, so a period can span two groups.
        /// </summary>
        private void InitialateFrequencyLists()
        {
            if (_FrequencyInterval != null)
            {
                _FrequencyInterval.Clear();
                _StartFrequencyInterval.Clear();
                _EndFrequencyInterval.Clear();
            }
            if (_FrequencyIntervalWithFilter != null)
            {
                _FrequencyIntervalWithFilter.Clear();
                _StartFrequencyIntervalWithFilter.Clear();
                _EndFrequencyIntervalWithFilter.Clear();
            }
            if (_FrequencyIntervalWithDigitalFilter != null)
            {
                _FrequencyIntervalWithDigitalFilter.Clear();
                _StartFrequencyIntervalWithDigitalFilter.Clear();
                _EndFrequencyIntervalWithDigitalFilter.Clear();
            }
        }

        /// <summary>
        /// Returns 0 when the value is below the threshold, which is given in the unit of the
        /// value; otherwise the value itself.
        /// </summary>
        protected double CheckPercentageFromNominal(double Value, double MinimumValue)
        {
            if (Math.Abs(Value) < MinimumValue)
                return 0;
            else
                return Value;
        }

        /// <summary>
        /// True when the value is more than Percentage percent of the fundamental: with 0.5, an
        /// angle is kept only for bins above 0.5 % of the fundamental amplitude.
        /// </summary>
        protected bool CheckPercentageFromFundamental(double Value, double Fundamental, double Percentage)
        {
            return (Value / Fundamental) * 100.0 > Percentage;
        }

        /// <summary>
        /// The windows of HarmonicGroup, holding the summed power (the square of each group RMS)
        /// for the THD and K-factor formulas.
        /// </summary>
        public float[] HarmonicGroupWithoutSquare
        {
            get
            {
                if (_HarmonicsGroupWithoutSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;
                    int NumberOfHarmonicGroups = Harmonics.Length / _IndexOfFundamental;
                    _HarmonicsGroupWithoutSquare = new float[NumberOfHarmonicGroups];

                    int HarmonicNumber = 1;
                    int NextFundamentalFrequency = _IndexOfFundamental;
                    int i = 0;
                    while (HarmonicNumber < NumberOfHarmonicGroups)
                    {
                        if (i == NextFundamentalFrequency - _NumberOfInterHarmonicsForGrouping)
                        {
                            // The same sums as HarmonicGroup, so this entry is the square of
                            // that one.
                            float EdgeLines = Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1];
                            float TempHGSquare = EdgeLines / 2;
                            i += 2;
                            for (int j = _NumberOfInterHarmonicsForGrouping - 1; j > 0; j--)
                            {
                                TempHGSquare += Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1];
                                i += 2;
                            }
                            EdgeLines += Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1];
                            TempHGSquare += EdgeLines / 2;

                            _HarmonicsGroupWithoutSquare[HarmonicNumber - 1] = TempHGSquare;

                            HarmonicNumber++;
                            NextFundamentalFrequency = _IndexOfFundamental * HarmonicNumber;
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _HarmonicsGroupWithoutSquare;
            }
        }

        /// <summary>
        /// The windows of HarmonicSubGroup (the harmonic line and its two neighbours), holding the
        /// summed power. Entry 0 is the fundamental subgroup.
        /// </summary>
        public float[] HarmonicSubGroupWithoutSquare
        {
            get
            {
                if (_HarmonicsSubGroupWithoutSquare == null)
                {
                    float[] Harmonics = _CurrentData.Harmonics;
                    int NumberOfHarmonicSubGroups = Harmonics.Length / _IndexOfFundamental;
                    _HarmonicsSubGroupWithoutSquare = new float[NumberOfHarmonicSubGroups];

                    int HarmonicNumber = 1;
                    int NextFundamentalFrequency = _IndexOfFundamental;
                    int i = 0;
                    while (HarmonicNumber <= NumberOfHarmonicSubGroups)
                    {
                        if (i == NextFundamentalFrequency - 2)
                        {
                            float TempHSGSquare = 0;
                            for (int j = 0; j < 3; j++)
                            {
                                TempHSGSquare += Harmonics[i] * Harmonics[i] + Harmonics[i + 1] * Harmonics[i + 1];
                                i += 2;
                            }
                            _HarmonicsSubGroupWithoutSquare[HarmonicNumber - 1] = TempHSGSquare;

                            HarmonicNumber++;
                            NextFundamentalFrequency = _IndexOfFundamental * HarmonicNumber;
                        }
                        else
                        {
                            i += 2;
                        }
                    }
                }

                return _HarmonicsSubGroupWithoutSquare;
            }
        }
    }
}
