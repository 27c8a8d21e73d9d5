/*
 * Collects the settings for one template-export run: the time window, offset, data wait time,
 * trigger event, the components to export and each component's electrical map. IsDataValid accepts
 * the configuration only when at least one component is listed and every listed component has a
 * non-null map. ComponentSignals groups measurement signals under a network and feeder number.
 */
using DevExpress.XtraReports.UI;
using FENROBEX.Data.Configurations.ElectricalMapping;
using FENROBEX.Data.Events;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Tasks.ExportBasedOnTemplateCommon.Data;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTask.Data
{
    public class TaskConfigurationData
    {
        public PQZDateTime StartTime { get; set; }
        public PQZDateTime EndTime { get; set; }
        /// <summary>
        /// This is a public field, not a property like its neighbours.
        /// </summary>
        public PQZTimeSpan GMTOffset;
        public double WaitForDatainHours { get; set; }
        /// <summary>
        /// Item2 of each tuple is the component Guid used as the key into ComponentsElectricalMap.
        /// Because the set holds tuples, the same Guid can appear twice under different strings.
        /// </summary>
        public HashSet<Tuple<string, Guid>> Components { get; set; } = new HashSet<Tuple<string, Guid>>();
        public Tuple<PQEvent, string> TriggerEvent { get; set; }

        public Dictionary<Guid, SystemElectricalMap> ComponentsElectricalMap { get; set; } = new Dictionary<Guid, SystemElectricalMap>();

        public BasedOnTemplateDataContainer BasedOnTemplateDataContainer = new BasedOnTemplateDataContainer();

        /// <summary>
        /// Returns false when there are no components or when any component lacks a non-null
        /// electrical map.
        /// </summary>
        public bool IsDataValid()
        {
            // With zero components the map check is skipped by short-circuit evaluation.
            if (Components.Count == 0 || !IsElecticalMapPerEachCompsValid())
            {
                return false;
            }

            return true;
        }

        bool IsElecticalMapPerEachCompsValid()
        {
            foreach (var electricalMapKVP in Components)
            {
                // ContainsKey runs first, so the indexer is never reached for an absent key.
                // Example: Components {("A", g1)} with the map {g1: null} returns false.
                if (!this.ComponentsElectricalMap.ContainsKey(electricalMapKVP.Item2) || this.ComponentsElectricalMap[electricalMapKVP.Item2] == null)
                {
                    return false;
                }
            }
            return true;
        }
    }

    /// <summary>
    /// Signals is stored as the list that was passed in, and it may be null if the caller passes
    /// null.
    /// </summary>
    public class ComponentSignals
    {
        public uint NetworkNumber { get; set; }
        public uint FeederNumber { get; set; }

        public List<NetworkFeederMeasurementParameter> Signals { get; set; }

        public ComponentSignals(uint netNum, uint feederNum, List<NetworkFeederMeasurementParameter> signals)
        {
            this.NetworkNumber = netNum;
            this.FeederNumber = feederNum;
            this.Signals = signals;
        }
    }
}
