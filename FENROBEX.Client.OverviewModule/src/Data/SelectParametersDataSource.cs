/*
 * Holds the selection state for a parameter query. This covers the selected components as (string,
 * component id) pairs, the resolution, available and selected parameters per component, statuses
 * per server, the template mapping per component, and caches for electrical maps and events.
 * Callers fill these properties and read them back; the class only derives the distinct server
 * strings and a template flag.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Parameters;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements;
using FENROBEX.Client.OverviewModule.ViewModels.Overview.G3;
using System;
using System.Collections.Generic;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Template;

namespace FENROBEX.Client.OverviewModule.Data
{
    public class SelectParametersDataSource
    {
        public SelectParametersDataSource()
        {
            // Only the two cache dictionaries are created here, so callers can add to them at
            // once; every other collection property stays null until it is assigned.
            SystemElecticalMapCash = new Dictionary<Guid, SystemElectricalMap>();
            // The outer key is a component Guid; the inner key is a uint that maps to a list of
            // events.
            EventsMap = new Dictionary<Guid, Dictionary<uint, List<PQEvent>>>();
        }

        public HashSet<Tuple<string, Guid>> SelectedComponents
        { get; set; }

        public SyncInterval Resolution
        { get; set; }

        public Dictionary<Guid, ComponentAvailableParametersContainer> SelectedComponentsIDsWithAvailableParameters
        { get; set; }

        public Dictionary<ServerCompositeKey, PQZStatus> RootServersGetParametersStatuses
        { get; set; }

        public ComponentsWithSelectedParametersContainer SelectedParametersPerComponent
        { get; set; }

        public Dictionary<Guid, List<TemplateBase>> SelectedComponentToTemplateMap { get; set; }

        /// <summary>
        /// Necessary in order for HistoricalTrendsViewModel to be able to show the phases of a given system without having requested any data for its voltages or currents.
        /// </summary>
        public Dictionary<Guid, SystemElectricalMap> SystemElecticalMapCash
        { get; set; }

        /// <summary>
        /// Necessary in order for HistoricalTrendsViewModel to be able to show the events
        /// </summary>
        public Dictionary<Guid, Dictionary<UInt32, List<PQEvent>>> EventsMap
        { get; set; }

        public HashSet<MeasurementParameterBase> SupportedParameters
        { get; set; }

        /// <summary>
        /// Collects the first item of each selected pair into a set, so two components with the
        /// same first item give one entry. A null SelectedComponents gives an empty set, never
        /// null.
        /// </summary>
        public IEnumerable<string> GetSelectedServersURLs()
        {
            HashSet<string> selectedComponentsServerURLs = new HashSet<string>();

            if (SelectedComponents == null)
            {
                return selectedComponentsServerURLs;
            }

            foreach (Tuple<string, Guid> tuple in SelectedComponents)
            {
                selectedComponentsServerURLs.Add(tuple.Item1);
            }

            return selectedComponentsServerURLs;
        }

        /// <summary>
        /// True only when the mapping exists and has at least one entry; a null or empty mapping
        /// gives false.
        /// </summary>
        internal bool IsBasedOnTemplate()
        {
            return SelectedComponentToTemplateMap != null && SelectedComponentToTemplateMap.Count > 0;
        }
    }
}
