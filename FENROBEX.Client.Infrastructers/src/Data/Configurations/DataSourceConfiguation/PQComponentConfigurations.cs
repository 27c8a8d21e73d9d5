/*
 * Collects what must be recalculated after a component's configuration changes. It holds flags for
 * compliance, events and parameters, plus the compliances, event numbers and measurement
 * parameters involved. Parameters to recalculate are grouped by fetching method through
 * AddParameterForRecalc, which creates each group's list on first use.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.Data.Configurations.DataSourceConfiguation
{
    public class PQComponentConfigurations :ComponentChangedConfiguration
    {
        //Parameters for recalculation         
        public PQComponentConfigurations()
        {            
            // All collections start empty so callers can add to them without null checks;
            // ChangedMeasurmentParametersXml stays null.
            this.CompliancesToRecalculate = new HashSet<string>();
            this.EventsToRecalc = new HashSet<uint>();
            this.ParametersToRecalculate = new Dictionary<FetchingMethodEnum, List<MeasurementParameterBase>>();
            this.NonAndDeleteParameters = new HashSet<MeasurementParameterBase>();
            this.AutoFetchParams = new List<MeasurementParameterBase>();
        }

        /// <summary>
        /// Lists allow duplicates. For example, two calls with the same method and parameter
        /// produce one key whose list holds the parameter twice.
        /// </summary>
        public void AddParameterForRecalc(FetchingMethodEnum method, MeasurementParameterBase mpb)
        {
            List<MeasurementParameterBase> temp;
            if (!this.ParametersToRecalculate.TryGetValue(method, out temp))
            {
                temp = new List<MeasurementParameterBase>();
                this.ParametersToRecalculate[method] = temp;
            }
            temp.Add(mpb);
        }
        public Boolean RecalculateCompliance { get; set; }
        public Boolean RecalulateEvents { get; set; }
        public Boolean RecalculateParameters { get; set; }
        public HashSet<String> CompliancesToRecalculate { get; set; }
        public HashSet<UInt32> EventsToRecalc { get; set; }

        public Dictionary<FetchingMethodEnum, List<MeasurementParameterBase>> ParametersToRecalculate { get; set; }
        public List<MeasurementParameterBase> AutoFetchParams { get; set; }
        /// <summary>
        /// The setter is internal, so only this assembly can replace the set, but outside code can
        /// still add to or remove from it.
        /// </summary>
        public HashSet<MeasurementParameterBase> NonAndDeleteParameters { get; internal set; }
        public string ChangedMeasurmentParametersXml { get; internal set; }
        public bool RecalculateAllParameters { get; internal set; }
    }
}
