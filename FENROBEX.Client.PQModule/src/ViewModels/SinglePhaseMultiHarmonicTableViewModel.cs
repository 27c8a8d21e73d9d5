/*
 * Provides a multi-harmonic table for a single phase by passing every argument unchanged to
 * MultiHarmonicsTableViewModel.
 */
using System.Collections.Generic;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class SinglePhaseMultiHarmonicTableViewModel : MultiHarmonicsTableViewModel
    {
        /// <summary>
        /// By default no date is shown on each row and the data is treated as harmonics.
        /// </summary>
        public SinglePhaseMultiHarmonicTableViewModel(ComplianceStatisticParamSummary parameterSummary, ComplianceSummary summary, List<ComplianceStatisticRuleSummary> rulesData, bool showDatePerRow = false, bool isHarmonics = true)
            : base(parameterSummary, summary, rulesData, showDatePerRow, isHarmonics)
        {
        }
    }
}
