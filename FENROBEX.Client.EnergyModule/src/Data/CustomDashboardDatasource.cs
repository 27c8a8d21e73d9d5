/*
 * Holds one dashboard data source's settings: its ID and name, TOU configurations and energy
 * intervals keyed by feeder tuples, resolution, selected feeders and parameters, and its widgets.
 */
using System;
using System.Collections.Generic;
using FENROBEX.Client.EnergyModule.Data.Widgets;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.EnergyModule;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.TOU;
using TelroLor;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class CustomDashboardDatasource
    {
        public Guid DatasourceID { get; private set; }
        public string Name { get; set; }
        public Dictionary<Tuple<string, Guid, uint>, TOUConfigurationData> TOUConfigurationsMap { get; set; }
        public Dictionary<Tuple<string, Guid>, EnergyIntervalEnum> EnergyIntervals { get; set; }
        public Enums.ResolutionObject Resolution { get; internal set; } = new Enums.ResolutionObject();
        public List<Tuple<string, Guid, uint>> SelectedFeeders { get; set; } = new List<Tuple<string, Guid, uint>>();

        /// <summary>
        /// Has no initializer, unlike the lists around it, so it stays null until assigned.
        /// </summary>
        public List<NetworkFeederMeasurementParameter> SelectedFeedersParameters { get; set; }
        public List<WidgetDataSource> Widgets { get; set; } = new List<WidgetDataSource>();
        public bool IsSelected { get; set; }

        /// <summary>
        /// Uses the given ID when there is one and a new GUID otherwise; this is the only place
        /// DatasourceID is assigned.
        /// </summary>
        public CustomDashboardDatasource(Guid? id = null)
        {
            if (id.HasValue)
                DatasourceID = id.Value;
            else
                DatasourceID = Guid.NewGuid();
        }
    }
}
