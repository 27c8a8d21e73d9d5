/*
 * Parses the server-license and machine-binding sections of a license XML document from a
 * forward-only XmlReader into FENROBEXServerLicense and FENROBEXSecretCode objects.
 * ReadFENROBEXServerLicense picks a parser from the license file version number, and the version 1
 * and version 2 parsers are defined here. Each parser expects the reader to sit on its section's
 * start element and returns null without reading when the name differs. Otherwise it walks the
 * child elements in a fixed order, calling MoveToContent after each read so the next name check
 * sees an element and not whitespace. Required values throw on empty or unparsable text, optional
 * ones fall back to defaults that are often chosen by license type, and each parser ends by
 * consuming the section end tag.
 */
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
        /// Returns null without moving the reader when the current element is not FENROBEXSecretCode, so
        /// callers must treat null as "no binding code here" and not as a parse failure.
        /// </summary>
        static FENROBEXSecretCode ReadFENROBEXLicenseSecretCode(XmlReader reader)
        {
            FENROBEXSecretCode secretCode = null;
            // XmlReader names compare case-sensitively, so the element must match the text of
            // Attributes.FENROBEXSecretCode exactly, or the whole section is treated as absent.
            if (reader.Name == Attributes.FENROBEXSecretCode.ToString())
            {
                // Consumes the start tag. MoveToContent then skips whitespace so that the next
                // read lands on the first child, which must be UniqueID.
                reader.ReadStartElement(Attributes.FENROBEXSecretCode.ToString());
                reader.MoveToContent();

                // UniqueID is the only required child and must come first. If the element is
                // absent, ReadElementString throws XmlException. If it is present but empty, the
                // check below throws.
                string cpuId = reader.ReadElementString(Attributes.UniqueID.ToString());

                reader.MoveToContent();

                // Because of this check, every FENROBEXSecretCode this method returns carries a
                // non-empty UniqueID.
                if (string.IsNullOrEmpty(cpuId))
                {
                    throw new Exception("CPUID value is missing");
                }

                //get computer system name
                secretCode = new FENROBEXSecretCode(cpuId, "");

                // Each remaining child is optional and is checked once, in this fixed order:
                // ComputerName, OperatingSystem, Is64Bit, ProcessorCount, PhysicalMemmory,
                // ActivationTime, DeactivationTime, Culture, CPUName, IsActivated, LicenseID,
                // ServerVersion. A child that appears earlier than this order expects is passed
                // over by every later check and stays unread until the end tag is required.
                if (reader.Name == Attributes.ComputerName.ToString())
                {
                    string computerSysName = reader.ReadElementString(Attributes.ComputerName.ToString());
                    
                    // A present but empty ComputerName throws. An absent one keeps the empty
                    // string that was given to the constructor.
                    if (string.IsNullOrEmpty(computerSysName))
                    {
                        throw new Exception("Operating System value is missing");
                    }

                    reader.MoveToContent();

                    secretCode.ComputerName = computerSysName;
                }

                //get operating system

                if (reader.Name == Attributes.OperatingSystem.ToString())
                {
                    // When OperatingSystem is present its text must be non-empty. When it is
                    // absent, the property keeps whatever the constructor left.
                    string operatingSystem = reader.ReadElementString(Attributes.OperatingSystem.ToString());

                    if (string.IsNullOrEmpty(operatingSystem))
                    {
                        throw new Exception("Operating System value is missing");
                    }

                    reader.MoveToContent();

                    secretCode.OperatingSystem = operatingSystem;
                }

                //get is 64 bit OS

                if (reader.Name == Attributes.Is64Bit.ToString())
                {
                    string is64BitSTR = reader.ReadElementString(Attributes.Is64Bit.ToString());

                    if (string.IsNullOrEmpty(is64BitSTR))
                    {
                        throw new Exception("Is 64Bit Count value is missing");
                    }

                    bool is64bitVal;
                    // bool.TryParse accepts true or false in any letter case and ignores
                    // surrounding whitespace. So "TRUE" parses, while "1" or "yes" throws here.
                    if (!bool.TryParse(is64BitSTR, out is64bitVal))
                    {
                        throw new Exception("Is 64Bit  has wrong value");
                    }

                    reader.MoveToContent();

                    secretCode.Is64Bit = is64bitVal;
                }

                //get processor Count

                if (reader.Name == Attributes.ProcessorCount.ToString())
                {
                    string processorCountSTR = reader.ReadElementString(Attributes.ProcessorCount.ToString());

                    if (string.IsNullOrEmpty(processorCountSTR))
                    {
                        throw new Exception("Processor Count value is missing");
                    }

                    int processorCountInInt;
                    // int.TryParse uses the current culture and integer style. For example, "8"
                    // and " 8 " parse, but "8.0" or a value above Int32.MaxValue throws.
                    if (!int.TryParse(processorCountSTR, out processorCountInInt))
                    {
                        throw new Exception("Processor Count  has wrong value");
                    }
                    reader.MoveToContent();

                    secretCode.ProcessorCount = processorCountInInt;
                }


                //get total physical memory

                if (reader.Name == Attributes.PhysicalMemmory.ToString())
                {

                    string physicalMemmereySTR = reader.ReadElementString(Attributes.PhysicalMemmory.ToString());

                    if (string.IsNullOrEmpty(physicalMemmereySTR))
                    {
                        throw new Exception("Physical Memmory value is missing");
                    }

                    double physicalMemmereyInInt;
                    // Uses the invariant culture, so "16.5" parses the same on every machine.
                    // NumberStyles.Any also admits thousands separators and exponents, so "1,024"
                    // gives 1024 and "1e3" gives 1000.
                    if (!double.TryParse(physicalMemmereySTR, NumberStyles.Any,CultureInfo.InvariantCulture, out physicalMemmereyInInt))
                    {
                        throw new Exception("Physical Memmory  has wrong value");
                    }

                    reader.MoveToContent();

                    secretCode.PhysicalMemmory = physicalMemmereyInInt;
                }

                //get activation time

                if (reader.Name == Attributes.ActivationTime.ToString())
                {
                    string activateTimeSTR = reader.ReadElementString(Attributes.ActivationTime.ToString());

                    long activationTimeAsNumber = 0;
                   
                    // A non-numeric or empty value is ignored silently, and ActivationDate keeps
                    // whatever FENROBEXSecretCode set by default.
                    if (long.TryParse(activateTimeSTR, out activationTimeAsNumber))
                    {
                        try
                        {
                            // The number is taken as DateTime ticks (100 ns units counted from
                            // DateTime.MinValue), so "0" gives DateTime.MinValue marked UTC. A
                            // negative count, or one above DateTime.MaxValue.Ticks, makes the
                            // constructor throw; the empty catch absorbs this and ActivationDate
                            // is left as it was.
                            DateTime activationDateTime = new DateTime(activationTimeAsNumber, DateTimeKind.Utc);

                            secretCode.ActivationDate = activationDateTime; ;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    // Runs on every path, including a swallowed parse error, so the next name
                    // check sees an element and not whitespace.
                    reader.MoveToContent();
                }

                //read Deactivation Time

                if (reader.Name == Attributes.DeactivationTime.ToString())
                {
                    string deactivationTimeSTR = reader.ReadElementString(Attributes.DeactivationTime.ToString());

                    long deactivateTimeAsNumber = 0;

                    // Uses the same rules as ActivationTime. The text is a tick count, and
                    // unparsable or out-of-range text leaves DeactivationDate untouched without
                    // raising an error.
                    if (long.TryParse(deactivationTimeSTR, out deactivateTimeAsNumber))
                    {
                        try
                        {
                            DateTime deactivationDateTime = new DateTime(deactivateTimeAsNumber, DateTimeKind.Utc);

                            secretCode.DeactivationDate = deactivationDateTime;
                        }
                        catch (Exception ex)
                        {

                        }
                    }
                    reader.MoveToContent();
                }

                //read Culture

                if (reader.Name == Attributes.Culture.ToString())
                {
                    // Culture and CPUName are taken as raw text with no validation, so an empty
                    // element stores an empty string.
                    string culture = reader.ReadElementString(Attributes.Culture.ToString());

                    reader.MoveToContent();

                    secretCode.Culture = culture;
                    
                }

                //CPU name 
                if (reader.Name == Attributes.CPUName.ToString())
                {
                    string cpuName = reader.ReadElementString(Attributes.CPUName.ToString());

                    reader.MoveToContent();

                    secretCode.CPUName = cpuName;

                }

                //is activated 
                if (reader.Name == Attributes.IsActivated.ToString())
                {
                    bool isActivated;
                    // The TryParse result is not checked. Text such as "yes", or an empty element,
                    // sets IsActivated to false instead of throwing.
                    bool.TryParse(reader.ReadElementString(Attributes.IsActivated.ToString()), out isActivated);
                    reader.MoveToContent();

                    secretCode.IsActivated = isActivated;

                }

                //license ID 
                if (reader.Name == Attributes.LicenseID.ToString())
                {
                    string licenseID = reader.ReadElementString(Attributes.LicenseID.ToString());

                    reader.MoveToContent();

                    // new Guid accepts the hyphenated, braced and plain 32-digit forms. Any other
                    // text, including an empty element, throws FormatException, which leaves this
                    // method.
                    secretCode.LicenseID = new Guid(licenseID);
                }

                //Server version
                if (reader.Name == Attributes.ServerVersion.ToString())
                {
                    // ServerVersion is kept here as the raw string, while the server-license
                    // parsers below turn their ServerVersion into a Version.
                    string serverVersion = reader.ReadElementString(Attributes.ServerVersion.ToString());

                    reader.MoveToContent();

                    secretCode.ServerVersion = serverVersion;

                }



                // Needs the reader to be on the FENROBEXSecretCode end tag. Any unexpected or unknown
                // child element left unread makes this throw an XmlException.
                reader.ReadEndElement();

                // Leaves the reader on whatever follows the section, so the caller can go on to
                // the next sibling.
                reader.MoveToContent();




            }
            // The method returns null only when the reader was not on FENROBEXSecretCode, because
            // secretCode is assigned before any other exit and the remaining failures either throw
            // or are swallowed.
            return secretCode;
        }


        /// <summary>
        /// Chooses the parser for the server-license section from the file's version number, which
        /// the caller has to supply. Versions 3, 4 and 5 share one parser, and versions 6 and 7
        /// share another; for example, 4 goes to ReadFENROBEXServerLicenseVersion_3. Any number
        /// outside 1 to 8, such as 0 or 9, throws NotSupportedException before the reader is
        /// touched.
        /// </summary>
        static FENROBEXServerLicense ReadFENROBEXServerLicense(XmlReader reader, int licenseFileVersion)
        {
            FENROBEXServerLicense successResult = null;

            switch(licenseFileVersion)
            {
                case 1:
                    {
                        successResult = ReadFENROBEXServerLicenseVersion_1(reader);
                        break;
                    }
                case 2:
                    {
                        successResult = ReadFENROBEXServerLicenseVersion_2(reader);
                        break;
                    }
                case 3:
                case 4:
                case 5:
                    {
                        successResult = ReadFENROBEXServerLicenseVersion_3(reader);
                        break;
                    }
                case 6:
                case 7:
                    {
                        successResult = ReadFENROBEXServerLicenseVersion_6(reader);
                        break;
                    }
                case 8:
                    {
                        successResult = ReadFENROBEXServerLicenseVersion_8(reader);
                        break;
                    }
                default:
                    {
                        throw new NotSupportedException($"license file version: {licenseFileVersion} is not supported");
                    }
            }

            // Can be null when the chosen parser did not find FENROBEXServerLicense at the
            // reader's position.
            return successResult;
        }

        #region ReadFENROBEXServerLicense

        /// <summary>
        /// read license
        /// </summary>
        static FENROBEXServerLicense ReadFENROBEXServerLicenseVersion_1(XmlReader reader)
        {
            FENROBEXServerLicense fenroBexServerLicense = null;
            // Returns null and leaves the reader untouched when the current element is not
            // FENROBEXServerLicense.
            if (reader.Name == Attributes.FENROBEXServerLicense.ToString())
            {
                // Version 1 layout. Six required children come first, in fixed order:
                // FENROBEXServerType, ServerVersion, NumberOfUsers, ShowComponentsOnMap,
                // ShowRealTimeDataOnMap and EnableElectricalModule. Each throws when absent, empty
                // or unparsable. Optional feature children follow, each with its own fallback, and
                // then an optional SupportedUnits list.
                reader.ReadStartElement(Attributes.FENROBEXServerLicense.ToString());
                reader.MoveToContent();

                //license type
                string fenrobexLicenseTypeSTR = reader.ReadElementString(Attributes.FENROBEXServerType.ToString());

                reader.MoveToContent();


                if (string.IsNullOrEmpty(fenrobexLicenseTypeSTR))
                {
                    throw new Exception("FENROBEXServerType value is missing");
                }

                // Parsed before everything else because the fallbacks for maxNumberOfComponents
                // and for several feature flags branch on this value.
                FENROBEXLicenseType fenrobexLicenseType;
                // Enum.TryParse is called without ignoreCase, so the text must match a
                // FENROBEXLicenseType name exactly. A plain number such as "2" also parses, to
                // that underlying value.
                if (!Enum.TryParse(fenrobexLicenseTypeSTR, out fenrobexLicenseType))
                {
                    throw new Exception("FENROBEXServerType has wrong value");
                }

                //license version
                string fenrobexLicenseVersionSTR = reader.ReadElementString(Attributes.ServerVersion.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(fenrobexLicenseVersionSTR))
                {
                    throw new Exception("ServerVersion value is missing");
                }

                Version version;
                // Version.TryParse needs two to four numeric parts: "5.2" parses and "5" fails.
                // The error message names FENROBEXServerType although the value checked is
                // ServerVersion.
                if (!Version.TryParse(fenrobexLicenseVersionSTR, out version))
                {
                    throw new Exception("FENROBEXServerType has wrong value");
                }


                //numberOfUsers

                string numberOfUsersSTR = reader.ReadElementString(Attributes.NumberOfUsers.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(numberOfUsersSTR))
                {
                    throw new Exception("NumberOfUsers value is missing");
                }

                int numberOfUsersInt;
                // Same integer rules as elsewhere: current culture and no decimals. There is no
                // range check, so zero or a negative count is kept as parsed.
                if (!int.TryParse(numberOfUsersSTR, out numberOfUsersInt))
                {
                    throw new Exception("NumberOfUsers has wrong value");
                }

                //show components on map

                string showComponentsOnMapSTR = reader.ReadElementString(Attributes.ShowComponentsOnMap.ToString());

                reader.MoveToContent();

                // ShowComponentsOnMap, ShowRealTimeDataOnMap and EnableElectricalModule all follow
                // one pattern. Empty text throws, and anything other than true or false (any case)
                // throws.
                if (string.IsNullOrEmpty(showComponentsOnMapSTR))
                {
                    throw new Exception("ShowComponentsOnMap value is missing");
                }

                bool showComponentsOnMap;
                if (!bool.TryParse(showComponentsOnMapSTR, out showComponentsOnMap))
                {
                    throw new Exception("ShowComponentsOnMap has wrong value");
                }

                //ShowRealTimeDataOnMap

                string showRealTiemDataOnMapSTR = reader.ReadElementString(Attributes.ShowRealTimeDataOnMap.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(showRealTiemDataOnMapSTR))
                {
                    throw new Exception("ShowRealTimeDataOnMap value is missing");
                }

                bool showRealTiemDataOnMap;
                if (!bool.TryParse(showRealTiemDataOnMapSTR, out showRealTiemDataOnMap))
                {
                    throw new Exception("ShowRealTimeDataOnMap has wrong value");
                }

                //EnableElectricalModuleSTR

                string enableElectricalModuleSTR = reader.ReadElementString(Attributes.EnableElectricalModule.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(enableElectricalModuleSTR))
                {
                    throw new Exception("EnableElectricalModule value is missing");
                }

                bool enableElectricalModule;
                if (!bool.TryParse(enableElectricalModuleSTR, out enableElectricalModule))
                {
                    throw new Exception("EnableElectricalModule has wrong value");
                }

                //maxNumberOfComponents
                int maxNumberOfComponents = 0;

                // Optional. Numeric text is used as is. Empty or non-numeric text falls back by
                // license type: Personal gets 3 and Enterprise gets Int32.MaxValue. For any other
                // type, the throw below is caught and the value stays 0. An absent element also
                // ends at 0 for every type, because ReadElementString throws and the empty catch
                // swallows it. For example, Personal with "abc" gives 3, and Enterprise with an
                // empty element gives Int32.MaxValue.
                try
                {
                    // No MoveToContent follows inside this try. The next ReadElementString moves
                    // to content itself before it checks the element name.
                    string maxNumberOfComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString());

                    if (!string.IsNullOrEmpty(maxNumberOfComponentsSTR))
                    {
                        if (!int.TryParse(maxNumberOfComponentsSTR, out maxNumberOfComponents))
                        {
                            if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                            {
                                maxNumberOfComponents = 3;
                            }
                            else if (fenrobexLicenseType == FENROBEXLicenseType.Enterprise)
                            {
                                maxNumberOfComponents = Int32.MaxValue;
                            }
                            else
                            {
                                throw new Exception("maxNumberOfComponents value is missing");
                            }
                        }
                    }
                    else
                    {
                        if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                        {
                            maxNumberOfComponents = 3;
                        }
                        else if (fenrobexLicenseType == FENROBEXLicenseType.Enterprise)
                        {
                            maxNumberOfComponents = Int32.MaxValue;
                        }
                        else
                        {
                            throw new Exception("maxNumberOfComponents value is missing");
                        }
                    }
                }
                catch
                {

                }



                //is support phasor

                bool supportPhasors = false;
                // From here on, each optional child is read inside its own try. An absent element
                // makes ReadElementString throw without consuming anything, so the reader stays
                // put and later reads still line up. For supportPhasors, every failure path ends
                // at false for any license type, since the default is false and TryParse writes
                // false on bad text.
                try
                {
                    // A self-closing element gives an empty string, so it takes the missing-value
                    // path and ends at false.
                    string supportPhasorsSTR = reader.ReadElementString(Attributes.SupportPhasors.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(supportPhasorsSTR))
                    {
                        throw new Exception("Support Phasors value is missing");
                    }

                    if (!bool.TryParse(supportPhasorsSTR, out supportPhasors))
                    {
                        throw new Exception("Support Phasors has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        supportPhasors = false;
                    }
                }
              
                //is support scatters

                bool supportScatters = false;
                // Follows the supportPhasors pattern: absent, empty or unparsable text leaves
                // supportScatters false.
                try
                {
                    string supportScatterSTR = reader.ReadElementString(Attributes.SupportScatters.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(supportScatterSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!bool.TryParse(supportScatterSTR, out supportScatters))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        supportScatters = false;
                    }
                }




                //max number of Dorrator Auto Fetching Components

                int maxNumberOfDorraTorAutoFetchingComponents = 0;

                // Optional count with no license-type fallback. Absent, empty or non-numeric text
                // leaves 0, because TryParse itself writes 0 when it fails.
                try
                {
                    string maxNumberOfDorraTorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(maxNumberOfDorraTorAutoFetchingComponentsSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!int.TryParse(maxNumberOfDorraTorAutoFetchingComponentsSTR, out maxNumberOfDorraTorAutoFetchingComponents))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {
                   
                }

                //max number of NonDorraTor AutoFetching Components

                int maxNumberOfNonDorraTorAutoFetchingComponents = 0;

                // Handled like the previous count: any failure gives 0, and "12" gives 12.
                try
                {
                    string maxNumberOfNonDorraTorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(maxNumberOfNonDorraTorAutoFetchingComponentsSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!int.TryParse(maxNumberOfNonDorraTorAutoFetchingComponentsSTR, out maxNumberOfNonDorraTorAutoFetchingComponents))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {

                }

                //limit DB size by time

                bool limitDBSizeByTime = true;
                // The default is true, so an absent or empty element keeps true for every license
                // type. Unparsable text behaves differently: TryParse first writes false, then the
                // catch sets true again only for Personal. For example, "maybe" gives true for
                // Personal and false for any other type.
                try
                {
                    string limitDBSizeByTimeSTR = reader.ReadElementString(Attributes.LimitDBSizeByTime.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(limitDBSizeByTimeSTR))
                    {
                        throw new Exception("LimitDBSizeByTime value is missing");
                    }

                    if (!bool.TryParse(limitDBSizeByTimeSTR, out limitDBSizeByTime))
                    {
                        throw new Exception("LimitDBSizeByTime has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        limitDBSizeByTime = true;
                    }
                }

                //DB size in months 

                int dbSizeInMonthsOfContiniousReading = 0;

                // A month count. Any failure leaves 0, and because there is no range check a
                // negative number is kept as parsed.
                try
                {
                    string dbSizeInMonthsSTR = reader.ReadElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(dbSizeInMonthsSTR))
                    {
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading value is missing");
                    }

                    if (!int.TryParse(dbSizeInMonthsSTR, out dbSizeInMonthsOfContiniousReading))
                    {
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading has wrong value");
                    }

                }
                catch (Exception ex)
                {

                }

                //support SpectrumParametersAnglesSuppor

                bool spectrumParametersAnglesSuppor = false;
                // The flags from here through NegativeSequenceSupport share the supportPhasors
                // pattern: each is optional and ends at false on any failure.
                try
                {

                    string spectrumParametersAnglesStr = reader.ReadElementString(Attributes.SpectrumParametersAnglesSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(spectrumParametersAnglesStr))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport value is missing");
                    }

                    if (!bool.TryParse(spectrumParametersAnglesStr, out spectrumParametersAnglesSuppor))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        spectrumParametersAnglesSuppor = false;
                    }
                }



                //support activePowerHarmonicsSupport

                bool activePowerHarmonicsSupport = false;

                // ActivePowerHarmonicsSupport must come right after
                // SpectrumParametersAnglesSupport. If it is missing, this read fails, the flag
                // stays false and the reader waits on the next element.
                try
                {
                    string activePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ActivePowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(activePowerHarmonicsSupportSTR))
                    {
                        throw new Exception("ActivePowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(activePowerHarmonicsSupportSTR, out activePowerHarmonicsSupport))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        activePowerHarmonicsSupport = false;
                    }
                }


                bool reactivePowerHarmonicsSupport = false;

                // Read between the active and apparent power harmonics flags. For example, "False"
                // and "false" both parse to false, and "0" takes the error path, which also gives
                // false.
                try
                {
                    string reactivePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ReactivePowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(reactivePowerHarmonicsSupportSTR))
                    {
                        throw new Exception("reactivePowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(reactivePowerHarmonicsSupportSTR, out reactivePowerHarmonicsSupport))
                    {
                        throw new Exception("reactivePowerHarmonicsSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        reactivePowerHarmonicsSupport = false;
                    }
                }


                bool apparentPowerHarmonicsSupport = false;

                // Follows the same optional pattern. A whitespace-only value such as " true "
                // still parses, because bool.TryParse trims it.
                try
                {
                    string apparentPowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ApparentPowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(apparentPowerHarmonicsSupportSTR))
                    {
                        throw new Exception("apparentPowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(apparentPowerHarmonicsSupportSTR, out apparentPowerHarmonicsSupport))
                    {
                        throw new Exception("apparentPowerHarmonicsSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        apparentPowerHarmonicsSupport = false;
                    }
                }



                bool cbcFrequencySupport = false;

                // CBCFrequencySupport is the last flag before the optional HRMSSupport element.
                try
                {
                    string cbcFrequencySupportSTR = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(cbcFrequencySupportSTR))
                    {
                        throw new Exception("CBCFrequencySupportSTR value is missing");
                    }

                    if (!bool.TryParse(cbcFrequencySupportSTR, out cbcFrequencySupport))
                    {
                        throw new Exception("CBCFrequencySupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        cbcFrequencySupport = false;
                    }
                }


                // HRMSSupport is optional and its text is discarded. It is consumed only when it
                // sits exactly here, between CBCFrequencySupport and CrestFactorSupport; anywhere
                // else it stays unread and the final ReadEndElement throws.
                if (reader.Name == Attributes.HRMSSupport.ToString())
                {
                    reader.ReadElementString(Attributes.HRMSSupport.ToString());
                    reader.MoveToContent();
                }

                bool crestFactorSupport = false;
                // Crest factor, K factor and sequence flags follow the same optional pattern and
                // end at false on any failure.
                try
                {
                    string crestFactorSupportSTR = reader.ReadElementString(Attributes.CrestFactorSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(crestFactorSupportSTR))
                    {
                        throw new Exception("CrestFactorSupportSTR value is missing");
                    }

                    if (!bool.TryParse(crestFactorSupportSTR, out crestFactorSupport))
                    {
                        throw new Exception("crestFactorSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        crestFactorSupport = false;
                    }
                }

                bool kFactorSupport = false;
                try
                {
                    string kFactorSupportSTR = reader.ReadElementString(Attributes.KFactorSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(kFactorSupportSTR))
                    {
                        throw new Exception("KFactorSupportSTR value is missing");
                    }

                    if (!bool.TryParse(kFactorSupportSTR, out kFactorSupport))
                    {
                        throw new Exception("KFactorSupportc has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        kFactorSupport = false;
                    }
                }

                bool positiveSequenceSupport = false;
                try
                {
                    // The value read here is stored below as the license's SequenceSupport.
                    string positiveSequenceSupportSTR = reader.ReadElementString(Attributes.PositiveSequenceSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(positiveSequenceSupportSTR))
                    {
                        throw new Exception("positiveSequenceSupportSTR value is missing");
                    }

                    if (!bool.TryParse(positiveSequenceSupportSTR, out positiveSequenceSupport))
                    {
                        throw new Exception("positiveSequenceSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        positiveSequenceSupport = false;
                    }
                }


                bool negativeSequenceSupport = false;
                try
                {
                    string NegativeSequenceSupportSTR = reader.ReadElementString(Attributes.NegativeSequenceSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(NegativeSequenceSupportSTR))
                    {
                        throw new Exception("NegativeSequenceSupportSTR value is missing");
                    }

                    if (!bool.TryParse(NegativeSequenceSupportSTR, out negativeSequenceSupport))
                    {
                        throw new Exception("NegativeSequenceSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        negativeSequenceSupport = false;
                    }
                }

                // ZeroSequenceSupport, like HRMSSupport, is consumed only when present at this
                // position, and its value is dropped.
                if (reader.Name == Attributes.ZeroSequenceSupport.ToString())
                {
                    reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                }

                //get supported units

                List<string> suppotUnits = null;

                // SupportedUnits is optional. If it is absent the list stays null; if it is
                // present the list is created, and it may end up empty. IsStartElement moves to
                // content first, so whitespace before the element does not matter.
                if (reader.IsStartElement(Attributes.SupportedUnits.ToString()))
                {
                    reader.ReadStartElement(Attributes.SupportedUnits.ToString());

                    suppotUnits = new List<string>();

                    // Loops over consecutive SupportedUnit children, and the first node that is
                    // not a SupportedUnit start tag ends the loop. Any other element inside
                    // SupportedUnits therefore makes the ReadEndElement below throw.
                    while (reader.IsStartElement(Attributes.SupportedUnit.ToString()))
                    {
                        string supportrdUntiSTR = reader.ReadElementString(Attributes.SupportedUnit.ToString());
                        // Empty entries are dropped. Every other entry is passed through
                        // ReplaceG4UnitsSpacese before it is stored, so two entries of which one
                        // is empty give a one-item list.
                        if (!string.IsNullOrEmpty(supportrdUntiSTR))
                        {
                            supportrdUntiSTR = ReplaceG4UnitsSpacese(supportrdUntiSTR);
                            suppotUnits.Add(supportrdUntiSTR);
                        }


                        reader.MoveToContent();

                    }

                    // Consumes the SupportedUnits end tag, so the reader moves on to the remaining
                    // content of the server-license section.
                    reader.ReadEndElement();

                    reader.MoveToContent();
                }

                // Version 1 has no mobile-user element, so 0 is passed in that constructor
                // position.
                fenroBexServerLicense = new FENROBEXServerLicense
                    (fenrobexLicenseType,
                    version,
                    numberOfUsersInt,
                    0,
                    showComponentsOnMap,
                    showRealTiemDataOnMap,
                    enableElectricalModule,
                    suppotUnits,
                    limitDBSizeByTime,
                    dbSizeInMonthsOfContiniousReading,
                    maxNumberOfComponents,
                    supportPhasors,
                    supportScatters, maxNumberOfDorraTorAutoFetchingComponents, maxNumberOfNonDorraTorAutoFetchingComponents,false,false);

                // These flags are assigned after construction rather than passed to the
                // constructor.
                fenroBexServerLicense.SpectrumParametersAnglesSupport = spectrumParametersAnglesSuppor;
                fenroBexServerLicense.ActivePowerHarmonicsSupport = activePowerHarmonicsSupport;
                fenroBexServerLicense.ReactivePowerHarmonicsSupport = reactivePowerHarmonicsSupport;
                fenroBexServerLicense.ApparentPowerHarmonicsSupport = apparentPowerHarmonicsSupport;
                fenroBexServerLicense.CBCFrequencySupport = cbcFrequencySupport;
                fenroBexServerLicense.CrestFactorSupport = crestFactorSupport;
                fenroBexServerLicense.KFactorSupport = kFactorSupport;
                fenroBexServerLicense.SequenceSupport = positiveSequenceSupport;
                // Version 1 files carry no EditEventConfigurations element, so this is always true
                // for licenses read by this method.
                fenroBexServerLicense.EditEventConfigurations = true;

                // Requires the reader to be on the FENROBEXServerLicense end tag. An unexpected extra
                // child element causes an XmlException here.
                reader.ReadEndElement();
                reader.MoveToContent();
            }


            // The result is null only when the reader was not on FENROBEXServerLicense. Every
            // other outcome is either a license or an exception.
            return fenroBexServerLicense;
        }


        /// <summary>
        /// Reads the version 2 layout, which matches version 1 with three differences.
        /// NumberOfMobileUsers is a required element right after NumberOfUsers. The sequence flag
        /// comes from SequenceSupport, and there is no NegativeSequenceSupport element. An optional
        /// EditEventConfigurations element may come before SupportedUnits. Like version 1, it
        /// returns null without reading when the reader is not on FENROBEXServerLicense.
        /// </summary>
        static FENROBEXServerLicense ReadFENROBEXServerLicenseVersion_2(XmlReader reader)
        {
            FENROBEXServerLicense fenroBexServerLicense = null;
            if (reader.Name == Attributes.FENROBEXServerLicense.ToString())
            {
                // Consumes the start tag. The required children must then follow in order,
                // beginning with FENROBEXServerType.
                reader.ReadStartElement(Attributes.FENROBEXServerLicense.ToString());
                reader.MoveToContent();

                //license type
                string fenrobexLicenseTypeSTR = reader.ReadElementString(Attributes.FENROBEXServerType.ToString());

                reader.MoveToContent();


                if (string.IsNullOrEmpty(fenrobexLicenseTypeSTR))
                {
                    throw new Exception("FENROBEXServerType value is missing");
                }

                FENROBEXLicenseType fenrobexLicenseType;
                // Parsed first because the type drives the fallbacks further down. The same
                // exact-name and numeric rules apply as in version 1.
                if (!Enum.TryParse(fenrobexLicenseTypeSTR, out fenrobexLicenseType))
                {
                    throw new Exception("FENROBEXServerType has wrong value");
                }

                //license version
                string fenrobexLicenseVersionSTR = reader.ReadElementString(Attributes.ServerVersion.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(fenrobexLicenseVersionSTR))
                {
                    throw new Exception("ServerVersion value is missing");
                }

                Version version;
                // As in version 1, the text needs two to four numeric parts, so "5.2.1" parses.
                if (!Version.TryParse(fenrobexLicenseVersionSTR, out version))
                {
                    throw new Exception("FENROBEXServerType has wrong value");
                }


                //numberOfUsers

                string numberOfUsersSTR = reader.ReadElementString(Attributes.NumberOfUsers.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(numberOfUsersSTR))
                {
                    throw new Exception("NumberOfUsers value is missing");
                }

                int numberOfUsersInt;
                // NumberOfUsers keeps the plain integer rules: no range check, and decimals throw.
                if (!int.TryParse(numberOfUsersSTR, out numberOfUsersInt))
                {
                    throw new Exception("NumberOfUsers has wrong value");
                }

                //numberOfMobileUsers

                string numberOfMobileUsersSTR = reader.ReadElementString(Attributes.NumberOfMobileUsers.ToString());

                reader.MoveToContent();

                // Mobile users are required in this layout. An absent element throws XmlException,
                // empty or non-integer text throws here, and the value goes to the constructor in
                // the position that version 1 fills with 0.
                if (string.IsNullOrEmpty(numberOfMobileUsersSTR))
                {
                    throw new Exception("numOfMobileUsers value is missing");
                }

                int numberOfMobileUsersInt;
                if (!int.TryParse(numberOfMobileUsersSTR, out numberOfMobileUsersInt))
                {
                    throw new Exception("numOfMObileUsers has wrong value");
                }

                //show components on map

                string showComponentsOnMapSTR = reader.ReadElementString(Attributes.ShowComponentsOnMap.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(showComponentsOnMapSTR))
                {
                    throw new Exception("ShowComponentsOnMap value is missing");
                }

                bool showComponentsOnMap;
                // The three display and module flags are required here just as in version 1. For
                // example, an empty ShowComponentsOnMap throws instead of defaulting.
                if (!bool.TryParse(showComponentsOnMapSTR, out showComponentsOnMap))
                {
                    throw new Exception("ShowComponentsOnMap has wrong value");
                }

                //ShowRealTimeDataOnMap

                string showRealTiemDataOnMapSTR = reader.ReadElementString(Attributes.ShowRealTimeDataOnMap.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(showRealTiemDataOnMapSTR))
                {
                    throw new Exception("ShowRealTimeDataOnMap value is missing");
                }

                bool showRealTiemDataOnMap;
                if (!bool.TryParse(showRealTiemDataOnMapSTR, out showRealTiemDataOnMap))
                {
                    throw new Exception("ShowRealTimeDataOnMap has wrong value");
                }

                //EnableElectricalModuleSTR

                string enableElectricalModuleSTR = reader.ReadElementString(Attributes.EnableElectricalModule.ToString());

                reader.MoveToContent();

                if (string.IsNullOrEmpty(enableElectricalModuleSTR))
                {
                    throw new Exception("EnableElectricalModule value is missing");
                }

                bool enableElectricalModule;
                if (!bool.TryParse(enableElectricalModuleSTR, out enableElectricalModule))
                {
                    throw new Exception("EnableElectricalModule has wrong value");
                }

                //maxNumberOfComponents
                int maxNumberOfComponents = 0;

                // Uses the same type-based fallback as version 1. Empty or non-numeric text gives
                // 3 for Personal, Int32.MaxValue for Enterprise and 0 for other types; an absent
                // element gives 0 for every type.
                try
                {
                    string maxNumberOfComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfComponentsPerInvestigation.ToString());

                    if (!string.IsNullOrEmpty(maxNumberOfComponentsSTR))
                    {
                        if (!int.TryParse(maxNumberOfComponentsSTR, out maxNumberOfComponents))
                        {
                            if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                            {
                                maxNumberOfComponents = 3;
                            }
                            else if (fenrobexLicenseType == FENROBEXLicenseType.Enterprise)
                            {
                                maxNumberOfComponents = Int32.MaxValue;
                            }
                            else
                            {
                                throw new Exception("maxNumberOfComponents value is missing");
                            }
                        }
                    }
                    else
                    {
                        if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                        {
                            maxNumberOfComponents = 3;
                        }
                        else if (fenrobexLicenseType == FENROBEXLicenseType.Enterprise)
                        {
                            maxNumberOfComponents = Int32.MaxValue;
                        }
                        else
                        {
                            throw new Exception("maxNumberOfComponents value is missing");
                        }
                    }
                }
                catch
                {

                }



                //is support phasor

                bool supportPhasors = false;
                // From here on, each optional child is wrapped in its own try. A missing element
                // is left unconsumed, so the reader stays aligned for the next read.
                try
                {
                    string supportPhasorsSTR = reader.ReadElementString(Attributes.SupportPhasors.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(supportPhasorsSTR))
                    {
                        throw new Exception("Support Phasors value is missing");
                    }

                    if (!bool.TryParse(supportPhasorsSTR, out supportPhasors))
                    {
                        throw new Exception("Support Phasors has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        supportPhasors = false;
                    }
                }

                //is support scatters

                bool supportScatters = false;
                try
                {
                    // Scatter support ends at false when it is absent, empty or not a boolean.
                    string supportScatterSTR = reader.ReadElementString(Attributes.SupportScatters.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(supportScatterSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!bool.TryParse(supportScatterSTR, out supportScatters))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        supportScatters = false;
                    }
                }




                //max number of Dorrator Auto Fetching Components

                int maxNumberOfDorraTorAutoFetchingComponents = 0;

                try
                {
                    // Both auto-fetching counts end at 0 on any failure, with no license-type
                    // fallback.
                    string maxNumberOfDorraTorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfDorratorAutoFetchingComponents.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(maxNumberOfDorraTorAutoFetchingComponentsSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!int.TryParse(maxNumberOfDorraTorAutoFetchingComponentsSTR, out maxNumberOfDorraTorAutoFetchingComponents))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {

                }

                //max number of NonDorraTor AutoFetching Components

                int maxNumberOfNonDorraTorAutoFetchingComponents = 0;

                try
                {
                    string maxNumberOfNonDorraTorAutoFetchingComponentsSTR = reader.ReadElementString(Attributes.MaxNumberOfNonDorratorAutoFetchingComponents.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(maxNumberOfNonDorraTorAutoFetchingComponentsSTR))
                    {
                        throw new Exception("Support scatter value is missing");
                    }

                    if (!int.TryParse(maxNumberOfNonDorraTorAutoFetchingComponentsSTR, out maxNumberOfNonDorraTorAutoFetchingComponents))
                    {
                        throw new Exception("Support scatter has wrong value");
                    }

                }
                catch (Exception ex)
                {

                }

                //limit DB size by time

                bool limitDBSizeByTime = true;
                try
                {
                    // Same asymmetry as version 1. Absent or empty keeps true. Unparsable text
                    // gives true for Personal and false otherwise, because TryParse writes false
                    // before the catch runs.
                    string limitDBSizeByTimeSTR = reader.ReadElementString(Attributes.LimitDBSizeByTime.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(limitDBSizeByTimeSTR))
                    {
                        throw new Exception("LimitDBSizeByTime value is missing");
                    }

                    if (!bool.TryParse(limitDBSizeByTimeSTR, out limitDBSizeByTime))
                    {
                        throw new Exception("LimitDBSizeByTime has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        limitDBSizeByTime = true;
                    }
                }

                //DB size in months 

                int dbSizeInMonthsOfContiniousReading = 0;

                try
                {
                    // The month count ends at 0 on any failure, and a negative value is kept as
                    // parsed.
                    string dbSizeInMonthsSTR = reader.ReadElementString(Attributes.DatabaseSizeInMonthsOfContinueReading.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(dbSizeInMonthsSTR))
                    {
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading value is missing");
                    }

                    if (!int.TryParse(dbSizeInMonthsSTR, out dbSizeInMonthsOfContiniousReading))
                    {
                        throw new Exception("DatabaseSizeInMonthsOfContinueReading has wrong value");
                    }

                }
                catch (Exception ex)
                {

                }

                //support SpectrumParametersAnglesSuppor

                bool spectrumParametersAnglesSuppor = false;
                try
                {

                    // Spectrum angles and the three power-harmonics flags use the same optional
                    // pattern and end at false on any failure.
                    string spectrumParametersAnglesStr = reader.ReadElementString(Attributes.SpectrumParametersAnglesSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(spectrumParametersAnglesStr))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport value is missing");
                    }

                    if (!bool.TryParse(spectrumParametersAnglesStr, out spectrumParametersAnglesSuppor))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                    }

                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        spectrumParametersAnglesSuppor = false;
                    }
                }



                //support activePowerHarmonicsSupport

                bool activePowerHarmonicsSupport = false;

                try
                {
                    string activePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ActivePowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(activePowerHarmonicsSupportSTR))
                    {
                        throw new Exception("ActivePowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(activePowerHarmonicsSupportSTR, out activePowerHarmonicsSupport))
                    {
                        throw new Exception("SpectrumParametersAnglesSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        activePowerHarmonicsSupport = false;
                    }
                }


                bool reactivePowerHarmonicsSupport = false;

                try
                {
                    string reactivePowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ReactivePowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(reactivePowerHarmonicsSupportSTR))
                    {
                        throw new Exception("reactivePowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(reactivePowerHarmonicsSupportSTR, out reactivePowerHarmonicsSupport))
                    {
                        throw new Exception("reactivePowerHarmonicsSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        reactivePowerHarmonicsSupport = false;
                    }
                }


                bool apparentPowerHarmonicsSupport = false;

                try
                {
                    string apparentPowerHarmonicsSupportSTR = reader.ReadElementString(Attributes.ApparentPowerHarmonicsSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(apparentPowerHarmonicsSupportSTR))
                    {
                        throw new Exception("apparentPowerHarmonicsSupportSTR value is missing");
                    }

                    if (!bool.TryParse(apparentPowerHarmonicsSupportSTR, out apparentPowerHarmonicsSupport))
                    {
                        throw new Exception("apparentPowerHarmonicsSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        apparentPowerHarmonicsSupport = false;
                    }
                }



                bool cbcFrequencySupport = false;

                try
                {
                    // CBCFrequencySupport again comes just before the optional HRMSSupport
                    // element.
                    string cbcFrequencySupportSTR = reader.ReadElementString(Attributes.CBCFrequencySupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(cbcFrequencySupportSTR))
                    {
                        throw new Exception("CBCFrequencySupportSTR value is missing");
                    }

                    if (!bool.TryParse(cbcFrequencySupportSTR, out cbcFrequencySupport))
                    {
                        throw new Exception("CBCFrequencySupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        cbcFrequencySupport = false;
                    }
                }


                // Skipped as in version 1, and its text is discarded.
                if (reader.Name == Attributes.HRMSSupport.ToString())
                {
                    reader.ReadElementString(Attributes.HRMSSupport.ToString());
                    reader.MoveToContent();
                }

                bool crestFactorSupport = false;
                try
                {
                    // Crest factor and K factor remain optional flags that default to false.
                    string crestFactorSupportSTR = reader.ReadElementString(Attributes.CrestFactorSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(crestFactorSupportSTR))
                    {
                        throw new Exception("CrestFactorSupportSTR value is missing");
                    }

                    if (!bool.TryParse(crestFactorSupportSTR, out crestFactorSupport))
                    {
                        throw new Exception("crestFactorSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        crestFactorSupport = false;
                    }
                }

                bool kFactorSupport = false;
                try
                {
                    string kFactorSupportSTR = reader.ReadElementString(Attributes.KFactorSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(kFactorSupportSTR))
                    {
                        throw new Exception("KFactorSupportSTR value is missing");
                    }

                    if (!bool.TryParse(kFactorSupportSTR, out kFactorSupport))
                    {
                        throw new Exception("KFactorSupportc has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        kFactorSupport = false;
                    }
                }

                bool positiveSequenceSupport = false;
                try
                {
                    // Version 2 names this element SequenceSupport. A file that uses
                    // PositiveSequenceSupport here fails this read and leaves the flag false. That
                    // element then stays unread, so the final ReadEndElement throws.
                    string positiveSequenceSupportSTR = reader.ReadElementString(Attributes.SequenceSupport.ToString());

                    reader.MoveToContent();

                    if (string.IsNullOrEmpty(positiveSequenceSupportSTR))
                    {
                        throw new Exception("sequenceSupportSTR value is missing");
                    }

                    if (!bool.TryParse(positiveSequenceSupportSTR, out positiveSequenceSupport))
                    {
                        throw new Exception("sequenceSupport has wrong value");
                    }
                }
                catch (Exception ex)
                {
                    if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                    {
                        positiveSequenceSupport = false;
                    }
                }


                // Consumed if present and discarded, just as in version 1.
                if (reader.Name == Attributes.ZeroSequenceSupport.ToString())
                {
                    reader.ReadElementString(Attributes.ZeroSequenceSupport.ToString());
                    reader.MoveToContent();
                }

                // Defaults to true and is read only when the reader is on this element. An absent
                // element gives true for every type. Empty text gives false for Personal and true
                // otherwise. Unparsable text gives false for every type, because TryParse writes
                // false before the throw.
                bool editEventConfigurations = true;
                if (reader.Name == Attributes.EditEventConfigurations.ToString())
                {
                    try
                    {
                        string editEventConfigurationSTR = reader.ReadElementString(Attributes.EditEventConfigurations.ToString());

                        reader.MoveToContent();

                        if (string.IsNullOrEmpty(editEventConfigurationSTR))
                        {
                            throw new Exception("EditEventConfigurations value is missing");
                        }

                        if (!bool.TryParse(editEventConfigurationSTR, out editEventConfigurations))
                        {
                            throw new Exception("EditEventConfigurations has wrong value");
                        }

                    }
                    catch (Exception ex)
                    {
                        if (fenrobexLicenseType == FENROBEXLicenseType.Personal)
                        {
                            editEventConfigurations = false;
                        }
                    }
                }

                //get supported units

                List<string> suppotUnits = null;

                // SupportedUnits is handled as in version 1: null when absent, and empty entries
                // are dropped.
                if (reader.IsStartElement(Attributes.SupportedUnits.ToString()))
                {
                    reader.ReadStartElement(Attributes.SupportedUnits.ToString());

                    suppotUnits = new List<string>();

                    while (reader.IsStartElement(Attributes.SupportedUnit.ToString()))
                    {
                        string supportrdUntiSTR = reader.ReadElementString(Attributes.SupportedUnit.ToString());
                        if (!string.IsNullOrEmpty(supportrdUntiSTR))
                        {
                            supportrdUntiSTR = ReplaceG4UnitsSpacese(supportrdUntiSTR);
                            suppotUnits.Add(supportrdUntiSTR);
                        }


                        reader.MoveToContent();

                    }

                    reader.ReadEndElement();

                    reader.MoveToContent();
                }

                // The parsed mobile-user count fills the position that version 1 sets to 0.
                fenroBexServerLicense = new FENROBEXServerLicense
                    (fenrobexLicenseType,
                    version,
                    numberOfUsersInt,
                    numberOfMobileUsersInt,
                    showComponentsOnMap,
                    showRealTiemDataOnMap,
                    enableElectricalModule,
                    suppotUnits,
                    limitDBSizeByTime,
                    dbSizeInMonthsOfContiniousReading,
                    maxNumberOfComponents,
                    supportPhasors,
                    supportScatters, maxNumberOfDorraTorAutoFetchingComponents, maxNumberOfNonDorraTorAutoFetchingComponents,false,false);

                fenroBexServerLicense.SpectrumParametersAnglesSupport = spectrumParametersAnglesSuppor;
                fenroBexServerLicense.ActivePowerHarmonicsSupport = activePowerHarmonicsSupport;
                fenroBexServerLicense.ReactivePowerHarmonicsSupport = reactivePowerHarmonicsSupport;
                fenroBexServerLicense.ApparentPowerHarmonicsSupport = apparentPowerHarmonicsSupport;
                fenroBexServerLicense.CBCFrequencySupport = cbcFrequencySupport;
                fenroBexServerLicense.CrestFactorSupport = crestFactorSupport;
                fenroBexServerLicense.KFactorSupport = kFactorSupport;
                fenroBexServerLicense.SequenceSupport = positiveSequenceSupport;
                // Unlike version 1, this value comes from the file, with true as the default.
                fenroBexServerLicense.EditEventConfigurations = editEventConfigurations;

                // As in version 1, reaching this end tag confirms that every child was recognised.
                // MoveToContent then leaves the reader on the next sibling for the caller.
                reader.ReadEndElement();
                reader.MoveToContent();
            }


            return fenroBexServerLicense;
        }
        #endregion
    }
}
