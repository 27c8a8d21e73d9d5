/*
 * Builds the harmonics compliance view for one parameter summary. It takes the first sync
 * interval's time range as Start and End, then uses the topology to choose between a multi-phase
 * and a single-phase table for the overall rows. It groups the rule summaries by harmonic number
 * and wraps each group's date-sorted table in a FailedHarmonicContainerViewModel. Failures while
 * grouping are logged, and SummariesList is then left unset.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class HarmonicsSumariesViewModel : RuleTableBaseViewModel
    {
        private ComplianceStatisticParamSummary _measurmentRulesSummary;
        private ComplianceSummary _summary;

        public HarmonicsSumariesViewModel(ComplianceStatisticParamSummary measurmentRulesSummary, ComplianceSummary summary)
        {
            _measurmentRulesSummary = measurmentRulesSummary;
            _summary = summary;

            // Only the first map entry is used, so the map must hold at least one entry, or First
            // throws before anything else is built. Item1 is the start and Item2 is the end.
            var windowsRange = measurmentRulesSummary.SyncIntervalToComplianceTimeRangeMap.First().Value;
            var windowsStart = windowsRange.Item1;
            var windowsEnd = windowsRange.Item2;
            Start = new PQZDateTime(windowsStart);
            End = new PQZDateTime(windowsEnd);

            // With a null summary, Start and End are still set, but Total and SummariesList stay
            // null, and HasSummaries reports false.
            if (summary != null)
            {
                // MultiPhase and LineToLine share the multi-phase table, and the two single-phase
                // topologies share the single-phase table. Any other topology leaves Total null.
                switch (summary.ComplianceTopology)
                {
                    case TopologyEnum.MultiPhase:
                    case TopologyEnum.LineToLine:
                        Total = new MultiHarmonicsTableViewModel(measurmentRulesSummary, summary, measurmentRulesSummary.ComplianceStatisticRuleSummaryForTimeRangeList);
                        break;
                    case TopologyEnum.SinglePhaseToNeutral:
                    case TopologyEnum.SinglePhaseToGround:
                        Total = new SinglePhaseMultiHarmonicTableViewModel(measurmentRulesSummary, summary, measurmentRulesSummary.ComplianceStatisticRuleSummaryForTimeRangeList);
                        break;

                }
                try
                {
                    // Each rule summary is keyed by the harmonic number of the first parameter in
                    // its result map. That parameter must be a NetworkFeederMeasurementParameter
                    // with a HarmonicNum value, otherwise the catch below logs the error.
                    var g = measurmentRulesSummary.StatisticRulesSummaryList.GroupBy(sr =>
                      {
                          return (sr.ParamToStatisticRes.Keys.First() as FENROBEX.Data.Measurements.StandardParameter.NetworkFeederMeasurementParameter).HarmonicNum.Value;
                      });

                    List<FailedHarmonicContainerViewModel> summariesList = new List<FailedHarmonicContainerViewModel>();

                    foreach (var grouping in g)
                    {
                        FailedHarmonicContainerViewModel fhc = null;
                        switch (summary.ComplianceTopology)
                        {
                            case TopologyEnum.MultiPhase:
                            case TopologyEnum.LineToLine:

                                // The extra true argument marks this as a per-harmonic table
                                // rather than the Total table built above.
                                MultiHarmonicsTableViewModel fhstvm = new MultiHarmonicsTableViewModel(measurmentRulesSummary, summary, grouping.ToList(), true);
                                fhc = new FailedHarmonicContainerViewModel(grouping.Key, fhstvm);
                                fhstvm.SortRows(new MultiHarmonicsTableViewModel.DateComparer());
                                break;
                            case TopologyEnum.SinglePhaseToNeutral:
                            case TopologyEnum.SinglePhaseToGround:
                                SinglePhaseMultiHarmonicTableViewModel spmhtvm = new SinglePhaseMultiHarmonicTableViewModel(measurmentRulesSummary, summary, grouping.ToList(), true);
                                spmhtvm.SortRows(new MultiHarmonicsTableViewModel.DateComparer());
                                fhc = new FailedHarmonicContainerViewModel(grouping.Key, spmhtvm);
                                break;

                        }
                        // A group whose topology matched no case yields no container and is
                        // skipped.
                        if (fhc != null) summariesList.Add(fhc);
                    }
                    SummariesList = summariesList;
                }
                catch (Exception e)
                {
                    FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(e, false);
                }
            }
           
        }

        public MultiHarmonicsTableViewModel Total { get; private set; }
        public PQZDateTime Start { get; private set; }
        public PQZDateTime End { get; private set; }

        public string Phase1Caption
        {
            // This reads Total directly, so it needs one of the handled topologies to have set
            // Total.
            get { return Total.Phase1Caption; }
        }
        public IEnumerable<FailedHarmonicContainerViewModel> SummariesList { get; private set; }
        public bool HasSummaries
        {
            // HasSummaries is false both when grouping failed or never ran (null) and when no
            // harmonic produced a container.
            get { return SummariesList != null && SummariesList.Count() > 0; }
        }
    }
}
