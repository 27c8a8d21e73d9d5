/*
 * Models a weekly time-of-use schedule. A group holds one record per day position, each record
 * holds a list of day parts, and each part maps a span of clock time in hours and minutes to a
 * tariff. Lookups turn a timestamp into a day position relative to the configured week start, then
 * scan that day's parts for the first part that covers the minute. GetCost applies this to a
 * series of readings: each value is multiplied by its tariff price and summed into buckets keyed
 * by billing date. DayStructureValueData separately pairs an id and a start time with a tariff.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Data.TOU.Enums;
using FENROBEX.Data.TOU.Utils;
using XMLStreamer = FENROBEX.Data.TOU.Utils.XMLStreamer;
using TelroLor;

namespace FENROBEX.Data.TOU.Item
{
    /// <summary>
    /// Weekly schedule of day records; the day position for a timestamp is computed from
    /// _weekStartsAt, not taken directly from DayOfWeek.
    /// </summary>
    public class DailyGroupData : BaseGroupData, IEquatable<DailyGroupData>
    {
        /// <summary>
        /// Holds seven entries after construction, and SetDay can append more; an entry can become
        /// null when SetDay or the week-structure setter receives a record that is not a
        /// DailyRecordData.
        /// </summary>
        private List<DailyRecordData> _DaysCollection;
        private GroupType _GroupType;
        /// <summary>
        /// Passed with each timestamp's DayOfWeek to DateTimeManipulations.GetIndexOfDay, so the
        /// same weekday can land at different positions in groups with different week starts.
        /// </summary>
        private DayType _weekStartsAt;
        public GroupType GroupType
        {
            get { return _GroupType; }
            set { _GroupType = value; }
        }
        public List<DailyRecordData> DayCollection
        {
            get { return _DaysCollection; }
            set { _DaysCollection = value; }
        }

        /// <summary>
        /// Fills every position with an empty record so that indexing by day position never runs
        /// past the list; DaysSetNumber defaults to 2 here, as in the id/name constructor.
        /// </summary>
        public DailyGroupData(DayType weekStartsAt)
        {
            _DaysCollection = new List<DailyRecordData>(BaseGroupData.NUMBER_OF_DAYS_A_WEEK);

            for (int i = 0; i < BaseGroupData.NUMBER_OF_DAYS_A_WEEK; i++)
                _DaysCollection.Add(new DailyRecordData());

            DaysSetNumber = 2;
            _weekStartsAt = weekStartsAt;
        }

        /// <summary>
        /// This constructor sets the group type and the start of the week from its parameters.
        /// </summary>
        public DailyGroupData(int id, string name, GroupType groupType,DayType weekStartsAt)
            : base(id, name)
        {
            _DaysCollection = new List<DailyRecordData>(BaseGroupData.NUMBER_OF_DAYS_A_WEEK);
            for (int i = 0; i < BaseGroupData.NUMBER_OF_DAYS_A_WEEK; i++)
                _DaysCollection.Add(new DailyRecordData());
            DaysSetNumber = 2;
            _GroupType = groupType;
            _weekStartsAt = weekStartsAt;
        }

        /// <summary>
        /// Same day setup as the other constructors, but the caller supplies DaysSetNumber and no
        /// group type is set.
        /// </summary>
        public DailyGroupData(int daysSetNumber, DayType weekStartsAt)
        {
            _DaysCollection = new List<DailyRecordData>(BaseGroupData.NUMBER_OF_DAYS_A_WEEK);

            for (int i = 0; i < BaseGroupData.NUMBER_OF_DAYS_A_WEEK; i++)
                _DaysCollection.Add(new DailyRecordData());

            DaysSetNumber = daysSetNumber;
            _weekStartsAt = weekStartsAt;
        }

        /// <summary>
        /// Grows the list with empty records up to the requested index before storing. For example,
        /// with 7 entries and day 9, positions 7, 8 and 9 are added and 9 is then overwritten. The
        /// 'as' cast stores null for a record of another type, which DayExists then reports as
        /// false.
        /// </summary>
        public override void SetDay(int day, BaseRecordData dayRec)
        {
            if (_DaysCollection.Count <= day)
            {
                for (int i = _DaysCollection.Count; i <= day; i++)
                    _DaysCollection.Add(new DailyRecordData());
            }

            _DaysCollection[day] = dayRec as DailyRecordData;
        }

        /// <summary>
        /// The same record instance is shared by every day it is assigned to. Weekdays are indexes
        /// 0 to 4 and weekends are 5 to 6.
        /// </summary>
        internal void SetDaysAccordingWeekStructure(XMLStreamer.WeekStructureEnum weekStructure,
                                            XMLStreamer.WeekStructureEnum weekdaysWeekend, 
                                            BaseRecordData dayRec)
        {
            switch (weekStructure)
            {
                case XMLStreamer.WeekStructureEnum.AllDaysIdentical:
                    for (int i = 0; i < NUMBER_OF_DAYS_A_WEEK; i++)
                        _DaysCollection[i] = dayRec as DailyRecordData;
                    break;

                case XMLStreamer.WeekStructureEnum.WeekdaysAndWeekends:
                    switch (weekdaysWeekend)
                    {
                        case XMLStreamer.WeekStructureEnum.Weekdays:
                            // NUMBER_OF_DAYS_A_WEEK - 2 makes the weekday loop stop before index
                            // 5, where the weekend block begins.
                            for (int i = 0; i < NUMBER_OF_DAYS_A_WEEK -2; i++)
                                _DaysCollection[i] = dayRec as DailyRecordData;
                            break;

                        case XMLStreamer.WeekStructureEnum.Weekends:
                            for (int i = 5; i <= 6; i++)
                                _DaysCollection[i] = dayRec as DailyRecordData;
                            break;
                    }
                    break;
            }
        }

        /// <summary>
        /// No bounds check: a day outside the list throws ArgumentOutOfRangeException, and an entry
        /// cleared by SetDay comes back as null.
        /// </summary>
        public DailyRecordData GetDailyRecord(int day)
        {
            return _DaysCollection[day];
        }

        /// <summary>
        /// Reports only whether the slot holds a record; an index past the list throws instead of
        /// returning false.
        /// </summary>
        public bool DayExists(int day)
        {
            return (_DaysCollection[day] != null);
        }

        /// <summary>
        /// Returns the priced amount per billing date. Readings with NaN values, readings outside
        /// the shift, readings whose day position has no record, and readings that no day part
        /// covers are all skipped, so a bucket can be missing. When selectedTariff is given, only
        /// parts whose tariff ID matches it add to the sum. Example: a value of 2.5 at 14:30, where
        /// the 08:00–16:59 part has a price of 0.2, adds 0.5 to that billing date's bucket.
        /// </summary>
        internal Dictionary<DateTime, double> GetCost(List<Tuple<DateTime, double>> effectiveValues,
                                                        TariffData selectedTariff,
                                                        ShiftData shift,int billingDate)
        { 
            Dictionary<DateTime, double> prices = new Dictionary<DateTime, double>();
            foreach (var value in effectiveValues)
            {
                DateTime date = value.Item1;
                if(double.IsNaN(value.Item2))
                {
                    continue;
                }
                // Several readings that map to the same billing date add into one entry rather
                // than replacing each other.
                DateTime closestBillingDate = TOUCostUtils.GetClosestBillingDate(value.Item1, billingDate);
                if (shift == null || shift.IsTimeStampInShift(date.Hour, date.Minute))
                {
                    HoursAndMinutesData hoursMinutes = new HoursAndMinutesData(date.Hour, date.Minute);
                    int index = DateTimeManipulations.GetIndexOfDay(date.DayOfWeek, _weekStartsAt);
                    // Guards against a group whose list is shorter than the computed position,
                    // which SetDay growth alone cannot ensure.
                    if(_DaysCollection.Count > index)
                    {
                        DailyRecordData currentDay = _DaysCollection[index];
                        TariffData tariff = null;
                        foreach(var part in currentDay.DayPartCollection)
                        {
                            // Here End must not be earlier than the time, so both ends are
                            // inclusive, [Start, End].
                            if(part.Start.CompareTo(hoursMinutes) <= 0 &&
                                part.End.CompareTo(hoursMinutes) >= 0)
                            {
                                tariff = part.Tariff;
                                break;
                            }
                        }
                        if(tariff != null)
                        {
                            // Both branches do the same accumulation; they differ only in whether
                            // the tariff's ID must match the selected tariff before the amount is
                            // added.
                            if (selectedTariff == null)
                            {
                                if (prices.ContainsKey(closestBillingDate))
                                {
                                    prices[closestBillingDate] += value.Item2 * tariff.GetPrice(date);
                                }
                                else
                                {
                                    prices[closestBillingDate] = value.Item2 * tariff.GetPrice(date);
                                }
                            }
                            else if (selectedTariff != null && selectedTariff.ID == tariff.ID)
                            {
                                if (prices.ContainsKey(closestBillingDate))
                                {
                                    prices[closestBillingDate] += value.Item2 * tariff.GetPrice(date);
                                }
                                else
                                {
                                    prices[closestBillingDate] = value.Item2 * tariff.GetPrice(date);
                                }
                            }
                        }
                    }
                }
            }
            return prices;
        }

        /// <summary>
        /// True when some part covers the minute and either no tariff is given or the covering
        /// part's tariff has the same ID. Parts are tested with IsInPart, which excludes the End
        /// minute, unlike GetCost, which includes it.
        /// </summary>
        public override bool HasValidTariff(DateTime timeSamp, TariffData tariff, double total)
        {
            HoursAndMinutesData hoursMinutes = new HoursAndMinutesData(timeSamp.Hour, timeSamp.Minute);
            int index = DateTimeManipulations.GetIndexOfDay(timeSamp.DayOfWeek, _weekStartsAt);
            if (_DaysCollection.Count > index)
            {
                foreach (var part in _DaysCollection[index].DayPartCollection)
                {
                    if (part.IsInPart(hoursMinutes))
                    {
                        if (tariff != null)
                        {
                            if (part.Tariff.ID == tariff.ID)
                            {
                                return true;
                            }
                        }
                        else
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns the tariff of the first part, in list order, that covers the minute under
        /// IsInPart's rule that excludes the End minute; it returns null when no part covers the
        /// minute or the position is out of range.
        /// </summary>
        public override TariffData GetTariff(DateTime timeSamp, double value, double total)
        {
            HoursAndMinutesData hoursMinutes = new HoursAndMinutesData(timeSamp.Hour, timeSamp.Minute);
            int index = DateTimeManipulations.GetIndexOfDay(timeSamp.DayOfWeek,_weekStartsAt);
            if (_DaysCollection.Count > index)
            {
                foreach (var part in _DaysCollection[index].DayPartCollection)
                {
                    if (part.IsInPart(hoursMinutes))
                    {
                        return part.Tariff;
                    }
                }
            }
            return null;
        }

        /// <summary>
        /// Position 5 is the first of the two weekend positions filled by
        /// SetDaysAccordingWeekStructure.
        /// </summary>
        internal DailyRecordData GetDataOfFirstDayOfWeekend(DayType weekStartsAt)
        {
            if ((_DaysCollection != null) && (_DaysCollection[5] != null))
            {
                return _DaysCollection[5];
            }

            return null;
        }

        /// <summary>
        /// Returns whatever record sits at position 0, or null when the list is missing or empty.
        /// </summary>
        internal DailyRecordData GetDataOfFirstDayOfWeek()
        {
            if (_DaysCollection != null && _DaysCollection.Count > 0)
            {
                return _DaysCollection[0];
            }
            return null;
        }

        /// <summary>
        /// Groups count as equal when they have the same ID and the same number of days and each
        /// day record is equal; GroupType, name and week start are not compared. The record
        /// comparison sorts both records' part lists as a side effect.
        /// </summary>
        public bool Equals(DailyGroupData other)
        {
            int daysCount = _DaysCollection.Count;
            if (other.DayCollection.Count != _DaysCollection.Count)
                return false;
            if (ID != other.ID)
                return false;

            for (int dayIndex = 0; dayIndex < daysCount; dayIndex++)
            {
                if (_DaysCollection[dayIndex].Equals(other.DayCollection[dayIndex]) == false)
                    return false;
            }
            return true;
        } 
    }

    /// <summary>
    /// One day's schedule: a list of day parts, each pairing a clock span with a tariff. Several
    /// lookups sort this list in place.
    /// </summary>
    public class DailyRecordData : BaseRecordData, IEquatable<DailyRecordData>
    {
        private List<DayPartData> _DayPartCollection;

        public DailyRecordData()
        {
            _DayPartCollection = new List<DayPartData>();
        }

        /// <summary>
        /// Copies the incoming list into a new list, so later adds to the caller's list do not
        /// reach this record, although the part objects themselves are shared.
        /// </summary>
        public DailyRecordData(string name, List<DayPartData> dayPartDataList)
        {
            Name = name;
            _DayPartCollection = new List<DayPartData>(dayPartDataList);
        }

        public List<DayPartData> DayPartCollection
        {
            get { return _DayPartCollection; }
            set { _DayPartCollection = value; }
        }

        /// <summary>
        /// Throws ArgumentNullException if the start, end or tariff is missing. The new part is
        /// appended without sorting or overlap checks, so IsDayValid is the place where ordering
        /// and contiguity are checked.
        /// </summary>
        public void AddPeriodTimeAndPrice(HoursAndMinutesData startTime, 
                    HoursAndMinutesData endTime, TariffData tariff)
        {
            if((startTime == null) || (endTime == null) || (tariff == null))
                throw new ArgumentNullException();

            var dayPart = new DayPartData(startTime, endTime, tariff);
            _DayPartCollection.Add(dayPart);
        }

        /// <summary>
        /// Builds a new part from the given part's fields instead of storing the given object; a
        /// null dayPart fails when its fields are read.
        /// </summary>
        public void AddPeriodTimeAndPrice(DayPartData dayPart)
        {
            AddPeriodTimeAndPrice(dayPart.Start, dayPart.End, dayPart.Tariff);
        }

        /// <summary>
        /// Unlike the group lookups, this one uses isInPeriod, which allows spans that wrap past
        /// midnight. It returns TariffData.Empty rather than null when nothing matches.
        /// </summary>
        public TariffData GetPriceByTimeInterval(HoursAndMinutesData time)
        {
            foreach (DayPartData part in _DayPartCollection)
            {
                    if (isInPeriod(part.Start, part.End, time))
                    {
                        return part.Tariff;
                    }
            }
            return TariffData.Empty;
        }

        /// <summary>
        /// A day is valid when its parts, sorted by start time, form an unbroken chain, with each
        /// part starting exactly one minute after the previous part ends. For example, 00:00–07:59
        /// followed by 08:00–23:59 passes; 08:01 leaves a gap and 07:30 overlaps, and both fail.
        /// Only the joins between neighbouring parts are tested, and the sort reorders the stored
        /// list.
        /// </summary>
        public bool IsDayValid()
        {
            // No work done on this day
            if (_DayPartCollection.Count == 0)
            {
                return true;
            }

            // Sorting by start time
            _DayPartCollection.Sort();

            // Verify parts are not overlapped,
            HoursAndMinutesData temp = new HoursAndMinutesData(_DayPartCollection[0].End.Hours,
                _DayPartCollection[0].End.Minutes);
            // temp carries the previous part's end, advanced one minute, and is then compared with
            // the current part's start.
            for (int index = 1; index < _DayPartCollection.Count; index++)
            {
                HoursAndMinutesData currStart = new HoursAndMinutesData(_DayPartCollection[index].Start.Hours,
                _DayPartCollection[index].Start.Minutes);
                temp.AddMinutes(1);
                if (currStart.CompareTo(temp) != 0)
                {
                    return false;
                }

                temp.Set(_DayPartCollection[index].End.Hours, _DayPartCollection[index].End.Minutes);
            }

            return true;
        }

        public void SortCollection()
        {
            _DayPartCollection.Sort();
        }

        /// <summary>
        /// Both bounds are inclusive. When start is not before end, the span wraps past midnight:
        /// 22:00–06:00 matches 23:30 through the start test and 05:00 through the end test, but not
        /// 12:00. Equal start and end therefore match every time.
        /// </summary>
        private bool isInPeriod(HoursAndMinutesData startTime, 
                                HoursAndMinutesData endTime,
                                HoursAndMinutesData time)
        {
            if (startTime.CompareTo(endTime) < 0) {
                if( (startTime.CompareTo(time) <= 0) && 
                    (endTime.CompareTo(time) >= 0) ) {
                    return true;
                }
            } else {
                if (startTime.CompareTo(time) <= 0) {
                    return true;
                } else if (endTime.CompareTo(time) >= 0) {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Compares part lists position by position after sorting both by start time, so the order
        /// in which parts were added does not matter. Both this record and other are reordered as a
        /// side effect.
        /// </summary>
        public bool Equals(DailyRecordData other)
        {
            int count = _DayPartCollection.Count;
            if (count != other.DayPartCollection.Count)
                return false;

            _DayPartCollection.Sort();
            other.SortCollection();
            for (int index = 0; index < count; index++)
            {
                if (_DayPartCollection[index].Equals(other.DayPartCollection[index]) == false)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// A span of clock time with its tariff. Ordering uses Start alone, while equality also
    /// requires End and Tariff to match.
    /// </summary>
    public class DayPartData : IComparable, IEquatable<DayPartData>
    {
        private HoursAndMinutesData _Start;
        private HoursAndMinutesData _End;
        private TariffData _Tariff;

        public HoursAndMinutesData Start
        {
            get { return _Start; }
            set { _Start = value; }
        }

        public HoursAndMinutesData End
        {
            get { return _End; }
            set { _End = value; }
        }

        public TariffData Tariff
        {
            get { return _Tariff; }
            set { _Tariff = value; }
        }

        public DayPartData(HoursAndMinutesData start, HoursAndMinutesData end, TariffData tariff)
        {
            _Start = start;
            _End = end;
            _Tariff = tariff;
        }

        public DayPartData(DayPartData data)
        {
            _Start = data.Start;
            _End = data.End;
            _Tariff = data.Tariff;
        }

        /// <summary>
        /// The span is half-open, [Start, End). With 08:00–12:00, both 08:00 and 11:59 are inside
        /// and 12:00 is not. A part whose End is not after its Start contains nothing here.
        /// </summary>
        public bool IsInPart(HoursAndMinutesData time)
        {
            // For now, we deal on hours and minutes as the minimize duration
            if (_Start.Hours < time.Hours || (_Start.Hours == time.Hours && _Start.Minutes <= time.Minutes))
            {
                if (_End.Hours > time.Hours || (_End.Hours == time.Hours && _End.Minutes > time.Minutes))
                    return true;
            }
            return false;
        }

        #region IComparable Members
        /// <summary>
        /// Throws ArgumentException for null or any non-DayPartData object, so a List.Sort over
        /// mixed objects fails. Two parts with the same Start compare as equal regardless of their
        /// End.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (!(obj is DayPartData))
                throw new ArgumentException("This is not a DayPart object, CompareTo().");

            DayPartData tempPartDay = (DayPartData)obj;
            return this._Start.CompareTo(tempPartDay._Start);
        }

        /// <summary>
        /// The tariff comparison calls Tariff.Equals on this part, so this part must have a tariff.
        /// </summary>
        public bool Equals(DayPartData other)
        {
            if(this._Start.CompareTo(other.Start) == 0 && this._End.CompareTo(other.End) == 0 
                && this._Tariff.Equals(other.Tariff) == true)
                return true;
            return false;
        }
        #endregion
    }

    /// <summary>
    /// Holds an id, a start time and a tariff; GetStartTime returns the same value as StartAt.
    /// </summary>
    public class DayStructureValueData
    {
        private HoursAndMinutesData _startAt;

        public DayStructureValueData(
            int id, HoursAndMinutesData startTime, TariffData tarrifData)
        {
            ID = id;
            _startAt = startTime;
            Tariff = tarrifData;
        }

        public int ID { get; set; }
        public HoursAndMinutesData StartAt
        {
            get { return _startAt; }
            set { _startAt = value; }
        }
        public TariffData Tariff { get; set; }

        public HoursAndMinutesData GetStartTime()
        {
            return _startAt;
        }
    }
}
