/*
 * Aggregates interharmonic samples (amplitude, angle and phasor angle, or amplitude alone) into
 * per-summary statistics and returns them as computed signals. AddQuantity turns on raw-vector
 * capture, min/max tracking and duration-weighted averaging, and picks one SummUp routine for that
 * combination. Each SummUp call sends a sample through the chosen routine and adds the sample's
 * duration. Passing doCloseSummary true copies the running max, min, average and status into
 * parallel lists and clears the running state, so each list index is one closed summary.
 * GetBinaryComputedSignal and GetAngleComputedSignalBinary read the running buffers of the open
 * summary, while GetSummaryComputedSignal walks the closed lists by index.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.MathProcessor;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Server.MathProcessor.ComputedSignals;
using FENROBEX.Server.MathProcessor.Enums;

namespace FENROBEX.Server.MathProcessor.CalculatedData
{
    public  class CalculatedDataInterHarmonicBase : ICalculatedData
    {
        /// <summary>
        /// Target vector length for GetBinaryComputedSignal. It is set only through
        /// UpdateNumOfCycles and is used to left-pad shorter vectors.
        /// </summary>
        protected int _numberOfCycles;
        /// <summary>
        /// Raw amplitude per sample for the open summary. AddQuantity(Vector) allocates it,
        /// ResetValues recreates it when vectors are on, and Reset sets it to null.
        /// </summary>
        protected List<double> _amplitudeData;
        /// <summary>
        /// Running sum of amplitude squared times duration. At close it is divided by the total
        /// duration and square-rooted, which gives a duration-weighted RMS.
        /// </summary>
        protected double _amplitudeSumTimesDuration;
        /// <summary>
        /// The amplitude extremes start at 0 after a reset. The first sample overwrites them
        /// through the zero-duration test in the min/max routines.
        /// </summary>
        protected double _amplitudeMaxValue;
        protected double _amplitudeMinValue;
        protected List<double> _angleData;
        /// <summary>
        /// Seeded with double.MinValue and double.MaxValue so that any real angle replaces them. If
        /// they are still in place at close, GetSummaryComputedSignal turns them into NaN.
        /// </summary>
        protected double _angleMaxValue;
        protected double _angleMinValue;
        /// <summary>
        /// Amplitude-weighted sine and cosine sums. Their Atan2 at close gives the vector-mean
        /// angle.
        /// </summary>
        protected double _angleSinSum;
        protected double _angleCosSum;
        /// <summary>
        /// The phasor fields have the same layout as the angle fields and are fed from the phasor
        /// angle argument.
        /// </summary>
        protected List<double> _phasorAngleData;
        protected double _phasorAngleMaxValue;
        protected double _phasorAngleMinValue;
        protected double _phasorAngleSinSum;
        protected double _phasorAngleCosSum;
        protected int _counter;
        /// <summary>
        /// Status of the open summary. It is copied into _statusList at close and then set back to
        /// Ok.
        /// </summary>
        protected CalculatedStatus _status;
        /// <summary>
        /// Total duration added to the open summary. SummUp adds each sample's duration only after
        /// the routine has run, so the total is still 0 while the first sample of a summary is
        /// processed.
        /// </summary>
        private double _durationInSeconds;

        /// <summary>
        /// Stores the average type and calls Reset so that all result lists exist. No SummUp
        /// routine is chosen until AddQuantity runs.
        /// </summary>
        public CalculatedDataInterHarmonicBase(AvgCalculationType avgType)
        {
            _avgType = avgType;
            Reset();
        }

        /// <summary>
        /// Callers can change the status during a summary, and the value in place at close is the
        /// one recorded.
        /// </summary>
        public CalculatedStatus Status
        {
            get { return _status; }
            set { _status = value; }
        }

        /// <summary>
        /// Set by AddQuantity and never cleared, not even by Reset, so quantities accumulate across
        /// calls.
        /// </summary>
        protected bool _doVctor;
        protected bool _doMinMax;
        protected bool _doAvg;
        protected AvgCalculationType _avgType;

        /// <summary>
        /// Per-summary results, one entry appended per close. The amplitude lists and _statusList
        /// grow on every close, but the angle and phasor lists grow only on
        /// CloseSummaryAngleAndAmplitude.
        /// </summary>
        protected List<double> _amplitudeMaxValueList; //MeasurementParameterGroup
        protected List<double> _amplitudeMinValueList; //MeasurementParameterGroup
        protected List<double> _amplitudeAvgValueList; //MeasurementParameterGroup

        protected List<double> _angleMaxValueList;//MeasurementParameterGroup
        protected List<double> _angleMinValueList;//MeasurementParameterGroup
        protected List<double> _angleAvgList;//MeasurementParameterGroup


        protected List<double> _phasorAngleMaxValueList;//MeasurementParameterGroup
        protected List<double> _phasorAngleMinValueList;//MeasurementParameterGroup
        protected List<double> _phasorAngleAvgList;//MeasurementParameterGroup

        protected List<CalculatedStatus> _statusList;

        /// <summary>
        /// Chosen by AddQuantity. Both are null until a recognised quantity has been added, so
        /// SummUp must not run before that.
        /// </summary>
        private delegate_SummUp DelgateSummUp;
        private delegate_SummUpOnlyAmplitude DelgateSummUpOnlyAmplitude;

        public  List<CalculatedStatus> StatusList
        {
            get { return _statusList; }
        }

        /// <summary>
        /// Sets the flag for the given quantity and then reselects both delegates from the full set
        /// of flags. For example, Vector followed by QMAX ends on SummUpVectorsAndMinMax.
        /// Quantities outside the switch change nothing.
        /// </summary>
        public void AddQuantity(QuantityEnum quantity)
        {
            switch (quantity)
            {
                case QuantityEnum.Vector:
                    _doVctor = true;
                    // The vector buffers are created once here, with room for 300 samples. Buffers
                    // that already exist are kept along with their contents.
                    if (_amplitudeData == null)
                    {
                        _amplitudeData = new List<double>(300);
                    }
                    if (_angleData == null)
                    {
                        _angleData = new List<double>(300);
                    }
                    if (_phasorAngleData == null)
                    {
                        _phasorAngleData = new List<double>(300);
                    }
                    break;
                // QMIN and QMAX share one flag because the min/max routines always track both
                // extremes.
                case QuantityEnum.QMIN:
                case QuantityEnum.QMAX:
                    _doMinMax = true;
                    break;
                case QuantityEnum.AvgStdDev:
                    _doAvg = true;
                    break;
            }

            // Each of the seven blocks matches one distinct flag combination, so at most one of
            // them runs. With no flag set, the delegates stay as they were.
            if (_doVctor && !_doMinMax && !_doAvg)
            {
                // The plain assignment resolves to the four-argument overload from the delegate's
                // signature. The explicit constructor picks the two-argument amplitude overload.
                DelgateSummUp = SummUpVectors;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpVectors);
            }

            if (!_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpMinMax;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpMinMax);
            }

            if (_doVctor && _doMinMax && !_doAvg)
            {
                DelgateSummUp = SummUpVectorsAndMinMax;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpVectorsAndMinMax);
            }

            if (!_doVctor && !_doMinMax && _doAvg)
            {
                DelgateSummUp = SummUpAvarage;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpAvarage);
            }

            if (_doVctor && !_doMinMax && _doAvg)
            {
                DelgateSummUp = SummUpVectorsAndAvg;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpVectorsAndAvg);
            }

            if (!_doVctor && _doMinMax && _doAvg)
            {
                DelgateSummUp = SummUpMinMaxAndAvg;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpMinMaxAndAvg);
            }

            if (_doVctor && _doMinMax && _doAvg)
            {
                DelgateSummUp = SummUpVectorsAndMinMaxAndAvg;
                DelgateSummUpOnlyAmplitude = new delegate_SummUpOnlyAmplitude(this.SummUpVectorsAndMinMaxAndAvg);
            }
        }

        /// <summary>
        /// Changes only the padding length. Vectors already collected are not altered.
        /// </summary>
        internal void UpdateNumOfCycles(int numOfCycles)
        {
            _numberOfCycles = numOfCycles;
        }

        private delegate void delegate_SummUp(double AmpValue, double AngValue, double PhasorAngValue, double Duration);

        /// <summary>Summ Up the Measured signals. </summary>
        /// <param name="AmpValue">Amplitude of the Measured Signal</param>
        /// <param name="AngValue">Atnagle of the Measured Signal</param>
        /// /// <param name="PhasorAngValue">PhasorAngle  of the Measured Signal</param>
        /// <param name="doCloseSummary">If true: Summary is closed</param>
        public void SummUp(double ampValue, double angValue, double phasorAngValue, double duration, bool doCloseSummary)
        {
            // The order matters: the routine runs before the duration is added, which lets the
            // min/max code detect the first sample of a summary by a zero total.
            DelgateSummUp(ampValue, angValue,phasorAngValue, duration);
            _durationInSeconds += duration;
            if (doCloseSummary)
            {
                // Closing includes the sample that was just added.
                CloseSummaryAngleAndAmplitude();
            }
        }

        /// <summary>Close the summary and  prepere for a new collection.</summary>
        public virtual void CloseSummaryAngleAndAmplitude()
        {
            // Ampliyude
            _amplitudeMaxValueList.Add(_amplitudeMaxValue);
            _amplitudeMinValueList.Add(_amplitudeMinValue);

            // With zero total duration there is nothing to average, so NaN is stored. Example:
            // amplitude 3 for 0.2 s and 4 for 0.2 s give (1.8 + 3.2) / 0.4 = 12.5, and its root,
            // 3.536, is stored.
            double ampelitudeAvg = double.NaN;
            if (_durationInSeconds != 0)
            {
                ampelitudeAvg = _amplitudeSumTimesDuration / _durationInSeconds;
                ampelitudeAvg = Math.Sqrt(ampelitudeAvg);
            }
            _amplitudeAvgValueList.Add(ampelitudeAvg);

            // Angle
            _angleMaxValueList.Add(_angleMaxValue);
            _angleMinValueList.Add(_angleMinValue);

            double angleAvg = double.NaN;
            // Atan2 of the summed components gives the amplitude-weighted mean direction, which
            // copes with wrap-around. Example: angles 3.1 and -3.1 with amplitude 1 give a sine
            // sum of 0 and a cosine sum of about -2.0, so the mean is π rather than the arithmetic
            // 0.
            angleAvg = Math.Atan2(_angleSinSum, _angleCosSum);
            angleAvg = AngleUtility.GetAngleBetweenZeroAnd2PI(angleAvg);
            if (angleAvg == double.MaxValue || angleAvg == double.MinValue)
            {
                angleAvg = double.NaN;
            }
            _angleAvgList.Add(angleAvg);

            // Phasor angle
            _phasorAngleMaxValueList.Add(_phasorAngleMaxValue);
            _phasorAngleMinValueList.Add(_phasorAngleMinValue);

            double phasorAngleAvg = double.NaN;
            // Same vector mean as for the angle, using the phasor angle sums.
            phasorAngleAvg = Math.Atan2(_phasorAngleSinSum, _phasorAngleCosSum);
            phasorAngleAvg = AngleUtility.GetAngleBetweenZeroAnd2PI(phasorAngleAvg);
            if (phasorAngleAvg == double.MaxValue || phasorAngleAvg == double.MinValue)
            {
                phasorAngleAvg = double.NaN;
            }
            _phasorAngleAvgList.Add(phasorAngleAvg);

            //Status
            _statusList.Add(_status);
            // Clearing after the snapshot starts the next summary. The result lists and the
            // quantity flags are kept.
            ResetValues();
        }

        /// <summary>
        /// Appends with no limit. The buffer keeps growing until the next close replaces it.
        /// </summary>
        protected void SummUpVectors(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            _amplitudeData.Add(ampValue);
            _angleData.Add(angValue);
            _phasorAngleData.Add(phasorAngValue);
        }

        protected void SummUpMinMax(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            // The zero-duration test lets the first sample of a summary overwrite the reset value
            // 0. Example: samples 5 then 3 give max 5 and min 3; without the test, all-positive
            // amplitudes would leave min at 0. A zero-duration sample leaves the total at 0, so
            // the next sample overwrites again.
            if (_amplitudeMaxValue < ampValue || double.IsNaN(_amplitudeMaxValue) || _durationInSeconds == 0)
            {
                _amplitudeMaxValue = ampValue;
            }

            if (_amplitudeMinValue > ampValue || double.IsNaN(_amplitudeMinValue) || _durationInSeconds == 0)
            {
                _amplitudeMinValue = ampValue;
            }

            //Weter der first angleValue < or > 0
            if (_angleMaxValue < angValue || double.IsNaN(_angleMaxValue))
            {
                _angleMaxValue = angValue;
            }

            // The angle extremes need no first-sample test because they start at the limits of
            // double. A NaN angle compares false, so it never replaces a stored value.
            if (_angleMinValue > angValue || double.IsNaN(_angleMinValue))
            {
                _angleMinValue = angValue;
            }


            // The phasor extremes follow the same rules as the angle extremes.
            if (_phasorAngleMaxValue < phasorAngValue || double.IsNaN(_phasorAngleMaxValue))
            {
                _phasorAngleMaxValue = phasorAngValue;
            }

            if (_phasorAngleMinValue > phasorAngValue || double.IsNaN(_phasorAngleMinValue))
            {
                _phasorAngleMinValue = phasorAngValue;
            }
        }

        /// <summary>
        /// The amplitude enters the squared sum even when an angle is NaN; a NaN angle only drops
        /// that sample's contribution to the direction sums. Each direction vector is weighted by
        /// amplitude, not by duration. The method is virtual, so a derived class can change the
        /// averaging.
        /// </summary>
        protected virtual void SummUpAvarage(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            _amplitudeSumTimesDuration += ampValue * ampValue * duration;

            if (!double.IsNaN(angValue))
                {
                double Sin = ampValue * Math.Sin(angValue);
                double Cos = ampValue * Math.Cos(angValue);
                _angleSinSum += Sin;
                _angleCosSum += Cos;
            }

            if (!double.IsNaN(phasorAngValue))
            {
                double Sin = ampValue * Math.Sin(phasorAngValue);
                double Cos = ampValue * Math.Cos(phasorAngValue);
                _phasorAngleSinSum += Sin;
                _phasorAngleCosSum += Cos;
            }
        }

        /// <summary>
        /// In the combined routines the order of the parts does not matter, because each part
        /// updates only its own fields.
        /// </summary>
        protected void SummUpVectorsAndMinMax(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            SummUpVectors(ampValue, angValue,phasorAngValue, duration);
            SummUpMinMax(ampValue, angValue,phasorAngValue, duration);
        }

        protected void SummUpVectorsAndAvg(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            SummUpVectors(ampValue, angValue, phasorAngValue, duration);
            SummUpAvarage(ampValue, angValue, phasorAngValue, duration);
        }

        /// <summary>
        /// Repeats the min/max and average logic inline instead of calling the helpers. An override
        /// of the virtual SummUpAvarage is therefore not used on this path, although
        /// SummUpVectorsAndAvg and SummUpVectorsAndMinMaxAndAvg do use it.
        /// </summary>
        protected void SummUpMinMaxAndAvg(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            //MinMax
            if (_amplitudeMaxValue < ampValue || double.IsNaN(_amplitudeMaxValue) || _durationInSeconds  == 0)
            {
                _amplitudeMaxValue = ampValue;
            }

            if (_amplitudeMinValue > ampValue || double.IsNaN(_amplitudeMinValue) || _durationInSeconds == 0)
            {
                _amplitudeMinValue = ampValue;
            }

            //Wetter der first angleValue < or > 0
            if (_angleMaxValue < angValue || double.IsNaN(_angleMaxValue))
            {
                _angleMaxValue = angValue;
            }

            if (_angleMinValue > angValue || double.IsNaN(_angleMinValue))
            {
                _angleMinValue = angValue;
            }


            if (_phasorAngleMaxValue < phasorAngValue || double.IsNaN(_phasorAngleMaxValue))
            {
                _phasorAngleMaxValue = phasorAngValue;
            }

            if (_phasorAngleMinValue > phasorAngValue || double.IsNaN(_phasorAngleMinValue))
            {
                _phasorAngleMinValue = phasorAngValue;
            }

            //AVG
            _amplitudeSumTimesDuration += ampValue * ampValue * duration;

            if (!double.IsNaN(angValue))
            {
                double Sin = ampValue * Math.Sin(angValue);
                double Cos = ampValue * Math.Cos(angValue);
                _angleSinSum += Sin;
                _angleCosSum += Cos;
            }

            if (!double.IsNaN(phasorAngValue))
            {
                double Sin = ampValue * Math.Sin(phasorAngValue);
                double Cos = ampValue * Math.Cos(phasorAngValue);
                _phasorAngleSinSum += Sin;
                _phasorAngleCosSum += Cos;
            }
        }

        protected void SummUpVectorsAndMinMaxAndAvg(double ampValue, double angValue, double phasorAngValue, double duration)
        {
            SummUpVectors(ampValue, angValue, phasorAngValue, duration);
            SummUpMinMax(ampValue, angValue, phasorAngValue, duration);
            SummUpAvarage(ampValue, angValue, phasorAngValue, duration);
        }

        //Aplitude only
        private delegate void delegate_SummUpOnlyAmplitude(double AmpValue, double Duration);

        /// <summary>
        /// Amplitude-only path. It runs the two-argument routine and closes with
        /// CloseSummaryAndAmplitude.
        /// </summary>
        public void SummUp(double ampValue, double duration, bool doCloseSummary)
        {
            DelgateSummUpOnlyAmplitude(ampValue,  duration);
            _durationInSeconds += duration;
            if (doCloseSummary)
            {
                CloseSummaryAndAmplitude();
            }
        }

        /// <summary>
        /// Appends only to the amplitude lists and _statusList. The angle branches of
        /// GetSummaryComputedSignal index by _statusList, so every summary must have been closed by
        /// CloseSummaryAngleAndAmplitude for them to work.
        /// </summary>
        public virtual void CloseSummaryAndAmplitude()
        {
            _amplitudeMaxValueList.Add(_amplitudeMaxValue);
            _amplitudeMinValueList.Add(_amplitudeMinValue);

            double ampelitudeAvg = double.NaN;

            if (_durationInSeconds != 0)
            {
                ampelitudeAvg = Math.Sqrt(_amplitudeSumTimesDuration / _durationInSeconds);
            }
            _amplitudeAvgValueList.Add(ampelitudeAvg);

            _statusList.Add(_status);
            ResetValues();
        }


        /// <summary>
        /// The amplitude-only overloads mirror the four-argument ones and touch only amplitude
        /// fields. Angle extremes and direction sums stay at their reset values.
        /// </summary>
        protected void SummUpVectors(double ampValue, double duration)
        {
            _amplitudeData.Add(ampValue);
        }

        protected void SummUpMinMax(double ampValue, double duration)
        {
            if (_amplitudeMaxValue < ampValue || double.IsNaN(_amplitudeMaxValue) || _durationInSeconds == 0)
            {
                _amplitudeMaxValue = ampValue;
            }

            if (_amplitudeMinValue > ampValue || double.IsNaN(_amplitudeMinValue) || _durationInSeconds == 0)
            {
                _amplitudeMinValue = ampValue;
            }
        }

        protected virtual void SummUpAvarage(double ampValue, double duration)
        {
            // Virtual like its four-argument counterpart. SummUpMinMaxAndAvg below repeats this
            // logic inline and does not call it.
            _amplitudeSumTimesDuration += ampValue * ampValue * duration;
        }

        protected void SummUpVectorsAndMinMax(double ampValue, double duration)
        {
            SummUpVectors(ampValue, duration);
            SummUpMinMax(ampValue,  duration);
        }

        protected void SummUpVectorsAndAvg(double ampValue,  double duration)
        {
            SummUpVectors(ampValue, duration);
            SummUpAvarage(ampValue,  duration);
        }

        protected void SummUpMinMaxAndAvg(double ampValue, double duration)
        {
            //MinMax
            if (_amplitudeMaxValue < ampValue || double.IsNaN(_amplitudeMaxValue) || _durationInSeconds == 0)
            {
                _amplitudeMaxValue = ampValue;
            }

            if (_amplitudeMinValue > ampValue || double.IsNaN(_amplitudeMinValue) || _durationInSeconds == 0)
            {
                _amplitudeMinValue = ampValue;
            }

            //AVG
            _amplitudeSumTimesDuration += ampValue * ampValue * duration;
        }


        protected void SummUpVectorsAndMinMaxAndAvg(double ampValue, double duration)
        {
            SummUpVectors(ampValue, duration);
            SummUpMinMax(ampValue, duration);
            SummUpAvarage(ampValue, duration);
        }

        /// <summary>Reset the dataclass</summary>
        public void Reset()
        {
            //Aplitude
            _amplitudeMaxValue = 0;
            _amplitudeMinValue = 0;
            // Reset drops the vector buffers and leaves the quantity flags and _durationInSeconds
            // unchanged. It is AddQuantity(Vector) that allocates the buffers again.
            _amplitudeData = null;
            _amplitudeSumTimesDuration = 0;

            //Angle
            _angleMaxValue = double.MinValue;
            _angleMinValue = double.MaxValue;
            _angleData = null;
            _angleSinSum = 0;
            _angleCosSum = 0;

            _phasorAngleMaxValue = double.MinValue;
            _phasorAngleMinValue = double.MaxValue;
            _phasorAngleData = null;
            _phasorAngleSinSum = 0;
            _phasorAngleCosSum = 0;

            // Fresh result lists discard every closed summary.
            _amplitudeMaxValueList = new List<double>();
            _amplitudeMinValueList = new List<double>();
            _amplitudeAvgValueList = new List<double>();

            _angleMaxValueList = new List<double>();
            _angleMinValueList = new List<double>();

            _angleAvgList = new List<double>();

            _phasorAngleMaxValueList = new List<double>();
            _phasorAngleMinValueList = new List<double>();
            _phasorAngleAvgList = new List<double>();

            _counter = 0;

            _status = CalculatedStatus.Ok;
            _statusList = new List<CalculatedStatus>();
        }

        private void ResetValues()
        {
            //Aplitude
            _amplitudeMaxValue = 0;
            _amplitudeMinValue = 0;
            // Unlike Reset, this recreates the buffers when vectors are on, so collection
            // continues without another AddQuantity call.
            _amplitudeData = _doVctor ? new List<double>(300) : null;
            _amplitudeSumTimesDuration = 0;

            //Angle
            _angleMaxValue = double.MinValue;
            _angleMinValue = double.MaxValue;
            _angleData = _doVctor ? new List<double>(300) : null;
            _angleSinSum = 0;
            _angleCosSum = 0;

            _phasorAngleMaxValue = double.MinValue;
            _phasorAngleMinValue = double.MaxValue;
            _phasorAngleData = _doVctor ? new List<double>(300) : null;
            _phasorAngleSinSum = 0;
            _phasorAngleCosSum = 0;

            _counter = 0;

            _status = CalculatedStatus.Ok;
            // Zeroing the duration re-arms the first-sample test in the amplitude min/max code.
            _durationInSeconds = 0;
        }

        /// <summary>Creat a DataClass with BinaryData what is represent by the Group and attribute.</summary>
        /// <param name="Parameter">The parameter whose group selects the data</param>
        /// <returns>The dataclass the calculates the aggregat for the</returns>
        public virtual BinaryComputedSignal GetBinaryComputedSignal(StandardMeasurementParameter Parameter)
        {
            // Reads the open summary, so its values are lost once a close runs. The buffers are
            // null unless Vector was added.
            var ComputedSignal = new BinaryComputedSignal();

            if (Parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAmplitude)
            {
                List<double> values = new List<double>();
                // Left-pads to _numberOfCycles so that the newest samples sit at the end. Example:
                // 10 cycles and 7 samples give 3 zeros followed by the 7 values. Longer vectors
                // are passed whole.
                if (_amplitudeData.Count < _numberOfCycles)
                {
                    int countdif = _numberOfCycles - _amplitudeData.Count;
                    for (int i = 0; i < countdif; i++)
                    {
                        values.Add(0);
                    }
                }
                values.AddRange(_amplitudeData);
                ComputedSignal.AttributeVectors = values.ToArray();


                // SumTimesDuration is set only for amplitude. The angle groups leave it as the new
                // object has it.
                ComputedSignal.MaxValue = _amplitudeMaxValue;
                ComputedSignal.MinValue = _amplitudeMinValue;
                ComputedSignal.SumTimesDuration = _amplitudeSumTimesDuration;
            }

            if (Parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAngle)
            {
                List<double> values = new List<double>();
                // Angles are padded with NaN rather than 0, because 0 is a valid angle.
                if (_angleData.Count < _numberOfCycles)
                {
                    int countdif = _numberOfCycles - _angleData.Count;
                    for (int i = 0; i < countdif; i++)
                    {
                        values.Add(double.NaN);
                    }
                }
                values.AddRange(_angleData);
                ComputedSignal.AttributeVectors = values.ToArray();

                ComputedSignal.MaxValue = _angleMaxValue;
                ComputedSignal.MinValue = _angleMinValue;
            }

            // In-phase and quadrature parameters are served from the phasor angle buffer.
            if (Parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicPhasorAngle || Parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicInPhaseAndQuadrature)
            {
                List<double> values = new List<double>();
                if (_phasorAngleData.Count < _numberOfCycles)
                {
                    int countdif = _numberOfCycles - _phasorAngleData.Count;
                    for (int i = 0; i < countdif; i++)
                    {
                        values.Add(double.NaN);
                    }
                }
                values.AddRange(_phasorAngleData);
                ComputedSignal.AttributeVectors = values.ToArray();

                ComputedSignal.MaxValue = _phasorAngleMaxValue;
                ComputedSignal.MinValue = _phasorAngleMinValue;
            }

            return ComputedSignal;
        }

        public virtual List<SummaryComputedSignal> GetSummaryComputedSignal(StandardMeasurementParameter parameter)
        {
            // Produces one entry per closed summary, with the summary index passed as i. Groups
            // other than the three handled below return an empty list.
            List<SummaryComputedSignal> ComputeSignalList = new List<SummaryComputedSignal>(_statusList.Count);
            double dataToCalculate = double.NaN;
            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAmplitude)
            {
                for (int i = 0; i < _statusList.Count; i++)
                {
                    switch (parameter.Quantity)
                    {
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN:
                            dataToCalculate = _amplitudeMinValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX:
                            dataToCalculate = _amplitudeMaxValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.AvgStdDev:
                            dataToCalculate = _amplitudeAvgValueList[i];
                            break;
                        default:
                            // If any summary has been closed, an unsupported quantity throws
                            // before a list is returned.
                            throw new Exception("Not Valid quantity " + parameter.Quantity );
                    }

                    SummaryComputedSignal summaryData = new SummaryComputedSignal(i, parameter, dataToCalculate);

                    ComputeSignalList.Add(summaryData);
                }
            }

            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAngle)
            {
                for (int i = 0; i < _statusList.Count; i++)
                {
                    // Sentinels left by summaries without a valid angle are replaced with NaN in
                    // the stored list itself, so the change persists for later calls.
                    if (_angleMinValueList[i] == double.MaxValue)
                    {
                        _angleMinValueList[i] = double.NaN;
                    }
                    if (_angleMaxValueList[i] == double.MinValue)
                    {
                        _angleMaxValueList[i] = double.NaN;
                    }
                    // Each angle is paired with the amplitude statistic of the same kind and
                    // summary. For example, QMIN pairs the smallest angle with the smallest
                    // amplitude, which need not come from the same sample.
                    double additionalDateToCalculate = double.NaN;

                    switch (parameter.Quantity)
                    {
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN:
                            dataToCalculate = _angleMinValueList[i];
                            additionalDateToCalculate = _amplitudeMinValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX:
                            dataToCalculate = _angleMaxValueList[i];
                           additionalDateToCalculate = _amplitudeMaxValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.AvgStdDev:
                            dataToCalculate = _angleAvgList[i];
                            additionalDateToCalculate = _amplitudeAvgValueList[i];

                            break;
                        default:
                                throw new Exception("Not Valid Attribute " + parameter.Quantity);
                    }
                    SummaryComputedSignal summaryData = new SummaryComputedSignal(i, parameter, dataToCalculate, additionalDateToCalculate);

                    ComputeSignalList.Add(summaryData);
                }
            }

            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicPhasorAngle)
            {
                for (int i = 0; i < _statusList.Count; i++)
                {
                    // Same sentinel replacement as for the angle lists.
                    if (_phasorAngleMinValueList[i] == double.MaxValue)
                    {
                        _phasorAngleMinValueList[i] = double.NaN;
                    }
                    if (_phasorAngleMaxValueList[i] == double.MinValue)
                    {
                        _phasorAngleMaxValueList[i] = double.NaN;
                    }

                    double additionalDateToCalculate = double.NaN;

                    switch (parameter.Quantity)
                    {
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMIN:
                            dataToCalculate = _phasorAngleMinValueList[i];
                            additionalDateToCalculate = _amplitudeMinValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.QMAX:
                            dataToCalculate = _phasorAngleMaxValueList[i];
                            additionalDateToCalculate = _amplitudeMaxValueList[i];
                            break;
                        case FENROBEX.Data.Measurements.Enums.QuantityEnum.AvgStdDev:
                            dataToCalculate = _phasorAngleAvgList[i];
                            additionalDateToCalculate = _amplitudeAvgValueList[i];

                            break;
                        default:
                            throw new Exception("Not Valid quantity " + parameter.Quantity );
                    }

                    SummaryComputedSignal summaryData = new SummaryComputedSignal(i, parameter, dataToCalculate, additionalDateToCalculate);
                    ComputeSignalList.Add(summaryData);
                }
            }

            return ComputeSignalList;
        }



        /// <summary>
        /// The all-quantities and all-harmonics variants throw for every parameter.
        /// </summary>
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllQuantaties(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
        }

        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
        }


        public AngleComputedSignal GetAngleComputedSignalBinary(StandardMeasurementParameter parameter)
        {

            // Groups not listed below return the signal with its vectors as the constructor left
            // them.
            AngleComputedSignal aggregateData = new AngleComputedSignal(parameter);

            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicAngle ||
                parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicGroupAmplitude ||
                parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicFrequency)
            {
                // Both arrays come from the open summary's buffers, which SummUpVectors fills
                // together, so element k of each belongs to the same sample.
                aggregateData.AngleVector = _angleData.ToArray();
                aggregateData.AmpVector = _amplitudeData.ToArray();
            }

            if (parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicPhasorAngle ||
                parameter.Group == FENROBEX.Data.Measurements.Enums.Group.InterHarmonicInPhaseAndQuadrature)
            {
                aggregateData.AngleVector = _phasorAngleData.ToArray();
                aggregateData.AmpVector = _amplitudeData.ToArray();
            }
            return aggregateData;
        }

        /// <summary>
        /// The angle summary method, the all-harmonics angle method and the summary wave-form
        /// statistics method throw NotImplementedException on every call.
        /// </summary>
        public List<AngleComputedSignal> GetAngleComputedSignalSummary(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public List<AngleComputedSignal> GetBinaryAngleComputedSignalsAllHarmonics(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        public WaveformCycleStatisticsComputedSignal GetSummaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Virtual, so a derived class can supply the binary wave-form statistics; this base class
        /// throws.
        /// </summary>
        public virtual WaveformCycleStatisticsComputedSignal GetBinaryWaveFormCycleStatisticsComputedSignal(StandardMeasurementParameter parameter)
        {
            throw new NotImplementedException();
        }
    }
}
