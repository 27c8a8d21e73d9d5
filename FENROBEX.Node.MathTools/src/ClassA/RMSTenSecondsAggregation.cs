using System;
using System.Linq;

namespace FENROBEX.Node.MathTools.ClassA
{
    /// <summary>
    /// Class for RMS Aggregation TEN SECONDS
    /// It takes values and persist them to Value
    /// </summary>
    public class RMSTenSecondsAggregation
    {
        #region attributes

        #region current group
        /// <summary>
        /// Current ten second window plus a temp window that collects cycles falling past its end
        /// while the current window is already full. The temp window is promoted on the first
        /// AddValue after Clear.
        /// </summary>
        private long _StartTime, _EndTime;
        private long _TenSecondsSyncEndTime;
        private long _TenSecondsSyncStartTime;
        private bool _IsFullGroup;
        private long _Duration;
        private double _SumValues;
        private int _Counter;
        private int _ValidCounter;
        #endregion

        #region temp ten seconds group
        private long _TempStartTime, _TempEndTime;
        private long _TempTenSecondsSyncEndTime;
        private long _TempTenSecondsSyncStartTime;
        private bool _TempIsFullGroup;
        private long _TempDuration;
        private double _TempSumValues;
        private int _TempCounter;
        private int _TempValidCounter;
        #endregion
        #endregion
        /// <summary>
        /// 10 s is 100,000,000 ticks of 100 ns.
        /// </summary>
        readonly long TEN_SECONDS_IN_TICKS = TimeSpan.FromSeconds(10).Ticks; 

        /// <summary>
        /// Empty Ten Seconds Group
        /// </summary>
        public RMSTenSecondsAggregation()           
        {
            _IsFullGroup = false;
            _TenSecondsSyncEndTime = 0;
            _TenSecondsSyncStartTime = 0;
            _Duration = 0;
            _SumValues = 0;
            _Counter = 0;

            _TempTenSecondsSyncEndTime = 0;
            _TempTenSecondsSyncStartTime = 0;
            _TempDuration = 0;
            _TempSumValues = 0;
            _TempCounter = 0;

        }


        /// <summary>
        /// Ading Variables to one Ten Second Group
        /// </summary>
        /// <param name="Value">the Value is Added to sum</param>
        public void AddValue(double Value, long CycleStartTime, long CycleEndTime)
        {

            // First sample of a group: either take over the temp window that is already filled, or
            // align a new window.
            if (_Counter == 0)
            {
                // new datagroup , first sample - we copy temporary values
                if (_TempCounter != 0)
                {
                    _TenSecondsSyncEndTime=_TempTenSecondsSyncEndTime;
                    _TenSecondsSyncStartTime=_TempTenSecondsSyncStartTime;
                    _Duration = _TempDuration;
                    _SumValues = _TempSumValues;
                    _Counter = _TempCounter;
                    _ValidCounter = _TempValidCounter;
                    _SumValues = _TempSumValues;
                    //clear temp variables for safety
                    ClearTemps();

                }
                else //we should count sample
                {
                    long SampleTime;
                    // A cycle straddling the previous window end starts the next window from its
                    // end time, so the new window is not aligned back to the old one.
                    if (CycleStartTime <= _TenSecondsSyncEndTime && CycleEndTime > _TenSecondsSyncEndTime) //the sample is on the border of the previous group, the next group starts from its end time
                    {
                        SampleTime = CycleEndTime;
                    }
                    else
                    {
                        SampleTime = CycleStartTime;
                    }

                    DateTime DT = new DateTime(SampleTime);


                    // Rounds down to a ten second boundary, e.g. 12:00:37.4 gives 12:00:30 to
                    // 12:00:40. Milliseconds are dropped by the DateTime constructor.
                    int Seconds = DT.Second / 10;
                    Seconds *= 10;

                    
                    DateTime DTNew = new DateTime(DT.Year, DT.Month, DT.Day, DT.Hour, DT.Minute, Seconds);

                    _TenSecondsSyncStartTime = DTNew.Ticks;
                    _TenSecondsSyncEndTime = _TenSecondsSyncStartTime + TEN_SECONDS_IN_TICKS;

                    _StartTime = _TenSecondsSyncStartTime;
                    _EndTime = _TenSecondsSyncEndTime;

                    _Duration = 0;
                }
            }
          

            #region add to group

            #region cycle is inside group
            // Both bounds are inclusive, so a cycle ending exactly at the window end still counts
            // and completes the group.
            if (_TenSecondsSyncStartTime <= CycleStartTime && _TenSecondsSyncEndTime >= CycleEndTime)  //New Cut inside group
            {
                // A NaN cycle still adds to _Counter and _Duration but not to the sum, so AvgValue
                // averages valid cycles only.
                if (!Double.IsNaN(Value)) //Cycle With Nan should be ignored
                {
                    _SumValues += Value;
                    _ValidCounter += 1;
                }
                _Counter += 1;
                _Duration += (CycleEndTime - CycleStartTime);
                if (CycleEndTime == _TenSecondsSyncEndTime) //group is full now - last sample inside
                {
                    _EndTime = _TenSecondsSyncEndTime;
                    _IsFullGroup = true;

                }
            }
            #endregion cycle is inside group
            else
            {
                if (_TenSecondsSyncStartTime <= CycleStartTime && CycleEndTime > _TenSecondsSyncEndTime)  //New Cut is oversampling the border (it means the current sample was added to group), should be added to next sample too
                {
                    // When the current group is full, the crossing cycle goes to the temp window.
                    // Otherwise its whole duration completes the current group, but its value is
                    // not summed.
                    if (_IsFullGroup)  //the group is full, but we need to check the temporary groups. it couldn't be full group in two cases
                    //1 - not aggregated yet
                    //2 - no full group
                    {
                        // The temp window is aligned only when empty, from the cycle start time.
                        if (_TempCounter == 0)
                        {
                            long SampleTime;
                            SampleTime = CycleStartTime;


                            DateTime DT = new DateTime(SampleTime);


                            int Seconds = DT.Second / 10;
                            Seconds *= 10;


                            DateTime DTNew = new DateTime(DT.Year, DT.Month, DT.Day, DT.Hour, DT.Minute, Seconds);

                            _TempTenSecondsSyncStartTime = DTNew.Ticks;
                            _TempTenSecondsSyncEndTime = _TempTenSecondsSyncStartTime + TEN_SECONDS_IN_TICKS;
                            _TempStartTime = _TempTenSecondsSyncStartTime;
                            _TempEndTime = _TempTenSecondsSyncEndTime;

                            _TempDuration = 0;
                        }

                        if (_TempTenSecondsSyncStartTime <= CycleStartTime && (_TempTenSecondsSyncEndTime >= CycleEndTime || _TempEndTime==0))  //the new cycle is inside the next period or the beggining of the period before proper aggregation
                        {
                            if (!Double.IsNaN(Value)) //Cycle With Nan should be ignored
                            {
                                _TempSumValues += Value;
                                _TempValidCounter += 1;
                            }
                            _TempCounter += 1;
                            _TempDuration += (CycleEndTime - CycleStartTime);
                        }
                    }
                    else //no full group - it is allowed to add to duration value
                    {
                        _Duration += (CycleEndTime - CycleStartTime);
                        _IsFullGroup = true;
                    }
                }
            }

            #endregion
        }

        /// <summary>
        /// Returns True if Group contains Duration Of 10 Seconds
        /// </summary>
        public bool IsGroupFull
        {
            get
            {
                return _IsFullGroup;
            }
        }

        /// <summary>
        /// Checks If Number Of Values are 0
        /// </summary>
        public bool IsEmpty
        {
            get
            {
                return (_Counter == 0);
            }
        }

        /// <summary>
        /// Returns Avaraged Value
        /// Make Sure That Ten Seconds Group is full
        /// </summary>
        public double AvgValue
        {
            // With no valid cycles this is 0/0, which gives NaN.
            get
            {
                return _SumValues / _ValidCounter;
            }
        }


        /// <summary>
        /// Get Synchronized Start Time (refered to Variable TenSecondsInTicks)
        /// </summary>
        public long StartTime
        {
            get
            {
                return _TenSecondsSyncStartTime;
            }
        }

        /// <summary>
        /// Get Synchronized End Time (refered to Variable TenSecondsInTicks)
        /// </summary>
        public long EndTime
        {
            get
            {
                return _TenSecondsSyncEndTime;
            }
        }

        /// <summary>
        /// Clear Ten Seconds Group
        /// </summary>
        public void Clear()
        {
            // Window times and temp fields are kept. _Duration needs no reset because the next
            // first sample overwrites it on both paths.
            _SumValues = 0;
            _Counter = 0;
            _ValidCounter = 0;

            _IsFullGroup = false;

        }

        /// <summary>
        /// Clear Ten Seconds Temporary Groups
        /// </summary>
        public void ClearTemps()
        {
            // Temp window times are kept; they are realigned when _TempCounter is zero.
            _TempSumValues = 0;
            _TempCounter = 0;
            _TempValidCounter = 0;
            _TempIsFullGroup = false;
        }
        
    }
}
