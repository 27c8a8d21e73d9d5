/*
 * Chart layout for the events table: it supplies the fixed set of table columns through
 * GetAdditionalData and builds the table title from the data source's components. The title is
 * recomputed on every read of ChartDisplayName. It uses the stored display name when there is one;
 * otherwise it uses the translated default followed by the names of the components found on each
 * server.
 */
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Tasks.ExportBasedOnTemplateTask.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Layout
{
    [Serializable]
    public class EventsChartLayout : ChartBaseLayout
    {
        /// <summary>
        /// Translated title, with "Events Table" as the fallback text. It is used alone when there
        /// are no components and as the prefix otherwise.
        /// </summary>
        protected readonly String DEAULT_DISPLAY_NAME = TranslationManager.Instance.TranslateOrSetDefault("Investigation_EventChart_DefaultDisplayNameTitle", "Events Table");
        public EventsChartLayout(ChartDataSourceBase chartDataSource, ExportBasedOnTemplateTask parent) :
         base(chartDataSource, parent)
        { }

        
        /// <summary>
        /// Unlike the base, a request other than EventsChartContent gets an empty list, not null.
        /// </summary>
        public override async Task<Object> GetAdditionalData(ExportAdditionalDataType additionalDataType)
        {
            await Task.Delay(0);

            if (additionalDataType == ExportAdditionalDataType.EventsChartContent)
            {
                return CreateGridColumns();
            }
            
            return new List<EventColumnType>();
        }

        /// <summary>
        /// Null when the data source is of another type. CreateDisplayName reaches this once
        /// components exist, so at that point the source must be an EventsChartDataSource.
        /// </summary>
        public EventsChartDataSource EventsChartDataSource
        {
            get { return _chartDataSource as EventsChartDataSource; }
        }

        public override String ChartDisplayName
        {
            get 
            {
                return CreateDisplayName();
            }
        }

        /// <summary>
        /// Example: components named A and B give "Events Table: A; B;", a single component A gives
        /// "Events Table: A", and components without names give just "Events Table".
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
                return DEAULT_DISPLAY_NAME;
            }
            else
            {
                displayName = DEAULT_DISPLAY_NAME;
            }
            // Names are collected server by server, so their order follows GetServersURLs and then
            // each server's component set.
            var serversURL = EventsChartDataSource.GetServersURLs();
            var componentsNames = new List<string>();
            foreach (var serverURL in serversURL)
            {
                HashSet<Guid> componentsIDs;
                if (EventsChartDataSource.TryGetServerComponents(serverURL, out componentsIDs))
                {
                    foreach (var componentId in componentsIDs)
                    {
                        _chartDataSource.TryGetComponentName(componentId, out var componentName);
                        // Components whose lookup gives no name are left out of the title.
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
        /// A new list is built on each call, and its order is the column order.
        /// </summary>
        private List<EventColumnType> CreateGridColumns()
        {
            var list = new List<EventColumnType>()
            {
                EventColumnType.CreationInfo_DateTime,
                EventColumnType.CreationInfo_TimeFrame,
                EventColumnType.CreationInfo_PlacementInfo,
                EventColumnType.CreationInfo_Class,
                EventColumnType.CreationInfo_Type,
                EventColumnType.Phases_Duration,
                EventColumnType.Phases_Depth,
                EventColumnType.Phases_Factor,
                EventColumnType.Magnitude_Average,
                EventColumnType.Magnitude_Min,
                EventColumnType.Magnitude_Max,
                EventColumnType.Magnitude_RMS,
            };

            return list;
        }
    }
}
