/*
 * Reads a server licence from XML into a FENROBEXServerLicense, with one reader for each layout
 * version, 3 and 6. Each reader walks the children of the FENROBEXServerLicense element in a fixed
 * order with a forward-only XmlReader. It uses the Attributes enum's member names as element names
 * and calls MoveToContent after most reads, so that later name checks land on an element rather
 * than on whitespace. The leading identity, tier, version, user-count and module entries must be
 * present and must parse. The later feature entries are read inside try blocks whose failures
 * leave a fallback value, so a missing optional entry does not block the ones after it. Parsed
 * values go into the constructor, then the feature flags and LicenseID are assigned as properties,
 * and the wrapper's end tag is consumed. The two layouts differ only in that version 6 requires
 * EnableEnergyModule before EnableElectricalModule and passes it to the constructor, where version
 * 3 passes false.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace FENROBEX.Data.License
{
    public static partial class LicenseXMLUtility
    {

        /// <summary>
        /// Reads the version 3 layout of a server licence. The reader must be on the
        /// FENROBEXServerLicense start element, or null is returned and nothing is consumed. Child
        /// elements are read strictly in the order below, so a file with the same entries in
        /// another order fails or loses values. LicenseID through EnableElectricalModule are
        /// required and throw when missing or unparsable. Every entry after them is optional and
        /// falls back to the defaults set at its declaration.
        /// </summary>
        private static FENROBEXServerLicense ReadFENROBEXServerLicenseVersion_3(XmlReader reader)
        {
            // Stays null when the reader is not on a FENROBEXServerLicense element, and callers get
            // that null back.
            FENROBEXServerLicense fenrobexServerLicense = null;

            // Only the node name is compared, so the reader is expected to sit on the opening tag.
            // If it stands on a FENROBEXServerLicense end tag instead, the name still matches and
            // ReadStartElement below throws.
            if (reader.Name == Attributes.FENROBEXServerLicense.ToString())
            {
                // ReadStartElement consumes the opening tag. MoveToContent then skips any
                // whitespace, comments or processing instructions, leaving the reader on the first
                // child element, which must be LicenseID.
                reader.ReadStartElement(Attributes.FENROBEXServerLicense.ToString());
                reader.MoveToContent();

                // ReadElementString throws an XmlException when the current element is not
                // LicenseID or holds child elements, so an absent or misplaced LicenseID stops the
                // read here. A self-closing, empty LicenseID returns an empty string and reaches
                // the check below instead.
                string licenseIDSTR = reader.ReadElementString(Attributes.LicenseID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(licenseIDSTR))
                    throw new Exception("LicenseID value is missing");
                // The Guid constructor accepts the usual forms, such as 32 hex digits with or
                // without hyphens or braces. Any other text throws the constructor's own
                // FormatException, which leaves this method without one of the custom messages.
                Guid licenseID = new Guid(licenseIDSTR);

                string fenrobexServerTypeSTR = reader.ReadElementString(Attributes.FENROBEXServerType.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(fenrobexServerTypeSTR))
                    throw new Exception("FENROBEXServerType value is missing");
                FENROBEXLicenseType fenrobexServerType;
                // Enum.TryParse is case-sensitive here, so "Basic" parses but "basic" fails. A
                // numeric string also parses, even one that matches no named member. The tier read
                // here later chooses the fallbacks for several optional entries.
                if (!Enum.TryParse<FENROBEXLicenseType>(fenrobexServerTypeSTR, out fenrobexServerType))
                    throw new Exception("FENROBEXServerType has wrong value");

                string serverVersionSTR = reader.ReadElementString(Attributes.ServerVersion.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(serverVersionSTR))
                    throw new Exception("ServerVersion value is missing");
                Version serverVersion;
                // Version.TryParse needs two to four dot-separated numbers, so "3.1" parses but
                // "3" does not. A failure here reports the FENROBEXServerType message, not a
                // ServerVersion one.
                if (!Version.TryParse(serverVersionSTR, out serverVersion))
                    throw new Exception("FENROBEXServerType has wrong value");

                // NumberOfUsers and NumberOfMobileUsers are both required, in that order, and both
                // are parsed as Int32.
                string numOfUsersSTR = reader.ReadElementString(Attributes.NumberOfUsers.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(numOfUsersSTR))
                    throw new Exception("NumberOfUsers value is missing");
                int numOfUsers;
                // int.TryParse allows surrounding whitespace and a sign, so " 25 " gives 25 and
                // "-1" gives -1 with no range check here. "2.5" fails, and so does "3000000000"
                // because it is beyond Int32; both throw.
                if (!int.TryParse(numOfUsersSTR, out numOfUsers))
                    throw new Exception("NumberOfUsers has wrong value");

                string numOfMobileUsersSTR = reader.ReadElementString(Attributes.NumberOfMobileUsers.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(numOfMobileUsersSTR))
                    throw new Exception("numOfMobileUsers value is missing");
                int numOfMobileUsers;
                if (!int.TryParse(numOfMobileUsersSTR, out numOfMobileUsers))
                    throw new Exception("numOfMObileUsers has wrong value");

                string showComponentsOnMapSTR = reader.ReadElementString(Attributes.ShowComponentsOnMap.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(showComponentsOnMapSTR))
                    throw new Exception("ShowComponentsOnMap value is missing");
                bool showComponentsOnMap;
                // bool.TryParse ignores case and surrounding whitespace, so "true", "False" and "
                // TRUE " are accepted, while "1" or "yes" throw. The same parsing rule applies to
                // every boolean entry in this reader.
                if (!bool.TryParse(showComponentsOnMapSTR, out showComponentsOnMap))
                    throw new Exception("ShowComponentsOnMap has wrong value");

                string showRealTimeDataOnMapSTR = reader.ReadElementString(Attributes.ShowRealTimeDataOnMap.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(showRealTimeDataOnMapSTR))
                    throw new Exception("ShowRealTimeDataOnMap value is missing");
                bool showRealTimeDataOnMap;
                if (!bool.TryParse(showRealTimeDataOnMapSTR, out showRealTimeDataOnMap))
                    throw new Exception("ShowRealTimeDataOnMap has wrong value");

                // EnableElectricalModule is the last required entry. A failure to read or parse it
                // throws out of the method with the reader left partway through the licence.
                string enableElectricalModuleSTR = reader.ReadElementString(Attributes.EnableElectricalModule.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(enableElectricalModuleSTR))
                    throw new Exception("EnableElectricalModule value is missing");
                bool enableElectricalModule;
                if (!bool.TryParse(enableElectricalModuleSTR, out enableElectricalModule))
                    throw new Exception("EnableElectricalModule has wrong value");

                // Resolution traced by case: a numeric value such as "50" gives 50, and "-3" gives
                // -3 since there is no lower bound. An empty element or a non-numeric value gives
                // 3 for Basic and int.MaxValue for Enterprise; for any other tier the exception
                // thrown below is swallowed by the empty catch and the value stays 0. When the
                // element is absent, ReadElementString throws before consuming anything, the catch
                // swallows it, and the value stays 0 for every tier, Basic and Enterprise
                // included.
                int maxNumberOfComponents = 0;
                try
                {
                    string maxNumberOfComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString());
                    if (!string.IsNullOrEmpty(maxNumberOfComponentsSTR))
                    {
                        // A failed TryParse writes 0 into maxNumberOfComponents through its out
                        // parameter, so the tier branches below either overwrite that 0 or leave
                        // it.
                        if (!int.TryParse(maxNumberOfComponentsSTR, out maxNumberOfComponents))
                        {
                            if (fenrobexServerType == FENROBEXLicenseType.Basic)
                                maxNumberOfComponents = 3;
                            else if (fenrobexServerType == FENROBEXLicenseType.Enterprise)
                                maxNumberOfComponents = int.MaxValue;
                            else
                                throw new Exception("maxNumberOfComponents value is missing");
                        }
                    }
                    else if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        maxNumberOfComponents = 3;
                    else if (fenrobexServerType == FENROBEXLicenseType.Enterprise)
                        maxNumberOfComponents = int.MaxValue;
                    else
                        throw new Exception("maxNumberOfComponents value is missing");
                }
                catch
                { }

                // Each optional entry below follows the same pattern. If its element is absent,
                // ReadElementString throws before consuming anything, so the same element is still
                // waiting for the next block and a skipped entry costs only its own value. If the
                // element is present but empty or unparsable, it has already been consumed when
                // the exception is thrown. For SupportPhasors the result of any failure is false
                // for every tier, since a failed TryParse also writes false.
                bool supportPhasors = false;
                try
                {
                    string supportPhasorsSTR = reader.ReadElementString(Attributes.SupportPhasors.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(supportPhasorsSTR))
                        throw new Exception("Support Phasors value is missing");
                    if (!bool.TryParse(supportPhasorsSTR, out supportPhasors))
                        throw new Exception("Support Phasors has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        supportPhasors = false;
                }

                // Same pattern as SupportPhasors: a missing, empty or unparsable value leaves
                // false whatever the tier.
                bool supportScatters = false;
                try
                {
                    string supportScattersSTR = reader.ReadElementString(Attributes.SupportScatters.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(supportScattersSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!bool.TryParse(supportScattersSTR, out supportScatters))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        supportScatters = false;
                }

                // Any failure here leaves 0, including a non-numeric value, which TryParse turns
                // into 0. A parsed value is kept as read, negative numbers included.
                int maxNumberOfDorratorAutoFetchingComponents = 0;
                try
                {
                    string MaxNumberOfDorratorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(MaxNumberOfDorratorAutoFetchingComponentsSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!int.TryParse(MaxNumberOfDorratorAutoFetchingComponentsSTR, out maxNumberOfDorratorAutoFetchingComponents))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                }

                // Falls back to 0 on any failure, like the limit above. It must come directly
                // after that limit in the file for both to be read.
                int maxNumberOfNonDorratorAutoFetchingComponents = 0;
                try
                {
                    string maxNumberOfNonDorratorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(maxNumberOfNonDorratorAutoFetchingComponentsSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!int.TryParse(maxNumberOfNonDorratorAutoFetchingComponentsSTR, out maxNumberOfNonDorratorAutoFetchingComponents))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                }

                // This entry defaults to true, and its fallback depends on how it fails. If it is
                // absent, the read throws and the value stays true. If it is empty, the
                // missing-value exception is thrown before TryParse, so it stays true for every
                // tier. If it is unparsable, such as "maybe", TryParse writes false; the catch
                // then sets it back to true for Basic, while every other tier keeps false.
                bool limitDBSizeByTime = true;
                try
                {
                    string limitDBSizeByTimeSTR = reader.ReadElementString(Attributes.LimitDBSizeByTime.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(limitDBSizeByTimeSTR))
                        throw new Exception("LimitDBSizeByTime value is missing");
                    if (!bool.TryParse(limitDBSizeByTimeSTR, out limitDBSizeByTime))
                        throw new Exception("LimitDBSizeByTime has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        limitDBSizeByTime = true;
                }

                // Any failure leaves 0. A parsed value is passed on unchanged, with no range check
                // here.
                int databaseSizeInMonthsOfContinuReading = 0;
                try
                {
                    string databaseSizeInMonthsOfContinuReadingSTR = reader.ReadElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(databaseSizeInMonthsOfContinuReadingSTR))
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading value is missing");
                    if (!int.TryParse(databaseSizeInMonthsOfContinuReadingSTR, out databaseSizeInMonthsOfContinuReading))
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading has wrong value");
                }
                catch (Exception ex)
                {
                }

                // This flag and the next four (active, reactive and apparent power harmonics, and
                // CBC frequency) share the SupportPhasors pattern, so each ends as false on any
                // failure for every tier.
                bool spectrumParametersAnglesSupport = false;
                try
                {
                    string spectrumParametersAnglesSupportSTR = reader.ReadElementString(Attributes.SpectrumParametersAnglesSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(spectrumParametersAnglesSupportSTR))
                        throw new Exception("SpectrumParametersAnglesSupport value is missing");
                    if (!bool.TryParse(spectrumParametersAnglesSupportSTR, out spectrumParametersAnglesSupport))
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        spectrumParametersAnglesSupport = false;
                }

                bool activePowerHarmonicsSupport = false;
                try
                {
                    string activePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ActivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(activePowerHarmonicsSupportSTR))
                        throw new Exception("ActivePowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(activePowerHarmonicsSupportSTR, out activePowerHarmonicsSupport))
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        activePowerHarmonicsSupport = false;
                }

                bool reactivePowerHarmonicsSupport = false;
                try
                {
                    string reactivePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ReactivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(reactivePowerHarmonicsSupportSTR))
                        throw new Exception("reactivePowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(reactivePowerHarmonicsSupportSTR, out reactivePowerHarmonicsSupport))
                        throw new Exception("reactivePowerHarmonicsSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        reactivePowerHarmonicsSupport = false;
                }

                bool apparentPowerHarmonicsSupport = false;
                try
                {
                    string apparentPowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ApparentPowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(apparentPowerHarmonicsSupportSTR))
                        throw new Exception("apparentPowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(apparentPowerHarmonicsSupportSTR, out apparentPowerHarmonicsSupport))
                        throw new Exception("apparentPowerHarmonicsSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        apparentPowerHarmonicsSupport = false;
                }

                bool cbcFrequencySupport = false;
                try
                {
                    string CBCFrequencySupportSTR = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(CBCFrequencySupportSTR))
                        throw new Exception("CBCFrequencySupportSTR value is missing");
                    if (!bool.TryParse(CBCFrequencySupportSTR, out cbcFrequencySupport))
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        cbcFrequencySupport = false;
                }

                // When present, HRMSSupport is read past and its value dropped, so the entries
                // after it still line up; when it is absent, nothing is consumed. A bare Name test
                // does not skip whitespace, which is why the reads above end with MoveToContent.
                if (reader.Name == Attributes.HRMSSupport.ToString())
                {
                    reader.ReadElementString(Attributes.HRMSSupport.ToString());
                    reader.MoveToContent();
                }

                // CrestFactorSupport, KFactorSupport and SequenceSupport follow the SupportPhasors
                // pattern and end as false on any failure.
                bool crestFactorSupport = false;
                try
                {
                    string crestFactorSupportSTR = reader.ReadElementString(Attributes.CrestFactorSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(crestFactorSupportSTR))
                        throw new Exception("CrestFactorSupportSTR value is missing");
                    if (!bool.TryParse(crestFactorSupportSTR, out crestFactorSupport))
                        throw new Exception("crestFactorSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        crestFactorSupport = false;
                }
                bool kFactorSupport = false;
                try
                {
                    string kFactorSupportSTR = reader.ReadElementString(Attributes.KFactorSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(kFactorSupportSTR))
                        throw new Exception("KFactorSupportSTR value is missing");
                    if (!bool.TryParse(kFactorSupportSTR, out kFactorSupport))
                        throw new Exception("KFactorSupportc has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        kFactorSupport = false;
                }

                bool sequenceSupport = false;
                try
                {
                    string sequenceSupportSTR = reader.ReadElementString(Attributes.SequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(sequenceSupportSTR))
                        throw new Exception("sequenceSupportSTR value is missing");
                    if (!bool.TryParse(sequenceSupportSTR, out sequenceSupport))
                        throw new Exception("sequenceSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        sequenceSupport = false;
                }

                // ZeroSequenceSupport is handled like HRMSSupport: it is read past and dropped if
                // present, and skipped without consuming anything if not.
                if (reader.Name == Attributes.ZeroSequenceSupport.ToString())
                {
                    reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                }

                // Unlike the other flags, this one is only attempted when its element is next, and
                // it defaults to true. Traced by case: absent gives true for every tier. An empty
                // element throws before TryParse, so Basic gets false and other tiers keep true.
                // An unparsable value such as "yes" makes TryParse write false, which then holds
                // for every tier.
                bool editEvents = true;
                if (reader.Name == Attributes.EditEventConfigurations.ToString())
                {
                    try
                    {
                        string editEventsSTR = reader.ReadElementString(Attributes.EditEventConfigurations.ToString());
                        reader.MoveToContent();
                        if (string.IsNullOrEmpty(editEventsSTR))
                            throw new Exception("EditEventConfigurations value is missing");
                        if (!bool.TryParse(editEventsSTR, out editEvents))
                            throw new Exception("EditEventConfigurations has wrong value");
                    }
                    catch (Exception ex)
                    {
                        if (fenrobexServerType == FENROBEXLicenseType.Basic)
                            editEvents = false;
                    }
                }

                // Stays null when there is no SupportedUnits element. A SupportedUnits element
                // with no usable SupportedUnit children yields an empty list instead, so the
                // constructor receives null in one case and an empty list in the other.
                List<String> supportedUnits = null;
                // IsStartElement moves to content first, then checks both that the node is a start
                // tag and that its name matches, so surrounding whitespace does not hide the
                // element.
                if (reader.IsStartElement(Attributes.SupportedUnits.ToString()))
                {
                    reader.ReadStartElement(Attributes.SupportedUnits.ToString());
                    supportedUnits = new List<String>();
                    // The loop ends at the first node that is not a SupportedUnit start tag.
                    // ReadEndElement below then requires an end tag at that point, so any other
                    // element inside SupportedUnits throws.
                    while (reader.IsStartElement(Attributes.SupportedUnit.ToString()))
                    {
                        string unitName = reader.ReadElementString(Attributes.SupportedUnit.ToString());
                        // Empty unit names are dropped: three SupportedUnit children, one of them
                        // empty, give a two-item list.
                        if (!string.IsNullOrEmpty(unitName))
                        {
                            // Each name goes through ReplaceG4UnitsSpacese before it is stored, so
                            // the list holds that method's output rather than the raw text.
                            unitName = ReplaceG4UnitsSpacese(unitName);
                            supportedUnits.Add(unitName);
                        }
                        reader.MoveToContent();
                    }
                    // ReadEndElement consumes the SupportedUnits closing tag. MoveToContent then
                    // puts the reader on the next node, which must be the licence end tag for the
                    // closing read below to succeed.
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                // Tier, version, counts, module flags, units, database limits, the component limit
                // and the two auto-fetching limits all go in through the constructor. This layout
                // passes false in the position where the version 6 reader passes
                // EnableEnergyModule, and false again for the last argument.
                fenrobexServerLicense = new FENROBEXServerLicense(fenrobexServerType, serverVersion, numOfUsers, numOfMobileUsers,
                    showComponentsOnMap, showRealTimeDataOnMap, enableElectricalModule,
                    supportedUnits, limitDBSizeByTime, databaseSizeInMonthsOfContinuReading,
                    maxNumberOfComponents, supportPhasors, supportScatters,
                    maxNumberOfDorratorAutoFetchingComponents, maxNumberOfNonDorratorAutoFetchingComponents, false, false);
                // The remaining feature flags are assigned as properties after construction, so
                // these assignments take the place of anything the constructor stored in the same
                // properties.
                fenrobexServerLicense.SpectrumParametersAnglesSupport = spectrumParametersAnglesSupport;
                fenrobexServerLicense.ActivePowerHarmonicsSupport = activePowerHarmonicsSupport;
                fenrobexServerLicense.ReactivePowerHarmonicsSupport = reactivePowerHarmonicsSupport;
                fenrobexServerLicense.ApparentPowerHarmonicsSupport = apparentPowerHarmonicsSupport;
                fenrobexServerLicense.CBCFrequencySupport = cbcFrequencySupport;
                fenrobexServerLicense.CrestFactorSupport = crestFactorSupport;
                fenrobexServerLicense.KFactorSupport = kFactorSupport;
                fenrobexServerLicense.SequenceSupport = sequenceSupport;
                fenrobexServerLicense.EditEventConfigurations = editEvents;
                // LicenseID is not a constructor argument, so the Guid parsed first is stored
                // here.
                fenrobexServerLicense.LicenseID = licenseID;
                // Closes the FENROBEXServerLicense wrapper. Any unread child still in front of it, for
                // example one that appears out of order, makes this call throw.
                reader.ReadEndElement();
                // After the closing tag, MoveToContent leaves the reader on the next content node
                // for the caller.
                reader.MoveToContent();
            }
            // Either null, with the reader untouched, or a populated licence. A required entry
            // that fails, or an unexpected element before the closing tag, throws instead of
            // returning.
            return fenrobexServerLicense;
        }


        /// <summary>
        /// Reads the version 6 layout, which matches the version 3 reader entry for entry except
        /// for a required EnableEnergyModule between ShowRealTimeDataOnMap and
        /// EnableElectricalModule. The same preconditions hold: the reader must be on the
        /// FENROBEXServerLicense start element, or null comes back with nothing consumed, and
        /// entries must appear in the fixed order.
        /// </summary>
        private static FENROBEXServerLicense ReadFENROBEXServerLicenseVersion_6(XmlReader reader)
        {
            // Stays null when the reader is not on a FENROBEXServerLicense element.
            FENROBEXServerLicense fenrobexServerLicense = null;

            // As in the version 3 reader, only the name is tested, so a matching end tag would
            // pass this test and make ReadStartElement throw.
            if (reader.Name == Attributes.FENROBEXServerLicense.ToString())
            {
                reader.ReadStartElement(Attributes.FENROBEXServerLicense.ToString());
                reader.MoveToContent();

                // The required entries from here to EnableElectricalModule throw on a missing
                // element, an empty value or a parse failure, leaving the reader partway through
                // the licence.
                string licenseIDSTR = reader.ReadElementString(Attributes.LicenseID.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(licenseIDSTR))
                    throw new Exception("LicenseID value is missing");
                // A LicenseID that is not in a recognised Guid form throws a FormatException from
                // this constructor rather than one of the custom messages.
                Guid licenseID = new Guid(licenseIDSTR);

                string fenrobexServerTypeSTR = reader.ReadElementString(Attributes.FENROBEXServerType.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(fenrobexServerTypeSTR))
                    throw new Exception("FENROBEXServerType value is missing");
                FENROBEXLicenseType fenrobexServerType;
                // This is a case-sensitive name match, as in the version 3 reader. The parsed tier
                // drives the fallbacks for MaxNumberOfComponentsPerInvestigation,
                // LimitDBSizeByTime and EditEventConfigurations below.
                if (!Enum.TryParse<FENROBEXLicenseType>(fenrobexServerTypeSTR, out fenrobexServerType))
                    throw new Exception("FENROBEXServerType has wrong value");

                string serverVersionSTR = reader.ReadElementString(Attributes.ServerVersion.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(serverVersionSTR))
                    throw new Exception("ServerVersion value is missing");
                Version serverVersion;
                // Needs two to four numeric components, for example "6.0.2". A failure reports the
                // FENROBEXServerType message.
                if (!Version.TryParse(serverVersionSTR, out serverVersion))
                    throw new Exception("FENROBEXServerType has wrong value");

                string numOfUsersSTR = reader.ReadElementString(Attributes.NumberOfUsers.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(numOfUsersSTR))
                    throw new Exception("NumberOfUsers value is missing");
                int numOfUsers;
                // Accepts any Int32 text, negative values included; "3000000000" overflows and
                // throws.
                if (!int.TryParse(numOfUsersSTR, out numOfUsers))
                    throw new Exception("NumberOfUsers has wrong value");

                string numOfMobileUsersSTR = reader.ReadElementString(Attributes.NumberOfMobileUsers.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(numOfMobileUsersSTR))
                    throw new Exception("numOfMobileUsers value is missing");
                int numOfMobileUsers;
                if (!int.TryParse(numOfMobileUsersSTR, out numOfMobileUsers))
                    throw new Exception("numOfMObileUsers has wrong value");

                string showComponentsOnMapSTR = reader.ReadElementString(Attributes.ShowComponentsOnMap.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(showComponentsOnMapSTR))
                    throw new Exception("ShowComponentsOnMap value is missing");
                bool showComponentsOnMap;
                if (!bool.TryParse(showComponentsOnMapSTR, out showComponentsOnMap))
                    throw new Exception("ShowComponentsOnMap has wrong value");

                string showRealTimeDataOnMapSTR = reader.ReadElementString(Attributes.ShowRealTimeDataOnMap.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(showRealTimeDataOnMapSTR))
                    throw new Exception("ShowRealTimeDataOnMap value is missing");
                bool showRealTimeDataOnMap;
                if (!bool.TryParse(showRealTimeDataOnMapSTR, out showRealTimeDataOnMap))
                    throw new Exception("ShowRealTimeDataOnMap has wrong value");

                // EnableEnergyModule is the only entry this layout adds. A version 3 file read
                // here fails at this point, because the reader finds EnableElectricalModule where
                // EnableEnergyModule is expected.
                string enableEnergyModuleSTR = reader.ReadElementString(Attributes.EnableEnergyModule.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(enableEnergyModuleSTR))
                    throw new Exception("EnableEnergyModule value is missing");
                bool enableEnergyModule;
                // Parsed with bool.TryParse like the other flags, so "true" or "FALSE" are
                // accepted and "1" throws.
                if (!bool.TryParse(enableEnergyModuleSTR, out enableEnergyModule))
                    throw new Exception("EnableEnergyModule has wrong value");

                string enableElectricalModuleSTR = reader.ReadElementString(Attributes.EnableElectricalModule.ToString());
                reader.MoveToContent();
                if (string.IsNullOrEmpty(enableElectricalModuleSTR))
                    throw new Exception("EnableElectricalModule value is missing");
                bool enableElectricalModule;
                if (!bool.TryParse(enableElectricalModuleSTR, out enableElectricalModule))
                    throw new Exception("EnableElectricalModule has wrong value");

                // Same resolution as in the version 3 reader. A number is kept. An empty or
                // non-numeric value gives 3 for Basic, int.MaxValue for Enterprise and 0 for any
                // other tier. An absent element gives 0 for every tier.
                int maxNumberOfComponents = 0;
                try
                {
                    string maxNumberOfComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString());
                    if (!string.IsNullOrEmpty(maxNumberOfComponentsSTR))
                    {
                        if (!int.TryParse(maxNumberOfComponentsSTR, out maxNumberOfComponents))
                        {
                            if (fenrobexServerType == FENROBEXLicenseType.Basic)
                                maxNumberOfComponents = 3;
                            else if (fenrobexServerType == FENROBEXLicenseType.Enterprise)
                                maxNumberOfComponents = int.MaxValue;
                            else
                                throw new Exception("maxNumberOfComponents value is missing");
                        }
                    }
                    else if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        maxNumberOfComponents = 3;
                    else if (fenrobexServerType == FENROBEXLicenseType.Enterprise)
                        maxNumberOfComponents = int.MaxValue;
                    else
                        throw new Exception("maxNumberOfComponents value is missing");
                }
                catch
                { }

                // From here on, the optional entries behave as in the version 3 reader. An absent
                // element throws before consuming anything and is skipped, while an empty or bad
                // one is consumed and its flag ends as false.
                bool supportPhasors = false;
                try
                {
                    string supportPhasorsSTR = reader.ReadElementString(Attributes.SupportPhasors.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(supportPhasorsSTR))
                        throw new Exception("Support Phasors value is missing");
                    if (!bool.TryParse(supportPhasorsSTR, out supportPhasors))
                        throw new Exception("Support Phasors has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        supportPhasors = false;
                }

                bool supportScatters = false;
                try
                {
                    string supportScattersSTR = reader.ReadElementString(Attributes.SupportScatters.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(supportScattersSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!bool.TryParse(supportScattersSTR, out supportScatters))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        supportScatters = false;
                }

                // Falls back to 0 on any failure; the non-Dorrator limit after it is read the same
                // way.
                int maxNumberOfDorratorAutoFetchingComponents = 0;
                try
                {
                    string MaxNumberOfDorratorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(MaxNumberOfDorratorAutoFetchingComponentsSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!int.TryParse(MaxNumberOfDorratorAutoFetchingComponentsSTR, out maxNumberOfDorratorAutoFetchingComponents))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                }

                int maxNumberOfNonDorratorAutoFetchingComponents = 0;
                try
                {
                    string maxNumberOfNonDorratorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(maxNumberOfNonDorratorAutoFetchingComponentsSTR))
                        throw new Exception("Support scatter value is missing");
                    if (!int.TryParse(maxNumberOfNonDorratorAutoFetchingComponentsSTR, out maxNumberOfNonDorratorAutoFetchingComponents))
                        throw new Exception("Support scatter has wrong value");
                }
                catch (Exception ex)
                {
                }

                // Defaults to true. Absent or empty keeps true for every tier. An unparsable value
                // becomes false, except for Basic, whose catch sets it back to true.
                bool limitDBSizeByTime = true;
                try
                {
                    string limitDBSizeByTimeSTR = reader.ReadElementString(Attributes.LimitDBSizeByTime.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(limitDBSizeByTimeSTR))
                        throw new Exception("LimitDBSizeByTime value is missing");
                    if (!bool.TryParse(limitDBSizeByTimeSTR, out limitDBSizeByTime))
                        throw new Exception("LimitDBSizeByTime has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        limitDBSizeByTime = true;
                }

                // Falls back to 0 on any failure and keeps negative or zero values as parsed.
                int databaseSizeInMonthsOfContinuReading = 0;
                try
                {
                    string databaseSizeInMonthsOfContinuReadingSTR = reader.ReadElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(databaseSizeInMonthsOfContinuReadingSTR))
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading value is missing");
                    if (!int.TryParse(databaseSizeInMonthsOfContinuReadingSTR, out databaseSizeInMonthsOfContinuReading))
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading has wrong value");
                }
                catch (Exception ex)
                {
                }

                // Like SupportPhasors, this flag and the next four harmonics and CBC flags end as
                // false on any failure for every tier.
                bool spectrumParametersAnglesSupport = false;
                try
                {
                    string spectrumParametersAnglesSupportSTR = reader.ReadElementString(Attributes.SpectrumParametersAnglesSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(spectrumParametersAnglesSupportSTR))
                        throw new Exception("SpectrumParametersAnglesSupport value is missing");
                    if (!bool.TryParse(spectrumParametersAnglesSupportSTR, out spectrumParametersAnglesSupport))
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        spectrumParametersAnglesSupport = false;
                }

                bool activePowerHarmonicsSupport = false;
                try
                {
                    string activePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ActivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(activePowerHarmonicsSupportSTR))
                        throw new Exception("ActivePowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(activePowerHarmonicsSupportSTR, out activePowerHarmonicsSupport))
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        activePowerHarmonicsSupport = false;
                }

                bool reactivePowerHarmonicsSupport = false;
                try
                {
                    string reactivePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ReactivePowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(reactivePowerHarmonicsSupportSTR))
                        throw new Exception("reactivePowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(reactivePowerHarmonicsSupportSTR, out reactivePowerHarmonicsSupport))
                        throw new Exception("reactivePowerHarmonicsSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        reactivePowerHarmonicsSupport = false;
                }

                bool apparentPowerHarmonicsSupport = false;
                try
                {
                    string apparentPowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ApparentPowerHarmonicsSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(apparentPowerHarmonicsSupportSTR))
                        throw new Exception("apparentPowerHarmonicsSupportSTR value is missing");
                    if (!bool.TryParse(apparentPowerHarmonicsSupportSTR, out apparentPowerHarmonicsSupport))
                        throw new Exception("apparentPowerHarmonicsSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        apparentPowerHarmonicsSupport = false;
                }

                bool cbcFrequencySupport = false;
                try
                {
                    string CBCFrequencySupportSTR = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(CBCFrequencySupportSTR))
                        throw new Exception("CBCFrequencySupportSTR value is missing");
                    if (!bool.TryParse(CBCFrequencySupportSTR, out cbcFrequencySupport))
                        throw new Exception("CBCFrequencySupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        cbcFrequencySupport = false;
                }

                // Read past and dropped when present, so that the CrestFactorSupport entry after
                // it is found; nothing is consumed when it is absent.
                if (reader.Name == Attributes.HRMSSupport.ToString())
                {
                    reader.ReadElementString(Attributes.HRMSSupport.ToString());
                    reader.MoveToContent();
                }

                // CrestFactorSupport, KFactorSupport and SequenceSupport fall back to false on any
                // failure.
                bool crestFactorSupport = false;
                try
                {
                    string crestFactorSupportSTR = reader.ReadElementString(Attributes.CrestFactorSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(crestFactorSupportSTR))
                        throw new Exception("CrestFactorSupportSTR value is missing");
                    if (!bool.TryParse(crestFactorSupportSTR, out crestFactorSupport))
                        throw new Exception("crestFactorSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        crestFactorSupport = false;
                }
                bool kFactorSupport = false;
                try
                {
                    string kFactorSupportSTR = reader.ReadElementString(Attributes.KFactorSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(kFactorSupportSTR))
                        throw new Exception("KFactorSupportSTR value is missing");
                    if (!bool.TryParse(kFactorSupportSTR, out kFactorSupport))
                        throw new Exception("KFactorSupportc has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        kFactorSupport = false;
                }

                bool sequenceSupport = false;
                try
                {
                    string sequenceSupportSTR = reader.ReadElementString(Attributes.SequenceSupport.ToString());
                    reader.MoveToContent();
                    if (string.IsNullOrEmpty(sequenceSupportSTR))
                        throw new Exception("sequenceSupportSTR value is missing");
                    if (!bool.TryParse(sequenceSupportSTR, out sequenceSupport))
                        throw new Exception("sequenceSupport has wrong value");
                }
                catch (Exception ex)
                {
                    if (fenrobexServerType == FENROBEXLicenseType.Basic)
                        sequenceSupport = false;
                }

                // ZeroSequenceSupport is likewise read past and dropped if present.
                if (reader.Name == Attributes.ZeroSequenceSupport.ToString())
                {
                    reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                }

                // Same rule as the version 3 reader: absent gives true, empty gives false for
                // Basic and true otherwise, and unparsable gives false.
                bool editEvents = true;
                if (reader.Name == Attributes.EditEventConfigurations.ToString())
                {
                    try
                    {
                        string editEventsSTR = reader.ReadElementString(Attributes.EditEventConfigurations.ToString());
                        reader.MoveToContent();
                        if (string.IsNullOrEmpty(editEventsSTR))
                            throw new Exception("EditEventConfigurations value is missing");
                        if (!bool.TryParse(editEventsSTR, out editEvents))
                            throw new Exception("EditEventConfigurations has wrong value");
                    }
                    catch (Exception ex)
                    {
                        if (fenrobexServerType == FENROBEXLicenseType.Basic)
                            editEvents = false;
                    }
                }

                // Null when SupportedUnits is absent, and an empty list when it is present with no
                // non-empty SupportedUnit children. Each kept name goes through
                // ReplaceG4UnitsSpacese.
                List<String> supportedUnits = null;
                if (reader.IsStartElement(Attributes.SupportedUnits.ToString()))
                {
                    reader.ReadStartElement(Attributes.SupportedUnits.ToString());
                    supportedUnits = new List<String>();
                    while (reader.IsStartElement(Attributes.SupportedUnit.ToString()))
                    {
                        string unitName = reader.ReadElementString(Attributes.SupportedUnit.ToString());
                        if (!string.IsNullOrEmpty(unitName))
                        {
                            unitName = ReplaceG4UnitsSpacese(unitName);
                            supportedUnits.Add(unitName);
                        }
                        reader.MoveToContent();
                    }
                    reader.ReadEndElement();
                    reader.MoveToContent();
                }

                // Here the constructor receives the parsed EnableEnergyModule in the position
                // where the version 3 reader passes false; the last argument is false in both
                // readers.
                fenrobexServerLicense = new FENROBEXServerLicense(fenrobexServerType, serverVersion, numOfUsers, numOfMobileUsers,
                    showComponentsOnMap, showRealTimeDataOnMap, enableElectricalModule,
                    supportedUnits, limitDBSizeByTime, databaseSizeInMonthsOfContinuReading,
                    maxNumberOfComponents, supportPhasors, supportScatters,
                    maxNumberOfDorratorAutoFetchingComponents, maxNumberOfNonDorratorAutoFetchingComponents,
                    enableEnergyModule, false);
                fenrobexServerLicense.SpectrumParametersAnglesSupport = spectrumParametersAnglesSupport;
                fenrobexServerLicense.ActivePowerHarmonicsSupport = activePowerHarmonicsSupport;
                fenrobexServerLicense.ReactivePowerHarmonicsSupport = reactivePowerHarmonicsSupport;
                fenrobexServerLicense.ApparentPowerHarmonicsSupport = apparentPowerHarmonicsSupport;
                fenrobexServerLicense.CBCFrequencySupport = cbcFrequencySupport;
                fenrobexServerLicense.CrestFactorSupport = crestFactorSupport;
                fenrobexServerLicense.KFactorSupport = kFactorSupport;
                fenrobexServerLicense.SequenceSupport = sequenceSupport;
                fenrobexServerLicense.EditEventConfigurations = editEvents;
                // The Guid parsed first is attached only now, since it is not a constructor
                // argument.
                fenrobexServerLicense.LicenseID = licenseID;
                // Throws if any child element is left unread before the closing FENROBEXServerLicense
                // tag.
                reader.ReadEndElement();
                // Leaves the reader on the next content node after the licence, for the caller.
                reader.MoveToContent();
            }
            // Null only when the start check failed; otherwise the populated licence, unless a
            // required entry or a leftover element threw first.
            return fenrobexServerLicense;
        }
    }
}
