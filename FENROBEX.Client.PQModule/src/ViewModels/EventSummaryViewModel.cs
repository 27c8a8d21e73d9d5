/*
 * Holds one event type label and its count, for an event summary list where counts for the same
 * type are summed.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class EventSummaryViewModel
    {
        public EventSummaryViewModel(string type, int count)
        {
            EventType = type;
            Count = count;
        }
        public string EventType { get; set; }
        public int Count { get; set; }
    }
}
