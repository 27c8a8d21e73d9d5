/*
 * Turns a list of event summaries into one row view model per summary, with every row sharing the
 * same display name. It also supplies the translated column headers that match the values each row
 * returns, so an empty list gives headers with no rows.
 */
using System.Collections.Generic;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class EventRuleSingleSummaryViewModel : RuleTableBaseViewModel
    {
        public EventRuleSingleSummaryViewModel(List<EventBaseSummary> rulesList, string name)
        {
            foreach (EventBaseSummary events in rulesList)
            {
                Rules.Add(new EventSingleSummaryViewModel(name, events));
            }
           
        }

        /// <summary>
        /// The header order matches EventSingleSummaryViewModel.GetRuleValues: name, count,
        /// allowed, result. The English text is used when no translation is found for a key.
        /// </summary>
        public override string[] GetAllHeaders()
        {

            return new string[]
                       {
                           TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_EventsName", "Events description"),
                           TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_NumberOfEvents", "Number of events"),
                           TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_AllowedNumberOfEvents", "Allowed"),
                           TranslationManager.Instance.TranslateOrSetDefault("PQ_RulesSummary_Result", "Result")
                       };

        }
    }
}
