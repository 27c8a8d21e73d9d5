/*
 * Holds one client's real-time state: its parameter map, its list of sample times, a time-list
 * update flag that starts true, and a spectrum timestamp that the constructor leaves unset.
 */
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Common.InstantData;
using TelroLor;
using System.Collections.Generic;

namespace FENROBEX.Server.Managers.RealTimeData
{
    public class RealTimeDataPerClient
    {
        public Dictionary<MeasurementParameterBase, DataParameterBase> Parameters { get; set; }
        public bool NeedToUpdateTimeList { get; set; }
        public List<PQZDateTime> Times { get; set; }
        public PQZDateTime SpectrumTime { get; set; }
        public RealTimeDataPerClient()
        {
            Parameters = new Dictionary<MeasurementParameterBase, DataParameterBase>();
            Times = new List<PQZDateTime>(); 
            NeedToUpdateTimeList = true;
        }
    }
}
