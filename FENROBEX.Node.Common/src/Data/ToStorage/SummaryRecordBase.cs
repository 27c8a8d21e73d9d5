using System;
using System.Linq;
using FENROBEX.Server.Common.Data;

namespace FENROBEX.Node.Common.Data.ToStorage
{
    /// <summary>
    /// Represents a Base Class for a summary record that will pass summary information to the Data Access Layer / Storage for storage.  
    /// The DAL must be able to examine this record and extract enough information to identify the unique file or storage location for
    /// data base that uses PQDIF as its storage format.   
    /// This data record will also be the base class for all Summary Data that will be returned by selecting summary information from the DAL.
    /// </summary>
    public abstract class SummaryRecordBase : DataRecord
    {
        #region - Constructors -
        /// <summary>
        /// Constructs a new Summary Record Base class
        /// </summary>
        /// <param name="StartTime">The start time of the record in Ticks</param>
        /// <param name="EndTime">The end time record in Ticks</param>
        /// <param name="SummaryResolution">The resolution of the record</param>
        public SummaryRecordBase(long StartTime, long EndTime, SummaryResolution SummaryResolution)
        {
            // Times are stored exactly as given, with no check that EndTime is at or after
            // StartTime.
            _StartTimeTicks = StartTime;
            _EndTimeTicks = EndTime;
            _SummaryResolution = SummaryResolution;
        }
        #endregion - Constructors -

        #region - Public Properties -


        /// <summary>
        /// The start time of the summary record in ticks.
        /// </summary>
        public long StartTimeTicks
        {
            get
            {
                return _StartTimeTicks;
            }
        }

        /// <summary>
        /// Gets The start time of the summary record in Date And Time Format
        /// </summary>
        public DateTime StartTime
        {
            get
            {
                // The DateTime is built from raw ticks, so its Kind is Unspecified.
                return new DateTime(_StartTimeTicks);
            }
        }

        /// <summary>
        /// The end time of the summary record in ticks.
        /// </summary>
        public long EndTimeTicks
        {
            get
            {
                return _EndTimeTicks;
            }
        }

        /// <summary>
        /// Gets the End Time of the Summary Record in Date And Time format
        /// </summary>
        public DateTime EndTime
        {
            get
            {
                return new DateTime(_EndTimeTicks);
            }
        }

        /// <summary>
        /// The summary resolution of this record, This is an enumerated value.
        /// If you are storing a summary of 30 minutes resolution then this value would be equal to
        /// SummaryResolution.HalfHour
        /// </summary>
        public SummaryResolution SummaryResolution
        {
            get
            {
                return _SummaryResolution;
            }
            set
            {
                _SummaryResolution = value;
            }
        }
        #endregion - Public Properties -

        #region - Private Fields -
        private long _StartTimeTicks;
        private long _EndTimeTicks;
        private SummaryResolution _SummaryResolution;
        #endregion - Private Fields -
    }
}
