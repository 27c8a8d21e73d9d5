/*
 * Turns license XML, read through a forward-only XmlReader, into server-license, add-on and
 * device-license objects. Each reader method first checks reader.Name for its wrapping element. If
 * that element is absent, it returns null, an empty list or the untouched license without moving
 * the reader. Otherwise it consumes the children in a fixed order, closes the wrapper with
 * ReadEndElement and calls MoveToContent. That leaves the reader on the next content node, so the
 * next method's reader.Name test sees the right element. Required fields throw when missing or
 * unparsable, optional fields fall back to defaults, and ReadDeviceLicense chooses a
 * device-license reader from the file version number.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.Device;
using FENROBEX.Logging;
using TelroLor;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {
        /// <summary>
        /// Reads one FENROBEXServerLicense element whose children must appear in exactly the order
        /// read below. The first ten children are mandatory and throw when absent, empty or
        /// unparsable. The later feature flags and limits are optional and fall back to defaults,
        /// and LicenseID is assigned only after construction.
        /// </summary>
        private static FENROBEXServerLicense ReadFENROBEXServerLicenseVersion_8(XmlReader reader)
        {
            FENROBEXServerLicense license = null;
            // The reader is never advanced unless it already sits on the wrapper, so a caller can
            // probe with this method and still read the same node afterwards.
            if (reader.Name == Attributes.FENROBEXServerLicense.ToString())
            {
                // ReadStartElement requires the current node to be this exact element;
                // MoveToContent then skips whitespace so that the following ReadElementString and
                // Name checks land on the first child.
                reader.ReadStartElement(Attributes.FENROBEXServerLicense.ToString());
                reader.MoveToContent();

                // LicenseID
                var licenseIDStr = reader.ReadElementString(Attributes.LicenseID.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(licenseIDStr) == true)
                    throw new Exception("LicenseID value is missing");

                // A non-empty string that is not a GUID makes the Guid constructor throw a
                // FormatException; nothing here catches it, so it reaches the caller like the
                // explicit exceptions.
                var licenseID = new Guid(licenseIDStr);

                // FENROBEXServerType
                string typeStr = reader.ReadElementString(Attributes.FENROBEXServerType.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(typeStr) == true)
                    throw new Exception("FENROBEXServerType value is missing");

                FENROBEXLicenseType licenseType;
                // This Enum.TryParse overload is case-sensitive and also accepts a numeric string,
                // so "1" succeeds even when no FENROBEXLicenseType member has that value.
                if (Enum.TryParse(typeStr, out licenseType) == false)
                    throw new Exception("FENROBEXServerType has wrong value");

                // ServerVersion
                string versionStr = reader.ReadElementString(Attributes.ServerVersion.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(versionStr) == true)
                    throw new Exception("ServerVersion value is missing");

                Version version;
                // Version.TryParse needs two to four dot-separated numbers: "8.0" parses, while a
                // bare "8" fails and throws here.
                if (Version.TryParse(versionStr, out version) == false)
                    throw new Exception("FENROBEXServerType has wrong value");

                // numOfUsers
                var numOfUsersStr = reader.ReadElementString(Attributes.NumberOfUsers.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(numOfUsersStr) == true)
                    throw new Exception("NumberOfUsers value is missing");

                int numOfUsers;
                // Int32.TryParse with default styles allows a leading sign and surrounding
                // whitespace, so " -5 " is accepted as -5; no range check follows.
                if (Int32.TryParse(numOfUsersStr, out numOfUsers) == false)
                    throw new Exception("NumberOfUsers has wrong value");

                // numOfMobileUsers
                var numOfMobileUsersStr = reader.ReadElementString(Attributes.NumberOfMobileUsers.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(numOfMobileUsersStr) == true)
                    throw new Exception("numOfMobileUsers value is missing");

                int numOfMObileUsers;
                if (Int32.TryParse(numOfMobileUsersStr, out numOfMObileUsers) == false)
                    throw new Exception("numOfMObileUsers has wrong value");

                // showComponentsOnMap
                var showComponentsOnMapStr = reader.ReadElementString(Attributes.ShowComponentsOnMap.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(showComponentsOnMapStr) == true)
                    throw new Exception("ShowComponentsOnMap value is missing");

                bool showComponentsOnMap;
                // Boolean.TryParse ignores case and surrounding whitespace ("TRUE" and " false "
                // parse), but rejects "1" and "0", which would throw.
                if (Boolean.TryParse(showComponentsOnMapStr, out showComponentsOnMap) == false)
                    throw new Exception("ShowComponentsOnMap has wrong value");

                // showCompensationSystemInOverview
                var showCompensationSystemInOverviewStr = reader.ReadElementString(Attributes.ShowCompensationSystemInOverview.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(showCompensationSystemInOverviewStr) == true)
                    throw new Exception("showCompensationSystemInOverviewStr value is missing");

                bool showCompensationSystemInOverview;
                if (Boolean.TryParse(showCompensationSystemInOverviewStr, out showCompensationSystemInOverview) == false)
                    throw new Exception("showCompensationSystemInOverview has wrong value");

                // showRealTimeDataOnMap
                var showRealTimeDataOnMapStr = reader.ReadElementString(Attributes.ShowRealTimeDataOnMap.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(showRealTimeDataOnMapStr) == true)
                    throw new Exception("ShowRealTimeDataOnMap value is missing");

                bool showRealTimeDataOnMap;
                if (Boolean.TryParse(showRealTimeDataOnMapStr, out showRealTimeDataOnMap) == false)
                    throw new Exception("ShowRealTimeDataOnMap has wrong value");

                // enableEnergyModule
                var enableEnergyModuleStr = reader.ReadElementString(Attributes.EnableEnergyModule.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(enableEnergyModuleStr) == true)
                    throw new Exception("EnableEnergyModule value is missing");

                bool enableEnergyModule;
                if (Boolean.TryParse(enableEnergyModuleStr, out enableEnergyModule) == false)
                    throw new Exception("EnableEnergyModule has wrong value");

                // enableElectricalModule
                var enableElectricalModuleStr = reader.ReadElementString(Attributes.EnableElectricalModule.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(enableElectricalModuleStr) == true)
                    throw new Exception("EnableElectricalModule value is missing");

                bool enableElectricalModule;
                if (Boolean.TryParse(enableElectricalModuleStr, out enableElectricalModule) == false)
                    throw new Exception("EnableElectricalModule has wrong value");

                // Outcomes of this block, traced: "10" gives 10; an empty or non-numeric value
                // gives 3 for Basic and Int32.MaxValue for Enterprise; an absent element gives 0
                // for every type. The empty catch below swallows every exception, so nothing in
                // this block ever aborts the parse.
                int maxNumberOfComponents = 0;
                try
                {
                    // When the element is absent, ReadElementString throws before consuming
                    // anything. The reader stays on the next child, so later reads still find
                    // their elements.
                    string maxComponentStr = reader.ReadElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString());
                    if (String.IsNullOrEmpty(maxComponentStr) == false)
                    {
                        // On failure TryParse writes 0 into maxNumberOfComponents, so a type other
                        // than Basic or Enterprise keeps that 0 unless a branch below replaces it.
                        if (Int32.TryParse(maxComponentStr, out maxNumberOfComponents) == false)
                        {
                            if (licenseType == FENROBEXLicenseType.Basic)
                            {
                                maxNumberOfComponents = 3;
                            }

                            if (licenseType == FENROBEXLicenseType.Enterprise)
                            {
                                maxNumberOfComponents = Int32.MaxValue;
                            }

                            // This throw lands in the empty catch that encloses it, so other
                            // license types end the block with maxNumberOfComponents at 0 instead
                            // of failing the parse.
                            if (licenseType != FENROBEXLicenseType.Basic &&
                                licenseType != FENROBEXLicenseType.Enterprise)
                            {
                                throw new Exception("maxNumberOfComponents value is missing");
                            }
                        }
                    }
                    else
                    {
                        // Same type-based fallback as above, for an element that is present but
                        // has an empty value.
                        if (licenseType == FENROBEXLicenseType.Basic)
                        {
                            maxNumberOfComponents = 3;
                        }

                        if (licenseType == FENROBEXLicenseType.Enterprise)
                        {
                            maxNumberOfComponents = Int32.MaxValue;
                        }

                        if (licenseType != FENROBEXLicenseType.Basic && 
                            licenseType != FENROBEXLicenseType.Enterprise)
                        {
                            throw new Exception("maxNumberOfComponents value is missing");
                        }
                    }
                }
                catch
                {

                }
                // supportPhasors
                bool supportPhasors = false;
                // Optional-element pattern used from here on: read, validate, and catch any
                // failure. Because a name mismatch throws before the reader moves, an absent
                // optional element costs nothing and the next read tries the same node.
                try
                {
                    var supportPhasorsStr = reader.ReadElementString(Attributes.SupportPhasors.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(supportPhasorsStr) == true)
                        throw new Exception("Support Phasors value is missing");

                    if (Boolean.TryParse(supportPhasorsStr, out supportPhasors) == false)
                        throw new Exception("Support Phasors has wrong value");
                }
                catch (Exception)
                {
                    // Every failure path already leaves supportPhasors false, either from its
                    // initial value or from the false that TryParse writes on failure. Basic
                    // therefore ends the same as any other type.
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        supportPhasors = false;
                    }
                }


                // Same optional pattern as supportPhasors. An absent, empty or unparsable
                // SupportScatters gives false for every license type.
                bool supportScatters = false;
                try
                {
                    var supportScatterStr = reader.ReadElementString(Attributes.SupportScatters.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(supportScatterStr) == true)
                        throw new Exception("Support scatter value is missing");

                    if (Boolean.TryParse(supportScatterStr, out supportScatters) == false)
                        throw new Exception("Support scatter has wrong value");

                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        supportScatters = false;
                    }

                }

                // Absent, empty or non-numeric values all leave 0 here: either the initial value,
                // or the 0 that Int32.TryParse writes on failure. The catch adds no fallback.
                int numOfDorratorAutoFetching = 0;
                try
                {
                    var autofetchStr = reader.ReadElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(autofetchStr) == true)
                        throw new Exception("Support scatter value is missing");

                    if (Int32.TryParse(autofetchStr, out numOfDorratorAutoFetching) == false)
                        throw new Exception("Support scatter has wrong value");

                }
                catch (Exception)
                {
                }

                // Same handling as the previous counter, for the
                // MaxNumberOfNonDorratorAutoFetchingComponents element.
                int numOfNonDorraTorAutoFetching = 0;
                try
                {
                    var autofetchStr = reader.ReadElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(autofetchStr) == true)
                        throw new Exception("Support scatter value is missing");

                    if (Int32.TryParse(autofetchStr, out numOfNonDorraTorAutoFetching) == false)
                        throw new Exception("Support scatter has wrong value");

                }
                catch (Exception)
                {
                }


                // limitDBSizeByTime
                bool limitDBSizeByTime = true;
                // Unlike the other flags, this one defaults to true. Traced: absent gives true for
                // all types. An unparsable value makes TryParse write false, which the catch
                // restores to true only for Basic, so "yes" gives true for Basic and false for
                // Enterprise.
                try
                {
                    var limitDBSizeByTimeStr = reader.ReadElementString(Attributes.LimitDBSizeByTime.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(limitDBSizeByTimeStr) == true)
                        throw new Exception("LimitDBSizeByTime value is missing");

                    if (Boolean.TryParse(limitDBSizeByTimeStr, out limitDBSizeByTime) == false)
                        throw new Exception("LimitDBSizeByTime has wrong value");
                }
                catch (Exception)
                {
                    // For an empty value TryParse never runs, so the flag is still true. This
                    // branch changes the outcome only after a failed TryParse.
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        limitDBSizeByTime = true;
                    }
                }

                // databaseSizeInMonthsOfContinueReading
                int databaseSizeInMonthsOfContinueReading = 0;
                // Counts stay 0 when the element is absent or invalid; negative numbers parse and
                // are kept as they are.
                try
                {
                    var databaseSizeInMonthsOfContinueReadingStr = reader.ReadElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(databaseSizeInMonthsOfContinueReadingStr) == true)
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading value is missing");

                    if (Int32.TryParse(databaseSizeInMonthsOfContinueReadingStr, out databaseSizeInMonthsOfContinueReading) == false)
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading has wrong value");
                }
                catch (Exception)
                {
                }

                // Same optional boolean pattern. Absent, empty or unparsable values leave false
                // for every license type, because the failed TryParse also writes false.
                bool spectrumParametersAnglesSupport = false;
                try
                {
                    var spectrumParametersAnglesSupportStr = reader.ReadElementString(Attributes.SpectrumParametersAnglesSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(spectrumParametersAnglesSupportStr) == true)
                        throw new Exception("SpectrumParametersAnglesSupport value is missing");

                    if (Boolean.TryParse(spectrumParametersAnglesSupportStr, out spectrumParametersAnglesSupport) == false)
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");

                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        spectrumParametersAnglesSupport = false;
                    }
                }

                // The run of harmonics, frequency, crest-factor, K-factor and sequence flags from
                // here on follows the same pattern, each defaulting to false. Their order must
                // match the XML order, or every later one silently stays false.
                bool activePowerHarmonicsSupport = false;
                try
                {
                    var activePowerHarmonicsSupportStr = reader.ReadElementString(Attributes.ActivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(activePowerHarmonicsSupportStr) == true)
                        throw new Exception("ActivePowerHarmonicsSupportSTR value is missing");

                    if (Boolean.TryParse(activePowerHarmonicsSupportStr, out activePowerHarmonicsSupport) == false)
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");

                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        activePowerHarmonicsSupport = false;
                    }
                }

                bool reactivePowerHarmonicsSupport = false;
                try
                {
                    var reactivePowerHarmonicsSupportStr = reader.ReadElementString(Attributes.ReactivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(reactivePowerHarmonicsSupportStr) == true)
                        throw new Exception("reactivePowerHarmonicsSupportSTR value is missing");

                    if (Boolean.TryParse(reactivePowerHarmonicsSupportStr, out reactivePowerHarmonicsSupport) == false)
                        throw new Exception("reactivePowerHarmonicsSupport has wrong value");

                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        reactivePowerHarmonicsSupport = false;
                    }

                }

                // Same optional boolean pattern as the other harmonics flags; failures leave
                // apparentPowerHarmonicsSupport false.
                bool apparentPowerHarmonicsSupport = false;
                try
                {
                    var apparentPowerHarmonicsSupportStr = reader.ReadElementString(Attributes.ApparentPowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(apparentPowerHarmonicsSupportStr) == true)
                        throw new Exception("apparentPowerHarmonicsSupportSTR value is missing");

                    if (Boolean.TryParse(apparentPowerHarmonicsSupportStr, out apparentPowerHarmonicsSupport) == false)
                        throw new Exception("apparentPowerHarmonicsSupport has wrong value");
                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        apparentPowerHarmonicsSupport = false;
                    }
                }

                // CBCFrequencySupport must come before the optional HRMSSupport element that is
                // skipped next.
                bool cbcFrequencysupport = false;
                try
                {
                    var cbcFrequencysupportStr = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(cbcFrequencysupportStr) == true)
                        throw new Exception("CBCFrequencySupportSTR value is missing");

                    if (Boolean.TryParse(cbcFrequencysupportStr, out cbcFrequencysupport) == false)
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        cbcFrequencysupport = false;
                    }
                }

                // HRMSSupport is consumed and its value discarded. Without this step, a file that
                // contains it would leave the reader stuck on it: the following flag reads would
                // all fail on the name check, and the final ReadEndElement would throw.
                if (reader.Name == Attributes.HRMSSupport.ToString())
                {
                    reader.ReadElementString(Attributes.HRMSSupport.ToString());
                    reader.MoveToContent();
                }

                // Read after the HRMSSupport skip, so this works whether or not that element is
                // present.
                bool crestFactorSupport = false;
                try
                {
                    var crestFactorSupportStr = reader.ReadElementString(Attributes.CrestFactorSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(crestFactorSupportStr) == true)
                        throw new Exception("CrestFactorSupportSTR value is missing");

                    if (Boolean.TryParse(crestFactorSupportStr, out crestFactorSupport) == false)
                        throw new Exception("crestFactorSupport has wrong value");
                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        crestFactorSupport = false;
                    }
                }

                bool kFactorSupport = false;
                try
                {
                    var kFactorSupportStr = reader.ReadElementString(Attributes.KFactorSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(kFactorSupportStr) == true)
                        throw new Exception("KFactorSupportSTR value is missing");

                    if (Boolean.TryParse(kFactorSupportStr, out kFactorSupport) == false)
                        throw new Exception("KFactorSupportc has wrong value");
                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        kFactorSupport = false;
                    }
                }

                // The XML element is SupportedSequence/SequenceSupport, but the value is held in
                // sequenceVoltageSupport and later stored on license.SequenceSupport.
                bool sequenceVoltageSupport = false;
                try
                {
                    var sequenceSupportStr = reader.ReadElementString(Attributes.SequenceSupport.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(sequenceSupportStr) == true)
                        throw new Exception("sequenceSupportSTR value is missing");

                    if (Boolean.TryParse(sequenceSupportStr, out sequenceVoltageSupport) == false)
                        throw new Exception("sequenceSupport has wrong value");
                }
                catch (Exception)
                {
                    if (licenseType == FENROBEXLicenseType.Basic)
                    {
                        sequenceVoltageSupport = false;
                    }
                }

                // ZeroSequenceSupport is skipped and discarded for the same reason as HRMSSupport,
                // so that EditEventConfigurations and SupportedUnits can still be reached.
                if (reader.Name == Attributes.ZeroSequenceSupport.ToString())
                {
                    reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                }


                // Defaults to true and is read only if the reader is on this element. Traced:
                // absent gives true; an empty value keeps true for non-Basic types and becomes
                // false for Basic; an unparsable value becomes false, because TryParse writes
                // false and the Basic branch also sets false.
                bool EditEventConfigurations = true;
                if (reader.Name == Attributes.EditEventConfigurations.ToString())
                {
                    try
                    {
                        var EditEventConfigurationsStr = reader.ReadElementString(Attributes.EditEventConfigurations.ToString());
                        reader.MoveToContent();
                        if (String.IsNullOrEmpty(EditEventConfigurationsStr) == true)
                            throw new Exception("EditEventConfigurations value is missing");

                        if (Boolean.TryParse(EditEventConfigurationsStr, out EditEventConfigurations) == false)
                            throw new Exception("EditEventConfigurations has wrong value");
                    }
                    catch (Exception)
                    {
                        if (licenseType == FENROBEXLicenseType.Basic)
                        {
                            EditEventConfigurations = false;
                        }
                    }
                }


                // Stays null when there is no SupportedUnits element, which lets a consumer tell
                // an absent list from one whose entries were all empty.
                List<string> supportedUnits = null;
                if (reader.IsStartElement(Attributes.SupportedUnits.ToString()))
                {
                    reader.ReadStartElement(Attributes.SupportedUnits.ToString());
                    supportedUnits = new List<string>();
                    // IsStartElement calls MoveToContent itself, so whitespace between
                    // SupportedUnit elements does not end the loop early.
                    while (reader.IsStartElement(Attributes.SupportedUnit.ToString()))
                    {
                        var supportedUnit = reader.ReadElementString(Attributes.SupportedUnit.ToString());
                        // Empty SupportedUnit values are dropped rather than stored, so the list
                        // can be shorter than the number of elements.
                        if (String.IsNullOrEmpty(supportedUnit) == false)
                        {
                            // Each non-empty unit is passed through ReplaceG4UnitsSpacese before
                            // it is stored; the raw element text is not kept.
                            supportedUnit = ReplaceG4UnitsSpacese(supportedUnit);
                            supportedUnits.Add(supportedUnit);
                        }

                        reader.MoveToContent();
                    }
                    // Requires the SupportedUnits end tag right after the last SupportedUnit; any
                    // other child in the list makes this throw.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                // Arguments are positional and their order differs from the XML order:
                // showCompensationSystemInOverview is read seventh but passed last. Swapping two
                // booleans or two ints here would still compile.
                license = new FENROBEXServerLicense(licenseType, version, numOfUsers, numOfMObileUsers,
                                               showComponentsOnMap, showRealTimeDataOnMap,
                                               enableElectricalModule, supportedUnits,
                                               limitDBSizeByTime, databaseSizeInMonthsOfContinueReading,
                                               maxNumberOfComponents, supportPhasors,
                                               supportScatters, numOfDorratorAutoFetching,
                                               numOfNonDorraTorAutoFetching, enableEnergyModule, showCompensationSystemInOverview);

                // These flags are not constructor parameters, so they are assigned as properties
                // after construction, together with the LicenseID parsed at the start.
                license.SpectrumParametersAnglesSupport = spectrumParametersAnglesSupport;
                license.ActivePowerHarmonicsSupport = activePowerHarmonicsSupport;
                license.ReactivePowerHarmonicsSupport = reactivePowerHarmonicsSupport;
                license.ApparentPowerHarmonicsSupport = apparentPowerHarmonicsSupport;
                license.CBCFrequencySupport = cbcFrequencysupport;
                license.CrestFactorSupport = crestFactorSupport;
                license.KFactorSupport = kFactorSupport;
                license.SequenceSupport = sequenceVoltageSupport;
                license.EditEventConfigurations = EditEventConfigurations;
                license.LicenseID = licenseID;
                // This closes the FENROBEXServerLicense element and requires every child to have been
                // read, otherwise it throws.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
            // Returns null when the reader is not on a FENROBEXServerLicense element, without advancing
            // the reader.
            return license;
        }
        /// <summary>
        /// Reads the optional AddOnLicenses list; each AddOnLicense must hold AddOnCode followed by
        /// AddOnVersion, both required.
        /// </summary>
        private static List<FENROBEXAddOnLicense> ReadFENROBEXAddOnsLicense(XmlReader reader)
        {
            // Returned even when the wrapper is absent, so callers get an empty list rather than
            // null.
            List<FENROBEXAddOnLicense> version = new List<FENROBEXAddOnLicense>();
            if (reader.Name == Attributes.AddOnLicenses.ToString())
            {
                reader.ReadStartElement(Attributes.AddOnLicenses.ToString());
                reader.MoveToContent();

                // FENROBEXAddOnLicense
                while (reader.IsStartElement(Attributes.AddOnLicense.ToString()))
                {
                    reader.ReadStartElement(Attributes.AddOnLicense.ToString());
                    reader.MoveToContent();

                    // addOnCode
                    var addOnCode = reader.ReadElementString(Attributes.AddOnCode.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(addOnCode) == true)
                        throw new Exception("AddOnCode value is missing");

                    // addOnVersion
                    var versionStr = reader.ReadElementString(Attributes.AddOnVersion.ToString());
                    reader.MoveToContent();
                    if (String.IsNullOrEmpty(versionStr) == true)
                        throw new Exception("AddOnVersion value is missing");

                    Version addOnVersion;
                    // As with ServerVersion, a single number such as "3" fails Version.TryParse
                    // and aborts the parse; "3.0" succeeds.
                    if (Version.TryParse(versionStr, out addOnVersion) == false)
                        throw new Exception("AddOnVersion has wrong value");

                    var addOnLicense = new FENROBEXAddOnLicense(addOnCode, addOnVersion);
                    // Entries keep document order; duplicate add-on codes are added again without
                    // any check.
                    version.Add(addOnLicense);

                    // Closes one AddOnLicense and throws if it holds anything after AddOnVersion.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                reader.ReadEndElement();
                reader.MoveToContent();
            }
            return version;
        }

        /// <summary>
        /// license must really be a FENROBEXLicenseFile, since the casts below throw
        /// InvalidCastException on any other type.
        /// </summary>
        private static void ReadFENROBEXLicenseFile(XmlReader reader, ref LicenseFileBase license)
        {
            // If the reader is not on FENROBEXLicense, the license object is left exactly as the
            // caller passed it.
            if (reader.Name == Attributes.FENROBEXLicense.ToString())
            {
                reader.ReadStartElement(Attributes.FENROBEXLicense.ToString());
                // The server license must be read before the add-ons, and the add-ons before
                // WebsiteOrederID, because the reader only moves forward.
                reader.MoveToContent();

                ((FENROBEXLicenseFile)license).ServerLicense = ReadFENROBEXServerLicense(reader, license.LicenseFileVersion);
                ((FENROBEXLicenseFile)license).AddRange(ReadFENROBEXAddOnsLicense(reader));

                // The order ID is optional; when absent, WebsiteOrderID is not assigned at all.
                if (reader.Name == Attributes.WebsiteOrederID.ToString())
                {
                    var websiteOrerID = reader.ReadElementString(Attributes.WebsiteOrederID.ToString());
                    reader.MoveToContent();
                    uint websiteOrerIDInt = 1;
                    // The result of TryParse is ignored, and on failure it overwrites the initial
                    // 1 with 0. So "abc", "-1" or an empty value is stored as 0.
                    uint.TryParse(websiteOrerID, out websiteOrerIDInt);
                    ((FENROBEXLicenseFile)license).WebsiteOrderID = websiteOrerIDInt;
                }
                // Requires the FENROBEXLicense end tag next, so any extra child after the optional
                // order ID makes this throw.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        // Device Side 
        private static DeviceSecretCode ReadDeviceLicenseSecretCode(XmlReader reader)
        {
            // Stays null when the reader is not on a DeviceSecretCode element.
            DeviceSecretCode result = null;

            if (reader.Name == Attributes.DeviceSecretCode.ToString())
            {
                reader.ReadStartElement(Attributes.DeviceSecretCode.ToString());
                reader.MoveToContent();

                // UniqueID is the only required child and must come first; it is passed to the
                // constructor and everything else is assigned afterwards.
                var uniqueID = reader.ReadElementString(Attributes.UniqueID.ToString());
                reader.MoveToContent();
                if (String.IsNullOrEmpty(uniqueID) == true)
                    throw new Exception("uniqueID value is missing");

                result = new DeviceSecretCode(uniqueID);

                // The remaining children are optional but are checked in a fixed order:
                // MacAddress, CPUID, DeviceRevision, DeviceSerial, IsActivated, ActivationTime,
                // DeactivationTime, LicenseID. One that appears out of that order is not consumed,
                // and the ReadEndElement below then throws.
                if (reader.Name == Attributes.MacAddress.ToString())
                {
                    var macaddress = reader.ReadElementString(Attributes.MacAddress.ToString());
                    // An optional element is allowed to be absent, but if it is present with an
                    // empty value, this throws.
                    if (String.IsNullOrEmpty(macaddress) == true)
                        throw new Exception("MacAddress value is missing");

                    reader.MoveToContent();

                    result.MacAddress = macaddress;
                }

                if (reader.Name == Attributes.CPUID.ToString())
                {
                    var cpuid = reader.ReadElementString(Attributes.CPUID.ToString());
                    if (String.IsNullOrEmpty(cpuid) == true)
                        throw new Exception("CPUID value is missing");

                    reader.MoveToContent();

                    result.CPUID = cpuid;
                }

                if (reader.Name == Attributes.DeviceRevision.ToString())
                {
                    var deviceRevision = reader.ReadElementString(Attributes.DeviceRevision.ToString());
                    if (String.IsNullOrEmpty(deviceRevision) == true)
                        throw new Exception("DeviceRevision  value is missing");

                    reader.MoveToContent();

                    result.DeviceRevision = deviceRevision;
                }

                if (reader.Name == Attributes.DeviceSerial.ToString())
                {
                    var deviceSerial = reader.ReadElementString(Attributes.DeviceSerial.ToString());
                    if (String.IsNullOrEmpty(deviceSerial) == true)
                        throw new Exception("DeviceSerial  value is missing");

                    reader.MoveToContent();

                    result.DeviceSerial = deviceSerial;
                }

                if (reader.Name == Attributes.IsActivated.ToString())
                {
                    bool isActie = false;
                    // Parse failures are tolerated here: an unparsable or empty IsActivated
                    // silently becomes false instead of throwing.
                    Boolean.TryParse(reader.ReadElementString(Attributes.IsActivated.ToString()), out isActie);

                    reader.MoveToContent();

                    result.IsActivated = isActie;
                }

                if (reader.Name == Attributes.ActivationTime.ToString())
                {
                    var time = reader.ReadElementString(Attributes.ActivationTime.ToString());
                    long rawTime = 0;
                    // The value is read as DateTime ticks. Non-numeric text skips the assignment,
                    // but the element is still consumed.
                    if (Int64.TryParse(time, out rawTime) == true)
                    {
                        try
                        {
                            // The DateTime constructor throws ArgumentOutOfRangeException for
                            // ticks below 0 or above DateTime.MaxValue.Ticks; the empty catch then
                            // leaves ActivationDate unassigned.
                            DateTime activationDate = new DateTime(rawTime, DateTimeKind.Utc);
                            result.ActivationDate = activationDate;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    reader.MoveToContent();
                }

                if (reader.Name == Attributes.DeactivationTime.ToString())
                {
                    var time = reader.ReadElementString(Attributes.DeactivationTime.ToString());
                    long rawTime = 0;
                    if (Int64.TryParse(time, out rawTime) == true)
                    {
                        try
                        {
                            // Same tick handling as ActivationTime: an out-of-range value is
                            // swallowed and DeactivationDate is left unassigned.
                            DateTime deactivationDate = new DateTime(rawTime, DateTimeKind.Utc);
                            result.DeactivationDate = deactivationDate;
                        }
                        catch (Exception)
                        {

                        }
                    }

                    reader.MoveToContent();
                }

                if (reader.Name == Attributes.LicenseID.ToString())
                {
                    var licenseID = reader.ReadElementString(Attributes.LicenseID.ToString());
                    reader.MoveToContent();
                    // Unlike the time fields, this is not guarded: an empty or malformed GUID
                    // makes the Guid constructor throw, and the exception escapes to the caller.
                    result.LicenseID = new Guid(licenseID);
                }

                // Any child left unread, such as an unknown element or one in the wrong order,
                // makes this throw.
                reader.ReadEndElement();
                reader.MoveToContent();
            }

            return result;
        }

        /// <summary>
        /// As with ReadFENROBEXLicenseFile, license must actually be a DeviceLicenseFile for the
        /// cast inside to succeed. Its LicenseFileVersion selects the reader used for the features.
        /// </summary>
        private static void ReadDeviceLicenseFile(XmlReader reader, ref LicenseFileBase license)
        {
            // If the reader is not on DeviceLicenseFeatures, the license is left unchanged and the
            // reader does not move.
            if (reader.Name == Attributes.DeviceLicenseFeatures.ToString())
            {
                reader.ReadStartElement(Attributes.DeviceLicenseFeatures.ToString());
                reader.MoveToContent();

                ((DeviceLicenseFile) license).DeviceLicense = ReadDeviceLicense(reader, license.LicenseFileVersion);

                // Throws if the chosen version reader leaves any child of DeviceLicenseFeatures
                // unread.
                reader.ReadEndElement();
                reader.MoveToContent();
            }
        }

        /// <summary>
        /// Maps a license file version to a device-license reader: 1 uses the version 1 reader, 2
        /// to 5 share the version 2 reader, and 6 and 7 share the version 6 reader.
        /// </summary>
        private static DeviceLicense ReadDeviceLicense(XmlReader reader, int licenseFileVersion)
        {
            DeviceLicense license = null;

            switch (licenseFileVersion)
            {
                case 1:
                    license = ReadDeviceLicenseVersion_1(reader);
                    break;
                case 2:
                case 3:
                case 4:
                case 5:
                    license = ReadDeviceLicenseVersion_2(reader);
                    break;
                case 6:
                    license = ReadDeviceLicenseVersion_6(reader);
                    break;
                // Version 7 files are read with the same reader as version 6.
                case 7:
                    license = ReadDeviceLicenseVersion_6(reader);
                    break;
            }
            // Any other version, such as 0 or 8, matches no case and returns null, and the reader
            // is left where it was.
            return license;
        }
    }
}
