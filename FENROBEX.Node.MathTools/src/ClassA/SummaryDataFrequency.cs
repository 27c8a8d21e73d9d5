/*
 * Accumulates frequency values that arrive in batches, each paired with a start and an end tick,
 * and reports the raw values with their times or a single min, max or time-weighted average.
 * AddAttribute must run before SummUp, because its flags decide which figures SummUp updates, and
 * values summed earlier are not counted again later. The two Get methods that return summary
 * signals read the running fields. Reset clears the fields for the next interval but keeps the
 * requested attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Node.Common.Data.Enums;
using FENROBEX.Node.Common.Data;
using FENROBEX.Server.Common.Data.Codes;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Collects frequency probes with start and end ticks and keeps the vector, min/max and
    /// time-weighted average according to the requested attributes.
    /// </summary>
    public class SummaryDataFrequency : ISummaryData
    {
        /// <summary>
        /// Set to Ok in the constructor and in Reset; nothing shown here sets any other value.
        /// </summary>
        private SummaryStatus _Status;

        /// <summary>
        /// Stays null until a Base attribute is added, and SummUp appends to it only in that case.
        /// </summary>
        private List<double> _Data;
        /// <summary>
        /// Start and end ticks are parallel lists, with one entry per summed value in arrival
        /// order.
        /// </summary>
        private List<long> _StartFrequencyList;
        private List<long> _EndFrequencyList;
        private double _MinValue;
        private double _MaxValue;
        /// <summary>
        /// Sum of frequency times duration in seconds, which is divided by _TotalDurationInSeconds
        /// to give the average.
        /// </summary>
        private double _SummFrequency;
        private double _TotalDurationInSeconds;
        private bool _IsVectorNeeded;
        private bool _IsMinMaxNeeded;
        private bool _IsAvgNeeded;

        public SummaryDataFrequency()
        {
            // 3000 is only the starting capacity; the lists grow past it as needed.
            _StartFrequencyList = new List<long>(3000);
            _EndFrequencyList = new List<long>(3000);

            _SummFrequency = 0;
            _TotalDurationInSeconds = 0;
            // Sentinels chosen so that the first summed value always replaces them, e.g. 49.98 is
            // below double.MaxValue and becomes the minimum.
            _MinValue = double.MaxValue;
            _MaxValue = double.MinValue;
            _IsVectorNeeded = false;
            _IsMinMaxNeeded = false;
            _IsAvgNeeded = false;
            _Status = SummaryStatus.Ok;
        }

        public void AddAttribute(CodesAttribute Att)
        {
            // MinEtMax turns on min/max and average together; unknown attributes are ignored.
            switch (Att)
            {
                case CodesAttribute.Base:
                    if (_Data == null)
                    {
                        // Adding Base a second time keeps the existing list and its values.
                        _Data = new List<double>(3000);
                    }
                    _IsVectorNeeded = true;
                    break;
                case CodesAttribute.Min:
                    _IsMinMaxNeeded = true;
                    break;
                case CodesAttribute.Max:
                    _IsMinMaxNeeded = true;
                    break;
                case CodesAttribute.Avg:
                    _IsAvgNeeded = true;
                    break;
                case CodesAttribute.MinMaxAvg:
                    _IsMinMaxNeeded = true;
                    _IsAvgNeeded = true;
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// The three lists must have matching lengths. Start and end times are always kept,
        /// whatever attributes were requested.
        /// </summary>
        public void SummUp(List<double> NewData, List<long> NewStartList, List<long> NewEndList)
        {
            // The average loop reads NewStartList[i] and NewEndList[i] for every index of NewData,
            // so shorter time lists throw ArgumentOutOfRangeException there.
            this._StartFrequencyList.AddRange(NewStartList);
            this._EndFrequencyList.AddRange(NewEndList);
            if (this._IsVectorNeeded)
            {
                this._Data.AddRange(NewData);
            }
            if (this._IsMinMaxNeeded)
            {
                for (int i = 0; i < NewData.Count; i++)
                {
                    // The IsNaN test matters after a Get call has turned an untouched sentinel
                    // into NaN: every comparison with NaN is false, so without it no later value
                    // could replace the NaN.
                    if (this._MinValue > NewData[i] || double.IsNaN(this._MinValue))
                    {
                        this._MinValue = NewData[i];
                    }
                    if (this._MaxValue < NewData[i] || double.IsNaN(this._MaxValue))
                    {
                        this._MaxValue = NewData[i];
                    }
                }
            }
            if (this._IsAvgNeeded)
            {
                for (int i = 0; i < NewData.Count; i++)
                {
                    // Each value is weighted by its span, e.g. 50.1 Hz over 20 ms adds 1.002 to
                    // the sum and 0.02 s to the total.
                    long ProbeDurationInTicks = NewEndList[i] - NewStartList[i];
                    // Ticks are 100 ns units, so 200000 ticks give 0.02 s; an end before its start
                    // gives a negative weight.
                    double ProbeDurationInSeconds = TimeSpan.FromTicks(ProbeDurationInTicks).TotalSeconds;
                    this._SummFrequency += (NewData[i] * ProbeDurationInSeconds);
                    this._TotalDurationInSeconds += ProbeDurationInSeconds;
                }
            }
        }
        /// <summary>
        /// The attribute flags are left as they are, so the same figures are collected in the next
        /// interval.
        /// </summary>
        public void Reset()
        {
            // Restores the sentinels, including when a Get call had replaced them with NaN.
            this._MaxValue = double.MinValue;
            this._MinValue = double.MaxValue;
            // Gives a fresh vector list while vectors stay requested, as the min/max and average
            // requests stay too.
            this._Data = this._IsVectorNeeded ? new List<double>(3000) : null;
            this._StartFrequencyList.Clear();
            this._EndFrequencyList.Clear();
            this._SummFrequency = 0;
            this._TotalDurationInSeconds = 0;
            this._Status = SummaryStatus.Ok;
        }
        //--------
        public List<double> DataVector { get { return _Data; } }
        public List<long> StartTimeVector { get { return _StartFrequencyList; } }
        public List<long> EndTimeVector { get { return this._EndFrequencyList; } }
        public SummaryStatus Status { get { return this._Status; } }
        //----------------

        public BinaryComputedSignal GetBinaryComputedSignal(ParameterCode Parameter)
        {
            BinaryComputedSignal Ret = new BinaryComputedSignal();

            // Without the RawVector attribute _Data is null and the vector is empty.
            Ret.AttributeVectors = _Data == null ? new double[0] : _Data.ToArray();
            Ret.AttributeStartTime = this._StartFrequencyList;
            Ret.AttributeEndTime = this._EndFrequencyList;

            return Ret;
        }
        public SummaryComputedSignal GetSummaryComputedSignal(ParameterCode Parameter)
        {
            // The sentinels become NaN when nothing was summed, and that replacement stays in the
            // fields.
            if (this._MinValue == double.MaxValue)
            {
                this._MinValue = double.NaN;
            }
            if (this._MaxValue == double.MinValue)
            {
                this._MaxValue = double.NaN;
            }
            //------------
            double ReturnValue = double.NaN;
            // Only Min, Max and Avg are accepted here; Base, MinMaxAvg or any other attribute
            // throws.
            switch (Parameter.ParameterAttribute)
            {
                case CodesAttribute.Min:
                    ReturnValue = this._MinValue;
                    break;
                case CodesAttribute.Max:
                    ReturnValue = this._MaxValue;
                    break;
                case CodesAttribute.Avg:
                    // Without any weighted duration, the average stays NaN instead of dividing by
                    // zero.
                    if (this._TotalDurationInSeconds != 0)
                    {
                        ReturnValue = this._SummFrequency / this._TotalDurationInSeconds;
                    }
                    break;
                default:
                    throw new Exception("Not Valid Attribute " + Parameter.ParameterAttribute.ToString());
            }
            //-----------
            SummaryComputedSignal Ret = new SummaryComputedSignal(Parameter, ReturnValue);
            // With nothing summed, both times are reported as 0 rather than read from the empty
            // lists.
            if (_StartFrequencyList.Count == 0)
            {
                Ret.StartTime = 0;
                Ret.EndTime = 0;
            }
            else
            {
                Ret.StartTime = _StartFrequencyList[0];
                // The span runs from the first start to the last end, in the order the values were
                // added.
                Ret.EndTime = _EndFrequencyList[_EndFrequencyList.Count - 1];

            }
            return Ret;
        }
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllAttributes(ParameterCode Parameter)
        {
            // Same sentinel-to-NaN replacement as in GetSummaryComputedSignal, again kept in the
            // fields until Reset.
            if (this._MinValue == double.MaxValue)
            {
                this._MinValue = double.NaN;
            }
            if (this._MaxValue == double.MinValue)
            {
                this._MaxValue = double.NaN;
            }
            //------------
            List<SummaryComputedSignal> Ret = new List<SummaryComputedSignal>(3);
            //------------
            ParameterCode iParameter = (ParameterCode)Parameter.Clone();
            // Each result gets its own clone, so the caller's Parameter keeps its attribute and
            // the results do not share one object.
            iParameter.ParameterAttribute = CodesAttribute.Max;
            // Max and Min are always added, even when min/max was not requested; in that case they
            // come out NaN.
            SummaryComputedSignal Max = new SummaryComputedSignal(iParameter, this._MaxValue);
            Ret.Add(Max);
            //------------
            iParameter = (ParameterCode)Parameter.Clone();
            iParameter.ParameterAttribute = CodesAttribute.Min;
            SummaryComputedSignal Min = new SummaryComputedSignal(iParameter, this._MinValue);
            Ret.Add(Min);
            //------------
            if (this._TotalDurationInSeconds != 0)
            {
                // Reached only when some duration was summed; otherwise the list holds just Max
                // and then Min.
                iParameter = (ParameterCode)Parameter.Clone();
                iParameter.ParameterAttribute = CodesAttribute.Avg;
                double Avg = this._SummFrequency / this._TotalDurationInSeconds;
                SummaryComputedSignal AvgCom = new SummaryComputedSignal(iParameter, Avg);
                Ret.Add(AvgCom);
            }
            //-----------
            return Ret;
        }
        public List<SummaryComputedSignal> GetSummaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            // A frequency summary has no harmonics, so both harmonic queries always throw.
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Frequency");
        }

        public List<BinaryComputedSignal> GetBinaryComputedSignalAllHarmonics(VoltageCurrentCode Parameter)
        {
            throw new NotImplementedException("No All Harmonics Parameters In Summarry Data Frequency");
        }
    }
}
