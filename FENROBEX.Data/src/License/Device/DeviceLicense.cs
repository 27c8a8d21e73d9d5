/*
 * Holds a device's licensed feature switches and limits, each tagged with a Description attribute
 * that gives its display text. The constructor sets every property: all boolean switches start
 * enabled except ICCPTASE2. The limits start at DeviceSamplingRate.SamplesPerCycle1024, 365
 * recording days, 10000 for period recording and 200 events. DeviceLicenseFile carries an instance
 * of this class in its DeviceLicense property.
 */
using FENROBEX.Data.License.Enums;
using System.ComponentModel;

namespace FENROBEX.Data.License.Device
{
    public class DeviceLicense
    {
        /// <summary>
        /// A new instance is a fully enabled license apart from ICCPTASE2, so code building one for
        /// a restricted device has to switch features off explicitly.
        /// </summary>
        public DeviceLicense()
        {
            PMUSupport = true;
            IEC61850GOOSEServerSupport = true;
            IEC61850MMSServerSupport = true;
            IEC61850ReportServerSupport = true;
            IEC61850SVServerSupport = true;
            IEC61850GOOSEClientSupport = true;
            IEC61850MMSClientSupport = true;
            IEC61850ReportClientSupport = true;
            IEC61850SVClientSupport = true;
            // The only switch that starts disabled.
            ICCPTASE2 = false;
            ModbusSlaveSupport = true;
            ModbusMasterSupport = true;
            DNP3Support = true;
            COMTRADEExportSupport = true;
            PQDIFExportSupport = true;
            CSVExportSupport = true;
            EnergyModuleSupport = true;
            ComplianceModuleSupport = true;
            ContinuesRecordingSupport = true;
            SamplingRateInSamplesPerCycle = DeviceSamplingRate.SamplesPerCycle1024;
            RecordingTimeInDays = 365;
            // Its description gives no unit, and it is a uint, so unlike the int limits around it,
            // it cannot be negative.
            PeriodRecording = 10000;
            NumberOfEvents = 200;
            FlickerSupport = true;
            CBCFrequencySupport = true;
            HarmonicsOver50Support = true;
            SequenceSupport = true;
            HarmonicsPowerSupport = true;
            FaultLocationSupport = true;
        }

        /// <summary>
        /// Each DescriptionAttribute can be read through reflection or TypeDescriptor to get the
        /// display text for its property.
        /// </summary>
        [Description("PMU Support")]
        public bool PMUSupport { get; set; }
        [Description("IEC 61850 GOOSE Server Support")]
        public bool IEC61850GOOSEServerSupport { get; set; }
        [Description("IEC 61850 MMS Server Support")]
        public bool IEC61850MMSServerSupport { get; set; }
        [Description("IEC 61850 Report Server Support")]
        public bool IEC61850ReportServerSupport { get; set; }
        [Description("IEC 61850 SV Server Support")]
        public bool IEC61850SVServerSupport { get; set; }
        [Description("IEC 61850 GOOSE Client Support")]
        public bool IEC61850GOOSEClientSupport { get; set; }
        [Description("IEC 61850 MMS Client Support")]
        public bool IEC61850MMSClientSupport { get; set; }
        [Description("IEC 61850 Report Client Support")]
        public bool IEC61850ReportClientSupport { get; set; }
        [Description("IEC 61850 SV Client Support")]
        public bool IEC61850SVClientSupport { get; set; }
        [Description("ICCP TASE.2")]
        public bool ICCPTASE2 { get; set; }
        [Description("Modbus Slave Support")]
        public bool ModbusSlaveSupport { get; set; }
        [Description("Modbus Master Support")]
        public bool ModbusMasterSupport { get; set; }
        [Description("DNP 3 Support")]
        public bool DNP3Support { get; set; }
        [Description("COMTRADE Export Support")]
        public bool COMTRADEExportSupport { get; set; }
        [Description("PQDIF Export Support")]
        public bool PQDIFExportSupport { get; set; }
        [Description("CSV Export Support")]
        public bool CSVExportSupport { get; set; }
        [Description("Energy Module Support")]
        public bool EnergyModuleSupport { get; set; }
        [Description("Compliance Module Support")]
        public bool ComplianceModuleSupport { get; set; }
        [Description("Continues Recordnig (PQZ)")]
        public bool ContinuesRecordingSupport { get; set; }
        [Description("Sampling Rate (Samples per Cycle)")]
        public DeviceSamplingRate SamplingRateInSamplesPerCycle { get; set; }
        [Description("Recording Time (in days)")]
        public int RecordingTimeInDays { get; set; }
        [Description("Period Recording")]
        public uint PeriodRecording { get; set; }
        [Description("Number of Events")]
        public int NumberOfEvents { get; set; }
        [Description("Flicker Support")]
        public bool FlickerSupport { get; set; }
        [Description("CBC Frequency Support")]
        public bool CBCFrequencySupport { get; set; }
        [Description("Harmonics over 50 Support")]
        public bool HarmonicsOver50Support { get; set; }
        [Description("Sequence Support")]
        public bool SequenceSupport { get; set; }
        [Description("Harmonic Power Support")]
        public bool HarmonicsPowerSupport { get; set; }
        [Description("Fault Location Support")]
        public bool FaultLocationSupport { get; set; }
    }
}
