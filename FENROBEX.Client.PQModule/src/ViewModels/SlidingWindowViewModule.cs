/*
 * Represents a time window with a compliance status. When built with child windows, it also holds
 * an aggregated list, which starts with an extra AllPeriod window spanning start to end if there
 * is more than one child. Without children, AggregatedSlidingWindows returns a list holding only
 * this window. The start and end times are formatted for display in local time.
 */
using FENROBEX.Client.PQModule.Enums;
using FENROBEX.Data.PowerQuality.Enums;
using TelroLor;
using System.Collections.Generic;
using System.Linq;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class SlidingWindowViewModule : BaseComplianceViewModel
    {
        private IEnumerable<SlidingWindowViewModule> _aggregatedWindows;
        public SlidingWindowViewModule(IEnumerable<SlidingWindowViewModule> aggregatedSlidingWindows, PQZDateTime start, PQZDateTime end, ComplianceResultEnum status)
            : base(string.Empty)
        {
            WindowType = SlidingWindowType.Standard;
            // Null children means no aggregation. An empty or single-item list still sets
            // HasAggregation but gets no AllPeriod entry. Three children give four entries, with
            // AllPeriod first.
            if (aggregatedSlidingWindows != null)
            {
                List<SlidingWindowViewModule> listSliding = new List<SlidingWindowViewModule>();
                if (aggregatedSlidingWindows.Count() > 1)
                {
                    // The AllPeriod window is built with null children, so it does not aggregate
                    // further.
                    var allPeriod = new SlidingWindowViewModule(null, start, end, status);
                    allPeriod.WindowType = SlidingWindowType.AllPeriod;
                    listSliding.Add(allPeriod);
                }

                listSliding.AddRange(aggregatedSlidingWindows);
                _aggregatedWindows = listSliding;
            }
            StartTime = start;
            EndTime = end;
            ComplianceStatus = status;
        }

        public PQZDateTime StartTime { get; set; }

        public PQZDateTime EndTime { get; set; }

        public SlidingWindowType WindowType { get; set; }

        public IEnumerable<SlidingWindowViewModule> AggregatedSlidingWindows
        {
            get
            {
                // A new one-item list is built on every call when there is no aggregation.
                if (_aggregatedWindows == null)
                {
                    return new List<SlidingWindowViewModule>() { this };
                }
                return _aggregatedWindows;
            }
        }

        public bool IsSingleSlidingWindow { get; set; }

        public bool HasAggregation
        {
            get
            {
                return _aggregatedWindows != null;
            }
        }

        public string GetLocalStartTime()
        {
            return ConvertFromUTCToLocalTime(StartTime);
        }

        public string GetLocalEndTime()
        {
            return ConvertFromUTCToLocalTime(EndTime);
        }

        public string ConvertFromUTCToLocalTime(PQZDateTime time)
        {
            // The min and max sentinel times are shown as an empty string. Any other time is
            // shifted from UTC by the configured offset and formatted with the chosen date-time
            // pattern.
            if (time.TicksTelroLor == PQZDateTime.MaxValue.TicksTelroLor ||
                time.TicksTelroLor == PQZDateTime.MinValue.TicksTelroLor)
                return string.Empty;
            var format = FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.TimeFormatProvider.GetDateTimeFormat(FENROBEX.Data.LocalizationSettings.Enums.DateTimeFormatOptionEnum.MMM_dd_yyyy_hh_mm_ss);
            return FENROBEX.Data.LocalizationSettings.LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(time).ToString(format);
        }
    }
}
