/*
 * Models a FENROBEX licence with three parts: a licence file that holds one server licence and a
 * set of add-on licences keyed by add-on code, a secret code describing the machine the licence is
 * bound to, and the server licence's feature switches and limits. FENROBEXLicenseFile builds on
 * LicenseFileBase, either fresh with defaults or copied from another base licence. Callers then
 * attach a FENROBEXServerLicense through ServerLicense and add-ons through AddAddOnLicense or
 * AddRange. IsAddonLicensed checks whether the version of an add-on being started is covered by
 * the file. Each class overrides Equals with value comparisons, and the file's Equals relies on
 * the server licence's and add-ons' own Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License;
using System.ComponentModel;

namespace FENROBEX.Data.License
{

    /// <summary>
    /// Pairs an add-on code with the version granted for it, and is the element type both stored in
    /// a licence file and passed in when an add-on asks whether it is licensed.
    /// </summary>
    public class FENROBEXAddOnLicense
    {
        public string AddOnCode { get; private set; }
        public Version AddOnVersion { get; private set; }

        public FENROBEXAddOnLicense(string addOnCode, Version addOnVersion)
        {
            AddOnCode = addOnCode;
            AddOnVersion = addOnVersion;
        }

        /// <summary>
        /// The code comparison is case-sensitive and ordinal, and Version equality checks every
        /// component, so an add-on at 2.0 and one at 2.0.0 are not equal because the first has no
        /// build number.
        /// </summary>
        public override bool Equals(object obj)
        {
            FENROBEXAddOnLicense pal = obj as FENROBEXAddOnLicense;
            if (pal == null)
            {
                return false;
            }

            if (!pal.AddOnCode.Equals(AddOnCode))
            {
                return false;
            }

            if (!pal.AddOnVersion.Equals(AddOnVersion))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Equal code and version give equal hashes, so the XOR keeps hashing consistent with
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return AddOnCode.GetHashCode() ^ AddOnVersion.GetHashCode();
        }
    }

    /// <summary>
    /// A licence file for the FENROBEX product: base licence fields plus one server licence and the
    /// licensed add-ons.
    /// </summary>
    public class FENROBEXLicenseFile : LicenseFileBase
    {
        /// <summary>
        /// Keyed by AddOnCode, so it holds at most one licence per code: the first one added for
        /// that code.
        /// </summary>
        private Dictionary<string, FENROBEXAddOnLicense> _addonsLicenses;

        public FENROBEXServerLicense ServerLicense { get; set; }
        public uint WebsiteOrderID { get; set; }

        [Description("Supported Addons")]
        public IEnumerable<FENROBEXAddOnLicense> AddOnLicenses
        {
            // Returns a new list built from the values, so changes a caller makes to it do not
            // reach the stored add-on set.
            get { return _addonsLicenses.Values.ToList(); }
        }

        /// <summary>
        /// A new licence has no time limit, no add-ons and a WebsiteOrderID of 1, and it is stamped
        /// with the current FENROBEX licence file version.
        /// </summary>
        public FENROBEXLicenseFile()
        {
            LicenseFileVersion = LicenseGlobals.CurrentLicenseFileVersionFENROBEX;
            _addonsLicenses = new Dictionary<string, FENROBEXAddOnLicense>();
            TimeLimitType = LicenseTimeLimitType.NoLimit;
            WebsiteOrderID = 1;
        }

        /// <summary>
        /// Copies only the base licence fields from lb. ServerLicense stays null and the add-on set
        /// starts empty, so the caller must fill both, for example through AddRange, before calling
        /// Equals or GetHashCode.
        /// </summary>
        public FENROBEXLicenseFile(LicenseFileBase lb) 
        {
            LicenseFileVersion = lb.LicenseFileVersion;
            CustomerInfo = lb.CustomerInfo;
            TimeLimitType = lb.TimeLimitType;
            ExpiredDate = lb.ExpiredDate;
            TimeValidity = lb.TimeValidity;
            FirstActivationTime = lb.FirstActivationTime;
            OrderID = lb.OrderID;
            WebsiteOrderID = lb.WebsiteOrderID;
            ProductDescriptor = lb.ProductDescriptor;
            MaintenanceInDays = lb.MaintenanceInDays;
            _addonsLicenses = new Dictionary<string, FENROBEXAddOnLicense>();
        }

        /// <summary>
        /// Looks the add-on up by code, then compares major versions only. With 2.5 in the file, an
        /// add-on at 2.9 passes (2 &lt;= 2) and one at 3.0 fails. An unknown code returns false.
        /// </summary>
        public bool IsAddonLicensed(FENROBEXAddOnLicense initAddOn)
        {
            FENROBEXAddOnLicense addonfound;
            if (!_addonsLicenses.TryGetValue(initAddOn.AddOnCode, out addonfound))
            {
                return false;
            }

            // The major version of the initialized add-on must be smaller-than or equal-to the version specified in the license file.
            return (initAddOn.AddOnVersion.Major <= addonfound.AddOnVersion.Major);
        }

        /// <summary>
        /// A second licence for a code already present is ignored without error, even if its
        /// version differs, so an upgrade needs a fresh file or a different path.
        /// </summary>
        public void AddAddOnLicense(FENROBEXAddOnLicense addonLicense)
        {
            if (!_addonsLicenses.ContainsKey(addonLicense.AddOnCode))
            {
                _addonsLicenses.Add(addonLicense.AddOnCode, addonLicense);
            }
        }

        /// <summary>
        /// Adds items in list order through AddAddOnLicense, so for a repeated code the first
        /// entry, whether already stored or earlier in the list, is kept.
        /// </summary>
        internal void AddRange(List<FENROBEXAddOnLicense> list)
        {
            foreach (FENROBEXAddOnLicense item in list)
            {
                AddAddOnLicense(item);
            }
        }

        /// <summary>
        /// Two files match only if their server licences are equal, they hold the same number of
        /// add-ons, and every code in the other file maps here to an equal add-on. With equal
        /// counts and unique keys, checking one direction covers both. The other file's
        /// ServerLicense must be non-null.
        /// </summary>
        public override bool Equals(object obj)
        {
            FENROBEXLicenseFile fenrobexLicenseFileObj = obj as FENROBEXLicenseFile;
            if (fenrobexLicenseFileObj == null)
            {
                return false;
            }

            if (!fenrobexLicenseFileObj.ServerLicense.Equals(ServerLicense))
            {
                return false;
            }

            if (fenrobexLicenseFileObj._addonsLicenses.Count() != _addonsLicenses.Count())
            {
                return false;
            }

            foreach (var item in fenrobexLicenseFileObj._addonsLicenses)
            {
                FENROBEXAddOnLicense fenrobexAddonLicense;
                if (!_addonsLicenses.TryGetValue(item.Key, out fenrobexAddonLicense))
                {
                    return false;
                }

                if (!fenrobexAddonLicense.Equals(item.Value))
                {
                    return false;
                }
            }

            // Base fields are compared last, after the cheaper FENROBEX-specific checks have passed.
            return base.Equals(obj);
        }

        /// <summary>
        /// Needs ServerLicense to be set, like Equals.
        /// </summary>
        public override int GetHashCode()
        {
            return ServerLicense.GetHashCode() ^ _addonsLicenses.GetHashCode();
        }
    }

    /// <summary>
    /// Describes the machine a licence is bound to: host details collected on top of the UniqueID
    /// held by SecretCodeBase, plus an optional VM identifier.
    /// </summary>
    public class FENROBEXSecretCode : SecretCodeBase
    {
        public string ComputerName { get; set; }
        public string OperatingSystem { get; set; }
        public int ProcessorCount { get; set; }
        public bool? Is64Bit { get; set; }
        public double PhysicalMemmory { get; set; }
        public string Culture { get; set; }
        public string CPUName { get; set; }
        public bool IsActivated { get; set; }
        public String ServerVersion { get; set; }
        public string VMUniqueID { get; private set; }

        /// <summary>
        /// Leaves ComputerName, Culture, CPUName and ServerVersion null. Is64Bit null means the
        /// bitness is not known, and a new code counts as activated.
        /// </summary>
        public FENROBEXSecretCode(string uniqueID, string vMUniqueID = "")
            : base(uniqueID)
        {
            OperatingSystem = string.Empty;
            ProcessorCount = 0;
            Is64Bit = null;
            PhysicalMemmory = 0;
            IsActivated = true;
            VMUniqueID = vMUniqueID;
        }

        /// <summary>
        /// A match under the base comparison wins at once. Otherwise the other object matches when
        /// its VMUniqueID is non-empty and equals this object's UniqueID. An empty VMUniqueID, the
        /// constructor default, never matches here.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (base.Equals(obj))
            {
                return true;
            }

            FENROBEXSecretCode psc = obj as FENROBEXSecretCode;
            if (psc == null)
            {
                return false;
            }

            if (string.IsNullOrEmpty(psc.VMUniqueID))
            {
                return false;
            }

            if (!psc.VMUniqueID.Equals(UniqueID))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Sums the hashes of the host fields onto the base hash; an unknown Is64Bit adds 0.
        /// ComputerName and OperatingSystem must be non-null here.
        /// </summary>
        public override int GetHashCode()
        {
            int hc = 0;
            if (Is64Bit != null)
            {
                hc = Is64Bit.Value.GetHashCode();
            }

            return base.GetHashCode() + (ComputerName.GetHashCode() + OperatingSystem.GetHashCode() +
                ProcessorCount.GetHashCode() + PhysicalMemmory.GetHashCode() + hc + IsActivated.GetHashCode());
        }
    }

    /// <summary>
    /// The server licence's feature switches and numeric limits. Each Description label gives a
    /// display name for the value.
    /// </summary>
    public class FENROBEXServerLicense
    {
        [Description("Server Type")]
        public FENROBEXLicenseType LicenseType { get; set; }
        [Description("Server Version")]
        public Version ServerVersion { get; set; }
        [Description("Number of Concurrent Users")]
        public int NumberOfUsers { get; set; }
        [Description("Number of Mobile Concurrent Users")]
        public int NumberOfMobileUsers { get; set; }
        [Description("Allow Geographical map")]
        public bool ShowComponentsOnMap { get; set; }
        [Description("Show Compensation Systems In Overview")]
        public bool ShowCompensationSystemInOverview { get; set; }
        [Description("Allow Real Time Data (on map)")]
        public bool ShowRealTimeDataOnMap { get; set; }
        [Description("Enable Electrical Module")]
        public bool EnableElectricalModule { get; set; }
        [Description("Enable energy module")]
        public bool EnableEnergyModule { get; set; }
        [Description("Max num of components per Investigation")]
        public int MaxNumberOfComponentsPerInvestigation { get; set; }
        [Description("Support Phasors Parameters")]
        public bool SupportPhasorsParameters { get; set; }
        [Description("Support Scatters")]
        public bool SupportScatters { get; set; }
        [Description("Max num of auto-fetching Dorrator components")]
        public int MaxNumberOfDorratorAutoFetchingComponents { get; set; }
        [Description("Max num of auto-fetching non-Dorrator components")]
        public int MaxNumberOfNonDorratorAutoFetchingComponents { get; set; }
        [Description("Limit database size by time")]
        public bool LimitDatabaseSizeByTime { get; set; }
        [Description("DB Size of continue reading (in months)")]
        public int DatabaseSizeInMonthsOfContinueReading { get; set; }
        [Description("Spectrum Parameters Angles Support")]
        public bool SpectrumParametersAnglesSupport { get; set; }
        [Description("Active Power Harmonics Support")]
        public bool ActivePowerHarmonicsSupport { get; set; }
        [Description("Reactive Power Harmonics Support")]
        public bool ReactivePowerHarmonicsSupport { get; set; }
        [Description("Apparent Power Harmonics Support")]
        public bool ApparentPowerHarmonicsSupport { get; set; }
        [Description("CBC Frequency Support")]
        public bool CBCFrequencySupport { get; set; }
        [Description("Crest Factor Support")]
        public bool CrestFactorSupport { get; set; }
        [Description("K Factor Support")]
        public bool KFactorSupport { get; set; }
        [Description("Sequence Support")]
        public bool SequenceSupport { get; set; }
        [Description("Edit events configurations")]
        public bool EditEventConfigurations { get; set; }
        public bool SendLicneseCertificate { get; set; }

        [Description("Supported Units")]
        public List<string> SupportedUnits { get; set; } //if null - all units supported
        [Description("License ID")]
        public Guid LicenseID { get; set; }

        /// <summary>
        /// Only the common settings are parameters. All harmonics, angle, frequency, crest,
        /// K-factor and sequence support starts off, event configuration editing starts on, and
        /// LicenseID is Guid.Empty until set. A null supportedUnits means every unit is allowed.
        /// </summary>
        public FENROBEXServerLicense(FENROBEXLicenseType licenseType, Version serverVersion, int numOfUsers, int numOfMobileUsers, bool showComponentsOnMap = true,
                                bool showRealTimeDataOnMap = true, bool enableElectricalModule = true, List<string> supportedUnits = null, bool limitDatabaseSizeByTime = true,
                                int databaseSizeInMonthsOfContinueReading = 3, int maxNumberOfComponentsPerInvestigations = 3, bool supportPhasorsParameter = false, bool supportScatters = false,
                                int maxNumberOfDorratorAutoFetchingComponents = 0, int maxNumberOfNonDorratorAutoFetchingComponents = 0, bool enableEnergyModule = false,
                                bool showCompensationSystemInOverview = false)
        {
            LicenseID = Guid.Empty;
            LicenseType = licenseType;
            ServerVersion = serverVersion;
            NumberOfUsers = numOfUsers;
            NumberOfMobileUsers = numOfMobileUsers;
            ShowComponentsOnMap = showComponentsOnMap;
            ShowCompensationSystemInOverview = showCompensationSystemInOverview;
            ShowRealTimeDataOnMap = showRealTimeDataOnMap;
            EnableEnergyModule = enableEnergyModule;
            EnableElectricalModule = enableElectricalModule;
            MaxNumberOfComponentsPerInvestigation = maxNumberOfComponentsPerInvestigations;
            SupportPhasorsParameters = supportPhasorsParameter;
            SupportScatters = supportScatters;
            MaxNumberOfDorratorAutoFetchingComponents = maxNumberOfDorratorAutoFetchingComponents;
            MaxNumberOfNonDorratorAutoFetchingComponents = maxNumberOfNonDorratorAutoFetchingComponents;
            SupportedUnits = supportedUnits;
            LimitDatabaseSizeByTime = limitDatabaseSizeByTime;
            DatabaseSizeInMonthsOfContinueReading = databaseSizeInMonthsOfContinueReading;
            SpectrumParametersAnglesSupport = false;
            ActivePowerHarmonicsSupport = false;
            ReactivePowerHarmonicsSupport = false;
            ApparentPowerHarmonicsSupport = false;
            CBCFrequencySupport = false;
            CrestFactorSupport = false;
            KFactorSupport = false;
            SequenceSupport = false;
            EditEventConfigurations = true;
        }

        /// <summary>
        /// Either limit being positive allows auto-fetching: limits of 0 and 5 give true, and 0 and
        /// 0 give false.
        /// </summary>
        public bool IsAutofetchAllowed()
        {
            return MaxNumberOfDorratorAutoFetchingComponents > 0 || MaxNumberOfNonDorratorAutoFetchingComponents > 0;
        }

        public bool IsAllUnitsSupported
        {
            get
            {
                return SupportedUnits == null;
            }
        }

        /// <summary>
        /// Compares every feature flag and limit, then the unit lists. Another
        /// FENROBEXServerLicense only matches when all of these agree.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is FENROBEXServerLicense)
            {
                FENROBEXServerLicense license = obj as FENROBEXServerLicense;

                if (license.ActivePowerHarmonicsSupport != ActivePowerHarmonicsSupport)
                {
                    return false;
                }
                if (license.ApparentPowerHarmonicsSupport != ApparentPowerHarmonicsSupport)
                {
                    return false;
                }
                if (license.CBCFrequencySupport != CBCFrequencySupport)
                {
                    return false;
                }
                if (license.CrestFactorSupport != CrestFactorSupport)
                {
                    return false;
                }
                if (license.LimitDatabaseSizeByTime != LimitDatabaseSizeByTime)
                {
                    return false;
                }
                if (license.DatabaseSizeInMonthsOfContinueReading != DatabaseSizeInMonthsOfContinueReading)
                {
                    return false;
                }
                if (license.EnableElectricalModule != EnableElectricalModule)
                {
                    return false;
                }
                if (license.IsAllUnitsSupported != IsAllUnitsSupported)
                {
                    return false;
                }
                if (license.IsAutofetchAllowed() != IsAutofetchAllowed())
                {
                    return false;
                }
                if (license.KFactorSupport != KFactorSupport)
                {
                    return false;
                }
                if (license.LicenseType != LicenseType)
                {
                    return false;
                }
                if (license.MaxNumberOfComponentsPerInvestigation != MaxNumberOfComponentsPerInvestigation)
                {
                    return false;
                }
                if (license.MaxNumberOfDorratorAutoFetchingComponents != MaxNumberOfDorratorAutoFetchingComponents)
                {
                    return false;
                }
                if (license.MaxNumberOfNonDorratorAutoFetchingComponents != MaxNumberOfNonDorratorAutoFetchingComponents)
                {
                    return false;
                }
                if (license.NumberOfUsers != NumberOfUsers)
                {
                    return false;
                }
                if (license.NumberOfMobileUsers != NumberOfMobileUsers)
                {
                    return false;
                }
                if (license.SequenceSupport != SequenceSupport)
                {
                    return false;
                }
                if (license.ReactivePowerHarmonicsSupport != ReactivePowerHarmonicsSupport)
                {
                    return false;
                }
                if (license.ShowComponentsOnMap != ShowComponentsOnMap)
                {
                    return false;
                }

                if (license.ShowCompensationSystemInOverview != ShowCompensationSystemInOverview)
                {
                    return false;
                }
                if (license.EnableEnergyModule != EnableEnergyModule)
                {
                    return false;
                }
                if (license.ShowRealTimeDataOnMap != ShowRealTimeDataOnMap)
                {
                    return false;
                }
                if (license.SpectrumParametersAnglesSupport != SpectrumParametersAnglesSupport)
                {
                    return false;
                }
                if (license.SupportPhasorsParameters != SupportPhasorsParameters)
                {
                    return false;
                }
                if (license.EditEventConfigurations != EditEventConfigurations)
                {
                    return false;
                }
                if (license.SupportScatters != SupportScatters)
                {
                    return false;
                }

                // The IsAllUnitsSupported check above has already ensured both lists are null or
                // both are non-null, so after this line both are non-null and their Count can be
                // read.
                if (license.SupportedUnits == null && SupportedUnits == null)
                {
                    return true;
                }
                if (license.SupportedUnits.Count != SupportedUnits.Count)
                {
                    return false;
                }
                // Order is ignored: ["a","b"] equals ["b","a"] because the counts match and each
                // unit here is found in the other list.
                foreach (string str in SupportedUnits)
                {
                    if (!license.SupportedUnits.Contains(str))
                    {
                        return false;
                    }
                }
                return true;
            }
            // A non-FENROBEXServerLicense object falls back to reference equality.
            return base.Equals(obj);
        }

        /// <summary>
        /// ServerVersion must be set before this is called, since its hash is taken directly.
        /// </summary>
        public override int GetHashCode()
        {
            return ServerVersion.GetHashCode() ^ SupportScatters.GetHashCode() ^ LicenseType.GetHashCode();
        }
    }
}
