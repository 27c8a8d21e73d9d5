/*
 * Chooses the compliance view model for one parameter summary based on its runtime type, its
 * harmonic flag, its summary-table flag and the summary's topology, and returns null when no view
 * fits.
 */
using FENROBEX.PowerQuality.Results;
using FENROBEX.Client.PQModule.ViewModels.Sections.Compliance;
using FENROBEX.Client.PQModule.ViewModels;

namespace FENROBEX.Client.PQModule.ViewModels.Sections.Compliance
{
    /// <summary>
    /// Creates the table view model that matches a parameter summary.
    /// </summary>
    public static class ViewModelFactory
    {
        /// <summary>
        /// Statistic summaries are checked before event summaries. A summary of any other type, or
        /// a harmonic one whose topology has no table, gives null, so callers must handle null.
        /// </summary>
        public static ComplianceParameterWorkspaceBase CreateTableViewModel(ComplianceBaseParamSummary parameterSummary, ComplianceSummary summary, DisplayOptionViewModel displayOption)
        {

            if (parameterSummary is ComplianceStatisticParamSummary)
            {
                ComplianceStatisticParamSummary paramSummary = parameterSummary as ComplianceStatisticParamSummary;
                if (paramSummary.IsCompliancePrmOfHarmonicType())
                {
                    // With IsShowSummaryTable set, harmonics get the summary view whatever the
                    // topology.
                    if (paramSummary.IsShowSummaryTable)
                        return new HarmonicsSumariesViewModel(paramSummary, summary);
                    else
                    {
                        // SINGLE_LN and SplitPhase use the single-phase multi-harmonic table, and
                        // ThreePhaseDelta and WYE use the multi-harmonics table; SinglePhase and
                        // any other value return null.
                        switch (summary.ComplianceTopology)
                        {
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SINGLE_LN:
                            case  FENROBEX.Data.Configurations.Enums.TopologyEnum.SplitPhase:
                                return new SinglePhaseMultiHarmonicTableViewModel(paramSummary, summary, paramSummary.StatisticRulesSummaryList, false, true);
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.ThreePhaseDelta:
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.WYE:
                                return new MultiHarmonicsTableViewModel(paramSummary, summary, paramSummary.StatisticRulesSummaryList, false, true);
                            case FENROBEX.Data.Configurations.Enums.TopologyEnum.SinglePhase:
                            default:
                                return null;
                        }
                    }
                }
                else
                    return new ComplianceRuleSummaryTableViewModel(paramSummary, summary);
            }

            else if (parameterSummary is ComplianceEventParamSummary)
            {
                return new EventsRulesViewModel((parameterSummary as ComplianceEventParamSummary));
            }

            return null;
        }
    }
}
