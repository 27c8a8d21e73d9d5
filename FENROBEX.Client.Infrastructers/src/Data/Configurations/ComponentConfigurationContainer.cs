/*
 * Holds one component's configuration under a fixed ID: named parameter/value containers,
 * compliance containers, event data, supported measurement parameters, extra values, energy
 * settings and a status. The constructor creates some collections empty and leaves others null
 * until a caller sets them, so readers must null-check the latter.
 */
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations
{
    public class ComponentConfigurationContainer
    {
        /// <summary>
        /// A readonly field fixed at construction; unlike the other members it cannot be replaced
        /// afterwards.
        /// </summary>
        public readonly Guid ID;        
        public IDictionary<String, ConfigurationParameterAndValueContainer> Configurations { get; set; }
        public ComponentConfigurationContainer(Guid id, IDictionary<String, ConfigurationParameterAndValueContainer> configurations,PQZStatus status = PQZStatus.OK)
        { 
            this.ID = id;
            this.EventsCodesRunningOnServer =new Dictionary<Int32, String>();
            // A null argument becomes an empty dictionary. A non-null one is kept as given, not
            // copied, so later changes by the caller show here.
            if (configurations == null)
            {
                this.Configurations = new Dictionary<String, ConfigurationParameterAndValueContainer>();
            }
            else
            {
                this.Configurations = configurations;
            }
            this.Status = status;
            this.ComplianceConfigurations = new Dictionary<String, ConfigurationParameterAndValueContainer>();
            this.AdditionalValues = new List<ConfigurationParameterAndValue>();
        }

        public IDictionary<String, ConfigurationParameterAndValueContainer> ComplianceConfigurations { get; set; }
        public Dictionary<Int32, String> EventsCodesRunningOnServer { get; set; }
        /// <summary>
        /// The constructor does not set this, so it is null until assigned; the same holds for
        /// SupportedMeasurementParameters, EventConfigurations and EnergySettings.
        /// </summary>
        public HashSet<Int32> EventsRunningOnComponents { get; set; }
        public List<ParameterOfUnit> SupportedMeasurementParameters { get; set; }
        public PQZStatus Status { get; set; }
        public List<EventConfigurationStruct> EventConfigurations { get; set; }
        public List<ConfigurationParameterAndValue> AdditionalValues { get; set; }
        public ConfigurationParameterAndValueContainer EnergySettings { get; set; }
    }
}
