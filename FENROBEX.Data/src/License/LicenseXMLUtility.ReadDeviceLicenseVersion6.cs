/*
 * Parses one DeviceLicense XML element into a DeviceLicense object by walking its child elements
 * in a fixed order with a forward-only XmlReader. Each child is read with ReadElementString and
 * then MoveToContent, so the reader sits on the next element whenever its name is tested. Children
 * fall into three groups. Some are required and throw when absent or invalid. Some are read only
 * when the current element has the expected name. The rest are wrapped in try/catch and fall back
 * to a default. Once every child has been read, the values are copied onto a new DeviceLicense and
 * the closing tag is consumed.
 */
using FENROBEX.Data.License.Device;
using FENROBEX.Data.License.Enums;
using System;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {
        #region Read XML line by line

        /// <summary>
        /// Expects the reader on a DeviceLicense start tag and, on success, leaves it on the
        /// content after the matching end tag. If the current node has another name, nothing is
        /// read and null is returned. Errors in required fields surface as System.Exception or as
        /// the XmlException from ReadElementString, and are not caught here.
        /// </summary>
        private static DeviceLicense ReadDeviceLicenseVersion_6(System.Xml.XmlReader reader)
        {
            // Stays null unless the name check below passes, which is the only path that builds a
            // license.
            DeviceLicense deviceLicense = null;
            if (reader.Name == Attributes.DeviceLicense.ToString())
            {
                // Consumes the opening tag. MoveToContent then skips whitespace and comments so
                // the first child element becomes the current node.
                reader.ReadStartElement(Attributes.DeviceLicense.ToString());
                reader.MoveToContent();

                // PMUSupport must be the first child; a differently named element makes
                // ReadElementString throw XmlException, which propagates to the caller.
                var strPMUSupport = reader.ReadElementString(Attributes.PMUSupport.ToString());
                reader.MoveToContent();
                // An empty element such as <PMUSupport/> yields an empty string and is rejected
                // before parsing. bool.TryParse accepts only true or false, in any letter case, so
                // a value like 1 or yes fails.
                if (string.IsNullOrEmpty(strPMUSupport)) throw new Exception("PMUSupport value is missing");
                if (!bool.TryParse(strPMUSupport, out var bPMUSupport))
                    throw new Exception("PMUSupport has wrong value");

                // Two spellings are accepted. If the current node is IEC61850GOOSESupport that
                // name is used; otherwise IEC61850GOOSEServerSupport is demanded, so any third
                // name throws on the read below.
                string strIEC61850GOOSEServerSupported = string.Empty;
                if (reader.Name == Attributes.IEC61850GOOSESupport.ToString()) strIEC61850GOOSEServerSupported = Attributes.IEC61850GOOSESupport.ToString();
                else strIEC61850GOOSEServerSupported = Attributes.IEC61850GOOSEServerSupport.ToString();
                // Both spellings feed the same server flag, and the value is required either way.
                var strIEC61850GOOSEServerSupport = reader.ReadElementString(strIEC61850GOOSEServerSupported);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(strIEC61850GOOSEServerSupport))
                    throw new Exception("IEC61850GOOSEServerSupport value is missing");
                if (!bool.TryParse(strIEC61850GOOSEServerSupport, out var bIEC61850GOOSEServerSupport))
                    throw new Exception("IEC61850GOOSEServerSupport has wrong value");

                // Same two-name choice as the GOOSE field, here between IEC61850MMSSupport and
                // IEC61850MMSServerSupport.
                string strIEC61850MMSServerSupported = string.Empty;
                if (reader.Name == Attributes.IEC61850MMSSupport.ToString()) strIEC61850MMSServerSupported = Attributes.IEC61850MMSSupport.ToString();
                else strIEC61850MMSServerSupported = Attributes.IEC61850MMSServerSupport.ToString();
                var strIEC61850MMSServerSupport = reader.ReadElementString(strIEC61850MMSServerSupported);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(strIEC61850MMSServerSupport))
                    throw new Exception("IEC61850MMSSupport value is missing");
                if (!bool.TryParse(strIEC61850MMSServerSupport, out var bIEC61850MMSServerSupport))
                    throw new Exception("IEC61850MMSServerSupport has wrong value");

                // Two-name choice between IEC61850ReportsSupport and IEC61850ReportServerSupport;
                // either name must carry a valid bool.
                string strIEC61850ReportServerSupported = string.Empty;
                if (reader.Name == Attributes.IEC61850ReportsSupport.ToString()) strIEC61850ReportServerSupported = Attributes.IEC61850ReportsSupport.ToString();
                else strIEC61850ReportServerSupported = Attributes.IEC61850ReportServerSupport.ToString();
                var strIEC61850ReportServerSupport = reader.ReadElementString(strIEC61850ReportServerSupported);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(strIEC61850ReportServerSupport))
                    throw new Exception("IEC61850ReportServerSupport value is missing");
                if (!bool.TryParse(strIEC61850ReportServerSupport, out var bIEC61850ReportServerSupport))
                    throw new Exception("IEC61850ReportServerSupport has wrong value");

                // Two-name choice between IEC61850SVSupport and IEC61850SVServerSupport, the last
                // of the required server flags before the optional client flags.
                string strIEC61850SVServerSupported = string.Empty;
                if (reader.Name == Attributes.IEC61850SVSupport.ToString()) strIEC61850SVServerSupported = Attributes.IEC61850SVSupport.ToString();
                else strIEC61850SVServerSupported = Attributes.IEC61850SVServerSupport.ToString();
                var strIEC61850SVServerSupport = reader.ReadElementString(strIEC61850SVServerSupported);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(strIEC61850SVServerSupport)) throw new Exception("IEC61850SVServerSupport value is missing");
                if (!bool.TryParse(strIEC61850SVServerSupport, out var bIEC61850SVServerSupport))
                    throw new Exception("IEC61850SVServerSupport has wrong value");

                // Client flags are optional by presence. If the current element has the expected
                // name, it is read and must hold a valid bool; otherwise nothing is consumed and
                // the flag stays false. For example, a document going straight from the SV server
                // element to ModbusSlaveSupport leaves all four client flags and ICCPTASE2 false.
                bool bIEC61850GOOSEClientSupport = false;
                if (reader.Name == Attributes.IEC61850GOOSEClientSupport.ToString())
                {
                    var strIEC61850GOOSEClientSupport = reader.ReadElementString(Attributes.IEC61850GOOSEClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850GOOSEClientSupport))
                        throw new Exception("IEC61850GOOSEClientSupport value is missing");
                    // TryParse writes straight into the flag, but a failed parse throws and is not
                    // caught, so a bad value never silently becomes false here.
                    if (!bool.TryParse(strIEC61850GOOSEClientSupport, out bIEC61850GOOSEClientSupport))
                        throw new Exception("IEC61850GOOSEClientSupport has wrong value");
                }

                bool bIEC61850MMSClientSupport = false;
                // Same presence rule as the GOOSE client flag; the check runs on whatever element
                // the previous step left current.
                if (reader.Name == Attributes.IEC61850MMSClientSupport.ToString())
                {
                    var strIEC61850MMSClientSupport = reader.ReadElementString(Attributes.IEC61850MMSClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850MMSClientSupport))
                        throw new Exception("IEC61850MMSClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850MMSClientSupport, out bIEC61850MMSClientSupport))
                        throw new Exception("IEC61850MMSClientSupport has wrong value");
                }

                bool bIEC61850ReportClientSupport = false;
                // Same presence rule; a present but empty element still throws instead of
                // defaulting to false.
                if (reader.Name == Attributes.IEC61850ReportClientSupport.ToString())
                {
                    var strIEC61850ReportClientSupport = reader.ReadElementString(Attributes.IEC61850ReportClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850ReportClientSupport))
                        throw new Exception("IEC61850ReportClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850ReportClientSupport, out bIEC61850ReportClientSupport))
                        throw new Exception("IEC61850ReportClientSupport has wrong value");
                }

                bool bIEC61850SVClientSupport = false;
                // Last of the presence-checked client flags before ICCPTASE2.
                if (reader.Name == Attributes.IEC61850SVClientSupport.ToString())
                {
                    var strIEC61850SVClientSupport = reader.ReadElementString(Attributes.IEC61850SVClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850SVClientSupport))
                        throw new Exception("IEC61850SVClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850SVClientSupport, out bIEC61850SVClientSupport))
                        throw new Exception("IEC61850SVClientSupport has wrong value");
                }

                bool bIccptase2Support = false;
                // ICCPTASE2 follows the same presence rule: absent means false, and present means
                // it must parse.
                if (reader.Name == Attributes.ICCPTASE2.ToString())
                {
                    var strIccptase2Support = reader.ReadElementString(Attributes.ICCPTASE2.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIccptase2Support))
                        throw new Exception("iccptase2STR value is missing");
                    if (!bool.TryParse(strIccptase2Support, out bIccptase2Support))
                        throw new Exception("ICCPTASE2 has wrong value");
                }

                // The Modbus server flag is required under either ModbusSupport or
                // ModbusSlaveSupport. The slave name is the fallback, so when neither is present
                // the read below throws.
                string strMODBUSServerSupported = string.Empty;
                if (reader.Name == Attributes.ModbusSupport.ToString()) strMODBUSServerSupported = Attributes.ModbusSupport.ToString();
                else strMODBUSServerSupported = Attributes.ModbusSlaveSupport.ToString();
                var strMODBUSServerSupport = reader.ReadElementString(strMODBUSServerSupported);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(strMODBUSServerSupport)) throw new Exception("ModbusSlaveSupport value is missing");
                if (!bool.TryParse(strMODBUSServerSupport, out var bMODBUSServerSupport))
                    throw new Exception("ModbusSlaveSupport has wrong value");

                bool bMODBUSMasterClientSupport = false;
                // The Modbus master flag is optional by presence and defaults to false.
                if (reader.Name == Attributes.ModbusMasterSupport.ToString())
                {
                    var strMODBUSMasterClientSupport = reader.ReadElementString(Attributes.ModbusMasterSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strMODBUSMasterClientSupport))
                        throw new Exception("ModbusMasterSupport value is missing");
                    if (!bool.TryParse(strMODBUSMasterClientSupport, out bMODBUSMasterClientSupport))
                        throw new Exception("ModbusMasterSupport has wrong value");
                }

                // From here most fields use try/catch instead of a name check. A missing or
                // misnamed element makes ReadElementString throw before consuming anything, the
                // exception is swallowed, and the default stays, so the next field is tried on
                // that same element.
                bool bDNP3Support = false;
                try
                {
                    var strDNP3Support = reader.ReadElementString(Attributes.DNP3Support.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strDNP3Support)) throw new Exception("DNP3Support value is missing");
                    // bDNP3Support is TryParse's out target, so a present but unparsable value
                    // such as yes sets it to false before the throw. That element has already been
                    // consumed by then.
                    if (!bool.TryParse(strDNP3Support, out bDNP3Support)) throw new Exception("DNP3Support has wrong value");
                }
                catch (Exception) { }

                bool bComtradeSupport = false;
                try
                {
                    var strComtradeSupport = reader.ReadElementString(Attributes.COMTRADEExportSupport.ToString());
                    reader.MoveToContent();
                    // Empty text throws before TryParse runs, so <COMTRADEExportSupport/> keeps
                    // the default false and is still consumed.
                    if (string.IsNullOrEmpty(strComtradeSupport)) throw new Exception("COMTRADEExportSupport value is missing");
                    if (!bool.TryParse(strComtradeSupport, out bComtradeSupport))
                        throw new Exception("COMTRADEExportSupport has wrong value");
                }
                catch (Exception) { }

                bool bPQDIFSupport = false;
                try
                {
                    // Same swallow-and-default pattern; because the default is false, a bad value
                    // and an absent element give the same result.
                    var strPQDIFSupport = reader.ReadElementString(Attributes.PQDIFExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strPQDIFSupport)) throw new Exception("PQDIFExportSupport value is missing");
                    if (!bool.TryParse(strPQDIFSupport, out bPQDIFSupport))
                        throw new Exception("PQDIFExportSupport has wrong value");
                }
                catch (Exception) { }

                // CSV is the only flag here that starts as true. An absent or empty element keeps
                // true, but a present unparsable value ends as false because TryParse overwrites
                // the variable before the throw. For example,
                // <CSVExportSupport>yes</CSVExportSupport> yields false.
                bool bCSVSupport = true;
                try
                {
                    var strCSVSupport = reader.ReadElementString(Attributes.CSVExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strCSVSupport)) throw new Exception("CSVExportSupport value is missing");
                    if (!bool.TryParse(strCSVSupport, out bCSVSupport))
                        throw new Exception("CSVExportSupport has wrong value");
                }
                catch (Exception) { }

                bool bEnergyModuleSupport = false;
                try
                {
                    // Same pattern, default false.
                    var strEnergyModuleSupport = reader.ReadElementString(Attributes.EnergyModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strEnergyModuleSupport)) throw new Exception("EnergyModuleSupport value is missing");
                    if (!bool.TryParse(strEnergyModuleSupport, out bEnergyModuleSupport)) throw new Exception("EnergyModuleSupport has wrong value");
                }
                catch (Exception) { }

                bool bComplianceSupport = false;
                try
                {
                    // Same pattern, default false.
                    var strComplianceSupport = reader.ReadElementString(Attributes.ComplianceModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strComplianceSupport)) throw new Exception("ComplianceModuleSupport value is missing");
                    if (!bool.TryParse(strComplianceSupport, out bComplianceSupport))
                        throw new Exception("ComplianceModuleSupport has wrong value");
                }
                catch (Exception) { }

                bool bContinuesRecordingSupport = false;
                try
                {
                    // Same pattern, default false.
                    var strContinuesRecordingSupport = reader.ReadElementString(Attributes.ContinuesRecordingSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strContinuesRecordingSupport))
                        throw new Exception("ContinuesRecordingSupport value is missing");
                    if (!bool.TryParse(strContinuesRecordingSupport, out bContinuesRecordingSupport))
                        throw new Exception("ContinuesRecordingSupport has wrong value");
                }
                catch (Exception) { }

                //parameters

                DeviceSamplingRate dsr = DeviceSamplingRate.SamplesPerCycle1024;
                // Unlike the other fields, the sampling rate parses into a separate variable r, so
                // an unparsable or empty value keeps SamplesPerCycle1024. MoveToContent sits after
                // the read inside the try, so it is skipped when the element is absent.
                try
                {
                    if (uint.TryParse(reader.ReadElementString(Attributes.SamplingRateInSamplesPerCycle.ToString()), out var r)) 
                        dsr = (DeviceSamplingRate)r;
                    reader.MoveToContent();
                }
                catch (Exception) { }

                // Defaults to 365 when the element is absent or empty. Unparsable text such as abc
                // leaves 0, because int.TryParse sets its out value to zero on failure before the
                // exception is swallowed.
                int iRecordingTimeInDays = 365;
                try
                {
                    var strRecordingTimeInDays = reader.ReadElementString(Attributes.RecordingTimeInDays.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strRecordingTimeInDays)) throw new Exception("RecordingTimeInDays value is missing");
                    if (!int.TryParse(strRecordingTimeInDays, out iRecordingTimeInDays))
                        throw new Exception("RecordingTimeInDays has wrong value");
                }
                catch (Exception) { }

                // Defaults to 10000. uint.TryParse also rejects negative text such as -5, which
                // leaves 0 rather than the default.
                uint uiPeriodRecording = 10000;
                try
                {
                    var strPeriodRecording = reader.ReadElementString(Attributes.PeriodRecording.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strPeriodRecording)) throw new Exception("PeriodRecording value is missing");
                    if (!uint.TryParse(strPeriodRecording, out uiPeriodRecording)) throw new Exception("PeriodRecording has wrong value");
                }
                catch (Exception) { }

                // Defaults to 200 when absent or empty, and becomes 0 for unparsable text,
                // following the same rule as RecordingTimeInDays.
                int iNumberOfEvents = 200;
                try
                {
                    var strNumberOfEvents = reader.ReadElementString(Attributes.NumberOfEvents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strNumberOfEvents)) throw new Exception("NumberOfEvents value is missing");
                    if (!int.TryParse(strNumberOfEvents, out iNumberOfEvents)) throw new Exception("NumberOfEvents has wrong value");
                }
                catch (Exception) { }

                bool bFlickerSupport = false;
                try
                {
                    // The flicker, CBC frequency and harmonics-over-50 flags follow the same
                    // swallow-and-default pattern, each defaulting to false.
                    var strFlickerSupport = reader.ReadElementString(Attributes.FlickerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strFlickerSupport)) throw new Exception("FlickerSupport value is missing");
                    if (!bool.TryParse(strFlickerSupport, out bFlickerSupport))
                        throw new Exception("FlickerSupport has wrong value");
                }
                catch (Exception) { }

                bool bCBCFrequencySupport = false;
                try
                {
                    var strCBCFrequencySupport = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strCBCFrequencySupport)) throw new Exception("CBCFrequencySupport value is missing");
                    if (!bool.TryParse(strCBCFrequencySupport, out bCBCFrequencySupport))
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception) { }

                bool bHarmonicsOver50HzSupport = false;
                try
                {
                    // The element name is HarmonicsOver50Support while the variable carries an Hz
                    // suffix; the XML name is what must match.
                    var strHarmonicsOver50HzSupport = reader.ReadElementString(Attributes.HarmonicsOver50Support.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strHarmonicsOver50HzSupport))
                        throw new Exception("HarmonicsOver50Support value is missing");
                    if (!bool.TryParse(strHarmonicsOver50HzSupport, out bHarmonicsOver50HzSupport))
                        throw new Exception("HarmonicsOver50Support has wrong value");
                }
                catch (Exception) { }

                // Sequence support has two layouts. If the current element is SequenceSupport, it
                // alone supplies the flag. Otherwise PositiveSequenceSupport is required, supplies
                // the flag, and is followed by exactly two more elements that are consumed.
                bool bSequencenSupport = false;
                if (reader.Name == Attributes.SequenceSupport.ToString())
                {
                    var strSequencenSSupport = reader.ReadElementString(Attributes.SequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strSequencenSSupport)) throw new Exception("SequenceSupport value is missing");
                    if (!bool.TryParse(strSequencenSSupport, out bSequencenSupport)) throw new Exception("SequenceSupport has wrong value");
                }
                else
                {
                    // This read is outside any try, so a document with neither SequenceSupport nor
                    // PositiveSequenceSupport at this point throws to the caller.
                    var strSequencenSSupport = reader.ReadElementString(Attributes.PositiveSequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strSequencenSSupport)) throw new Exception("SequenceSupport value is missing");
                    if (!bool.TryParse(strSequencenSSupport, out bSequencenSupport)) throw new Exception("SequenceSupport has wrong value");
                    // Reads and discards the next element whatever its name. It throws if that
                    // node is not an element with only text content.
                    reader.ReadElementString();
                    reader.MoveToContent();
                    // Discards a second element the same way, so the reader reaches
                    // HarmonicsPowerSupport or whatever follows.
                    reader.ReadElementString();
                    reader.MoveToContent();
                }

                bool bPowerHarmonicsSupport = false;
                try
                {
                    // Same swallow-and-default pattern, default false.
                    var strPowerHarmonicsSupport = reader.ReadElementString(Attributes.HarmonicsPowerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strPowerHarmonicsSupport)) throw new Exception("HarmonicsPowerSupport value is missing");
                    if (!bool.TryParse(strPowerHarmonicsSupport, out bPowerHarmonicsSupport))
                        throw new Exception("HarmonicsPowerSupport has wrong value");
                }
                catch (Exception) { }

                bool bFaultLocationSupport = false;
                // Fault location is optional by presence and is the last child read. Any element
                // still pending after it makes ReadEndElement throw.
                if (reader.Name == Attributes.FaultLocationSupport.ToString())
                {
                    var strFaultLocationSupport = reader.ReadElementString(Attributes.FaultLocationSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strFaultLocationSupport)) throw new Exception("FaultLocationSupport value is missing");
                    if (!bool.TryParse(strFaultLocationSupport, out bFaultLocationSupport))
                        throw new Exception("FaultLocationSupport has wrong value");
                }

                // The object is built only after every child has been read, so an exception
                // anywhere above returns no license.
                deviceLicense = new DeviceLicense();
                deviceLicense.PMUSupport = bPMUSupport;
                deviceLicense.IEC61850GOOSEServerSupport = bIEC61850GOOSEServerSupport;
                deviceLicense.IEC61850MMSServerSupport = bIEC61850MMSServerSupport;
                deviceLicense.IEC61850ReportServerSupport = bIEC61850ReportServerSupport;
                deviceLicense.IEC61850SVServerSupport = bIEC61850SVServerSupport;
                deviceLicense.IEC61850GOOSEClientSupport = bIEC61850GOOSEClientSupport;
                deviceLicense.IEC61850MMSClientSupport = bIEC61850MMSClientSupport;
                deviceLicense.IEC61850ReportClientSupport = bIEC61850ReportClientSupport;
                deviceLicense.IEC61850SVClientSupport = bIEC61850SVClientSupport;
                deviceLicense.ICCPTASE2 = bIccptase2Support;
                deviceLicense.ModbusSlaveSupport = bMODBUSServerSupport;
                deviceLicense.ModbusMasterSupport = bMODBUSMasterClientSupport;
                deviceLicense.DNP3Support = bDNP3Support;
                deviceLicense.COMTRADEExportSupport = bComtradeSupport;
                deviceLicense.PQDIFExportSupport = bPQDIFSupport;
                // Carries true when CSVExportSupport was absent or empty, as set up at the CSV
                // step.
                deviceLicense.CSVExportSupport = bCSVSupport;
                deviceLicense.EnergyModuleSupport = bEnergyModuleSupport;
                deviceLicense.ComplianceModuleSupport = bComplianceSupport;
                deviceLicense.ContinuesRecordingSupport = bContinuesRecordingSupport;
                // May hold an enum value with no named member if the XML carried one.
                deviceLicense.SamplingRateInSamplesPerCycle = dsr;
                deviceLicense.RecordingTimeInDays = iRecordingTimeInDays;
                deviceLicense.PeriodRecording = uiPeriodRecording;
                deviceLicense.NumberOfEvents = iNumberOfEvents;
                deviceLicense.FlickerSupport = bFlickerSupport;
                deviceLicense.CBCFrequencySupport = bCBCFrequencySupport;
                deviceLicense.HarmonicsOver50Support = bHarmonicsOver50HzSupport;
                deviceLicense.SequenceSupport = bSequencenSupport;
                deviceLicense.HarmonicsPowerSupport = bPowerHarmonicsSupport;
                deviceLicense.FaultLocationSupport = bFaultLocationSupport;


                // Requires the reader to be on the DeviceLicense end tag, so an out-of-order or
                // unrecognised child still pending here makes it throw XmlException. MoveToContent
                // then advances to the next content node for the caller.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Null only when the starting node was not a DeviceLicense element; every other
            // failure leaves through an exception instead.
            return deviceLicense;
        }

        #endregion
    }
}
