/*
 * Builds the event tables for a parameter by walking its chart summary list. One view model is
 * added per recognised chart type, and every one is fed by the same parameter summary. Voltage
 * change, RVC wheel, pie chart and unknown types add nothing, so Rules can be empty. A chart type
 * listed twice adds two tables.
 */
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.PowerQuality.Enums;
using FENROBEX.PowerQuality.Results;

namespace FENROBEX.Client.PQModule.ViewModels
{
    public class EventsRulesViewModel : ComplianceParameterWorkspaceBase
    {
        public EventsRulesViewModel(ComplianceEventParamSummary parameterSummary) : base("")
        {
            Rules = new ObservableCollection<NotificationObject>();

            foreach (var item in parameterSummary.ChartSummaryList)
            {
                // Each item is expected to be a ChartSummaryInfo for its ChartType to be read.
                switch ((item as ChartSummaryInfo).ChartType)
                {
                    case ChartTypeEnum.NotchingList:

                        var notchSummary = new NotchSummaryViewModel(parameterSummary);
                        Rules.Add(notchSummary);
                        break;
                    case ChartTypeEnum.EventsTable:
                           
                        var eventTable = new EventTableViewModel( parameterSummary);
                        Rules.Add(eventTable);
                        break;
                    case ChartTypeEnum.EventsSingleTable:

                        // Every row in the single table gets the parameter's display name.
                        var eventRuleSingleSummary = new EventRuleSingleSummaryViewModel(parameterSummary.EventRulesSummaryList, parameterSummary.ParamDisplayName);
                        Rules.Add(eventRuleSingleSummary);
                        break;
                    case ChartTypeEnum.TimeSlidingWindowEventsTable:
                        // Uses the multi-column table when the summary reports more than one
                        // time-range column, and the single sliding-window table otherwise.
                        if (parameterSummary.IsTimeRangeTableHaveMultipleColumns())
                        {
                            RVCUCMaxTable rvcucMaxTable = new RVCUCMaxTable(parameterSummary);
                            Rules.Add(rvcucMaxTable);
                        }
                        else
                        {
                            TimeSlidingWindowEventTable timeSlidingTable = new TimeSlidingWindowEventTable(parameterSummary);
                            Rules.Add(timeSlidingTable);
                        }
                        break;               
                    case ChartTypeEnum.EventCategory:
                        var eventCategory = new ListOfEventsSummariesViewModel(parameterSummary);
                        Rules.Add(eventCategory);
                        break;
                    case ChartTypeEnum.Voltage_Change:


                        break;
                    case ChartTypeEnum.RVC_Wheel:

                        break;
                    case ChartTypeEnum.InterruptionsPieChart:

                        break;
                    case ChartTypeEnum.DistributionByDurationPieChart:

                        break;
                    default:
                       
                        break;
                }
            }
        }

        /// <summary>
        /// Holds view models of different types, in the order of the chart summary list.
        /// </summary>
        public ObservableCollection<NotificationObject> Rules { get; set; }
    }
}
