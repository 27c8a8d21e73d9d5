using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace FENROBEX.Server.Common.Jobs
{
    /// <summary>
    /// Parameters of a Priredor report job: the site and its PCC, transformer and turbine nodes,
    /// the voltage, power factor and frequency limits, the LVRT grid curve and the output file.
    /// </summary>
    [Serializable]
    [DataContract]
    public class JobPriredorReportParameters : JobParametersBase
    {
        private List<double> _LVRTGridPuValues;
        private List<TimeSpan> _LVRTGridTimePoints;

        [DataMember] public string SiteName { get; set; }
        [DataMember] public string PCCNodePhysicalName { get; set; }
        [DataMember] public string TFRNodePhysicalName { get; set; }
        [DataMember] public string WTGNodePhysicalName { get; set; }
        [DataMember] public double VoltageLowLimit { get; set; }
        [DataMember] public double VoltageHighLimit { get; set; }
        [DataMember] public double PowerFactorLowLimit { get; set; }
        [DataMember] public double PowerFactorHighLimit { get; set; }
        [DataMember] public double FrequencyLowLimit { get; set; }
        [DataMember] public double FrequencyHighLimit { get; set; }
        [DataMember] public string FilePath { get; set; }
        [DataMember] public bool DoWaitForData { get; set; }

        [DataMember]
        public List<double> LVRTGridPuValues
        {
            get
            {
                if (_LVRTGridPuValues == null)
                    _LVRTGridPuValues = new List<double>();
                return _LVRTGridPuValues;
            }
            set { _LVRTGridPuValues = value; }
        }

        [DataMember]
        public List<TimeSpan> LVRTGridTimePoints
        {
            get
            {
                if (_LVRTGridTimePoints == null)
                    _LVRTGridTimePoints = new List<TimeSpan>();
                return _LVRTGridTimePoints;
            }
            set { _LVRTGridTimePoints = value; }
        }
    }
}
