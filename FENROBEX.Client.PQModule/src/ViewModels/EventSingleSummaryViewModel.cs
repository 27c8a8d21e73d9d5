/*
 * Copies the result, the event count and the allowed limit from one event summary into a row. It
 * returns them as strings in column order.
 */
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class EventSingleSummaryViewModel : BaseComplianceViewModel
    {
        public EventSingleSummaryViewModel(string displayName, EventBaseSummary events)
            :base(displayName)
        {
            ComplianceStatus = events.Result;
            NumberOfEvents = events.EventCount;
            // A negative limit leaves the Allowed cell empty. Zero or above is shown as the
            // number, so a limit of 5 gives "5".
            if (events.EventCountLimit >= 0) 
               Allowed = events.EventCountLimit.ToString();
            else Allowed = string.Empty;
        }

        public int NumberOfEvents { get; set; }

        public string Allowed { get; set; }

        public override string[] GetRuleValues()
        {
            return new[]                           
                {
                    DisplayName,
                    NumberOfEvents.ToString(),
                    Allowed.ToString(),
                    ComplianceStatusDesc
                };
        }
    }
}
