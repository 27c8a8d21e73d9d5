/*
 * Carries a real-time energy reply: an overall status, status-paired consumption and demand
 * readings, value series and limits per aggregation type, and UTC timestamps.
 */
using FENROBEX.Client.EnergyModule.Data.Enums;
using FENROBEX.Data.Common;
using TelroLor;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.EnergyModule.Data
{
    public class RTResponse
    {
        /// <summary>
        /// Only Values is created here; Limits, UTCTimeVector and the status tuples stay null until
        /// assigned.
        /// </summary>
        public RTResponse()
        {
            Values = new Dictionary<RTAggregationType, List<double>>();
        }


        public PQZStatus Status { get; set; }
        public Tuple<PQZStatus, double> TotalConsumption { get; set; }
        public Tuple<PQZStatus, double> CurrentConsumption { get; set; }

        public Tuple<PQZStatus, double> Demand { get; set; }
        public Tuple<PQZStatus, double> PeakDemand { get; set; }
        public Dictionary<RTAggregationType, List<double>> Values { get; set; }
        public Dictionary<RTAggregationType, EnergyLimit> Limits { get; set; }

        public List<PQZDateTime> UTCTimeVector { get; set; }
    }
}
