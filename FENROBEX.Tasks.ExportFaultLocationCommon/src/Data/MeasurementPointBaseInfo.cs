/*
 * Holds the identifying details of a measurement point and builds its display name as the virtual
 * name followed by the feeder name in parentheses. With no feeder name, a translated "Feeder"
 * label plus the feeder number is used instead, e.g. "Feeder 3".
 */
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;

namespace FENROBEX.Tasks.ExportFaultLocationCommon.Data
{
    public class MeasurementPointBaseInfo
    {
        public string VirtualName { get; set; }
        public string FeederName { get; set; }
        public Guid ID { get; set; }
        public uint Feeder { get; set; }
        public TopologyEnum Topology { get; set; }
        public string DeviceType { get; set; }

        public string GetFullVirtualName()
        {
            string feederName = FeederName;
            if (string.IsNullOrEmpty(FeederName))
            {
                feederName = string.Format("{0} {1}", (TranslationManager.Instance.TranslateOrSetDefault("Common_Feeder", "Feeder")), Feeder);
            }

            return string.Format("{0} ({1})", VirtualName, feederName);
        }
    }
}
