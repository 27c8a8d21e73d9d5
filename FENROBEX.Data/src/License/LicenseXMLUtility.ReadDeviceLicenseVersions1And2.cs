/*
 * Parses a DeviceLicense XML element into a DeviceLicense object. One reader handles the first
 * license layout and the other the second, and both walk the element's children strictly in
 * document order with a forward-only XmlReader. Each child is read by name with ReadElementString,
 * and MoveToContent then moves to the next node, so every read depends on the one before it having
 * consumed its element. A leading group of flags is mandatory and stops parsing with an exception
 * when absent, empty or not a boolean, while later elements fall back to fixed defaults. The
 * version 2 reader also accepts the version 1 element names wherever the two layouts differ.
 */
using FENROBEX.Data.License.Device;
using FENROBEX.Data.License.Enums;
using System;
using System.Xml;

namespace FENROBEX.Data.License
{
    /// <summary>
    /// LicenseXMLUtility
    /// </summary>
    public static partial class LicenseXMLUtility
    {
        #region [Methods API Read Version 1]

        /// <summary>
        /// Reads a version 1 license: six mandatory flags (PMU, GOOSE, MMS, Reports, SV, Modbus)
        /// followed by optional elements that keep a default when absent. It returns null when the
        /// reader is not on a DeviceLicense element; otherwise it returns a filled DeviceLicense
        /// and leaves the reader on the content after the closing tag. An XmlException from a
        /// missing mandatory element, or the plain Exception thrown for an empty or non-boolean
        /// mandatory value, propagates to the caller.
        /// </summary>
        static DeviceLicense ReadDeviceLicenseVersion_1(XmlReader reader)
        {
            // Stays null unless the name check below matches, which is what the caller receives
            // for any other node.
            DeviceLicense device = null;
            // Compares the current node's qualified name without moving the reader first, so a
            // caller left on whitespace or on a prefixed element such as x:DeviceLicense gets null
            // and an unmoved reader.
            if (reader.Name == Attributes.DeviceLicense.ToString())
            {
                // Consumes the opening tag; for an empty <DeviceLicense/> there are no children,
                // and the first mandatory read below throws.
                reader.ReadStartElement(Attributes.DeviceLicense.ToString());
                // Skips whitespace and comments so the reader sits on the first child element,
                // which each named ReadElementString call requires.
                reader.MoveToContent();

                #region [Read data]
                // ReadElementString checks that the current element is named PMUSupport, returns
                // its text and moves past its end tag. A different element name throws
                // XmlException, which is not caught here, so this element is mandatory.
                string pmu = reader.ReadElementString(Attributes.PMUSupport.ToString());
                reader.MoveToContent();
                // Empty text, as in <PMUSupport/> or <PMUSupport></PMUSupport>, is rejected before
                // parsing.
                if (string.IsNullOrEmpty(pmu))
                    throw new Exception("PMUSupport value is missing");
                // bool.TryParse ignores case and surrounding whitespace, so "True" and " false "
                // pass, while "1" or "yes" throw.
                if (!bool.TryParse(pmu, out bool PMUSupport))
                    throw new Exception("PMUSupport has wrong value");

                // Same mandatory pattern as PMUSupport. The order of these reads must match the
                // element order in the document, because each read only looks at the current node.
                string goose_support = reader.ReadElementString(Attributes.IEC61850GOOSESupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(goose_support))
                    throw new Exception("IEC61850GOOSESupport value is missing");
                if (!bool.TryParse(goose_support, out bool IEC61850GooseSupport))
                    throw new Exception("IEC61850GOOSESupport has wrong value");

                // Mandatory; an XmlException is raised here if the document has the MMS element
                // under any other name.
                string mms_support = reader.ReadElementString(Attributes.IEC61850MMSSupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(mms_support))
                    throw new Exception("IEC61850MMSSupport value is missing");
                if (!bool.TryParse(mms_support, out bool IEC61850MMSSupport))
                    throw new Exception("IEC61850MMSSupport has wrong value");

                // The element name is IEC61850ReportsSupport, with an s, in this layout.
                string report_support = reader.ReadElementString(Attributes.IEC61850ReportsSupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(report_support))
                    throw new Exception("IEC61850ReportsSupport value is missing");
                if (!bool.TryParse(report_support, out bool IEC61850ReportSupport))
                    throw new Exception("IEC61850ReportsSupport has wrong value");

                // Mandatory like the flags before it.
                string sv_support = reader.ReadElementString(Attributes.IEC61850SVSupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(sv_support))
                    throw new Exception("IEC61850SVSupport value is missing");
                if (!bool.TryParse(sv_support, out bool IEC61850SVSupport))
                    throw new Exception("IEC61850SVSupport has wrong value");

                // The last mandatory element; its value also sets ModbusMasterSupport further
                // down.
                string modbus = reader.ReadElementString(Attributes.ModbusSupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(modbus))
                    throw new Exception("ModbusSupport value is missing");
                if (!bool.TryParse(modbus, out bool ModBusSupport))
                    throw new Exception("ModbusSupport has wrong value");

                #region [To be compatible with license version=1]
                // Optional elements follow. When an element is absent, ReadElementString throws
                // XmlException without consuming the current node, the catch swallows it and the
                // default stays, so the next block looks at the same node.
                bool DNP3Support = false;
                try
                {
                    string dnp = reader.ReadElementString(Attributes.DNP3Support.ToString());
                    reader.MoveToContent();
                    // For a present but empty element, this throw is also caught; the element has
                    // already been consumed, so reading continues with the next one and
                    // DNP3Support stays false.
                    if (string.IsNullOrEmpty(dnp))
                        throw new Exception("DNP3Support value is missing");
                    // On a non-boolean value TryParse writes false into DNP3Support before the
                    // throw, and that value survives the catch.
                    if (!bool.TryParse(dnp, out DNP3Support))
                        throw new Exception("DNP3Support has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Because false is also what TryParse writes on failure, an absent, empty or
                // invalid COMTRADEExportSupport all end as false.
                bool COMTRADEExportSupport = false;
                try
                {
                    string comtrade = reader.ReadElementString(Attributes.COMTRADEExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(comtrade))
                        throw new Exception("COMTRADEExportSupport value is missing");
                    if (!bool.TryParse(comtrade, out COMTRADEExportSupport))
                        throw new Exception("COMTRADEExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // Same optional pattern and false default as the export flag above.
                bool PQDIFExportSupport = false;
                try
                {
                    string pqdif = reader.ReadElementString(Attributes.PQDIFExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(pqdif))
                        throw new Exception("PQDIFExportSupport value is missing");
                    if (!bool.TryParse(pqdif, out PQDIFExportSupport))
                        throw new Exception("PQDIFExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // The only optional flag that defaults to true. An absent or empty element keeps
                // true, but a present non-boolean value such as "on" ends as false, because
                // TryParse sets the out variable before the exception is thrown and caught.
                bool CSVExportSupport = true;
                try
                {
                    string csv = reader.ReadElementString(Attributes.CSVExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(csv))
                        throw new Exception("CSVExportSupport value is missing");
                    if (!bool.TryParse(csv, out CSVExportSupport))
                        throw new Exception("CSVExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // Read into EnergyCalculationModule but stored on the license as
                // EnergyModuleSupport.
                bool EnergyCalculationModule = false;
                try
                {
                    string energy = reader.ReadElementString(Attributes.EnergyModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(energy))
                        throw new Exception("EnergyModuleSupport value is missing");
                    if (!bool.TryParse(energy, out EnergyCalculationModule))
                        throw new Exception("EnergyModuleSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // Absent, empty or invalid all give false.
                bool ComplianceModuleSupport = false;
                try
                {
                    string compliance = reader.ReadElementString(Attributes.ComplianceModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(compliance))
                        throw new Exception("ComplianceModuleSupport value is missing");
                    if (!bool.TryParse(compliance, out ComplianceModuleSupport))
                        throw new Exception("ComplianceModuleSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // Absent, empty or invalid all give false.
                bool ContinuesRecordingSupport = false;
                try
                {
                    string continues = reader.ReadElementString(Attributes.ContinuesRecordingSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(continues))
                        throw new Exception("ContinuesRecordingSupport value is missing");
                    if (!bool.TryParse(continues, out ContinuesRecordingSupport))
                        throw new Exception("ContinuesRecordingSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Keeps SamplesPerCycle1024 when the element is absent, empty or not an unsigned
                // integer, since the assignment runs only after a successful parse.
                DeviceSamplingRate DeviceSample = DeviceSamplingRate.SamplesPerCycle1024;
                try
                {
                    // Unlike the other optional blocks, a present but unparsable value is consumed
                    // without an exception. The cast does not check that the number is a defined
                    // DeviceSamplingRate member, so any uint, for example 7, is stored as is.
                    if (uint.TryParse(reader.ReadElementString(Attributes.SamplingRateInSamplesPerCycle.ToString()), out uint sample))
                        DeviceSample = (DeviceSamplingRate)sample;
                    // Reached only after a successful ReadElementString; when the element is
                    // absent the catch skips this and the reader stays on the same node.
                    reader.MoveToContent();
                }
                catch (Exception)
                {
                    //do nothing here
                }


                // An absent or empty element keeps 365. A non-numeric or too large value such as
                // "abc" or "99999999999" ends as 0, because int.TryParse sets its out argument to
                // 0 on failure. Negative text such as "-5" parses and is kept.
                int RecordingTimeInDays = 365; //default value (1 year)
                try
                {
                    string days = reader.ReadElementString(Attributes.RecordingTimeInDays.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(days))
                        throw new Exception("RecordingTimeInDays value is missing");
                    if (!int.TryParse(days, out RecordingTimeInDays))
                        throw new Exception("RecordingTimeInDays has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here

                }

                // Only an absent or empty element keeps 10000. A leading minus sign fails uint
                // parsing, so "-1" ends as 0, and so does any value above uint.MaxValue.
                uint PeriodRecording = 10000; //default value if not set
                try
                {
                    string period = reader.ReadElementString(Attributes.PeriodRecording.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(period))
                        throw new Exception("PeriodRecording value is missing");
                    if (!uint.TryParse(period, out PeriodRecording))
                        throw new Exception("PeriodRecording has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Same int rules as RecordingTimeInDays: absent or empty keeps 200, while
                // unparsable text gives 0.
                int NumberOfEvents = 200; //default value if not set
                try
                {
                    string events = reader.ReadElementString(Attributes.NumberOfEvents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(events))
                        throw new Exception("NumberOfEvents value is missing");
                    if (!int.TryParse(events, out NumberOfEvents))
                        throw new Exception("NumberOfEvents has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Absent, empty or invalid FlickerSupport all give false.
                bool Flicker = false; ; //default value
                try
                {
                    var flickerSupport = reader.ReadElementString(Attributes.FlickerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(flickerSupport))
                        throw new Exception("FlickerSupport value is missing");
                    if (!bool.TryParse(flickerSupport, out Flicker))
                        throw new Exception("FlickerSupport has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Same optional boolean pattern; false in every failure case.
                bool CBCFrequencySupport = false; ; //default value
                try
                {
                    var cbc = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(cbc))
                        throw new Exception("CBCFrequencySupport value is missing");
                    if (!bool.TryParse(cbc, out CBCFrequencySupport))
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Same optional boolean pattern; false in every failure case.
                bool HarmonicsOver50Support = false;
                try
                {
                    var harmonics_over = reader.ReadElementString(Attributes.HarmonicsOver50Support.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(harmonics_over))
                        throw new Exception("HarmonicsOver50Support value is missing");
                    if (!bool.TryParse(harmonics_over, out HarmonicsOver50Support))
                        throw new Exception("HarmonicsOver50Support has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Only this positive sequence value reaches the license, through SequenceSupport.
                bool PositiveSequenceSupport = false;
                try
                {
                    var seq = reader.ReadElementString(Attributes.PositiveSequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(seq))
                        throw new Exception("PositiveSequenceSupport value is missing");
                    if (!bool.TryParse(seq, out PositiveSequenceSupport))
                        throw new Exception("PositiveSequenceSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Reading this element moves the reader past NegativeSequenceSupport; the parsed
                // value is not assigned to the license.
                bool NegativeSequenceSupport = false;
                try
                {
                    var seq = reader.ReadElementString(Attributes.NegativeSequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(seq))
                        throw new Exception("NegativeSequenceSupport value is missing");
                    if (!bool.TryParse(seq, out NegativeSequenceSupport))
                        throw new Exception("NegativeSequenceSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // As with the negative sequence, the value is parsed but never assigned to the
                // license.
                bool ZeroSequenceSupport = false;
                try
                {
                    var seq = reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(seq))
                        throw new Exception("ZeroSequenceSupport value is missing");
                    if (!bool.TryParse(seq, out ZeroSequenceSupport))
                        throw new Exception("ZeroSequenceSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // The last optional element. Any child still unread after it makes ReadEndElement
                // throw.
                bool HarmonicsPowerSupport = false;
                try
                {
                    var harmonicSupport = reader.ReadElementString(Attributes.HarmonicsPowerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(harmonicSupport))
                        throw new Exception("HarmonicsPowerSupport value is missing");
                    if (!bool.TryParse(harmonicSupport, out HarmonicsPowerSupport))
                        throw new Exception("HarmonicsPowerSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                #endregion [To be compatible with license version=1]
                // The object is built only after every read has finished, so a thrown exception
                // never yields a partly filled license.
                device = new DeviceLicense();
                device.PMUSupport = PMUSupport;
                device.IEC61850GOOSEServerSupport = IEC61850GooseSupport;
                device.IEC61850MMSServerSupport = IEC61850MMSSupport;
                device.IEC61850ReportServerSupport = IEC61850ReportSupport;
                device.IEC61850SVServerSupport = IEC61850SVSupport;
                device.ModbusSlaveSupport = ModBusSupport;

                //action same like server
                device.IEC61850GOOSEClientSupport = IEC61850GooseSupport;
                // Like GOOSE, each client flag takes the value of its server flag, because this
                // layout has no separate client elements.
                device.IEC61850MMSClientSupport = IEC61850MMSSupport;
                device.IEC61850ReportClientSupport = IEC61850ReportSupport;
                device.IEC61850SVClientSupport = IEC61850SVSupport;
                device.ModbusMasterSupport = ModBusSupport;

                device.DNP3Support = DNP3Support;
                device.COMTRADEExportSupport = COMTRADEExportSupport;
                device.PQDIFExportSupport = PQDIFExportSupport;
                device.CSVExportSupport = CSVExportSupport;
                device.EnergyModuleSupport = EnergyCalculationModule;
                device.ComplianceModuleSupport = ComplianceModuleSupport;
                device.ContinuesRecordingSupport = ContinuesRecordingSupport;

                device.SamplingRateInSamplesPerCycle = DeviceSample;
                device.RecordingTimeInDays = RecordingTimeInDays;
                device.PeriodRecording = PeriodRecording;
                device.NumberOfEvents = NumberOfEvents;
                device.FlickerSupport = Flicker;
                device.CBCFrequencySupport = CBCFrequencySupport;
                device.HarmonicsOver50Support = HarmonicsOver50Support;
                // SequenceSupport takes only the positive sequence flag; the negative and zero
                // values read above do not affect it.
                device.SequenceSupport = PositiveSequenceSupport;
                device.HarmonicsPowerSupport = HarmonicsPowerSupport;
                // The version 1 layout has no fault location element, so this is false for every
                // version 1 license.
                device.FaultLocationSupport = false;
                #endregion [Read data]
                // Requires the current node to be the closing tag. An unknown or out-of-order
                // child still sitting there makes this throw XmlException. For example, if
                // PQDIFExportSupport comes after CSVExportSupport, its read is skipped, every
                // later read fails on it, and it is still current here.
                reader.ReadEndElement();
                // Moves onto the next sibling or the parent's closing tag so the caller can
                // continue reading.
                reader.MoveToContent();
            }
            // Null when the name check failed, and in that case the reader has not moved.
            return device;
        }
        #endregion [Methods API Read Version 1]

        #region [Methods API Read Version 2]
        /// <summary>
        /// Reads a version 2 license, which splits each IEC 61850 and Modbus flag into server
        /// (slave) and client (master) parts and adds FaultLocationSupport. It still accepts the
        /// version 1 element names where the layouts differ. PMUSupport, the four server flags, the
        /// Modbus slave flag and one sequence layout are mandatory; the other elements fall back to
        /// defaults. It returns null, without moving the reader, when the reader is not on a
        /// DeviceLicense element.
        /// </summary>
        static DeviceLicense ReadDeviceLicenseVersion_2(XmlReader reader)
        {
            DeviceLicense device = null;
            if (reader.Name == Attributes.DeviceLicense.ToString())
            {
                reader.ReadStartElement(Attributes.DeviceLicense.ToString());
                // Positions the reader on the first child so the name peeks below see an element
                // and not whitespace.
                reader.MoveToContent();
                #region [Read data]

                #region [IEC61850 SERVER]
                // PMUSupport has a single name in both layouts and stays mandatory.
                string pmu = reader.ReadElementString(Attributes.PMUSupport.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(pmu))
                    throw new Exception("PMUSupport value is missing");
                if (!bool.TryParse(pmu, out bool PMUSupport))
                    throw new Exception("PMUSupport has wrong value");

                // The element name is chosen by peeking at the current node: the version 1 name is
                // used if it is there, otherwise the version 2 name. A node holding neither makes
                // ReadElementString throw XmlException for the server name.
                string xml_att = string.Empty;
                if (reader.Name == Attributes.IEC61850GOOSESupport.ToString())
                    xml_att = Attributes.IEC61850GOOSESupport.ToString();
                else
                    xml_att = Attributes.IEC61850GOOSEServerSupport.ToString();

                string goose_support = reader.ReadElementString(xml_att);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(goose_support))
                    throw new Exception("IEC61850GOOSEServerSupport value is missing");
                if (!bool.TryParse(goose_support, out bool IEC61850GooseSupport))
                    throw new Exception("IEC61850GOOSEServerSupport has wrong value");



                // xml_att is chosen again for each flag, so every element may independently use
                // either name, and a document can mix old and new names.
                xml_att = string.Empty;
                if (reader.Name == Attributes.IEC61850MMSSupport.ToString())
                    xml_att = Attributes.IEC61850MMSSupport.ToString();
                else
                    xml_att = Attributes.IEC61850MMSServerSupport.ToString();

                string mms_support = reader.ReadElementString(xml_att);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(mms_support))
                    throw new Exception("IEC61850MMSSupport value is missing");
                if (!bool.TryParse(mms_support, out bool IEC61850MMSSupport))
                    throw new Exception("IEC61850MMSServerSupport has wrong value");


                // The version 1 name here is IEC61850ReportsSupport, which differs from the
                // version 2 IEC61850ReportServerSupport by more than a suffix.
                xml_att = string.Empty;
                if (reader.Name == Attributes.IEC61850ReportsSupport.ToString())
                    xml_att = Attributes.IEC61850ReportsSupport.ToString();
                else
                    xml_att = Attributes.IEC61850ReportServerSupport.ToString();

                string report_support = reader.ReadElementString(xml_att);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(report_support))
                    throw new Exception("IEC61850ReportServerSupport value is missing");
                if (!bool.TryParse(report_support, out bool IEC61850ReportSupport))
                    throw new Exception("IEC61850ReportServerSupport has wrong value");


                xml_att = string.Empty;
                if (reader.Name == Attributes.IEC61850SVSupport.ToString())
                    xml_att = Attributes.IEC61850SVSupport.ToString();
                else
                    xml_att = Attributes.IEC61850SVServerSupport.ToString();

                // Mandatory in either naming; an empty or non-boolean value throws.
                string sv_support = reader.ReadElementString(xml_att);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(sv_support))
                    throw new Exception("IEC61850SVServerSupport value is missing");
                if (!bool.TryParse(sv_support, out bool IEC61850SVSupport))
                    throw new Exception("IEC61850SVServerSupport has wrong value");
                #endregion [IEC61850 SERVER]

                #region [IEC61850 CLIENT]
                // Client flags are optional without a try/catch. A name check decides whether to
                // read, so an absent element keeps false, but a present one that is empty or not a
                // boolean throws out of the method.
                bool IEC61850GooseClientSupport = false;
                if (reader.Name == Attributes.IEC61850GOOSEClientSupport.ToString())
                {
                    string strIEC61850GooseSupport = reader.ReadElementString(Attributes.IEC61850GOOSEClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850GooseSupport))
                        throw new Exception("IEC61850GOOSEClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850GooseSupport, out IEC61850GooseClientSupport))
                        throw new Exception("IEC61850GOOSEClientSupport has wrong value");
                }

                // Same name-checked optional pattern as the GOOSE client flag.
                bool IEC61850MmsClientSupport = false;
                if (reader.Name == Attributes.IEC61850MMSClientSupport.ToString())
                {
                    string strIEC61850MMSSupport = reader.ReadElementString(Attributes.IEC61850MMSClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850MMSSupport))
                        throw new Exception("IEC61850MMSClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850MMSSupport, out IEC61850MmsClientSupport))
                        throw new Exception("IEC61850MMSClientSupport has wrong value");
                }

                // Same name-checked optional pattern as the GOOSE client flag.
                bool IEC61850ReportClientSupport = false;
                if (reader.Name == Attributes.IEC61850ReportClientSupport.ToString())
                {
                    string strIEC61850ReportSupport = reader.ReadElementString(Attributes.IEC61850ReportClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850ReportSupport))
                        throw new Exception("IEC61850ReportClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850ReportSupport, out IEC61850ReportClientSupport))
                        throw new Exception("IEC61850ReportClientSupport has wrong value");
                }

                // Version 1 documents have none of these four client elements, so all four stay
                // false for them. The version 1 reader gives a different result, because it copies
                // the server flags.
                bool IEC61850SVClientSupport = false;
                if (reader.Name == Attributes.IEC61850SVClientSupport.ToString())
                {
                    string strIEC61850SVSupport = reader.ReadElementString(Attributes.IEC61850SVClientSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(strIEC61850SVSupport))
                        throw new Exception("IEC61850SVClientSupport value is missing");
                    if (!bool.TryParse(strIEC61850SVSupport, out IEC61850SVClientSupport))
                        throw new Exception("IEC61850SVClientSupport has wrong value");
                }
                #endregion [IEC61850 CLIENT]


                // Modbus accepts ModbusSupport or ModbusSlaveSupport and is mandatory in either
                // form.
                xml_att = string.Empty;
                if (reader.Name == Attributes.ModbusSupport.ToString())
                    xml_att = Attributes.ModbusSupport.ToString();
                else
                    xml_att = Attributes.ModbusSlaveSupport.ToString();

                string modbusSlave = reader.ReadElementString(xml_att);
                reader.MoveToContent();
                if (string.IsNullOrEmpty(modbusSlave))
                    throw new Exception("ModbusSlaveSupport value is missing");
                if (!bool.TryParse(modbusSlave, out bool ModbusSlaveSupport))
                    throw new Exception("ModbusSlaveSupport has wrong value");


                // Optional by name check: absent keeps false, while present but empty or invalid
                // throws.
                bool ModbusMasterSupport = false;
                if (reader.Name == Attributes.ModbusMasterSupport.ToString())
                {
                    string modbusmaster = reader.ReadElementString(Attributes.ModbusMasterSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(modbusmaster))
                        throw new Exception("ModbusMasterSupport value is missing");
                    if (!bool.TryParse(modbusmaster, out ModbusMasterSupport))
                        throw new Exception("ModbusMasterSupport has wrong value");
                }

                // From here the optional elements use the same try/catch pattern and defaults as
                // the version 1 reader, including TryParse overwriting the default when a present
                // value is invalid.
                bool DNP3Support = false;
                try
                {
                    string dnp = reader.ReadElementString(Attributes.DNP3Support.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(dnp))
                        throw new Exception("DNP3Support value is missing");
                    if (!bool.TryParse(dnp, out DNP3Support))
                        throw new Exception("DNP3Support has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Absent, empty or invalid all give false.
                bool COMTRADEExportSupport = false;
                try
                {
                    string comtrade = reader.ReadElementString(Attributes.COMTRADEExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(comtrade))
                        throw new Exception("COMTRADEExportSupport value is missing");
                    if (!bool.TryParse(comtrade, out COMTRADEExportSupport))
                        throw new Exception("COMTRADEExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                bool PQDIFExportSupport = false;
                try
                {
                    string pqdif = reader.ReadElementString(Attributes.PQDIFExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(pqdif))
                        throw new Exception("PQDIFExportSupport value is missing");
                    if (!bool.TryParse(pqdif, out PQDIFExportSupport))
                        throw new Exception("PQDIFExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // As in version 1, an absent or empty element keeps true, while an invalid value
                // gives false.
                bool CSVExportSupport = true;
                try
                {
                    string csv = reader.ReadElementString(Attributes.CSVExportSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(csv))
                        throw new Exception("CSVExportSupport value is missing");
                    if (!bool.TryParse(csv, out CSVExportSupport))
                        throw new Exception("CSVExportSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                // Stored on the license as EnergyModuleSupport.
                bool EnergyCalculationModule = false;
                try
                {
                    string energy = reader.ReadElementString(Attributes.EnergyModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(energy))
                        throw new Exception("EnergyModuleSupport value is missing");
                    if (!bool.TryParse(energy, out EnergyCalculationModule))
                        throw new Exception("EnergyModuleSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                bool ComplianceModuleSupport = false;
                try
                {
                    string compliance = reader.ReadElementString(Attributes.ComplianceModuleSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(compliance))
                        throw new Exception("ComplianceModuleSupport value is missing");
                    if (!bool.TryParse(compliance, out ComplianceModuleSupport))
                        throw new Exception("ComplianceModuleSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }
                bool ContinuesRecordingSupport = false;
                try
                {
                    string continues = reader.ReadElementString(Attributes.ContinuesRecordingSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(continues))
                        throw new Exception("ContinuesRecordingSupport value is missing");
                    if (!bool.TryParse(continues, out ContinuesRecordingSupport))
                        throw new Exception("ContinuesRecordingSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // A present non-number is consumed and keeps SamplesPerCycle1024; the uint is cast
                // to the enum without a range check.
                DeviceSamplingRate DeviceSample = DeviceSamplingRate.SamplesPerCycle1024;
                try
                {
                    if (uint.TryParse(reader.ReadElementString(Attributes.SamplingRateInSamplesPerCycle.ToString()), out uint sample))
                        DeviceSample = (DeviceSamplingRate)sample;
                    reader.MoveToContent();
                }
                catch (Exception)
                {
                    //do nothing here
                }


                // An absent or empty element keeps 365, while unparsable text gives 0.
                int RecordingTimeInDays = 365; //default value (1 year)
                try
                {
                    string days = reader.ReadElementString(Attributes.RecordingTimeInDays.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(days))
                        throw new Exception("RecordingTimeInDays value is missing");
                    if (!int.TryParse(days, out RecordingTimeInDays))
                        throw new Exception("RecordingTimeInDays has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here

                }

                // An absent or empty element keeps 10000, while "-1" or other unparsable text
                // gives 0.
                uint PeriodRecording = 10000; //default value if not set
                try
                {
                    string period = reader.ReadElementString(Attributes.PeriodRecording.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(period))
                        throw new Exception("PeriodRecording value is missing");
                    if (!uint.TryParse(period, out PeriodRecording))
                        throw new Exception("PeriodRecording has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // An absent or empty element keeps 200, while unparsable text gives 0.
                int NumberOfEvents = 200; //default value if not set
                try
                {
                    string events = reader.ReadElementString(Attributes.NumberOfEvents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(events))
                        throw new Exception("NumberOfEvents value is missing");
                    if (!int.TryParse(events, out NumberOfEvents))
                        throw new Exception("NumberOfEvents has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // False in every failure case.
                bool Flicker = false; ; //default value
                try
                {
                    var flickerSupport = reader.ReadElementString(Attributes.FlickerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(flickerSupport))
                        throw new Exception("FlickerSupport value is missing");
                    if (!bool.TryParse(flickerSupport, out Flicker))
                        throw new Exception("FlickerSupport has wrong value");

                }
                catch (Exception)
                {
                    //do nothing here
                }

                // False in every failure case.
                bool CBCFrequencySupport = false; ; //default value
                try
                {
                    var cbc = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(cbc))
                        throw new Exception("CBCFrequencySupport value is missing");
                    if (!bool.TryParse(cbc, out CBCFrequencySupport))
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // False in every failure case.
                bool HarmonicsOver50Support = false;
                try
                {
                    var harmonics_over = reader.ReadElementString(Attributes.HarmonicsOver50Support.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(harmonics_over))
                        throw new Exception("HarmonicsOver50Support value is missing");
                    if (!bool.TryParse(harmonics_over, out HarmonicsOver50Support))
                        throw new Exception("HarmonicsOver50Support has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Mandatory in one of two layouts. Unlike the optional blocks around it there is
                // no catch, so a node that is neither SequenceSupport nor PositiveSequenceSupport
                // ends the method with an XmlException.
                bool SequenceSupport = false;

                // Version 2 layout: a single SequenceSupport element carries the flag.
                if (reader.Name == Attributes.SequenceSupport.ToString())
                {
                    string sequenceSupport = reader.ReadElementString(Attributes.SequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(sequenceSupport))
                        throw new Exception("SequenceSupport value is missing");
                    if (!bool.TryParse(sequenceSupport, out SequenceSupport))
                        throw new Exception("SequenceSupport has wrong value");
                }
                else //VERSION = 1 READ PositiveSequenceSupport and if that is Fals/True the simply read next lines forZero and Negative sequence
                {
                    // Version 1 layout: the positive sequence value becomes SequenceSupport.
                    string seq = reader.ReadElementString(Attributes.PositiveSequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(seq))
                        throw new Exception("SequenceSupport value is missing");
                    if (!bool.TryParse(seq, out SequenceSupport))
                        throw new Exception("SequenceSupport has wrong value");

                    // The unnamed overload consumes and discards the current element whatever its
                    // name, so the two version 1 elements after PositiveSequenceSupport are
                    // skipped by position. If the closing DeviceLicense tag comes sooner, or the
                    // element has child elements, it throws XmlException.
                    reader.ReadElementString();
                    reader.MoveToContent();

                    // The second element skipped by position, under the same rules as the first.
                    reader.ReadElementString();
                    reader.MoveToContent();
                }

                // Still optional, and read only after the sequence elements have been consumed.
                bool HarmonicsPowerSupport = false;
                try
                {
                    var harmonicSupport = reader.ReadElementString(Attributes.HarmonicsPowerSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(harmonicSupport))
                        throw new Exception("HarmonicsPowerSupport value is missing");
                    if (!bool.TryParse(harmonicSupport, out HarmonicsPowerSupport))
                        throw new Exception("HarmonicsPowerSupport has wrong value");
                }
                catch (Exception)
                {
                    //do nothing here
                }

                // Exists only in the version 2 layout and is read by name check, so an absent
                // element keeps false and a present invalid value throws.
                bool FaultLocationSupport = false;
                if (reader.Name == Attributes.FaultLocationSupport.ToString())
                {
                    var faultSupport = reader.ReadElementString(Attributes.FaultLocationSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(faultSupport))
                        throw new Exception("FaultLocationSupport value is missing");
                    if (!bool.TryParse(faultSupport, out FaultLocationSupport))
                        throw new Exception("FaultLocationSupport has wrong value");
                }

                // Unlike version 1, the client flags come from their own elements rather than from
                // the server flags.
                device = new DeviceLicense();
                device.PMUSupport = PMUSupport;
                device.IEC61850GOOSEServerSupport = IEC61850GooseSupport;
                device.IEC61850MMSServerSupport = IEC61850MMSSupport;
                device.IEC61850ReportServerSupport = IEC61850ReportSupport;
                device.IEC61850SVServerSupport = IEC61850SVSupport;
                device.IEC61850GOOSEClientSupport = IEC61850GooseClientSupport;
                device.IEC61850MMSClientSupport = IEC61850MmsClientSupport;
                device.IEC61850ReportClientSupport = IEC61850ReportClientSupport;
                device.IEC61850SVClientSupport = IEC61850SVClientSupport;
                device.ModbusSlaveSupport = ModbusSlaveSupport;
                device.ModbusMasterSupport = ModbusMasterSupport;
                device.DNP3Support = DNP3Support;
                device.COMTRADEExportSupport = COMTRADEExportSupport;
                device.PQDIFExportSupport = PQDIFExportSupport;
                device.CSVExportSupport = CSVExportSupport;
                device.EnergyModuleSupport = EnergyCalculationModule;
                device.ComplianceModuleSupport = ComplianceModuleSupport;
                device.ContinuesRecordingSupport = ContinuesRecordingSupport;
                device.SamplingRateInSamplesPerCycle = DeviceSample;
                device.RecordingTimeInDays = RecordingTimeInDays;
                device.PeriodRecording = PeriodRecording;
                device.NumberOfEvents = NumberOfEvents;
                device.FlickerSupport = Flicker;
                device.CBCFrequencySupport = CBCFrequencySupport;
                device.HarmonicsOver50Support = HarmonicsOver50Support;
                // Set from whichever sequence layout was read above.
                device.SequenceSupport = SequenceSupport;
                device.HarmonicsPowerSupport = HarmonicsPowerSupport;
                device.FaultLocationSupport = FaultLocationSupport;
                #endregion [Read data]
                // As in version 1, any child that was not consumed above, including one out of
                // order, makes this throw XmlException.
                reader.ReadEndElement();
                // Leaves the reader on the next sibling or the parent's closing tag for the
                // caller.
                reader.MoveToContent();
            }
            // Null only when the reader was not on a DeviceLicense element at entry.
            return device;
        }
        #endregion [Methods API Read Version 2]
    }
}
