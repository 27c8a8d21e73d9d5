/*
 * Describes a time range and a SummaryResolution as a data record, plus an optional list of code
 * strings. Start and end are Int64 values that ToString and GetHashCode read as DateTime ticks.
 * Equality uses only start, end and resolution, so records that differ only in Codes count as
 * equal.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    public class RecalcRecord : DataRecord
    {
        /// <summary>
        /// The parameterless constructor leaves both times at 0 and the resolution at its default
        /// until the setters assign them.
        /// </summary>
        private Int64 _StartTime;
        private Int64 _EndTime;
        private SummaryResolution _Resolution;
        private List<String> _Codes;

        public RecalcRecord()
        {
        }

        public RecalcRecord(Int64 StartTime, Int64 EndTime, SummaryResolution Resolution)
        {
            _StartTime = StartTime;
            _EndTime = EndTime;
            _Resolution = Resolution;
        }

        public Int64 StartTime
        {
            get { return _StartTime; }
            set { _StartTime = value; }
        }

        public Int64 EndTime
        {
            get { return _EndTime; }
            set { _EndTime = value; }
        }

        public SummaryResolution Resolution
        {
            get { return _Resolution; }
            set { _Resolution = value; }
        }

        public List<String> Codes
        {
            // Created empty on the first read when unset, so callers get a list rather than null.
            // Assigning null returns it to that lazy state.
            get 
            {
                if (_Codes == null)
                {
                    _Codes = new List<string>();
                }
                return _Codes;
            }
            set { _Codes = value; }
        }

        public override string ToString()
        {
            // Ticks outside DateTime's range make these constructors throw, so such a record can't
            // be printed or hashed.
            DateTime Start = new DateTime(_StartTime);
            DateTime End = new DateTime(_EndTime);
            // Day, month and year are unpadded, while the time parts are zero-padded, with
            // milliseconds after a colon as three digits, as in 14:07:09:042.
            String StartRes = Start.Day.ToString() + "-" + Start.Month.ToString() + "-" + Start.Year.ToString() + " " + Start.Hour.ToString("D2") + ":" + Start.Minute.ToString("D2") + ":" + Start.Second.ToString("D2") + ":" + Start.Millisecond.ToString("D3");
            String EndRes = End.Day.ToString() + "-" + End.Month.ToString() + "-" + End.Year.ToString() + " " + End.Hour.ToString("D2") + ":" + End.Minute.ToString("D2") + ":" + End.Second.ToString("D2") + ":" + End.Millisecond.ToString("D3");

            return "Start : " + StartRes + " End : " + EndRes + "  Resolution : " + Resolution;
        }

        public override bool Equals(object obj)
        {
            // Any object that is not a RecalcRecord, including null, is unequal.
            if (!(obj is RecalcRecord))
            {
                return false;
            }

            RecalcRecord RecRec = obj as RecalcRecord;

            return StartTime.Equals(RecRec.StartTime) && EndTime.Equals(RecRec.EndTime) && Resolution.Equals(RecRec.Resolution);
        }

        /// <summary>
        /// Hashes the same text ToString builds, but with one space before Resolution instead of
        /// two. Records equal under Equals therefore produce the same string and the same hash.
        /// </summary>
        public override int GetHashCode()
        {
            DateTime Start = new DateTime(_StartTime);
            DateTime End = new DateTime(_EndTime);
            String StartRes = Start.Day.ToString() + "-" + Start.Month.ToString() + "-" + Start.Year.ToString() + " " + Start.Hour.ToString("D2") + ":" + Start.Minute.ToString("D2") + ":" + Start.Second.ToString("D2") + ":" + Start.Millisecond.ToString("D3");
            String EndRes = End.Day.ToString() + "-" + End.Month.ToString() + "-" + End.Year.ToString() + " " + End.Hour.ToString("D2") + ":" + End.Minute.ToString("D2") + ":" + End.Second.ToString("D2") + ":" + End.Millisecond.ToString("D3");
            String RECString = "Start : " + StartRes + " End : " + EndRes + " Resolution : " + Resolution;

            return RECString.GetHashCode();
        }
    }
}
