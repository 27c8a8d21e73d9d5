using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    public class ClassABaseData
    {
        #region Consts

        private const int DEFAULT_NUMBER_OF_SAMPLES = 1024;
        private const double MAX_FREQUENCY_FOR_CLASS_A = 2560;

        #endregion

        #region Default Constructor

        /// <summary>
        /// Min starts at float.MaxValue and max at float.MinValue, so the first compared sample
        /// replaces both. If no min/max pass runs, these starting values are what MinPeak and
        /// MaxPeak return.
        /// </summary>
        public ClassABaseData(VoltageCurrent VoltageOrCurrent)
        {
            _NumberOfSamples = DEFAULT_NUMBER_OF_SAMPLES;
            _VoltageCurrent = VoltageOrCurrent;
            _MinPeak = float.MaxValue;
            _MaxPeak = float.MinValue;
        }

        #endregion

        #region Sampling Constructor
        /// <summary>
        /// Constructor that samples the group data into NumberOfSamples samples.
        /// </summary>
        public ClassABaseData(CycleGroup Group, VoltageCurrent VoltageOrCurrent)
            : this(VoltageOrCurrent)
        {
            _CycleGroup = Group;
            _Nominal = Group.Nominal;
        }

        /// <summary>
        /// Constructor that samples the group data into NumberOfSamples samples.
        /// </summary>
        public ClassABaseData(CycleGroup Group, int NumberOfSamples, VoltageCurrent VoltageOrCurrent)
            : this(Group, VoltageOrCurrent)
        {
            // The chained constructor has already set Nominal; only the sample count differs here.
            _NumberOfSamples = NumberOfSamples;
            _Nominal = Group.Nominal;
        }

        #endregion

        #region Calculations

        /// <summary>
        /// Builds the difference Data1 minus Data2 sample by sample. Both inputs must hold at least
        /// as many samples as Data1, and times are taken from Data1. Min and max are updated only
        /// when FindMinMaxPeak is true.
        /// </summary>
        public void InitializeDelta(ClassABaseData Data1, ClassABaseData Data2, bool FindMinMaxPeak)
        {
            _CycleGroup = Data1.Group;
            // Reading Data1.SampleInterval may trigger Data1's own lazy sampling.
            _NumberOfSamples = Data1.SampleInterval.Length;

            _SampleInterval = new float[_NumberOfSamples];
            _TimeInterval = new long[_NumberOfSamples];

            float[] SampleVector1 = Data1.SampleInterval;
            float[] SampleVector2 = Data2.SampleInterval;
            long[] TimeVector = Data1.TimeInterval;

            if (FindMinMaxPeak)
            {
                if (_VoltageCurrent == VoltageCurrent.Voltage)
                {
                    for (int i = 0; i < _NumberOfSamples; i++)
                    {
                        _SampleInterval[i] = SampleVector1[i] - SampleVector2[i];
                        _TimeInterval[i] = TimeVector[i];

                        if (_MinPeak > SampleInterval[i])
                        {
                            _MinPeak = SampleInterval[i];
                        }
                        if (_MaxPeak < SampleInterval[i])
                        {
                            _MaxPeak = SampleInterval[i];
                        }
                    }
                    // The line-to-line nominal is the phase nominal times sqrt(3): 230 gives about
                    // 398.4.
                    _Nominal = Data1.Nominal * Math.Sqrt(3);
                }
                else if (_VoltageCurrent == VoltageCurrent.Current)
                {
                    for (int i = 0; i < _NumberOfSamples; i++)
                    {
                        // Current differences are divided by 3; the nominal stays at the phase
                        // value.
                        _SampleInterval[i] = (SampleVector1[i] - SampleVector2[i]) / 3f;
                        _TimeInterval[i] = TimeVector[i];

                        if (_MinPeak > SampleInterval[i])
                        {
                            _MinPeak = SampleInterval[i];
                        }
                        if (_MaxPeak < SampleInterval[i])
                        {
                            _MaxPeak = SampleInterval[i];
                        }
                    }
                    _Nominal = Data1.Nominal;
                }
            }
            else
            {
                if (_VoltageCurrent == VoltageCurrent.Voltage)
                {
                    for (int i = 0; i < _NumberOfSamples; i++)
                    {
                        _SampleInterval[i] = SampleVector1[i] - SampleVector2[i];
                        _TimeInterval[i] = TimeVector[i];
                    }
                    _Nominal = Data1.Nominal * Math.Sqrt(3);
                }
                else if (_VoltageCurrent == VoltageCurrent.Current)
                {
                    for (int i = 0; i < _NumberOfSamples; i++)
                    {
                        _SampleInterval[i] = (SampleVector1[i] - SampleVector2[i]) / 3f;
                        _TimeInterval[i] = TimeVector[i];
                    }
                    _Nominal = Data1.Nominal;
                }
            }
        }


        #endregion

        #region Properties
        /// <summary>
        /// Gets or sets number of samples of the sampled data
        /// </summary>
        public int NumberOfSamples
        {
            get { return _NumberOfSamples; }
            set { _NumberOfSamples = value; }
        }

        /// <summary>
        /// Gets Sampled data. The data is sampled as shown below:
        /// The group data is divided into NumberOfSamples samples. If group has channel superposition,
        /// the sampled data of superposed channels is the maximum sample.
        /// If the group is a gap group, and it is the first or the last group in a disturbance, then the
        /// samples are 0. If it is not a boundary gap group, the gap samples are linearly interpolated.
        /// </summary>
        public float[] SampleInterval
        {
            // Sampling is done lazily on first read, and it fills both the sample and time arrays.
            get
            {
                if (_SampleInterval == null)
                {
                    SampleGroup.Sample(_CycleGroup, _NumberOfSamples, MAX_FREQUENCY_FOR_CLASS_A,
                         out _SampleInterval, out _TimeInterval);
                }

                return _SampleInterval;
            }
        }

        /// <summary>
        /// Shares the lazy sampling with SampleInterval, so reading either one fills both.
        /// </summary>
        public long[] TimeInterval
        {
            get
            {
                if (_TimeInterval == null)
                {
                    SampleGroup.Sample(_CycleGroup, _NumberOfSamples, MAX_FREQUENCY_FOR_CLASS_A,
                         out _SampleInterval, out _TimeInterval);
                }

                return _TimeInterval;
            }
        }

        /// <summary>
        /// Gets Sampled harmonics data. The samples don't hold the harmonics at this time.
        /// The conversion is done using DFT (FFT).
        /// </summary>
        public float[] Harmonics
        {
            // Computed on first read and then cached; later changes to the samples do not refresh
            // it.
            get
            {
                if (_FFTSampleInterval == null)
                {
                    InitiateHarmonics();
                }

                return _FFTSampleInterval;
            }
        }

        /// <summary>
        /// Returns min peak (absolute min) of SampleInterval
        /// </summary>
        public float MinPeak
        {
            get { return _MinPeak; }

        }

        /// <summary>
        /// Returns max peak (absolute max) of SampleInterval
        /// </summary>
        public float MaxPeak
        {
            get { return _MaxPeak; }
        }

        /// <summary>
        /// Set calculation of min/max
        /// </summary>
        public void DoAllSampling(bool CalculateMinMax)
        {
            if (_SampleInterval == null)
            {
                if (CalculateMinMax)
                {
                    SampleGroup.Sample(_CycleGroup, _NumberOfSamples, MAX_FREQUENCY_FOR_CLASS_A,
                         out _SampleInterval, out _TimeInterval, out _MinPeak, out _MaxPeak);
                }
                else
                {
                    SampleGroup.Sample(_CycleGroup, _NumberOfSamples, MAX_FREQUENCY_FOR_CLASS_A,
                         out _SampleInterval, out _TimeInterval);
                }
            }
        }

        /// <summary>
        /// Gets CycleGroup used to generate Class A data.
        /// </summary>
        public CycleGroup Group
        {
            get { return _CycleGroup; }
        }

        public bool IsStartAt10Min
        {
            get { return _CycleGroup.IsStartAt10Min; }
        }

        public double Nominal
        {
            get { return _Nominal; }
        }

        public long StartTime
        {
            get { return _CycleGroup.StartTime; }
        }

        public long EndTime
        {
            get { return _CycleGroup.EndTime; }
        }

        public long Duration
        {
            get { return _CycleGroup.Duration; }
        }

        public double DurationInSeconds
        {
            get { return _CycleGroup.DurationInSeconds; } 
        }


        public VoltageCurrent VoltageCurrent
        {
            get { return _VoltageCurrent; }
        }


        #endregion

        #region Private member variables

        private CycleGroup _CycleGroup;

        private float[] _SampleInterval;
        private long[]  _TimeInterval;
        private float[] _FFTSampleInterval;
        private float _MinPeak;
        private float _MaxPeak;
        private int _NumberOfSamples;
        private readonly VoltageCurrent _VoltageCurrent;
        private double _Nominal;
        #endregion


        /// <summary>
        /// Copies the samples so the FFT works in place without overwriting SampleInterval.
        /// </summary>
        private void InitiateHarmonics()
        {
            float[] TimeSignal = SampleInterval;

            _FFTSampleInterval = new float[_NumberOfSamples];  // Fill dummy FFT vector with original data, so FFT class can use it.

            TimeSignal.CopyTo(_FFTSampleInterval, 0);  // Fill dummy FFT vector with original data, so FFT class can use it.

            FourierWrapper.FFTReal(ref _FFTSampleInterval); //Input vector is in TIME DOMAIN and the output is in FREQUENCY DOMAIN. 

            // Example: 1024 samples give a factor of sqrt(2)/1024, about 0.00138.
            float ConvertFactor = ((float)Math.Sqrt(2)) / _FFTSampleInterval.Length; //sqrt(2) is for RMS conversion

            // Output is read as interleaved pairs (even index real, odd index imaginary), so the
            // length must be even. The imaginary parts are negated.
            for (int i = 0; i < _FFTSampleInterval.Length; i = i + 2)
            {
                _FFTSampleInterval[i] = _FFTSampleInterval[i] * ConvertFactor;
                _FFTSampleInterval[i + 1] = _FFTSampleInterval[i + 1] * (-ConvertFactor);
            }
        }
    }
}
