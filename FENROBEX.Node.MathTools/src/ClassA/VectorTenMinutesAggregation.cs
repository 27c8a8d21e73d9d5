using FENROBEX.Server.Common.Data.Codes;
using System;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Aggregation for A class compatible group lenght 10 minutes.
    /// </summary>
    public class VectorTenMinutesAggregation : AggregationData
    {
        protected bool _IsFullGroup;
        protected long _Duration;
        protected double _SumSin;
        protected double _SumCos;

        /// <summary>
        /// Ctor.
        /// </summary>
        public VectorTenMinutesAggregation()
        {
            _AggregationType = CodesAggregationType.TenMinutes;
            // The group count is a fixed value set here. The base class decides how it is used.
            _NumberOfGroupsInAggregation = 30000;
            _IsFullGroup = false;
            _TenMinutesSyncEndTime = 0;
            _TenMinutesSyncStartTime = 0;
            _Duration = 0;
        }

        /// <summary>
        /// Add a value to the aggregation data object.
        /// </summary>
        /// <param name="Value">Double Value.</param>
        /// <param name="GroupStartTime">Long Group Start Time.</param>
        public override void AddValue(double Value, long GroupStartTime, long GroupEndTime)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Add a value to the aggregation data object.
        /// </summary>
        /// <param name="AmpValue">Double Amplitude Value.</param>
        /// <param name="AngValue">Double Angle Value.</param>
        /// <param name="GroupStartTime">Long Group Start Time.</param>
        /// <param name="GroupEndTime">Long Group End Time.</param>
        public void AddValue(double AmpValue, double AngValue, long GroupStartTime, long GroupEndTime)
        {
            // The first sample of a group sets the synchronized ten-minute boundaries. Clear
            // resets _Counter, so the next sample starts a new group.
            if (_Counter == 0)
            {
                FindeSyncTenMinStartAndEndTimeStamps(GroupStartTime);
                _StartTime = _TenMinutesSyncStartTime;
                _EndTime = _TenMinutesSyncEndTime;
                _Duration = 0;
            }

            // This block takes samples that lie fully inside the group. A group that ends exactly
            // on the boundary marks the group full.
            if (_TenMinutesSyncStartTime <= GroupStartTime)
            {
                if ((_TenMinutesSyncEndTime >= GroupEndTime) || (_EndTime == 0))
                {
                    if (!double.IsNaN(AmpValue) && !double.IsNaN(AngValue))
                    {
                        _SumValues += AmpValue;
                        // Each angle is weighted by its amplitude, so larger amplitudes pull the
                        // mean direction more. Angles are in radians, as Math.Sin and Math.Cos
                        // expect.
                        _SumSin += AmpValue * Math.Sin(AngValue);
                        _SumCos += AmpValue * Math.Cos(AngValue);
                        _AllNans = false;
                        _AllNans = false;
                    }

                        // Samples with NaN still count and add duration, so coverage reflects time
                        // and not only valid values.
                        _Counter++;

                        _Duration += (GroupEndTime - GroupStartTime);
                        if (GroupEndTime == _TenMinutesSyncEndTime)
                        {
                            _IsFullGroup = true;
                        }
                    
                }
            }

            // A sample that runs past the boundary is still added, but it closes the group at
            // once.
            if (_TenMinutesSyncStartTime <= GroupStartTime)
            {
                if (GroupEndTime > _TenMinutesSyncEndTime)
                {
                    if (!double.IsNaN(AmpValue) && !double.IsNaN(AngValue))
                    {
                        _SumValues += AmpValue;
                        _SumSin += AmpValue * Math.Sin(AngValue);
                        _SumCos += AmpValue * Math.Cos(AngValue);
                        _AllNans = false;
                        _AllNans = false;
                    }

                    _Counter++;

                    _Duration += (GroupEndTime - GroupStartTime);
                    _IsFullGroup = true;
                }
            }

            // When the durations add up to more than ten minutes, the group is flagged as an error.
            if (_Duration > TEN_MINUTES_IN_TICKS)
            {
                _Flagd = CodesFlaged.MissingCycles;
            }
        }

        /// <summary>
        /// Go over all the values in aggregations data object
        /// and insert the result into AggregationValue.
        /// </summary>
        public override void Aggregate()
        {
            if (!_AllNans)
            {
                // Atan2 returns a value in [-π, π]. If every sample was NaN, the value stays NaN,
                // as set by Clear.
                _AggregationValue = Math.Atan2(_SumSin, _SumCos);
            }            
        }

        /// <summary>
        /// Property IsGroupFull. Is sum the group have finshed collect all the values.
        /// </summary>
        public override bool IsGroupFull
        {
            get { return _IsFullGroup; }
        }

        /// <summary>
        /// Clear the collected aggregation values.
        /// </summary>
        public override void Clear()
        {
            _SumValues = 0;
            _SumSin = 0;
            _SumCos = 0;
            _Counter = 0;
            _AggregationValue = double.NaN;
            _IsFullGroup = false;
            _TenMinutesSyncEndTime = 0;
            _Flagd = CodesFlaged.OK;
            _AllNans = true;
        }

        public override object Clone()
        {
            VectorTenMinutesAggregation vectorData = new VectorTenMinutesAggregation();
            vectorData._SumSin = _SumSin;
            vectorData._SumCos = _SumCos;
            vectorData._IsFullGroup = _IsFullGroup;
            vectorData._Duration = _Duration;
            AggregationData aggregationData = vectorData;
            BaseClone(ref aggregationData);
            return aggregationData;
        }
    }
}
