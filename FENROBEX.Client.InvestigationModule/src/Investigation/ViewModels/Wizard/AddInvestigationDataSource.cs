/*
 * Carries the choices a wizard collects for a new investigation: where the data comes from, the
 * selected components and feeders, the time range and resolution, chart options, event-category
 * filters, and caches of electrical maps and events. The constructor sets empty strings, None and
 * Default enum values, and creates three of the dictionaries empty, and it turns on all four event
 * categories. Every other collection stays null until it is set, and both query methods handle a
 * missing collection by returning an empty or false result.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Data.Investigation;
using FENROBEX.CommonUI.Data.Investigation.DataSource.Chart.Events;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Enums.Investigation;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class AddInvestigationDataSource
    {
        public List<MeasurementParametersXYDataSource> XYDataSourceList;
        /// <summary>
        /// The nullable chart options mean "not chosen" while they are null.
        /// </summary>
        public ScatterEventChartTypeEnum? ScatterEventChartType;
        public ChartAreaLayerType? CustomScatterEventAreaType;
        public IEnumerable<EventClass> SelectedScatterEventsClasses;
        public IEEE1668Type? IEEE1668Type;

        public AddInvestigationDataSource()
        {
            ErrorMessageInStatusBar = string.Empty;
            InvestigationName = string.Empty;
            DataSource = InvestigationDataSourceType.None;
            ChartType = ChartDisplayType.Default;
            // These three dictionaries are created up front so callers can add to them without a
            // null check. SelectedComponents and SelectedComponentToTemplateMap are not created
            // here.
            SelectedComponentFeederIds = new Dictionary<Guid, HashSet<uint>>();
            SystemElecticalMapCash = new Dictionary<Guid, SystemElectricalMap>();
            EventsMap = new Dictionary<Guid, Dictionary<uint, List<PQEvent>>>();
            // Every event category starts selected.
            GetSystemEvents = true;
            GetPQEvents = true;
            GetIOEvents = true;
            GetCustomEvents = true;
        }
        public string ErrorMessageInStatusBar { get; set; }
        public string InvestigationName { get; set; }
        public InvestigationDataSourceType DataSource { get; set; }
        public IEnumerable<string> FilesAndFoldersPathes { get; set; }
        public ConfigurationParameterAndValueContainer FTPConfigurations { get; set; }
        public HashSet<Tuple<string, Guid>> SelectedComponents { get; set; }
        public Dictionary<Guid, HashSet<uint>> SelectedComponentFeederIds { get; set; }
        public ViewDisplayType ViewDisplayType { get; set; }
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        public SyncInterval Resolution { get; set; }
        public ChartDisplayType ChartType { get; set; }
        public uint StatisticNumOfRanges { get; set; }
        public bool IsScatterParameterFilter { get; set; }
        public Dictionary<Guid, ComponentAvailableParametersContainer> SelectedComponentsIDsWithAvailableParameters { get; set; }

        public Dictionary<ServerCompositeKey, PQZStatus> RootServersGetParametersStatuses { get; set; }

        public ComponentsWithSelectedParametersContainer SelectedParametersPerComponent { get; set; }
        public bool GetSystemEvents { get; set; }
        public bool GetPQEvents { get; set; }
        public bool GetIOEvents { get; set; }
        public bool GetCustomEvents { get; set; }

        public Dictionary<Tuple<Guid, uint>, List<TemplateBase>> SelectedComponentToTemplateMap { get; set; }
        public Dictionary<Guid, SystemElectricalMap> SystemElecticalMapCash { get; set; }
        public Dictionary<Guid, Dictionary<uint, List<PQEvent>>> EventsMap
        {
            get; set;
        }
        public HashSet<MeasurementParameterBase> SupportedParameters { get; set; }
        public Dictionary<Guid, string> ComponentsNamesMap
        {
            // Can be replaced only from inside this assembly.
            get; internal set;
        }

        /// <summary>
        /// Returns the distinct first elements of the SelectedComponents tuples, because the
        /// HashSet removes duplicate strings. It returns an empty set when no components are
        /// selected.
        /// </summary>
        public IEnumerable<string> GetSelectedServersURLs()
        {
            var result = new HashSet<string>();
            if (SelectedComponents == null)
            {
                return result;
            }

            foreach (var item in SelectedComponents)
            {
                result.Add(item.Item1);
            }

            return result;
        }

        internal bool IsBasedOnTemplate()
        {
            // True only when a component-to-template map exists and holds at least one entry.
            return SelectedComponentToTemplateMap != null && SelectedComponentToTemplateMap.Count > 0;
        }
    }
}
