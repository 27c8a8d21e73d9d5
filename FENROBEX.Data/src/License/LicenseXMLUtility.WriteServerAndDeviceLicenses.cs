/*
 * Serializes licensing data into XML through an XmlWriter: server licenses, add-on licenses, the
 * identity record of a licensed machine, and device feature licenses. Each writer method opens an
 * element named after an Attributes member, writes one child element per property as text, and
 * closes it. Separate methods exist per file version, and each version has its own element set and
 * order. WriteDeviceLicenseFile wraps the device part and passes the file's version to
 * WriteDeviceLicense, which picks the layout. Callers must position the writer where these
 * elements may appear, and they own opening and closing the document around them.
 */
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Device;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {
        /// <summary>
        /// Writes the version 3 layout of a server license: a FENROBEXServerLicense element with
        /// scalar settings in a fixed order, then an optional SupportedUnits list. The order of the
        /// calls is the element order in the output, so reordering them changes the file layout.
        /// </summary>
        private static void WriteFENROBEXServerLicenseVersion_3(XmlWriter writer, FENROBEXServerLicense serverLicense)
        {
            // A null license writes nothing at all, not even an empty element, so the caller's
            // output simply lacks the server section.
            if (serverLicense != null)
            {
                // Element names are the text of Attributes members, so renaming a member renames
                // the XML element and breaks files written earlier.
                writer.WriteStartElement(Attributes.FENROBEXServerLicense.ToString());
                // Values use plain ToString with no culture argument; booleans become "True" or
                // "False" and integers their decimal digits.
                writer.WriteElementString(Attributes.LicenseID.ToString(), serverLicense.LicenseID.ToString());
                // The element name differs from the property: LicenseType is stored under
                // FENROBEXServerType, and a reader must look it up by that name.
                writer.WriteElementString(Attributes.FENROBEXServerType.ToString(), serverLicense.LicenseType.ToString());
                writer.WriteElementString(Attributes.ServerVersion.ToString(), serverLicense.ServerVersion.ToString());
                writer.WriteElementString(Attributes.NumberOfUsers.ToString(), serverLicense.NumberOfUsers.ToString());
                writer.WriteElementString(Attributes.NumberOfMobileUsers.ToString(), serverLicense.NumberOfMobileUsers.ToString());
                writer.WriteElementString(Attributes.ShowComponentsOnMap.ToString(), serverLicense.ShowComponentsOnMap.ToString());
                writer.WriteElementString(Attributes.ShowRealTimeDataOnMap.ToString(), serverLicense.ShowRealTimeDataOnMap.ToString());
                writer.WriteElementString(Attributes.EnableElectricalModule.ToString(), serverLicense.EnableElectricalModule.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString(), serverLicense.MaxNumberOfComponentsPerInvestigation.ToString());
                // Another name mismatch: the SupportPhasorsParameters property is written as
                // SupportPhasors.
                writer.WriteElementString(Attributes.SupportPhasors.ToString(), serverLicense.SupportPhasorsParameters.ToString());
                writer.WriteElementString(Attributes.SupportScatters.ToString(), serverLicense.SupportScatters.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                // LimitDatabaseSizeByTime is written as LimitDBSizeByTime, directly followed by
                // the month count it pairs with.
                writer.WriteElementString(Attributes.LimitDBSizeByTime.ToString(), serverLicense.LimitDatabaseSizeByTime.ToString());
                writer.WriteElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString(), serverLicense.DatabaseSizeInMonthsOfContinueReading.ToString());
                writer.WriteElementString(Attributes.SpectrumParametersAnglesSupport.ToString(), serverLicense.SpectrumParametersAnglesSupport.ToString());
                writer.WriteElementString(Attributes.ActivePowerHarmonicsSupport.ToString(), serverLicense.ActivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ReactivePowerHarmonicsSupport.ToString(), serverLicense.ReactivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ApparentPowerHarmonicsSupport.ToString(), serverLicense.ApparentPowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), serverLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.CrestFactorSupport.ToString(), serverLicense.CrestFactorSupport.ToString());
                writer.WriteElementString(Attributes.KFactorSupport.ToString(), serverLicense.KFactorSupport.ToString());
                writer.WriteElementString(Attributes.SequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.EditEventConfigurations.ToString(), serverLicense.EditEventConfigurations.ToString());
                // A null list omits the SupportedUnits wrapper entirely, while an empty list still
                // writes an empty wrapper, so a reader can tell "no list" from "empty list".
                if (serverLicense.SupportedUnits != null)
                {
                    writer.WriteStartElement(Attributes.SupportedUnits.ToString());
                    foreach (var supportedUnit in serverLicense.SupportedUnits)
                    {
                        // One SupportedUnit child per entry, in enumeration order; duplicates are
                        // written as many times as they occur.
                        writer.WriteElementString(Attributes.SupportedUnit.ToString(), supportedUnit);
                    }
                    writer.WriteEndElement(); // end SupportedUnits
                }
                // Closes FENROBEXServerLicense; any element opened inside must already be closed
                // for this call to close the right one.
                writer.WriteEndElement(); // end FENROBEXServerLicense
            }
        }

        /// <summary>
        /// Version 6 layout of the server license: the same elements as version 3 with one extra
        /// module flag, so files of this version carry one more child.
        /// </summary>
        private static void WriteFENROBEXServerLicenseVersion_6(XmlWriter writer, FENROBEXServerLicense serverLicense)
        {
            if (serverLicense != null)
            {
                writer.WriteStartElement(Attributes.FENROBEXServerLicense.ToString());
                writer.WriteElementString(Attributes.LicenseID.ToString(), serverLicense.LicenseID.ToString());
                writer.WriteElementString(Attributes.FENROBEXServerType.ToString(), serverLicense.LicenseType.ToString());
                writer.WriteElementString(Attributes.ServerVersion.ToString(), serverLicense.ServerVersion.ToString());
                writer.WriteElementString(Attributes.NumberOfUsers.ToString(), serverLicense.NumberOfUsers.ToString());
                writer.WriteElementString(Attributes.NumberOfMobileUsers.ToString(), serverLicense.NumberOfMobileUsers.ToString());
                writer.WriteElementString(Attributes.ShowComponentsOnMap.ToString(), serverLicense.ShowComponentsOnMap.ToString());
                writer.WriteElementString(Attributes.ShowRealTimeDataOnMap.ToString(), serverLicense.ShowRealTimeDataOnMap.ToString());
                // EnableEnergyModule is new in this layout and sits between ShowRealTimeDataOnMap
                // and EnableElectricalModule; a reader that depends on order must expect it here.
                writer.WriteElementString(Attributes.EnableEnergyModule.ToString(), serverLicense.EnableEnergyModule.ToString());
                writer.WriteElementString(Attributes.EnableElectricalModule.ToString(), serverLicense.EnableElectricalModule.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString(), serverLicense.MaxNumberOfComponentsPerInvestigation.ToString());
                writer.WriteElementString(Attributes.SupportPhasors.ToString(), serverLicense.SupportPhasorsParameters.ToString());
                writer.WriteElementString(Attributes.SupportScatters.ToString(), serverLicense.SupportScatters.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                writer.WriteElementString(Attributes.LimitDBSizeByTime.ToString(), serverLicense.LimitDatabaseSizeByTime.ToString());
                writer.WriteElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString(), serverLicense.DatabaseSizeInMonthsOfContinueReading.ToString());
                writer.WriteElementString(Attributes.SpectrumParametersAnglesSupport.ToString(), serverLicense.SpectrumParametersAnglesSupport.ToString());
                writer.WriteElementString(Attributes.ActivePowerHarmonicsSupport.ToString(), serverLicense.ActivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ReactivePowerHarmonicsSupport.ToString(), serverLicense.ReactivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ApparentPowerHarmonicsSupport.ToString(), serverLicense.ApparentPowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), serverLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.CrestFactorSupport.ToString(), serverLicense.CrestFactorSupport.ToString());
                writer.WriteElementString(Attributes.KFactorSupport.ToString(), serverLicense.KFactorSupport.ToString());
                writer.WriteElementString(Attributes.SequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.EditEventConfigurations.ToString(), serverLicense.EditEventConfigurations.ToString());
                if (serverLicense.SupportedUnits != null)
                {
                    writer.WriteStartElement(Attributes.SupportedUnits.ToString());
                    foreach (var supportedUnit in serverLicense.SupportedUnits)
                    {
                        writer.WriteElementString(Attributes.SupportedUnit.ToString(), supportedUnit);
                    }
                    writer.WriteEndElement(); // end SupportedUnits
                }
                writer.WriteEndElement(); // end FENROBEXServerLicense
            }
        }

        /// <summary>
        /// Version 8 layout: the version 6 element set plus ShowCompensationSystemInOverview, with
        /// everything else unchanged.
        /// </summary>
        private static void WriteFENROBEXServerLicenseVersion_8(XmlWriter writer, FENROBEXServerLicense serverLicense)
        {
            if (serverLicense != null)
            {
                writer.WriteStartElement(Attributes.FENROBEXServerLicense.ToString());
                writer.WriteElementString(Attributes.LicenseID.ToString(), serverLicense.LicenseID.ToString());
                writer.WriteElementString(Attributes.FENROBEXServerType.ToString(), serverLicense.LicenseType.ToString());
                writer.WriteElementString(Attributes.ServerVersion.ToString(), serverLicense.ServerVersion.ToString());
                writer.WriteElementString(Attributes.NumberOfUsers.ToString(), serverLicense.NumberOfUsers.ToString());
                writer.WriteElementString(Attributes.NumberOfMobileUsers.ToString(), serverLicense.NumberOfMobileUsers.ToString());
                writer.WriteElementString(Attributes.ShowComponentsOnMap.ToString(), serverLicense.ShowComponentsOnMap.ToString());
                // The added flag goes between ShowComponentsOnMap and ShowRealTimeDataOnMap, not
                // at the end, so the positions of later elements shift against version 6.
                writer.WriteElementString(Attributes.ShowCompensationSystemInOverview.ToString(), serverLicense.ShowCompensationSystemInOverview.ToString());
                writer.WriteElementString(Attributes.ShowRealTimeDataOnMap.ToString(), serverLicense.ShowRealTimeDataOnMap.ToString());
                writer.WriteElementString(Attributes.EnableEnergyModule.ToString(), serverLicense.EnableEnergyModule.ToString());
                writer.WriteElementString(Attributes.EnableElectricalModule.ToString(), serverLicense.EnableElectricalModule.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString(), serverLicense.MaxNumberOfComponentsPerInvestigation.ToString());
                writer.WriteElementString(Attributes.SupportPhasors.ToString(), serverLicense.SupportPhasorsParameters.ToString());
                writer.WriteElementString(Attributes.SupportScatters.ToString(), serverLicense.SupportScatters.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                writer.WriteElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString(), serverLicense.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                writer.WriteElementString(Attributes.LimitDBSizeByTime.ToString(), serverLicense.LimitDatabaseSizeByTime.ToString());
                writer.WriteElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString(), serverLicense.DatabaseSizeInMonthsOfContinueReading.ToString());
                writer.WriteElementString(Attributes.SpectrumParametersAnglesSupport.ToString(), serverLicense.SpectrumParametersAnglesSupport.ToString());
                writer.WriteElementString(Attributes.ActivePowerHarmonicsSupport.ToString(), serverLicense.ActivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ReactivePowerHarmonicsSupport.ToString(), serverLicense.ReactivePowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.ApparentPowerHarmonicsSupport.ToString(), serverLicense.ApparentPowerHarmonicsSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), serverLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.CrestFactorSupport.ToString(), serverLicense.CrestFactorSupport.ToString());
                writer.WriteElementString(Attributes.KFactorSupport.ToString(), serverLicense.KFactorSupport.ToString());
                writer.WriteElementString(Attributes.SequenceSupport.ToString(), serverLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.EditEventConfigurations.ToString(), serverLicense.EditEventConfigurations.ToString());
                if (serverLicense.SupportedUnits != null)
                {
                    writer.WriteStartElement(Attributes.SupportedUnits.ToString());
                    foreach (var supportedUnit in serverLicense.SupportedUnits)
                    {
                        writer.WriteElementString(Attributes.SupportedUnit.ToString(), supportedUnit);
                    }
                    writer.WriteEndElement(); // end SupportedUnits
                }
                writer.WriteEndElement(); // end FENROBEXServerLicense
            }
        }

        /// <summary>
        /// Writes add-on licenses as an AddOnLicenses element holding one AddOnLicense per item,
        /// each with its code and version.
        /// </summary>
        private static void WriteFENROBEXAddOnsLicense(XmlWriter writer, IEnumerable<FENROBEXAddOnLicense> addOnLicenses)
        {
            // Null or empty input writes nothing, so unlike SupportedUnits an empty wrapper never
            // appears. Count() walks the sequence once before the loop walks it again, so the
            // sequence must yield the same items both times.
            if ((addOnLicenses != null) && (addOnLicenses.Count() > 0))
            {
                writer.WriteStartElement(Attributes.AddOnLicenses.ToString());
                foreach (var addOnLicense in addOnLicenses)
                {
                    // Each add-on becomes its own element with exactly two children, AddOnCode and
                    // AddOnVersion, in that order.
                    writer.WriteStartElement(Attributes.AddOnLicense.ToString());
                    writer.WriteElementString(Attributes.AddOnCode.ToString(), addOnLicense.AddOnCode.ToString());
                    writer.WriteElementString(Attributes.AddOnVersion.ToString(), addOnLicense.AddOnVersion.ToString());
                    writer.WriteEndElement(); // end AddOnLicense
                }
                writer.WriteEndElement(); // end AddOnLicenses
            }
        }

        /// <summary>
        /// Writes the identity of the licensed machine under a FENROBEXSecretCode element. Element order
        /// and which optional elements appear depend on licenseVersion and writeActivationDate, so
        /// any reader must accept missing optional elements. Null input writes nothing.
        /// </summary>
        private static void WriteFENROBEXSecretCode(XmlWriter writer, FENROBEXSecretCode fenrobexSecretCode, bool writeActivationDate, int licenseVersion)
        {
            // A null record writes no FENROBEXSecretCode element.
            if (fenrobexSecretCode != null)
            {
                writer.WriteStartElement(Attributes.FENROBEXSecretCode.ToString());
                // UniqueID is the only identity value written on every call, with no empty check.
                writer.WriteElementString(Attributes.UniqueID.ToString(), fenrobexSecretCode.UniqueID);
                // Empty or null strings are treated as unknown and leave the element out rather
                // than writing an empty one.
                if (!String.IsNullOrEmpty(fenrobexSecretCode.ComputerName))
                {
                    writer.WriteElementString(Attributes.ComputerName.ToString(), fenrobexSecretCode.ComputerName);
                }
                if (!String.IsNullOrEmpty(fenrobexSecretCode.OperatingSystem))
                {
                    writer.WriteElementString(Attributes.OperatingSystem.ToString(), fenrobexSecretCode.OperatingSystem);
                }
                // Is64Bit is nullable; only a set value is written, as "True" or "False".
                if (fenrobexSecretCode.Is64Bit != null)
                {
                    writer.WriteElementString(Attributes.Is64Bit.ToString(), fenrobexSecretCode.Is64Bit.Value.ToString());
                }
                // Zero counts as unknown and is skipped; a count of 8 writes "8".
                if (fenrobexSecretCode.ProcessorCount != 0)
                {
                    writer.WriteElementString(Attributes.ProcessorCount.ToString(), fenrobexSecretCode.ProcessorCount.ToString());
                }
                if (fenrobexSecretCode.PhysicalMemmory != 0)
                {
                    // The invariant culture keeps the number's text independent of the machine's
                    // regional settings, so a reader on another locale parses the same value.
                    writer.WriteElementString(Attributes.PhysicalMemmory.ToString(), fenrobexSecretCode.PhysicalMemmory.ToString(CultureInfo.InvariantCulture));
                }
                // Dates are stored as DateTime tick counts, 100-nanosecond intervals since
                // 0001-01-01, which keeps full precision and needs no date format;
                // DateTime.MinValue writes "0".
                if (writeActivationDate)
                {
                    writer.WriteElementString(Attributes.ActivationTime.ToString(), fenrobexSecretCode.ActivationDate.Ticks.ToString());
                }
                // The same flag controls both dates, so ActivationTime and DeactivationTime always
                // appear together or not at all.
                if (writeActivationDate)
                {
                    writer.WriteElementString(Attributes.DeactivationTime.ToString(), fenrobexSecretCode.DeactivationDate.Ticks.ToString());
                }

                // Culture and CPUName are written on every call, even when empty.
                writer.WriteElementString(Attributes.Culture.ToString(), fenrobexSecretCode.Culture);
                writer.WriteElementString(Attributes.CPUName.ToString(), fenrobexSecretCode.CPUName);

                // IsActivated appears only from version 3 on; for licenseVersion 2 it is left out,
                // for 3 it is written.
                if (licenseVersion > 2)
                {
                    writer.WriteElementString(Attributes.IsActivated.ToString(), fenrobexSecretCode.IsActivated.ToString());
                }
                // LicenseID needs version 4 or later and a set value; version 3 never writes it,
                // even when it is set.
                if (licenseVersion > 3)
                {
                    if (fenrobexSecretCode.LicenseID != null)
                        writer.WriteElementString(Attributes.LicenseID.ToString(), fenrobexSecretCode.LicenseID.ToString());
                }
                // ServerVersion depends only on being non-empty, not on licenseVersion, and is the
                // last child.
                if (!String.IsNullOrEmpty(fenrobexSecretCode.ServerVersion))
                {
                    writer.WriteElementString(Attributes.ServerVersion.ToString(), fenrobexSecretCode.ServerVersion.ToString());
                }

                // Closes FENROBEXSecretCode after all optional children.
                writer.WriteEndElement(); // end FENROBEXSecretCode
            }
        }

        /// <summary>
        /// Writes the same FENROBEXSecretCode element as WriteFENROBEXSecretCode, but without version gating:
        /// IsActivated is always written, LicenseID whenever it is set, and ServerVersion never.
        /// </summary>
        private static void WriteNetworkPlanSecretCode(XmlWriter writer, FENROBEXSecretCode fenrobexSecretCode, bool writeActivationDate)
        {
            if (fenrobexSecretCode != null)
            {
                writer.WriteStartElement(Attributes.FENROBEXSecretCode.ToString());
                writer.WriteElementString(Attributes.UniqueID.ToString(), fenrobexSecretCode.UniqueID);
                if (!String.IsNullOrEmpty(fenrobexSecretCode.ComputerName))
                {
                    writer.WriteElementString(Attributes.ComputerName.ToString(), fenrobexSecretCode.ComputerName);
                }
                if (!String.IsNullOrEmpty(fenrobexSecretCode.OperatingSystem))
                {
                    writer.WriteElementString(Attributes.OperatingSystem.ToString(), fenrobexSecretCode.OperatingSystem);
                }
                if (fenrobexSecretCode.Is64Bit != null)
                {
                    writer.WriteElementString(Attributes.Is64Bit.ToString(), fenrobexSecretCode.Is64Bit.Value.ToString());
                }
                if (fenrobexSecretCode.ProcessorCount != 0)
                {
                    writer.WriteElementString(Attributes.ProcessorCount.ToString(), fenrobexSecretCode.ProcessorCount.ToString());
                }
                if (fenrobexSecretCode.PhysicalMemmory != 0)
                {
                    writer.WriteElementString(Attributes.PhysicalMemmory.ToString(), fenrobexSecretCode.PhysicalMemmory.ToString(CultureInfo.InvariantCulture));
                }
                if (writeActivationDate)
                {
                    writer.WriteElementString(Attributes.ActivationTime.ToString(), fenrobexSecretCode.ActivationDate.Ticks.ToString());
                }
                if (writeActivationDate)
                {
                    writer.WriteElementString(Attributes.DeactivationTime.ToString(), fenrobexSecretCode.DeactivationDate.Ticks.ToString());
                }

                // Up to here the output matches WriteFENROBEXSecretCode, element for element and
                // in the same order.
                writer.WriteElementString(Attributes.Culture.ToString(), fenrobexSecretCode.Culture);
                writer.WriteElementString(Attributes.CPUName.ToString(), fenrobexSecretCode.CPUName);
                // IsActivated follows CPUName, in the same position the versioned writer uses for
                // version 3 and later.
                writer.WriteElementString(Attributes.IsActivated.ToString(), fenrobexSecretCode.IsActivated.ToString());

                // With a null LicenseID the element ends after IsActivated.
                if (fenrobexSecretCode.LicenseID != null)
                    writer.WriteElementString(Attributes.LicenseID.ToString(), fenrobexSecretCode.LicenseID.ToString());

                writer.WriteEndElement(); // end FENROBEXSecretCode
            }
        }

        /// <summary>
        /// Writes a device license file as a DeviceLicenseFeatures element that wraps the device
        /// license, with the layout chosen by the file's own version. A null license writes
        /// nothing.
        /// </summary>
        private static void WriteDeviceLicenseFile(XmlWriter writer, LicenseFileBase license)
        {
            if (license != null)
            {
                // Only the DeviceLicense part of a DeviceLicenseFile is written; the version
                // number comes from the base-class LicenseFileVersion.
                var deviceLicense = license as DeviceLicenseFile;
                writer.WriteStartElement(Attributes.DeviceLicenseFeatures.ToString());

                // The file version is passed on, so WriteDeviceLicense picks the matching layout.
                WriteDeviceLicense(writer, deviceLicense.DeviceLicense, license.LicenseFileVersion);

                writer.WriteEndElement(); // end DeviceLicenseFeatures
            }
        }

        /// <summary>
        /// Chooses the DeviceLicense layout from the file version; callers that omit the version
        /// get the version 1 layout.
        /// </summary>
        private static void WriteDeviceLicense(XmlWriter writer, DeviceLicense deviceLicense, int licenseFileVersion = 1)
        {
            // A version outside 1 to 7, such as 0 or 8, matches no case and writes nothing, while
            // the caller's DeviceLicenseFeatures wrapper is still written.
            switch (licenseFileVersion)
            {
                case 1:
                    WriteDeviceLicenseVersion_1(writer, deviceLicense);
                    break;
                // Versions 2 to 5 share one layout, so a file of version 4 is written exactly like
                // version 2.
                case 2:
                case 3:
                case 4:
                case 5:
                    WriteDeviceLicenseVersion_2(writer, deviceLicense);
                    break;
                // Version 6 has its own layout, which uses the older element names of version 1.
                case 6:
                    WriteDeviceLicenseVersion_6(writer, deviceLicense);
                    break;
                // Version 7 is handed to WriteDeviceLicenseVersion_7.
                case 7:
                    WriteDeviceLicenseVersion_7(writer, deviceLicense);
                    break;
            }
        }

        /// <summary>
        /// Version 1 device layout: one DeviceLicense element with protocol, export, module and
        /// recording settings. A null license writes nothing.
        /// </summary>
        private static void WriteDeviceLicenseVersion_1(XmlWriter writer, DeviceLicense deviceLicense)
        {
            if (deviceLicense != null)
            {
                writer.WriteStartElement(Attributes.DeviceLicense.ToString());
                writer.WriteElementString(Attributes.PMUSupport.ToString(), deviceLicense.PMUSupport.ToString());
                // Version 1 uses short names for the IEC 61850 elements but fills them from the
                // server-side properties, so each server flag is stored under the general name.
                writer.WriteElementString(Attributes.IEC61850GOOSESupport.ToString(), deviceLicense.IEC61850GOOSEServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSSupport.ToString(), deviceLicense.IEC61850MMSServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportsSupport.ToString(), deviceLicense.IEC61850ReportServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVSupport.ToString(), deviceLicense.IEC61850SVServerSupport.ToString());
                // The ModbusSupport element takes its value from ModbusSlaveSupport.
                writer.WriteElementString(Attributes.ModbusSupport.ToString(), deviceLicense.ModbusSlaveSupport.ToString());
                writer.WriteElementString(Attributes.DNP3Support.ToString(), deviceLicense.DNP3Support.ToString());
                writer.WriteElementString(Attributes.COMTRADEExportSupport.ToString(), deviceLicense.COMTRADEExportSupport.ToString());
                writer.WriteElementString(Attributes.PQDIFExportSupport.ToString(), deviceLicense.PQDIFExportSupport.ToString());
                writer.WriteElementString(Attributes.CSVExportSupport.ToString(), deviceLicense.CSVExportSupport.ToString());
                writer.WriteElementString(Attributes.EnergyModuleSupport.ToString(), deviceLicense.EnergyModuleSupport.ToString());
                writer.WriteElementString(Attributes.ComplianceModuleSupport.ToString(), deviceLicense.ComplianceModuleSupport.ToString());
                writer.WriteElementString(Attributes.ContinuesRecordingSupport.ToString(), deviceLicense.ContinuesRecordingSupport.ToString());
                // The cast to uint writes the value as an unsigned decimal number instead of using
                // the property's own ToString.
                writer.WriteElementString(Attributes.SamplingRateInSamplesPerCycle.ToString(), ((uint)deviceLicense.SamplingRateInSamplesPerCycle).ToString());
                writer.WriteElementString(Attributes.RecordingTimeInDays.ToString(), deviceLicense.RecordingTimeInDays.ToString());
                writer.WriteElementString(Attributes.PeriodRecording.ToString(), deviceLicense.PeriodRecording.ToString());
                writer.WriteElementString(Attributes.NumberOfEvents.ToString(), deviceLicense.NumberOfEvents.ToString());
                writer.WriteElementString(Attributes.FlickerSupport.ToString(), deviceLicense.FlickerSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), deviceLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsOver50Support.ToString(), deviceLicense.HarmonicsOver50Support.ToString());
                // One SequenceSupport value fills three elements: positive, negative and zero
                // sequence always carry the same text in this layout.
                writer.WriteElementString(Attributes.PositiveSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.NegativeSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.ZeroSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsPowerSupport.ToString(), deviceLicense.HarmonicsPowerSupport.ToString());
                writer.WriteEndElement(); // end DeviceLicense
            }
        }

        /// <summary>
        /// Layout used for file versions 2 to 5. It splits IEC 61850 and Modbus into server and
        /// client (slave and master) elements and adds fault location. A null license writes
        /// nothing.
        /// </summary>
        private static void WriteDeviceLicenseVersion_2(XmlWriter writer, DeviceLicense deviceLicense)
        {
            if (deviceLicense != null)
            {
                writer.WriteStartElement(Attributes.DeviceLicense.ToString());
                writer.WriteElementString(Attributes.PMUSupport.ToString(), deviceLicense.PMUSupport.ToString());
                // The element names carry Server, which tells them apart from the Client elements
                // written next.
                writer.WriteElementString(Attributes.IEC61850GOOSEServerSupport.ToString(), deviceLicense.IEC61850GOOSEServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSServerSupport.ToString(), deviceLicense.IEC61850MMSServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportServerSupport.ToString(), deviceLicense.IEC61850ReportServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVServerSupport.ToString(), deviceLicense.IEC61850SVServerSupport.ToString());
                // Client-side IEC 61850 flags are written only in this layout; versions 1 and 6
                // have no elements for them.
                writer.WriteElementString(Attributes.IEC61850GOOSEClientSupport.ToString(), deviceLicense.IEC61850GOOSEClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSClientSupport.ToString(), deviceLicense.IEC61850MMSClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportClientSupport.ToString(), deviceLicense.IEC61850ReportClientSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVClientSupport.ToString(), deviceLicense.IEC61850SVClientSupport.ToString());
                // Modbus is written as separate slave and master elements instead of the single
                // ModbusSupport of versions 1 and 6.
                writer.WriteElementString(Attributes.ModbusSlaveSupport.ToString(), deviceLicense.ModbusSlaveSupport.ToString());
                writer.WriteElementString(Attributes.ModbusMasterSupport.ToString(), deviceLicense.ModbusMasterSupport.ToString());
                writer.WriteElementString(Attributes.DNP3Support.ToString(), deviceLicense.DNP3Support.ToString());
                writer.WriteElementString(Attributes.COMTRADEExportSupport.ToString(), deviceLicense.COMTRADEExportSupport.ToString());
                writer.WriteElementString(Attributes.PQDIFExportSupport.ToString(), deviceLicense.PQDIFExportSupport.ToString());
                writer.WriteElementString(Attributes.CSVExportSupport.ToString(), deviceLicense.CSVExportSupport.ToString());
                writer.WriteElementString(Attributes.EnergyModuleSupport.ToString(), deviceLicense.EnergyModuleSupport.ToString());
                writer.WriteElementString(Attributes.ComplianceModuleSupport.ToString(), deviceLicense.ComplianceModuleSupport.ToString());
                writer.WriteElementString(Attributes.ContinuesRecordingSupport.ToString(), deviceLicense.ContinuesRecordingSupport.ToString());
                writer.WriteElementString(Attributes.SamplingRateInSamplesPerCycle.ToString(), ((uint)deviceLicense.SamplingRateInSamplesPerCycle).ToString());
                writer.WriteElementString(Attributes.RecordingTimeInDays.ToString(), deviceLicense.RecordingTimeInDays.ToString());
                writer.WriteElementString(Attributes.PeriodRecording.ToString(), deviceLicense.PeriodRecording.ToString());
                writer.WriteElementString(Attributes.NumberOfEvents.ToString(), deviceLicense.NumberOfEvents.ToString());
                writer.WriteElementString(Attributes.FlickerSupport.ToString(), deviceLicense.FlickerSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), deviceLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsOver50Support.ToString(), deviceLicense.HarmonicsOver50Support.ToString());
                // Here sequence support is a single element, where versions 1 and 6 spread it over
                // three.
                writer.WriteElementString(Attributes.SequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsPowerSupport.ToString(), deviceLicense.HarmonicsPowerSupport.ToString());
                // FaultLocationSupport is written only in this layout.
                writer.WriteElementString(Attributes.FaultLocationSupport.ToString(), deviceLicense.FaultLocationSupport.ToString());
                writer.WriteEndElement(); // end DeviceLicense
            }
        }

        /// <summary>
        /// Version 6 device layout: the version 1 element names and order with an ICCPTASE2 element
        /// after the IEC 61850 SV element. There are no client, Modbus master or fault location
        /// elements. A null license writes nothing.
        /// </summary>
        private static void WriteDeviceLicenseVersion_6(XmlWriter writer, DeviceLicense deviceLicense)
        {
            if (deviceLicense != null)
            {
                writer.WriteStartElement(Attributes.DeviceLicense.ToString());
                writer.WriteStartElement(Attributes.DeviceLicense.ToString());
                writer.WriteElementString(Attributes.PMUSupport.ToString(), deviceLicense.PMUSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850GOOSESupport.ToString(), deviceLicense.IEC61850GOOSEServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850MMSSupport.ToString(), deviceLicense.IEC61850MMSServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850ReportsSupport.ToString(), deviceLicense.IEC61850ReportServerSupport.ToString());
                writer.WriteElementString(Attributes.IEC61850SVSupport.ToString(), deviceLicense.IEC61850SVServerSupport.ToString());
                // ICCPTASE2 appears only in this layout, so a reader of other versions never finds
                // it.
                writer.WriteElementString(Attributes.ICCPTASE2.ToString(), deviceLicense.ICCPTASE2.ToString());
                writer.WriteElementString(Attributes.ModbusSupport.ToString(), deviceLicense.ModbusSlaveSupport.ToString());
                writer.WriteElementString(Attributes.DNP3Support.ToString(), deviceLicense.DNP3Support.ToString());
                writer.WriteElementString(Attributes.COMTRADEExportSupport.ToString(), deviceLicense.COMTRADEExportSupport.ToString());
                writer.WriteElementString(Attributes.PQDIFExportSupport.ToString(), deviceLicense.PQDIFExportSupport.ToString());
                writer.WriteElementString(Attributes.CSVExportSupport.ToString(), deviceLicense.CSVExportSupport.ToString());
                writer.WriteElementString(Attributes.EnergyModuleSupport.ToString(), deviceLicense.EnergyModuleSupport.ToString());
                writer.WriteElementString(Attributes.ComplianceModuleSupport.ToString(), deviceLicense.ComplianceModuleSupport.ToString());
                writer.WriteElementString(Attributes.ContinuesRecordingSupport.ToString(), deviceLicense.ContinuesRecordingSupport.ToString());
                // Same unsigned cast as in version 1, so the sampling rate is always written as a
                // decimal number.
                writer.WriteElementString(Attributes.SamplingRateInSamplesPerCycle.ToString(), ((uint)deviceLicense.SamplingRateInSamplesPerCycle).ToString());
                writer.WriteElementString(Attributes.RecordingTimeInDays.ToString(), deviceLicense.RecordingTimeInDays.ToString());
                writer.WriteElementString(Attributes.PeriodRecording.ToString(), deviceLicense.PeriodRecording.ToString());
                writer.WriteElementString(Attributes.NumberOfEvents.ToString(), deviceLicense.NumberOfEvents.ToString());
                writer.WriteElementString(Attributes.FlickerSupport.ToString(), deviceLicense.FlickerSupport.ToString());
                writer.WriteElementString(Attributes.CBCFrequencySupport.ToString(), deviceLicense.CBCFrequencySupport.ToString());
                writer.WriteElementString(Attributes.HarmonicsOver50Support.ToString(), deviceLicense.HarmonicsOver50Support.ToString());
                // As in version 1, one SequenceSupport value is copied into the positive, negative
                // and zero sequence elements.
                writer.WriteElementString(Attributes.PositiveSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.NegativeSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                writer.WriteElementString(Attributes.ZeroSequenceSupport.ToString(), deviceLicense.SequenceSupport.ToString());
                // HarmonicsPowerSupport is the last child in this layout; versions 2 to 5 follow
                // it with FaultLocationSupport.
                writer.WriteElementString(Attributes.HarmonicsPowerSupport.ToString(), deviceLicense.HarmonicsPowerSupport.ToString());
                writer.WriteEndElement(); // end DeviceLicense
            }
        }
    }
}
