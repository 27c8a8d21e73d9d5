/*
 * Lists event sliding windows for a parameter. TimeSlidingWindowEventTable wraps each event rule
 * summary that passes IsNeedToShowResult in a TimeSlidingWindow row, in list order. Each row holds
 * the window start day, event count, allowed limit and compliance status.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Converters;
using FENROBEX.PowerQuality.Results;
using TelroLor;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class TimeSlidingWindow : BaseComplianceViewModel
    {

        /// <summary>
        /// The row copies the summary's values once at construction, so later changes to the
        /// summary are not reflected.
        /// </summary>
        public TimeSlidingWindow(EventBaseSummary eventSummary) : base("")
        {
            _eventSummary = eventSummary;
            Day = new PQZDateTime(_eventSummary.EventRuleStartTime);
            ComplianceStatus = eventSummary.Result;
            NumberOfEvents = eventSummary.EventCount;
            Allowed = eventSummary.EventCountLimit;
        }

        public PQZDateTime Day { get; set; }
        public int NumberOfEvents { get; set; }
        public int Allowed { get; set; }
        EventBaseSummary _eventSummary;

        /// <summary>
        /// The text cells, in order: name, event count, allowed count and status description.
        /// </summary>
        public override string[] GetRuleValues()
        {
            return new string[] { DisplayName, NumberOfEvents.ToString(), Allowed.ToString(), ComplianceStatusDesc };
        }
    }

    public class TimeSlidingWindowEventTable : NotificationObject
    {
        public TimeSlidingWindowEventTable(ComplianceEventParamSummary parameterSummary)
        {
            SlidingWindows = new ObservableCollection<BaseComplianceViewModel>();
            // Rows keep the order of EventRulesSummaryList. No sorting is done here.
            foreach (EventBaseSummary ebs in parameterSummary.EventRulesSummaryList)
            {
                if (parameterSummary.IsNeedToShowResult(ebs.Result))
                    SlidingWindows.Add(new TimeSlidingWindow(ebs));
            }
        }
        public ObservableCollection<BaseComplianceViewModel> SlidingWindows { get; private set; }
    }
}
