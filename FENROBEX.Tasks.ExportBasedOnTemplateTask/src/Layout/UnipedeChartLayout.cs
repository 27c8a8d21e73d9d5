/*
 * Builds the Unipede event table for export. In the constructor it sets the display name, adds the
 * column headers and the fixed dip and swell rows, then counts each component's events into those
 * rows by depth row and duration bucket. Before counting, events pass a feeder filter, optional
 * aggregation and an optional mask filter. Interruptions and any class other than dips and swells
 * are not counted. GetAdditionalData returns the filled UnipedeDataSource for a Unipede request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Events;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using FENROBEX.PQZBinary;
using TelroLor;
using FENROBEX.CommonUI.Data.Investigation.Utils;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    [Serializable]
    public class UnipedeChartLayout : ChartBaseLayout
    {
        protected readonly String DEFAULT_DISPLAY_NAME = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_DefaultDisplayNameTitle", "Unipede Table");
        /// <summary>
        /// Created at declaration, so it exists before the constructor body fills it.
        /// </summary>
        public UnipedeDataSource UnipedeData { get; private set; } = new UnipedeDataSource();

        /// <summary>
        /// The call order matters: rows must exist before FillRowsWithData, which checks each row
        /// index against the row counts and skips events outside them. CreateDisplayName keeps any
        /// name already set, such as the one the chart set during base construction.
        /// </summary>
        public UnipedeChartLayout(ChartDataSourceBase chartDataSource, ExportBasedOnTemplateTask parent) :
         base(chartDataSource, parent)
        {
            _chartDataSource.DisplayName = CreateDisplayName();
            InitColumnsHeaders();
            InitRows();
            FillRowsWithData();
        }

        /// <summary>
        /// Null when the data source is of another type. FillRowsWithData and CreateDisplayName
        /// both use it once components exist.
        /// </summary>
        public EventsChartDataSource EventsChartDataSource
        {
            get { return _chartDataSource as EventsChartDataSource; }
        }

        private void InitColumnsHeaders()
        {
            // The dip table has from and to index columns plus four duration columns. The swell
            // table has one index column plus three duration columns.
            UnipedeData.DipsColunmnsHeader.AddRange(new List<EventColumnType>()
            {
                EventColumnType.StatusEventsTable_FromIndex,
                EventColumnType.StatusEventsTable_ToIndex,
                EventColumnType.StatusEventsTable_10_ms_200_ms,
                EventColumnType.StatusEventsTable_200_ms_1000_ms,
                EventColumnType.StatusEventsTable_1000_ms_5000_ms,
                EventColumnType.StatusEventsTable_5000_ms_60000_ms
            });
            UnipedeData.SwellsColunmnsHeader.AddRange(new List<EventColumnType>()
            {
                EventColumnType.StatusEventsTable_FromIndex,
                EventColumnType.StatusEventsTable_10_ms_500_ms,
                EventColumnType.StatusEventsTable_500_ms_5000_ms,
                EventColumnType.StatusEventsTable_5000_ms_60000_ms
            });
        }

        /// <summary>
        /// The list position is the row index used when counting. Dip rows run from 90 &gt; u ≥ 80
        /// at index 0 down to 5 &gt; u at index 4. Swell rows run from u ≥ 120 at index 0 to 120
        /// &gt; u &gt; 110 at index 1.
        /// </summary>
        private void InitRows()
        {
            UnipedeData.DipRows.Add(new UnipedeDipsRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_90_80_ms", "90 > u ≥ 80")
            });
            UnipedeData.DipRows.Add(new UnipedeDipsRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_80_70_ms", "80 > u ≥ 70")
            });
            UnipedeData.DipRows.Add(new UnipedeDipsRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_70_40_ms", "70 > u ≥ 40")
            });
            UnipedeData.DipRows.Add(new UnipedeDipsRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_40_5_ms", "40 > u ≥ 5")
            });
            UnipedeData.DipRows.Add(new UnipedeDipsRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Dips_5_ms", "5 > u")
            });

            UnipedeData.SwellRows.Add(new UnipedeSwellRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Swells_120_ms", "u ≥ 120")
            });
            UnipedeData.SwellRows.Add(new UnipedeSwellRowItemData()
            {
                ValueRangeCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_UnipedeChart_Swells_120_110_ms", "120 > u > 110")
            });
        }

        private void FillRowsWithData()
        {
            var componentIDs = _chartDataSource.GetAllComponentsIDs();
            // With no components, no event is counted into any row.
            if (componentIDs == null || componentIDs.Count() == 0)
            {
                return;
            }
            ComponentEventsContainer componentEventsContainer;
            foreach (var componentID in componentIDs)
            {
                if (EventsChartDataSource.TryGetEventsContainer(componentID, out componentEventsContainer))
                {
                    var eventDSList = componentEventsContainer.GetEventsDataSourceList();
                    // Feeder filtering runs before aggregation, so only events on the view's
                    // feeder are merged. A null result skips the component.
                    eventDSList = FilterByFeeders(eventDSList);
                    if (eventDSList == null)
                    {
                        continue;
                    }

                    if (_chartDataSource.ChartDisplaySettings.IsPQEventsAggregated)
                    {
                        // EventAggregatedDuration is taken as seconds through
                        // PQZTimeSpan.FromSeconds.
                        eventDSList = InvestigationUtils.AggregatePQEvents(eventDSList, PQZTimeSpan.FromSeconds(_chartDataSource.ChartDisplaySettings.EventAggregatedDuration));
                    }

                    foreach (var eventDS in eventDSList)
                    {
                        var isAddEvent = true;
                        // Masked events are dropped only when HideMaskedEvents is set.
                        if (_chartDataSource.ChartDisplaySettings.HideMaskedEvents)
                        {
                            isAddEvent = !eventDS.Event.IsMask;
                        }
                        if (isAddEvent == false)
                        {
                            continue;
                        }

                        var eventClass = eventDS.Event.Class;
                        switch (eventClass)
                        {
                            // Here continue moves on to the next event. Classes not listed in the
                            // switch fall through it without being counted.
                            case FENROBEX.Data.Events.Enums.EventClass.Interruptions:
                                continue;
                            case FENROBEX.Data.Events.Enums.EventClass.Dips:
                            case FENROBEX.Data.Events.Enums.EventClass.DipsRMSVar:
                                // Dips and DipsRMSVar share the dip table. An index outside the
                                // five dip rows skips the event.
                                var dipRowIndex = UnipedeChartUtils.GetDipSwellRowIndex(eventDS);
                                if (dipRowIndex < 0 || dipRowIndex >= UnipedeData.DipRows.Count)
                                {
                                    continue;
                                }
                                var dipData = UnipedeData.DipRows[dipRowIndex];
                                PQZTimeSpan duration = eventDS.Event.Duration;
                                CountDipsEvent(dipData, duration.TotalMilliseconds);
                                break;
                            case FENROBEX.Data.Events.Enums.EventClass.Swells:
                                // A swell whose index falls outside the two swell rows is not
                                // counted.
                                var swellRowIndex = UnipedeChartUtils.GetSwellRowIndex(eventDS);
                                if (swellRowIndex >= 0 && swellRowIndex < UnipedeData.SwellRows.Count)
                                {
                                    var swellData = UnipedeData.SwellRows[swellRowIndex];
                                    duration = eventDS.Event.Duration;
                                    CountSwellEvent(swellData, duration.TotalMilliseconds);
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each bucket excludes its lower bound and includes its upper bound: 500 ms counts in
        /// 10–500 and 500.5 ms in 500–5000. Durations of 10 ms or less, or over 60000 ms, are not
        /// counted.
        /// </summary>
        private void CountSwellEvent(UnipedeSwellRowItemData swellData, double durationInMs)
        {
            if (durationInMs > 10 && durationInMs <= 500)
            {
                swellData.EventsCount_10_500_ms++;
            }
            else if (durationInMs > 500 && durationInMs <= 5000)
            {
                swellData.EventsCount_500_5000_ms++;
            }
            else if (durationInMs > 5000 && durationInMs <= 60000)
            {
                swellData.EventsCount_5000_60000_ms++;
            }
        }

        /// <summary>
        /// The same rule applies as for swells: exactly 200 ms goes into the 10–200 bucket, 200.5
        /// ms into the next one, and durations of 10 ms or less or over 60000 ms are not counted.
        /// </summary>
        private void CountDipsEvent(UnipedeDipsRowItemData dipData, double durationInMs)
        {
            if (durationInMs > 10 && durationInMs <= 200)
            {
                dipData.EventsCount_10_200_ms++;
            }
            else if (durationInMs > 200 && durationInMs <= 500)
            {
                dipData.EventsCount_200_500_ms++;
            }
            else if (durationInMs > 500 && durationInMs <= 1000)
            {
                dipData.EventsCount_200_500_ms++;
            }
            else if (durationInMs > 1000 && durationInMs <= 5000)
            {
                dipData.EventsCount_1000_5000_ms++;
            }
            else if (durationInMs > 5000 && durationInMs <= 60000)
            {
                dipData.EventsCount_5000_60000_ms++;
            }
        }

        /// <summary>
        /// The names are built as in the events layout, but they come through GetComponentName, so
        /// a component with no name can show as the translated N/A. Example: components A and B
        /// give "Unipede Table: A; B;".
        /// </summary>
        private string CreateDisplayName()
        {
            var displayName = _chartDataSource.DisplayName;
            if (!string.IsNullOrEmpty(displayName))
            {
                return displayName;
            }
            var componentIDs = _chartDataSource.GetAllComponentsIDs();
            if (componentIDs == null || componentIDs.Count() == 0)
            {
                return DEFAULT_DISPLAY_NAME;
            }
            else
            {
                displayName = DEFAULT_DISPLAY_NAME;
            }
            var serversURL = EventsChartDataSource.GetServersURLs();
            var componentsNames = new List<string>();
            foreach (var serverURL in serversURL)
            {
                HashSet<Guid> componentsIDs;
                if (EventsChartDataSource.TryGetServerComponents(serverURL, out componentsIDs))
                {
                    foreach (var componentId in componentsIDs)
                    {
                        var componentName = GetComponentName(componentId);
                        if (!string.IsNullOrEmpty(componentName))
                        {
                            componentsNames.Add(componentName);
                        }
                    }
                }
            }
            if (componentsNames.Count > 0)
            {
                displayName += ":";
            }
            var isMultipleComponents = componentsNames.Count > 1;
            foreach (var componentName in componentsNames)
            {
                displayName += " " + componentName;
                if (isMultipleComponents)
                {
                    displayName += ";";
                }
            }
            return displayName;
        }

        /// <summary>
        /// The chart data source is tried first, then the investigation's ComponentsNamesMap. N/A
        /// is used only when that map exists but has no non-empty name for the ID. If the map is
        /// null, the result is whatever the first lookup gave, which may be empty, and the caller
        /// then leaves the component out.
        /// </summary>
        private string GetComponentName(Guid compID)
        {
            string componentName = string.Empty;
            _chartDataSource.TryGetComponentName(compID, out componentName);
            if (string.IsNullOrEmpty(componentName) && _chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap != null)
            {
                if (!_chartDataSource.ParentViewDataSource.ParentInvestigationDataSource.
                    ComponentsNamesMap.TryGetValue(compID, out componentName) ||
                    string.IsNullOrEmpty(componentName))
                {
                    componentName = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_NotAvailable", "N/A");
                }
            }

            return componentName;
        }

        #region Filter Methods
        /// <summary>
        /// Returns null for a null list or a null data source, so the caller skips the component.
        /// Only events whose PQEvent feeders include the view's feeder are kept. If the parent view
        /// is not a BasedOnTemplateInvestigationViewDataSource, the result is empty.
        /// </summary>
        private IEnumerable<EventDataSource> FilterByFeeders(IEnumerable<EventDataSource> eventDSList)
        {
            if (eventDSList == null)
            {
                return null;
            }
            if (_chartDataSource == null)
            {
                return null;
            }
            _chartDataSource.GetAllComponentsIDs();
            List<EventDataSource> result = new List<EventDataSource>();
            foreach (var eventDS in eventDSList)
            {
                var listViewDS = _chartDataSource.ParentViewDataSource as Data.BasedOnTemplateInvestigationViewDataSource;
                if (listViewDS != null && (eventDS.Event as PQEvent).Feeders.Contains(listViewDS.Feeder))
                {
                    result.Add(eventDS);
                }
            }
            return result;
        }
        #endregion

        /// <summary>
        /// Only UnipedeChartData is answered, with the table already filled in the constructor;
        /// every other request gets null.
        /// </summary>
        public override async Task<Object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            await Task.Delay(0);
            if (additionalDataType == ExportAdditionalDataType.UnipedeChartData)
            {
                return UnipedeData;
            }

            return null;
        }
    }
}
