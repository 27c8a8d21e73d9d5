/*
 * Collapses a parameter's event rule summaries into one row per section name, adding up event
 * counts, and keeps rows in order of each section's first appearance. For example, sections A(3),
 * B(1), A(2) give rows A=5 and B=1.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.Common;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Translator;
using FENROBEX.PowerQuality.Rules;
using FENROBEX.PowerQuality;
using System.Collections.Generic;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class ListOfEventsSummariesViewModel : NotificationObject
    {
        private static string SECTION_PREFIX = "PQ_NRS_SCATTER_SECTION";
        public ListOfEventsSummariesViewModel(FENROBEX.PowerQuality.Results.ComplianceEventParamSummary summary)
        {
            // Maps the untranslated section name to its row, so repeated sections add to the
            // existing row instead of creating a new one.
            Dictionary<string, EventSummaryViewModel> eventTypes = new Dictionary<string, EventSummaryViewModel>();
            Summaries = new List<EventSummaryViewModel>();

            foreach (var s in summary.EventRulesSummaryList)
            {
                EventSummaryViewModel temp;
                if (!eventTypes.TryGetValue(s.SectionName, out temp))
                {
                    // The label is looked up under SECTION_PREFIX, an underscore and the section
                    // name, and falls back to the raw section name when that key has no
                    // translation.
                    EventSummaryViewModel evm = new EventSummaryViewModel(FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault(SECTION_PREFIX + "_" + s.SectionName,s.SectionName), s.EventCount);
                    Summaries.Add(evm);
                    eventTypes[s.SectionName] = evm;
                }

                else temp.Count += s.EventCount;

            }
        }

        public List<EventSummaryViewModel> Summaries { get; set; }
    }
}
