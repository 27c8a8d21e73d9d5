/*
 * Records job events through the DAL event store and works out the time windows, graph sizes and
 * graph requests that scheduled jobs use. Each event helper packs its details into a string
 * dictionary keyed by EventCodeAttributeDataType names, then writes one event stamped with the
 * current UTC time under a fixed event code. CalculateEffectiveTimeSpan turns a time-frame
 * definition and a scheduled fire time into start and end bounds. GetNumberOfPoints sizes a graph
 * from a span and a per-second resolution, and GetGraphsRequestFromNode wraps a span, a point
 * count and parameter codes into one request item aimed at a list of node components. No member
 * keeps state between calls.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

using FENROBEX.SolsaVel;
using FENROBEX.Scheduler;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.RequestResponse;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.Node.Graph;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.DAL;


namespace FENROBEX.Site.Jobs
{
    /// <summary>
    /// Job event and request utility functions.
    /// </summary>
    internal static class JobUtils
    {
        /// <summary>
        /// Spans shorter than this three-minute limit may use the high resolution in the
        /// four-argument GetNumberOfPoints.
        /// </summary>
        private static readonly TimeSpan MAX_DURATION_FOR_HIGH_RESOLUTION = new TimeSpan(0, 3, 0);
        /// <summary>
        /// Upper bound on points: above it a high-resolution count falls back to low resolution,
        /// and the single-resolution overload clamps to it.
        /// </summary>
        private const double MAX_NUMBER_OF_POINTS = 5000000;
        /// <summary>
        /// Lower bound on points: both overloads raise any smaller count to 12, including zero or
        /// negative counts from an empty or reversed span.
        /// </summary>
        private const double MINIMUM_NUMBER_OF_POINTS = 12;

        /// <summary>
        /// This helper and the next take JobInstance before JobDescription, while the helpers after
        /// them take JobDescription first, so positional calls must follow each signature exactly.
        /// </summary>
        public static void AddJobErrorEvent
            (string JobName,
            int JobInstance, string JobDescription, string ErrorMessage, IDAL DAL )
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            // A null or empty message leaves the ErrorMessage key out of the arguments rather than
            // storing an empty value.
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR, agruments);
        }

        /// <summary>
        /// Identical to AddJobErrorEvent except for the out-of-memory event code it writes.
        /// </summary>
        public static void AddJobErrorEvent_OutOfMemoryError
            (string JobName,
            int JobInstance, string JobDescription, string ErrorMessage, IDAL DAL )
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR_OUT_OF_MEMORY, agruments);
        }

        public static void AddJobErrorEvent_JobConfigurationError
            (string JobName,
            int JobInstance, string JobDescription, string ParameterName, string ErrorMessage, IDAL DAL )
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            // ParameterName is stored unconditionally; only the message is optional.
            agruments.Add(EventCodeAttributeDataType.ParameterName, ParameterName);
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR_CONFIGURATION_ERROR, agruments);
        }

        /// <summary>
        /// PhysicalName identifies the component and is stored unconditionally; the message is
        /// optional as in the other helpers.
        /// </summary>
        public static void AddJobErrorEvent_ComponentNotAvailable
            (string JobName, string JobDescription,
            int JobInstance,
            string PhysicalName,
            string ErrorMessage, IDAL DAL )
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            agruments.Add(EventCodeAttributeDataType.PhysicalName, PhysicalName);
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR_COMPONENT_NOT_AVAILABLE, agruments);
        }

        /// <summary>
        /// Same arguments and dictionary layout as the component-not-available helper, written
        /// under the get-data event code.
        /// </summary>
        public static void AddJobErrorEvent_ErrorGetDataFromComponent
            (string JobName, string JobDescription,
            int JobInstance, string PhysicalName,
            string ErrorMessage, IDAL DAL)
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            agruments.Add(EventCodeAttributeDataType.PhysicalName, PhysicalName);
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR_GET_DATA_FROM_COMPONENT, agruments);
        }
       
        public static void AddJobErrorEvent_ErrorDataMissingInComponent
            (string JobName, string JobDescription,
            int JobInstance,string PhysicalName, 
            double PercentOfDataExists,
            string ErrorMessage, IDAL DAL)
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            agruments.Add(EventCodeAttributeDataType.PhysicalName, PhysicalName);
            // Invariant culture keeps "." as the decimal separator whatever the server locale, so
            // 87.5 is stored as "87.5" and never "87,5".
            agruments.Add(EventCodeAttributeDataType.PercentOfDataExists, PercentOfDataExists.ToString(CultureInfo.InvariantCulture));
            if (!string.IsNullOrEmpty(ErrorMessage))
                agruments.Add(EventCodeAttributeDataType.ErrorMessage, ErrorMessage);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_ERROR_DATA_MISSING_IN_COMPONENT, agruments);
        }

        /// <summary>
        /// The full file path is the only argument; this event carries no message.
        /// </summary>
        public static void AddJobEvent_WriteFile
            (string JobName, string JobDescription,
            int JobInstance, string FullFileName, IDAL DAL)
        {
            Dictionary<String, String> agruments = new Dictionary<string, string>();
            agruments.Add(EventCodeAttributeDataType.FullFileName, FullFileName);

            DAL.Events.AddJobEvent(DateTime.UtcNow, JobName, JobDescription, JobInstance,
                                       FENROBEX.Server.Common.Data.Event.EventCode.JOB_WRITE_FILE, agruments);
        }

        #region Jobs Utils

        /// <summary>
        /// Fills StartTime and EndTime for one job run from the frame type and the scheduled fire
        /// time. Details must be the subclass matching TimeFrameType, because a mismatched type
        /// makes the as-cast yield null and the first property access throw NullReferenceException.
        /// Frame types other than the four handled throw NotSupportedException.
        /// </summary>
        public static void CalculateEffectiveTimeSpan(TimeFrameDefinition TimeFrameDefinition, DateTime ScheduledFireTimeUtc, out DateTime StartTime, out DateTime EndTime)
        {
            // The local fire time adds the local UTC offset in effect at the moment of the call
            // (DateTime.Now), not the offset at the fire time itself.
            DateTime scheduledFireTimeLocal = ScheduledFireTimeUtc.Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));

            switch (TimeFrameDefinition.TimeFrameType)
            {
                case TimeFrameDefinition.TimeFrameTypeEnum.Fixed:
                    var fixedDetails = TimeFrameDefinition.Details as TimeFrameDefinition.FixedTimeFrameDetails;
                    // Fixed frames ignore the fire time and return the stored bounds unchanged.
                    StartTime = fixedDetails.StartTimeUtc;
                    EndTime = fixedDetails.EndTimeUtc;
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Daily:
                    var dailyDetails = TimeFrameDefinition.Details as TimeFrameDefinition.DailyTimeFrameDetails;
                    // Daily bounds are the local fire date plus the configured start and end times
                    // of day.
                    DateTime DateNow = scheduledFireTimeLocal.Date;
                    StartTime = DateNow.Add(dailyDetails.StartTimeOfDay);
                    EndTime = DateNow.Add(dailyDetails.EndTimeOfDay);
                    DateTime EndTime_Local = EndTime.Add(TimeZoneInfo.Local.GetUtcOffset(DateTime.Now));
                    // A fire time before the window's end moves the window back one day. With a
                    // zero offset, a 06:00–18:00 window fired at 10:00 becomes yesterday
                    // 06:00–18:00, while a fire at 20:00 keeps today's 06:00–18:00.
                    if (scheduledFireTimeLocal.TimeOfDay < EndTime_Local.TimeOfDay)
                    {
                         StartTime = StartTime.Subtract(TimeSpan.FromDays(1));
                         EndTime = EndTime.Subtract(TimeSpan.FromDays(1));
                    }
                    
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Weekly:
                    var weeklyDetails = TimeFrameDefinition.Details as TimeFrameDefinition.WeeklyTimeFrameDetails;
                    DateTime actualNow = scheduledFireTimeLocal.Date;
                    // DayOfWeek counts Sunday as 0, so this steps back to the Sunday of the fire
                    // week; a Wednesday fire (3) goes back three days. StartDay and EndDay are
                    // then day offsets from that Sunday, and the window is not moved even when it
                    // lies after the fire time.
                    DateTime beginingOfWeek = actualNow.AddDays(-(int)scheduledFireTimeLocal.DayOfWeek);
                    StartTime = beginingOfWeek.AddDays(weeklyDetails.StartDay).Add(weeklyDetails.StartTimeOfDay);
                    EndTime = beginingOfWeek.AddDays(weeklyDetails.EndDay).Add(weeklyDetails.EndTimeOfDay);
                    break;
                case TimeFrameDefinition.TimeFrameTypeEnum.Monthly:
                    var monthlyDetails = TimeFrameDefinition.Details as TimeFrameDefinition.MonthlyTimeFrameDetails;
                    // Day 0 means the last day of the previous month, 29 the last day of the
                    // month, and 1 to 28 that day of the month.
                    if (monthlyDetails.StartDay < 0 || monthlyDetails.StartDay > 29) throw new ArgumentOutOfRangeException("TimeFrameDetails.StartDay must be between 0 and 29");
                    // The boundary is built from the 1st of the fire month.
                    DateTime definedDate = new DateTime(scheduledFireTimeLocal.Year, scheduledFireTimeLocal.Month, 1);
                    switch (monthlyDetails.StartDay)
                    {
                        case 0:
                            // The 1st less one day is the last day of the previous month.
                            definedDate = definedDate.AddDays(-1);
                            break;
                            // StartDay 29 lands on the last day of the month, whatever its
                            // length.
                            case 29:
                            definedDate = definedDate.AddMonths(1).AddDays(-1);
                            break;
                        default:
                            // Day n of the month is the 1st plus n-1 days, so StartDay 5 gives the
                            // 5th.
                            definedDate = definedDate.AddDays(monthlyDetails.StartDay - 1);
                            break;
                    }
                    definedDate = definedDate.Add(monthlyDetails.StartTimeOfDay);
                    // The window is the last full month that ends on or before the fire time. With
                    // StartDay 5 at 00:00, a fire on 10 March gives 5 February to 5 March, and a
                    // fire on 3 March, before that month's boundary, gives 5 January to 5
                    // February.
                    if (scheduledFireTimeLocal >= definedDate)
                        StartTime = definedDate.AddMonths(-1);
                    else
                        StartTime = definedDate.AddMonths(-2);
                    // The end is one calendar month after the start.
                    EndTime = StartTime.AddMonths(1);
                    // AddMonths cuts the day to a shorter month and keeps it after (30 April less two
                    // months is 28 February, plus one is 28 March), so for StartDay 29 both bounds
                    // are moved on to the last day of their month.
                    if (monthlyDetails.StartDay == 29)
                    {
                        StartTime = StartTime.AddDays(DateTime.DaysInMonth(StartTime.Year, StartTime.Month) - StartTime.Day);
                        EndTime = EndTime.AddDays(DateTime.DaysInMonth(EndTime.Year, EndTime.Month) - EndTime.Day);
                    }
                    break;

                default:
                    throw new NotSupportedException();
            }
        }

        #endregion

        #region Jobs Utils
        /// <summary>
        /// Create a request to PQNode component to get Graphs
        /// </summary>
        /// <param name="StartTime">Time frame start DateTime (UTC)</param>
        /// <param name="EndTime">Time frame end DateTime (UTC)</param>
        /// <param name="NumberOfPoints"></param>
        /// <param name="Parameters">Graphs request parameters</param>
        /// <param name="NodesPhysicalNames">Components in Destination filter </param>
        /// <param name="SitePhysicalName"> </param>
        /// <returns>A Request To PQNodeComponent</returns>
        public static FENROBEXRequest GetGraphsRequestFromNode(DateTime StartTime,
            DateTime EndTime,
            int NumberOfPoints,
            List<string> Parameters, List<string> NodesPhysicalNames, string SitePhysicalName, int EnergyEventTimeRange = 0 , bool IsTimeVectorsNeeded = false)
        {
            // Set Request & parameters
            GraphRequest graphRequest = new GraphRequest(Guid.Empty);

            //....General Properties.....
            graphRequest.StartTime = StartTime;
            graphRequest.EndTime = EndTime;
            graphRequest.NumberOfPoints = NumberOfPoints;
            graphRequest.GenerateTimeVector = true;
            graphRequest.GenerateStatistics = false;
            // This assignment replaces the true set two lines above, so a time vector is generated
            // only when IsTimeVectorsNeeded is true.
            graphRequest.GenerateTimeVector = IsTimeVectorsNeeded;	// Hourly Power
            graphRequest.CompressionType = CompressionType.None;

            // On/Off type codes like Power Down, Voltage Swell etc
            // Need default duration settings.
            graphRequest.EnergyEventTimeRange = EnergyEventTimeRange;

            //....Codes Properties.....
            foreach (string parameter in Parameters)
            {
                // Each parameter name expands into one or more codes. A name the factory returns
                // no codes for aborts the whole build with ArgumentException, so no partial
                // request is returned.
                List<Server.Common.Data.Codes.ParameterCode> pCodeList = Server.Common.Data.Codes.CodeFactory.GenerateNewCodeItem(parameter);
                if (pCodeList.Count == 0)
                    throw new ArgumentException("Ilegal code " + parameter);
                else
                {
                    // Only heavy duty events - digital input

                    if (parameter.StartsWith("IO_DIGITALINPUT") || parameter.StartsWith("FLICKERING"))
                    {
                        // For digital-input and flicker parameters only codes with the Heavy_Duty
                        // attribute are added, and the other codes from the same name are dropped.
                        // The prefix test is case-sensitive.
                        foreach (Server.Common.Data.Codes.ParameterCode pCode in pCodeList)
                        {
                            if (pCode.ParameterAttribute == Server.Common.Data.Codes.CodesAttribute.Heavy_Duty)
                            {
                                graphRequest.CodesCollection.AddNewCode(pCode);
                            }
                        }
                    }

                    // Waveform, only heavy duty events.
                    
                    else if (parameter.StartsWith("WAVE"))
                    {
                        // Waveform parameters are filtered the same way, keeping only Heavy_Duty
                        // codes.
                        foreach (Server.Common.Data.Codes.ParameterCode pCode in pCodeList)
                        {
                            if (pCode.ParameterAttribute == Server.Common.Data.Codes.CodesAttribute.Heavy_Duty)
                            {
                                graphRequest.CodesCollection.AddNewCode(pCode);
                            }
                        }
                    }

                    else
                    {
                        // Any other parameter contributes every code it expands into.
                        foreach (Server.Common.Data.Codes.ParameterCode pCode in pCodeList)
                        {
                            graphRequest.CodesCollection.AddNewCode(pCode);
                        }
                    }
                }
            }

            FENROBEXRequest requestPQ = new FENROBEXRequest();
            // The site name is appended directly after "PQSCADA Site" with no separator.
            requestPQ.ClientInfo.SoftwareID = "PQSCADA Site" + SitePhysicalName;
            requestPQ.ClientInfo.SoftwareVersion = FENROBEXGlobal.Version;

            RequestItem requestItem = new RequestItem();
            requestPQ.RequestItems.Add(requestItem);
            // A single request item carries the graph request to all listed nodes at once.
            requestItem.TargetComponents.AddRange(NodesPhysicalNames);

            // A new GUID on each call gives every request item a distinct tag.
            string tag = Guid.NewGuid().ToString();
            requestItem.RequestItemTag = tag;
            requestItem.RequestData = graphRequest;

            return requestPQ;
        }

        
 


        /// <summary>
        /// Get the number of points in the graph by the 
        /// resolution and the time frame.
        /// StartTime and EndTime need to be in UTC
        /// </summary>
        /// 
        /// <param name="StartTime">Time frame start DateTime (UTC)</param>
        /// <param name="EndTime">Time frame end DateTime (UTC)</param>
        /// <param name="HighResolution">resolution if the time frame is less
        ///									than 3 minutes
        /// </param>
        /// <param name="LowResolution">resolution if the time frame is more
        ///									than 3 minutes, This parameter 									will use too,
        ///									when the number of points for HighResolution 
        ///                                 bigger than 5,000,000 data points
        /// </param>
        /// <returns>number of points in the graph</returns>		

        public static int GetNumberOfPoints(DateTime StartTime,
            DateTime EndTime,
            double HighResolution,
            double LowResolution)
        {
            double numberOfPoints = 0;
            TimeSpan TimeFrame = EndTime - StartTime;

            // Resolution is points per second of span, and the span is compared with the
            // three-minute limit.
            if (TimeFrame < MAX_DURATION_FOR_HIGH_RESOLUTION)
            {
                numberOfPoints = HighResolution * TimeFrame.TotalSeconds;

                //Number of points bigger than 5,000,000 data points
                if (numberOfPoints > MAX_NUMBER_OF_POINTS)
                {
                    // The low-resolution count replaces the high one without being checked against
                    // the maximum. For example, a two-minute span at 50,000 points per second
                    // gives 6,000,000, which is over the limit, so at 100 per second it becomes
                    // 12,000.
                    numberOfPoints = LowResolution * TimeFrame.TotalSeconds;
                }
            }
            else
            {
                // Spans of three minutes or more always use the low resolution and are not capped.
                // For example, ten minutes at 1 point per second gives 600.
                numberOfPoints = LowResolution * TimeFrame.TotalSeconds;
            }

            // Avoid asking for too few data points  
            if (numberOfPoints < MINIMUM_NUMBER_OF_POINTS)
            { numberOfPoints = MINIMUM_NUMBER_OF_POINTS; }

            // The cast truncates the fraction, so 100.7 points become 100.
            return (int)numberOfPoints;
        }

        /// <summary>
        /// Get the number of points in the graph by the resolution and the time frame
        /// Start Time and EndTime need to be in UTC.
        /// </summary>
        /// 
        /// <param name="Resolution"> Graph resolution </param>
        /// <returns>number of points in the graph</returns>	
        public static int GetNumberOfPoints(DateTime StartTime,
            DateTime EndTime,
            double Resolution)
        {
            // A reversed span gives a negative TotalSeconds, which the floor below then lifts to
            // 12.
            TimeSpan TimeFrame = EndTime - StartTime;

            // One hour at 0.5 points per second gives 3,600 × 0.5 = 1,800 points.
            double numberOfPoints = Resolution * TimeFrame.TotalSeconds;

            // Avoid asking for too few data points  
            if (numberOfPoints < MINIMUM_NUMBER_OF_POINTS)
            { numberOfPoints = MINIMUM_NUMBER_OF_POINTS; }
            // This check follows the floor, so a finite count ends up between 12 and 5,000,000.
            if (numberOfPoints > MAX_NUMBER_OF_POINTS)
            {
                numberOfPoints = MAX_NUMBER_OF_POINTS;
            }

            // As in the other overload, the cast drops any fraction rather than rounding it.
            return (int)numberOfPoints; 
        }

        #endregion
    } // End JobUtils class
} // End FENROBEX.Site.Jobs namespace
