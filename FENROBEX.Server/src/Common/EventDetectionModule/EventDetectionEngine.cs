using System;
using System.Threading.Tasks.Dataflow;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.EventDetectionModule;

namespace FENROBEX.Server.Common.EventDetectionModule
{
    /// <summary>
    /// 
    /// Find all events Start/Stop
    /// 
    /// Triggered by:
    ///     @1. Event Definitions changes -> modify event definition objects
    ///     @2. Staging Labels done -> 
    ///            * new staging data [see other engines] -> staging data structure should have had a label when inserted
    ///            * new event state structure build, compute events and fill data structure
    ///                * in a select case if name=EventMetricName1 ...
    ///                * never use metricName as a String
    ///                * http://www.dotnetperls.com/select
    ///                * select  case  is  at  least 10% faster than  if comparing many values; Faster even further for strings
    /// 
    ///     @3. Flag significant changes [not added yet]
    /// 
    /// </summary>
    public partial class EventDetectionEngine
    {
        /// <summary>
        /// Half of the data interval, used as a margin; the name gives no more than that, so a
        /// one-minute interval gives a 30-second margin.
        /// </summary>
        private const double SAFETY_RATIO_FROM_DATA_INTERVAL = 0.5;
        /// <summary>
        /// Detected events are held in memory and written to the database in batches of up to 400.
        /// </summary>
        private const int MAX_EVENTS_IN_MEMORY_BEFORE_INSERT_DB = 400;
        /// <summary>
        /// Allowed difference in value count between detect and cancel.
        /// </summary>
        private const int MAX_DIFF_NUM_VALUES_DETECT_AND_CANCEL = 2;
        /// <summary>
        /// Span of one low-resolution scan, in hours; short, so at most 32767.
        /// </summary>
        private const short LOW_RES_SEARCH_MAX_EVALUATION_IN_HOURS = 10; 
        // Minimum number of ITI of repeated events  during the 10 hours LowReScan
        private const int MAX_OF_REPEATED_EVENT_PER_MINUTE_ABOVE_THRESHOLD = 0;
    }
}
