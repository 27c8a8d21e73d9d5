/*
 * Accumulates per-interval statistics for three inter-harmonic quantities: amplitude, angle and
 * phasor angle. AddAttribute turns on up to three flags and, from their combination, picks one of
 * seven summing methods for each of two delegates, which the two SummUp overloads forward to, so
 * attributes must be added before the first SummUp. Each summing call appends raw values, updates
 * min/max, or adds to a duration-weighted sum of squared amplitude and to amplitude-weighted
 * sine/cosine sums for the angles. The getters turn these fields into results per parameter group,
 * dividing the amplitude sum by DurationInSeconds, which callers set separately, and using Atan2
 * for angle averages. Reset clears the accumulated values so the object can be reused for the next
 * interval.
 */
using System;
using System.Collections.Generic;


using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
        /// <summary>
        /// Collects inter-harmonic amplitude, angle and phasor angle values over an interval and
        /// reports min, max, average and raw vectors as selected by the added attributes.
        /// </summary>
        public class SummaryDataInterHarmonicBase : ISummaryData
        {
            #region Fields
            /// <summary>
            /// Raw amplitudes in call order; null until the Base attribute is added and null again
            /// after every Reset.
            /// </summary>
            protected List<double> _AmplitudeData;
            /// <summary>
            /// Sum of amplitude squared times duration; the getters divide it by DurationInSeconds
            /// for the mean of squares and take the square root for the RMS type.
            /// </summary>
            protected double _AmplitudeSumTimesDuration;
            /// <summary>
            /// Reset starts these at double.MinValue and double.MaxValue; the summary getters
            /// overwrite values still at those extremes with NaN.
            /// </summary>
            protected double _AmplitudeMaxValue;
            protected double _AmplitudeMinValue;


            /// <summary>
            /// Only the full SummUp overload appends here; the amplitude-only overload never
            /// touches the angle fields.
            /// </summary>
            protected List<double> _AngleData;
            protected double _AngleMaxValue;
            protected double _AngleMinValue;
            /// <summary>
            /// Amplitude-weighted sine and cosine sums of the angles; only their direction, taken
            /// with Atan2, is reported, so their common scale does not matter.
            /// </summary>
            protected double _AngleSinSum;
            protected double _AngleCosSum;

            /// <summary>
            /// Phasor angle values follow the same scheme as the angle fields above: raw list,
            /// extremes and weighted sine/cosine sums.
            /// </summary>
            protected List<double> _PhasorAngleData;
            protected double _PhasorAngleMaxValue;
            protected double _PhasorAngleMinValue;
            protected double _PhasorAngleSinSum;
            protected double _PhasorAngleCosSum;

            protected int _Counter;
            /// <summary>
            /// Reset sets Mode to StandardData and Status to Ok; otherwise they change only through
            /// their properties.
            /// </summary>
            protected SummaryMode _Mode;
            protected SummaryStatus _Status;
            /// <summary>
            /// Divisor for the amplitude average; Reset leaves it alone, so it keeps its last value
            /// until set again, and zero makes the average NaN.
            /// </summary>
            private double _DurationInSeconds;

            /// <summary>
            /// These flags are only ever set to true, by AddAttribute, and Reset does not clear
            /// them, so the chosen delegates survive a reset.
            /// </summary>
            protected bool _DoVctor;
            protected bool _DoMinMax;
            protected bool _DoAvg;

            /// <summary>
            /// Picks between the plain mean of the squared amplitude and its square root; any other
            /// value throws NotSupportedException when an average is read with a nonzero duration.
            /// </summary>
            protected AvgCalculationType _AvgType;

            /// <summary>
            /// Both delegates are always set together from the same flag combination, so the two
            /// SummUp overloads always run matching methods.
            /// </summary>
            private delegate_SummUp DelgateSummUp;
            private delegate_SummUpOnlyAmplitude DelgateSummUpOnlyAmplitude;

            /// <summary>
            /// Reset puts the mode back to StandardData; the other values are only set through the
            /// Mode property.
            /// </summary>
            public enum SummaryMode
            {
                StandardData,
                AllNaNs,
                AllZeros,
                AllOnes
            }

            #endregion

            /// <summary>
            /// Base constructor for Summary Data Calss A.
            /// Initializes the Summary Data object and reset all values.
            /// </summary>
            public SummaryDataInterHarmonicBase(AvgCalculationType AvgType)
            {
                // Stored before Reset and not part of the state Reset clears, so the average type
                // stays as given here.
                _AvgType = AvgType;
                // After this a new object has extremes in min/max, zero sums and no lists, so
                // vector storage exists only once Base is added.
                this.Reset();
            }

            /// <summary>
            /// Adds an attribute to the Summary data object.
            /// </summary>
            /// <param name="Attribute">The attribute to add.</param>
            public void AddAttribute(CodesAttribute Attribute)
            {
                // Attributes can only switch flags on, never off, so each call can only widen what
                // is tracked; Min and Max set the same flag, so asking for either tracks both
                // extremes for all three quantities.
                switch (Attribute)
                {
                    // The vector lists are created only when the Vector attribute is added; Reset
                    // sets them back to null, so attributes must be added again after every reset.
                    case CodesAttribute.Base:
                        // The null checks keep values already collected when Base is added twice;
                        // 300 is only the starting capacity and the lists grow beyond it.
                        _DoVctor = true;
                        if (_AmplitudeData == null)
                            _AmplitudeData = new List<double>(300);
                        if (_AngleData == null)
                            _AngleData = new List<double>(300);
                        if (_PhasorAngleData == null)
                            _PhasorAngleData = new List<double>(300);
                        break;
                    case CodesAttribute.Min:
                     
                        _DoMinMax = true;
                        break;
                    case CodesAttribute.Max:
                        _DoMinMax = true;
                        break;
                    case CodesAttribute.Avg:

                        _DoAvg = true;
                        break;
                    // MinMax turns on both min/max and average tracking.
                    case CodesAttribute.MinMaxAvg:
                        _DoMinMax = true;
                        _DoAvg = true;
                        break;
                    // An unrecognised attribute changes no flag, but the selection below still
                    // runs and keeps the method chosen before.
                    default:
                        

                        break;

                }

                // The summing method is chosen from the current flag combination after each
                // attribute; with no flags set no delegate is assigned and SummUp cannot be used.
                if (_DoVctor && !_DoMinMax && !_DoAvg)
                {
                    // Exactly one of the seven blocks matches any non-empty flag set; for example,
                    // adding Avg and then Base first selects SummUpAvarage and then replaces it
                    // with SummUpVectorsAndAvg.
                    this.DelgateSummUp = this.SummUpVectors;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpVectors;
                }

                if (!_DoVctor && _DoMinMax && !_DoAvg)
                {
                    this.DelgateSummUp = this.SummUpMinMax;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpMinMax;
                }

                if (_DoVctor && _DoMinMax && !_DoAvg)
                {
                    this.DelgateSummUp = this.SummUpVectorsAndMinMax;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpVectorsAndMinMax;
                }

                if (!_DoVctor && !_DoMinMax && _DoAvg)
                {
                    this.DelgateSummUp = this.SummUpAvarage;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpAvarage;
                }

                if (_DoVctor && !_DoMinMax && _DoAvg)
                {
                    this.DelgateSummUp = this.SummUpVectorsAndAvg;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpVectorsAndAvg;
                }

                if (!_DoVctor && _DoMinMax && _DoAvg)
                {
                    this.DelgateSummUp = this.SummUpMinMaxAndAvg;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpMinMaxAndAvg;
                }
                
                if (_DoVctor && _DoMinMax && _DoAvg)
                {
                    this.DelgateSummUp = this.SummUpVectorsAndMinMaxAndAvg;
                    this.DelgateSummUpOnlyAmplitude = this.SummUpVectorsAndMinMaxAndAvg;
                }
            }

            #region Delegates SummUp
            /// <summary>
            /// Each delegate has a matching overload set, so one attribute choice selects both the
            /// full and the amplitude-only summing path.
            /// </summary>
            private delegate void delegate_SummUp(double AmpValue, double AngValue, double PhasorAngValue, double Duration);
            private delegate void delegate_SummUpOnlyAmplitude(double AmpValue, double Duration);

            /// <summary>
            /// Adds another value to the Summary Data Calss A
            /// </summary>
            /// <param name="AmpValue">The Value to add.</param>
            /// <param name="AngValue">The Angle to add.</param>
            /// <param name="PhasorAngValue">Angle calculate from Direct method</param>
            /// <param name="Duration">The time that has passed since the laton value added.</param>
            /// <remarks>Do not forget to set all the Attributes before use.</remarks>
            public void SummUp(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                // Forwards to whichever method AddAttribute chose last; Duration only affects the
                // average path.
                DelgateSummUp(AmpValue, AngValue, PhasorAngValue, Duration);
            }

            protected void SummUpVectors(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                // The three lists grow in step on this path, so the same index in each refers to
                // the same call.
                this._AmplitudeData.Add(AmpValue);
                this._AngleData.Add(AngValue);
                this._PhasorAngleData.Add(PhasorAngValue);
            }

            /// <summary>
            /// Duration is ignored here, and each quantity keeps its own extremes, so the minimum
            /// amplitude and the minimum angle may come from different calls.
            /// </summary>
            protected void SummUpMinMax(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                // The NaN checks let a stored NaN be replaced by the next value; a NaN input never
                // wins a plain comparison, so it only takes effect against the start values
                // through these checks.
                if (this._AmplitudeMaxValue < AmpValue || Double.IsNaN(this._AmplitudeMaxValue))
                {
                    this._AmplitudeMaxValue = AmpValue;
                }
                if (this._AmplitudeMinValue > AmpValue || Double.IsNaN(this._AmplitudeMinValue))
                {
                    this._AmplitudeMinValue = AmpValue;
                }

                if (this._AngleMaxValue < AngValue || Double.IsNaN(this._AngleMaxValue))
                {
                    this._AngleMaxValue = AngValue;
                }
                if (this._AngleMinValue > AngValue || Double.IsNaN(this._AngleMinValue))
                {
                    this._AngleMinValue = AngValue;
                }

                if (this._PhasorAngleMaxValue < PhasorAngValue || Double.IsNaN(this._PhasorAngleMaxValue))
                {
                    this._PhasorAngleMaxValue = PhasorAngValue;
                }
                if (this._PhasorAngleMinValue > PhasorAngValue || Double.IsNaN(this._PhasorAngleMinValue))
                {
                    this._PhasorAngleMinValue = PhasorAngValue;
                }
            }

            /// <summary>
            /// Both average overloads are virtual, so a derived class can change how averages are
            /// accumulated while the delegate selection stays the same.
            /// </summary>
            protected virtual void SummUpAvarage(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                // The amplitude is squared and weighted by duration, so the Regular average is a
                // duration-weighted mean of squares and the RootMeanSquared average is its square
                // root.
                this._AmplitudeSumTimesDuration += AmpValue * AmpValue * Duration;

                // Angles go through Math.Sin and Math.Cos, so they are in radians; for example,
                // amplitude 1 at angle 0 and amplitude 3 at pi/2 give a sine sum of 3 and a cosine
                // sum of 1, and Atan2 later returns about 1.249 rad, pulled toward the larger
                // amplitude.
                if (!double.IsNaN(AngValue))
                {
                    // Angles are averaged as amplitude-weighted unit vectors, so 350 and 10
                    // degrees average near 0 rather than 180; a NaN angle adds nothing.
                    this._AngleSinSum += AmpValue * Math.Sin(AngValue);
                    this._AngleCosSum += AmpValue * Math.Cos(AngValue);
                }
                if (!double.IsNaN(PhasorAngValue))
                {
                    this._PhasorAngleSinSum += AmpValue * Math.Sin(PhasorAngValue);
                    this._PhasorAngleCosSum += AmpValue * Math.Cos(PhasorAngValue);
                }
            }

            /// <summary>
            /// The combined methods only chain the single steps; each step writes its own fields,
            /// so their order does not change the results.
            /// </summary>
            protected void SummUpVectorsAndMinMax(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
                SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
            }

            protected void SummUpVectorsAndAvg(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
                SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
            }

            protected void SummUpMinMaxAndAvg(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
                SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
            }

            protected void SummUpVectorsAndMinMaxAndAvg(double AmpValue, double AngValue, double PhasorAngValue, double Duration)
            {
                SummUpVectors(AmpValue, AngValue, PhasorAngValue, Duration);
                SummUpMinMax(AmpValue, AngValue, PhasorAngValue, Duration);
                SummUpAvarage(AmpValue, AngValue, PhasorAngValue, Duration);
            }
            #endregion

            #region SummUp OnlyAmplitude
            /// <summary>
            /// Adds another amplitude value to the Summary Data Calss A
            /// </summary>
            /// <param name="AmpValue">The Value to add.</param>
            /// <param name="Duration">The time that has passed since the laton value added.</param>
            /// <remarks>Do not forget to set all the Attributes before use.</remarks>
            public void SummUp(double AmpValue, double Duration)
            {
                // On this path the angle fields stay as Reset left them, so the angle min/max
                // getters report NaN and the angle averages come from zero sums.
                DelgateSummUpOnlyAmplitude(AmpValue, Duration);
            }




            /// <summary>
            /// Only the amplitude list is filled on this path, so the angle lists keep fewer
            /// entries than the amplitude list.
            /// </summary>
            protected void SummUpVectors(double AmpValue, double Duration)
            {
                this._AmplitudeData.Add(AmpValue);
            }

            protected void SummUpMinMax(double AmpValue, double Duration)
            {
                // Same NaN handling as the full overload, applied to the amplitude alone.
                if (this._AmplitudeMaxValue < AmpValue || Double.IsNaN(this._AmplitudeMaxValue))
                {
                    this._AmplitudeMaxValue = AmpValue;
                }
                if (this._AmplitudeMinValue > AmpValue || Double.IsNaN(this._AmplitudeMinValue))
                {
                    this._AmplitudeMinValue = AmpValue;
                }
            }

            protected virtual void SummUpAvarage(double AmpValue, double Duration)
            {
                // Same weighting as the full path; a call with Duration 0 leaves the sum
                // unchanged.
                this._AmplitudeSumTimesDuration += AmpValue * AmpValue * Duration;
            }

            protected void SummUpVectorsAndMinMax(double AmpValue, double Duration)
            {
                SummUpVectors(AmpValue, Duration);
                SummUpMinMax(AmpValue, Duration);
            }

            protected void SummUpVectorsAndAvg(double AmpValue, double Duration)
            {
                SummUpVectors(AmpValue, Duration);
                SummUpAvarage(AmpValue, Duration);
            }

            protected void SummUpMinMaxAndAvg(double AmpValue, double Duration)
            {
                SummUpMinMax(AmpValue, Duration);
                SummUpAvarage(AmpValue, Duration);
            }

            protected void SummUpVectorsAndMinMaxAndAvg(double AmpValue, double Duration)
            {
                SummUpVectors(AmpValue, Duration);
                SummUpMinMax(AmpValue, Duration);
                SummUpAvarage(AmpValue, Duration);
            }

            #endregion
            /// <summary>
            /// Resets the Summary Data Object for next aggregation use.
            /// </summary>
            public void Reset()
            {
                // Min and max start at the opposite extremes so the first value replaces both; the
                // getters turn untouched extremes into NaN.
                this._AmplitudeMaxValue = double.MinValue;
                this._AmplitudeMinValue = double.MaxValue;
                this._AmplitudeData = null;
                this._AmplitudeSumTimesDuration = 0.0;

                this._AngleMaxValue = double.MinValue;
                this._AngleMinValue = double.MaxValue;
                this._AngleData = null;
                this._AngleSinSum = 0.0;
                this._AngleCosSum = 0.0;

                this._PhasorAngleMaxValue = double.MinValue;
                this._PhasorAngleMinValue = double.MaxValue;
                this._PhasorAngleData = null;
                this._PhasorAngleSinSum = 0.0;
                this._PhasorAngleCosSum = 0.0;

                // Flags, delegates, the average type and DurationInSeconds are not reset, so the
                // same summing method runs after Reset.
                this._Counter = 0;
                this._Mode = SummaryMode.StandardData;
                this._Status = SummaryStatus.Ok;
            }

            #region Abstract Get methods

            public SummaryMode Mode
            {
                get { return _Mode; }
                set { _Mode = value; }
            }
            public SummaryStatus Status
            {
                get { return _Status; }
                set { _Status = value; }
            }

            /// <summary>
            /// Should be set to the interval length before averages are read; if it equals the sum
            /// of the Duration arguments, the amplitude average is a true duration-weighted mean.
            /// </summary>
            public double DurationInSeconds
            {
                get { return _DurationInSeconds; }
                set { _DurationInSeconds = value; }
            }
            #endregion
            #region Get Methods Delegates
            #region Abstract methods


            /// <summary>
            /// Unlike the summary getters, this passes min/max fields as they are, so with no
            /// values summed they hold double.MinValue and double.MaxValue unless a summary getter
            /// has already replaced them with NaN.
            /// </summary>
            public virtual BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
            {
                BinaryComputedSignal result = new BinaryComputedSignal();


                if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
                {
                    // This reads the vector lists directly, which exist only after the Vector
                    // attribute was added.
                    result.AttributeVectors =  this._AmplitudeData.ToArray();
                    result.MaxValue = this._AmplitudeMaxValue;
                    result.MinValue = this._AmplitudeMinValue;
                    // The raw sum is handed over undivided, leaving the division by duration to
                    // the receiver.
                    result.SumTimesDuration = this._AmplitudeSumTimesDuration;
                }

                if (Parameter.Group == CodesGroup.InterHarmonicAngle)
                {
                    result.AttributeVectors = this._AngleData.ToArray();
                    result.MaxValue = this._AngleMaxValue;
                    result.MinValue = this._AngleMinValue;
                }

                // FundamentalPhasorAngle shares the phasor angle fields here; any other group
                // returns the object with its defaults.
                if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle || Parameter.Group == CodesGroup.FundamentalPhasorAngle)
                {
                    result.AttributeVectors = this._PhasorAngleData.ToArray();
                    result.MaxValue = this._PhasorAngleMaxValue;
                    result.MinValue = this._PhasorAngleMinValue;
                }
                return result;
            }

            /// <summary>
            /// The value starts as NaN, so a group matched by none of the blocks below still yields
            /// a signal with a NaN value.
            /// </summary>
            public virtual SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
            {
                double result = double.NaN;

                SummaryComputedSignal result2;


                if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
                {

                    // Untouched start values are replaced by NaN in the fields themselves, so
                    // later reads and further summing see NaN.
                    if (this._AmplitudeMinValue == double.MaxValue)
                        this._AmplitudeMinValue = double.NaN;
                    if (this._AmplitudeMaxValue == double.MinValue)
                        this._AmplitudeMaxValue = double.NaN;

                    switch (Parameter.ParameterAttribute)
                    {
                        case CodesAttribute.Min:
                            result = this._AmplitudeMinValue;

                            break;
                        case CodesAttribute.Max:
                            result = this._AmplitudeMaxValue;
                            break;
                        case CodesAttribute.Avg:
                            // A zero duration gives NaN for the average instead of a division by
                            // zero.
                            if (this._DurationInSeconds != 0)
                            {
                                switch (this._AvgType)
                                {
                                    case AvgCalculationType.Arithmetic:

                                        // For example, amplitudes 2 and 4 each over 1 second with
                                        // a duration of 2 give 10 here and 3.162 for
                                        // RootMeanSquared.
                                        result = (this._AmplitudeSumTimesDuration / this._DurationInSeconds);
                                        break;

                                    case AvgCalculationType.RMS:

                                        result = this._AmplitudeSumTimesDuration / this._DurationInSeconds;
                                        result = Math.Sqrt(result);
                                        break;

                                    default:
                                        // Other average types throw only when an average is
                                        // actually requested with a nonzero duration.
                                        throw new NotSupportedException();
                                }
                                if (result == double.MaxValue || result == double.MinValue)
                                    result = double.NaN;
                            }
                            else
                                result = double.NaN;
                            break;
                        default:
                            // Attributes such as Base or MinMaxAvg are rejected here; only Min,
                            // Max and Avg produce a value.
                            throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
                    }
                }

                if (Parameter.Group == CodesGroup.InterHarmonicAngle)
                {

                    if (this._AngleMinValue == double.MaxValue)
                        this._AngleMinValue = double.NaN;
                    if (this._AngleMaxValue == double.MinValue)
                        this._AngleMaxValue = double.NaN;

                    // With no angles summed, both sums are zero and Math.Atan2(0, 0) returns 0, so
                    // Avg gives an angle derived from 0 rather than NaN.
                    switch (Parameter.ParameterAttribute)
                    {
                        case CodesAttribute.Min:
                            result = this._AngleMinValue;
                            break;
                        case CodesAttribute.Max:
                            result = this._AngleMaxValue;
                            break;
                        case CodesAttribute.Avg:
                            // Atan2 of the summed sine and cosine gives the direction of the
                            // summed vector, then it is mapped into the 0 to 2 pi range.
                            result = Math.Atan2(this._AngleSinSum, this._AngleCosSum);
                            result = MathProcessor.GetAngleBetweenZeroAnd2PI(result);

                            if (result == double.MaxValue || result == double.MinValue)
                                result = double.NaN;
                            break;
                        default:
                            throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
                    }
                }

                // The angle-of-change group is only handled by the binary getter; here it leaves
                // the result NaN.
                if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle)
                {

                    if (this._PhasorAngleMinValue == double.MaxValue)
                        this._PhasorAngleMinValue = double.NaN;
                    if (this._PhasorAngleMaxValue == double.MinValue)
                        this._PhasorAngleMaxValue = double.NaN;

                    switch (Parameter.ParameterAttribute)
                    {
                        case CodesAttribute.Min:
                            result = this._PhasorAngleMinValue;
                            break;
                        case CodesAttribute.Max:
                            result = this._PhasorAngleMaxValue;
                            break;
                        case CodesAttribute.Avg:
                            result = Math.Atan2(this._PhasorAngleSinSum, this._PhasorAngleCosSum);
                            result = MathProcessor.GetAngleBetweenZeroAnd2PI(result);

                            if (result == double.MaxValue || result == double.MinValue)
                                result = double.NaN;
                            break;
                        default:
                            throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
                    }
                }

                // The result is paired with the caller's own parameter code, whatever attribute it
                // carries.
                result2 = new SummaryComputedSignal(Parameter, result);

                return result2;
            }

            /// <summary>
            /// Returns Max, Min and Avg in that order for a matching group, each with a cloned
            /// parameter carrying its own attribute, so the caller's Parameter is not modified; any
            /// other group, FundamentalPhasorAngle included, gives an empty list.
            /// </summary>
            public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
            {
                List<SummaryComputedSignal> result = new List<SummaryComputedSignal>(3);

                if (Parameter.Group == CodesGroup.InterHarmonicAmplitude)
                {
                    if (this._AmplitudeMinValue == double.MaxValue)
                        this._AmplitudeMinValue = double.NaN;
                    if (this._AmplitudeMaxValue == double.MinValue)
                        this._AmplitudeMaxValue = double.NaN;

                    ParameterCode PC_Max = (ParameterCode)Parameter.Clone();
                    PC_Max.ParameterAttribute = CodesAttribute.Max;
                    SummaryComputedSignal SCS_Max = new SummaryComputedSignal(PC_Max, this._AmplitudeMaxValue);
                    result.Add(SCS_Max);


                    ParameterCode PC_Min = (ParameterCode)Parameter.Clone();
                    PC_Min.ParameterAttribute = CodesAttribute.Min;
                    SummaryComputedSignal SCS_Min = new SummaryComputedSignal(PC_Min, this._AmplitudeMinValue);
                    result.Add(SCS_Min);


                    double dSCSavg = double.NaN;

                    // The average entry is always added, NaN when no duration was set.
                    if (DurationInSeconds != 0)
                    {
                        // Same calculation as the single-value getter, but the result is not
                        // checked against the double extremes.
                        switch (this._AvgType)
                        {
                            case AvgCalculationType.Arithmetic:
                                dSCSavg = (this._AmplitudeSumTimesDuration / this._DurationInSeconds);

                                break;

                            case AvgCalculationType.RMS:
                                dSCSavg = (this._AmplitudeSumTimesDuration / this._DurationInSeconds);
                                dSCSavg = Math.Sqrt(dSCSavg);

                                break;
                            default:
                                throw new NotSupportedException();
                        }

                    }
                    ParameterCode PC_Avg = (ParameterCode)Parameter.Clone();
                    PC_Avg.ParameterAttribute = CodesAttribute.Avg;
                    SummaryComputedSignal SCS_Avg = new SummaryComputedSignal(PC_Avg, dSCSavg);
                    result.Add(SCS_Avg);

                }

                if (Parameter.Group == CodesGroup.InterHarmonicAngle)
                {
                    if (this._AngleMinValue == double.MaxValue)
                        this._AngleMinValue = double.NaN;
                    if (this._AngleMaxValue == double.MinValue)
                        this._AngleMaxValue = double.NaN;

                    ParameterCode PC_Max = (ParameterCode)Parameter.Clone();
                    PC_Max.ParameterAttribute = CodesAttribute.Max;
                    SummaryComputedSignal SCS_Max = new SummaryComputedSignal(PC_Max, this._AngleMaxValue);
                    result.Add(SCS_Max);


                    ParameterCode PC_Min = (ParameterCode)Parameter.Clone();
                    PC_Min.ParameterAttribute = CodesAttribute.Min;
                    SummaryComputedSignal SCS_Min = new SummaryComputedSignal(PC_Min, this._AngleMinValue);
                    result.Add(SCS_Min);


                    // Unlike the single-value getter, the angle average here is not checked
                    // against the double extremes.
                    ParameterCode PC_Avg = (ParameterCode)Parameter.Clone();
                    PC_Avg.ParameterAttribute = CodesAttribute.Avg;
                    double x = double.NaN;
                    x = Math.Atan2(this._AngleSinSum, this._AngleCosSum);
                    x = MathProcessor.GetAngleBetweenZeroAnd2PI(x);

                    SummaryComputedSignal SCS_Avg = new SummaryComputedSignal(PC_Avg, x);
                    result.Add(SCS_Avg);
                }

                // Same steps as the angle group, using the phasor angle fields.
                if (Parameter.Group == CodesGroup.InterHarmonicPhasorsAngle)
                {
                    if (this._PhasorAngleMinValue == double.MaxValue)
                        this._PhasorAngleMinValue = double.NaN;
                    if (this._PhasorAngleMaxValue == double.MinValue)
                        this._PhasorAngleMaxValue = double.NaN;

                    ParameterCode PC_Max = (ParameterCode)Parameter.Clone();
                    PC_Max.ParameterAttribute = CodesAttribute.Max;
                    SummaryComputedSignal SCS_Max = new SummaryComputedSignal(PC_Max, this._PhasorAngleMaxValue);
                    result.Add(SCS_Max);


                    ParameterCode PC_Min = (ParameterCode)Parameter.Clone();
                    PC_Min.ParameterAttribute = CodesAttribute.Min;
                    SummaryComputedSignal SCS_Min = new SummaryComputedSignal(PC_Min, this._PhasorAngleMinValue);
                    result.Add(SCS_Min);


                    ParameterCode PC_Avg = (ParameterCode)Parameter.Clone();
                    PC_Avg.ParameterAttribute = CodesAttribute.Avg;
                    double x = double.NaN;
                    x = Math.Atan2(this._PhasorAngleSinSum, this._PhasorAngleCosSum);
                    x = MathProcessor.GetAngleBetweenZeroAnd2PI(x);

                    SummaryComputedSignal SCS_Avg = new SummaryComputedSignal(PC_Avg, x);
                    result.Add(SCS_Avg);
                }



                return result;
            }
            #endregion

            /// <summary>
            /// Both all-harmonics getters always throw NotImplementedException, so callers must not
            /// request all-harmonics results from this type.
            /// </summary>
            public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
            {
                throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
            }
            public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
            {
                throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Class A");
            }
            #endregion
        }


    
}
