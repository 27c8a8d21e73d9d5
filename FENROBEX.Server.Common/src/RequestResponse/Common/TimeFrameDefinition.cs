using System;
using System.Runtime.Serialization;


namespace FENROBEX.Server.Common.RequestResponse.Common
{
#region Time Frame Definition
    /// <summary>
    /// This class defines the way a Time frame is Defined.
    /// </summary>
    [Serializable]
    [DataContract]
    public class TimeFrameDefinition
    {
        /// <summary>
        /// First Define the Different Definition of Time Frame.
        /// </summary>
        [DataContract]
        public enum TimeFrameTypeEnum
        {
            /// <summary>
            /// This is a Fixed Time Frame Definition ei its StartTime and EndTime are FIXED.
            /// </summary>
            [EnumMember]
            Fixed = 0,

            /// <summary>
            /// This is a Daily Time Frame which Indicates the StartTime and EndTime are Fixed on a daily basis.
            /// </summary>
            [EnumMember]
            Daily,

            /// <summary>
            /// This indicates the Time Frame is dependant on Weeks ei it has Fixed the Week Day of the Next day.
            /// </summary>
            [EnumMember]
            Weekly,

            /// <summary>
            /// This indicates the Time frame is dependant on Month ei the Date da time is Fixed on a Month Basis.
            /// </summary>
            [EnumMember]
            Monthly,

            /// <summary>
            /// Error Type.
            /// </summary>
            [EnumMember]
            Undefined,
            // Names the server and other parts use.
            ImplicitByEvent,
            /// <summary>
            /// Numbering continues implicitly after Undefined (4): ImplicitByEvent is 5, Relative
            /// 6, and FixedTimeFrame through MonthlyTimeFrame are 7 to 10. Inserting a member above
            /// shifts every later value.
            /// </summary>
            Relative,
            FixedTimeFrame,
            DailyTimeFrame,
            WeeklyTimeFrame,
            MonthlyTimeFrame,
        }

        /// <summary>
        /// Left unset, this reads as Fixed, because 0 is the default value of any enum.
        /// </summary>
        private TimeFrameTypeEnum _TimeFrameType;
        /// <summary>
        /// Null until assigned. Nothing here checks that the Details subclass matches
        /// TimeFrameType, so callers must keep the two in step.
        /// </summary>
        private TimeFrameDetails _Details;

        /// <summary>
        /// Default constructor. To be used with the Serializable Attribute.
        /// </summary>
        public TimeFrameDefinition()
        {
        }

        /// <summary>
        /// Time Frame Type - Fixed/Daily/Weekly/Monthly.
        /// </summary>
        [DataMember]
        public TimeFrameTypeEnum TimeFrameType
        {
            set
            {
                _TimeFrameType = value;
            }
            get
            {
                return _TimeFrameType;
            }
        }

        /// <summary>
        /// This is the Details of the time Frame Represented in one of the below.
        /// We will use Known Types to define the right Object instance for serialization.
        /// </summary>
        [DataMember]
        public TimeFrameDetails Details
        {
            set
            {
                _Details = value;
            }
            get
            {
                return _Details;
            }
        }

        /// <summary>
        /// Holds no data of its own. The KnownType list names the subclasses the
        /// DataContractSerializer will accept where a TimeFrameDetails is declared, so a new
        /// subclass must be added here as well.
        /// </summary>
        [Serializable]
        [KnownType(typeof(FixedTimeFrameDetails))]
        [KnownType(typeof(DailyTimeFrameDetails))]
        [KnownType(typeof(WeeklyTimeFrameDetails))]
        [KnownType(typeof(MonthlyTimeFrameDetails))]
        [DataContract]
        public class TimeFrameDetails
        {
            public TimeFrameDetails()
            {
            }
        }

        /// <summary>
        /// Fixed Time Frame Details.
        /// Note: All DateTime is in UTC.
        /// </summary>
        [Serializable]
        [DataContract]
        public class FixedTimeFrameDetails : TimeFrameDetails
        {
            /// <summary>
            /// Taken as UTC by convention only. The constructor neither converts nor checks
            /// DateTime.Kind, and does not check that StartTimeUtc precedes EndTimeUtc.
            /// </summary>
            [DataMember]
            public DateTime StartTimeUtc;

            [DataMember]
            public DateTime EndTimeUtc;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public FixedTimeFrameDetails()
            {
            }

            /// <summary>
            /// Overloaded constructor.
            /// </summary>
            /// <param name="StartTimeUtc"></param>
            /// <param name="EndTimeUtc"></param>
            public FixedTimeFrameDetails(
                DateTime StartTimeUtc,
                DateTime EndTimeUtc)
            {
                this.StartTimeUtc = StartTimeUtc;
                this.EndTimeUtc = EndTimeUtc;
            }
        }

        /// <summary>
        /// Daily Time Frame Details. This is Time Frame Calculated on a Daily Basis.
        /// For Example: TimeFrameStartTime = "00:00", TimeFrameEndTime = "23:59".
        /// </summary>
        [Serializable]
        [DataContract]
        public class DailyTimeFrameDetails : TimeFrameDetails
        {
            /// <summary>
            /// An offset from midnight, for example 01:30 is new TimeSpan(1, 30, 0). Neither the
            /// range 0 to 24 hours nor the start/end order is checked.
            /// </summary>
            [DataMember]
            public TimeSpan StartTimeOfDay;

            [DataMember]
            public TimeSpan EndTimeOfDay;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public DailyTimeFrameDetails()
            {
            }

            /// <summary>
            /// Overloaded constructor.
            /// </summary>
            /// <param name="StartTimeOfDay"></param>
            /// <param name="EndTimeOfDay"></param>
            public DailyTimeFrameDetails(
                TimeSpan StartTimeOfDay,
                TimeSpan EndTimeOfDay)
            {
                this.StartTimeOfDay = StartTimeOfDay;
                this.EndTimeOfDay = EndTimeOfDay;
            }
        }

        /// <summary>
        /// Weekly Time Frame Details. This is Time Frame calculated on a Weekly Basis.
        /// For Example. Every Monday 01:00 to every Tuesdat 23:59.
        /// </summary>
        [Serializable]
        [DataContract]
        public class WeeklyTimeFrameDetails : TimeFrameDetails
        {
            /// <summary>
            /// The day ints are stored as given. Their numbering and range are not checked here.
            /// </summary>
            [DataMember]
            public int StartDay;

            [DataMember]
            public TimeSpan StartTimeOfDay;

            [DataMember]
            public int EndDay;

            [DataMember]
            public TimeSpan EndTimeOfDay;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public WeeklyTimeFrameDetails()
            {
            }

            /// <summary>
            /// Overloaded constructor.
            /// </summary>
            /// <param name="StartTimeOfDay"></param>
            /// <param name="EndTimeOfDay"></param>
            public WeeklyTimeFrameDetails(
                int StartDay,
                TimeSpan StartTimeOfDay,
                int EndDay,
                TimeSpan EndTimeOfDay)
            {
                this.StartDay = StartDay;
                this.StartTimeOfDay = StartTimeOfDay;
                this.EndDay = EndDay;
                this.EndTimeOfDay = EndTimeOfDay;
            }
        }

        /// <summary>
        /// Monthly Time Frame Details. This is the Time Frame based on Months ei for every month the same dates and times.
        /// For Example: Every 15th of the month, 01:00 to 23:59 and next day.
        /// </summary>
        [Serializable]
        [DataContract]
        public class MonthlyTimeFrameDetails : TimeFrameDetails
        {
            /// <summary>
            /// Only a start is kept; there is no end field. StartDay is not checked against month
            /// length, so for example 31 is accepted for every month.
            /// </summary>
            [DataMember]
            public int StartDay;

            [DataMember]
            public TimeSpan StartTimeOfDay;

            /// <summary>
            /// Default constructor.
            /// </summary>
            public MonthlyTimeFrameDetails()
            {
            }

            /// <summary>
            /// Overloaded constructor.
            /// </summary>
            /// <param name="StartDay"></param>
            /// <param name="StartTimeOfDay"></param>
            public MonthlyTimeFrameDetails(
                int StartDay,
                TimeSpan StartTimeOfDay)
            {
                this.StartDay = StartDay;
                this.StartTimeOfDay = StartTimeOfDay;
            }
        }
#endregion
    }
}
