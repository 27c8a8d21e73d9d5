/*
 * Loads, checks and serves the server's license as a single shared instance created by the static
 * constructor. Init first builds a fingerprint of this machine from the processor ID and the C:
 * volume serial number, then ReadLicenseFile decrypts and parses the license file, checks it
 * against that fingerprint and the server version, and fills _license, _licenseType and
 * _licenseStatus. Local machine servers fall back to a built-in Express license, while enterprise
 * servers are left Unknown, Invalid or NotInstalled. Other managers ask ValidateRecord, Validate,
 * IsUnitSupported and the feature flags, which all read those three fields. SetLicense replaces
 * the file and reruns Init, and a base-service operation calls RefreshLicense each minute to catch
 * expiry.
 */
using FENROBEX.CommonTask;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Permissions;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.License;
using FENROBEX.Data.License.Common;
using FENROBEX.Data.License.PushServer;
using FENROBEX.Data.License.Enums;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Security.License;
using FENROBEX.Server.Common.GlobalConfigurations;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;
using System.Timers;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Reflection;
using System.Security.AccessControl;
using System.Security.Principal;
using Microsoft.VisualBasic.Devices;
using System.Threading;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using TelroLor;
using Version = System.Version;

namespace FENROBEX.Server.Managers.License
{
    public class FENROBEXLicenseManager : FENROBEXService
    {
        /// <summary>
        /// File name of the installed license inside LicenseDirectory. LicenseFilePath joins the
        /// two, and both SetLicense and ReadLicenseFile use that path.
        /// </summary>
        private const string LICENSE_FILE_NAME = "FENROBEXLicenseFile.lcn";
        /// <summary>
        /// Prefix of the temporary file GetTempLicenseFilePath builds, for example
        /// "FENROBEXLicenseFile_TEMP" + a new Guid + ".lcn", so each call gets a name that cannot
        /// clash with the real file.
        /// </summary>
        private const string LICENSE_FILE_NAME_TEMP = "FENROBEXLicenseFile_TEMP";
        private const string LICENSE_FILE_EXTENSION = "lcn";
        /// <summary>
        /// Minimum gap after LicenseResetUpdtaeStatuses before IsLicenseUpdateNeeded opens a new
        /// update window.
        /// </summary>
        private readonly PQZTimeSpan TIME_DURATION_BETWEEN_LICENSE_UPDATES = PQZTimeSpan.FromMinutes(1);

        // service settings:
        private const string SETUP_FILE = "Service.exe";
        /// <summary>
        /// Relative to the directory of the executing assembly. DoSetup joins this folder with
        /// SETUP_FILE to find the executable it starts.
        /// </summary>
        private const string SETUP_FOLDER = @"Managers\License\Setup";

        private static ConfigurationParameterBase _gatewayConfiguration = new CustomConfiguration(CustomConfigurationEnum.Gateway, FENROBEXType.STRING);

        /// <summary>
        /// Name prefixes matched with StartsWith in RemoveUnlicencedParameters: MULTI for harmonic
        /// and phase-angle groups, STD for the single-value groups.
        /// </summary>
        private const string MULTI = "MULTI_STD_";
        private const string STD = "STD_";

        /// <summary>
        /// Assigned once by the static constructor, so Instance is non-null from the first access
        /// onward. It holds no license until Init runs.
        /// </summary>
        private static FENROBEXLicenseManager _instance = null;
        /// <summary>
        /// Starts as NotInstalled and is set by ReadLicenseFile, SetLicenseFor* and RefreshLicense.
        /// ValidateRecord, Validate, IsLicenseInstalled and IsComponentAllowed all branch on it.
        /// </summary>
        private LicenseStatus _licenseStatus = LicenseStatus.NotInstalled;
        /// <summary>
        /// Effective type used for permission decisions. It can differ from the file's type, for
        /// example when an expired LocalMachinePro file on a local machine server is downgraded to
        /// LocalMachineExpress.
        /// </summary>
        private FENROBEXLicenseType _licenseType;
        /// <summary>
        /// Type as read from the file. CheckIfNotEqualAndSetLicense reports it when the same
        /// license is offered again. The constructor starts it at LocalMachineExpress.
        /// </summary>
        private FENROBEXLicenseType _fileLicenseType;
        /// <summary>
        /// This machine's fingerprint, built by BuildSecretCode during Init. Every license read or
        /// set must carry an equal code, and GetServerSecretCode and GetLicenseFileAndSecretCode
        /// export it.
        /// </summary>
        private FENROBEXSecretCode _secretCode;
        /// <summary>
        /// Active license. It is either the parsed file or a default built in code. On a local
        /// machine server every ReadLicenseFile path sets it. On an enterprise server it stays
        /// unset when no valid file has been read, and the members that dereference it directly
        /// need it set.
        /// </summary>
        private FENROBEXLicenseFile _license;
        /// <summary>
        /// Taken in read mode by GetServerLicense and GetLicenseFileString around their reads of
        /// _license.
        /// </summary>
        private ReaderWriterLockSlim _lock;
        /// <summary>
        /// Raised by RefreshLicense on a non-local server whenever it finds the loaded license
        /// expired. Because nothing is reset, it fires again on each one-minute run while the
        /// license stays expired.
        /// </summary>
        public event EventHandler LicenseExpired;

        
        /// <summary>
        /// Gets a value indicating whether [use management allowed].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [use management allowed]; otherwise, <c>false</c>.
        /// </value>
        public bool UserManagementAllowed
        {
            get
            {
                // Only EnterpriseService permits user management. The property reads _license
                // directly, so a license must be loaded first.
                return _license.ServerLicense.LicenseType == FENROBEXLicenseType.EnterpriseService;
            }
        }

        internal bool SupportSessionManagement()
        {
            // Session management is available for every type except LocalMachineExpress and
            // Unknown. The type is taken from the loaded license, not from _licenseType.
            return _license.ServerLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress 
            && _license.ServerLicense.LicenseType != FENROBEXLicenseType.Unknown;
        }

        /// <summary>
        /// Gets a value indicating whether [support sq lserver].
        /// </summary>
        public bool SupportSQLServers
        {
            get
            {
                // SQL servers are supported by EnterpriseService and LocalMachinePro only. The
                // Express default and Unknown licenses get false.
                return _license.ServerLicense.LicenseType == FENROBEXLicenseType.EnterpriseService
                    || _license.ServerLicense.LicenseType == FENROBEXLicenseType.LocalMachinePro;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [support configuration of database on create component].
        /// </summary>
        public bool SupportConfigurationOfDBOnCreateComponent
        {
            get
            {
                // Same pair of types as SupportSQLServers, checked on the loaded license's own
                // type.
                return _license.ServerLicense.LicenseType == FENROBEXLicenseType.EnterpriseService
                    || _license.ServerLicense.LicenseType == FENROBEXLicenseType.LocalMachinePro;
            }
        }


        /// <summary>
        /// Sets up the lock, the initial file type and the update-throttle state. No license is
        /// read here; that waits for Init.
        /// </summary>
        private FENROBEXLicenseManager()
            : base(FENROBEXServiceType.LicenseManager.ToString())
        {
            _lock = new ReaderWriterLockSlim();
            _fileLicenseType = FENROBEXLicenseType.LocalMachineExpress;

            // Registers RefreshLicense with the base service under operation id 1 with a
            // one-minute interval, so expiry is noticed within about a minute of the license's
            // end.
            AddOperation(1, RefreshLicense, PQZTimeSpan.FromMinutes(1), false);
            // MinValue makes the first elapsed-time test in IsLicenseUpdateNeeded exceed the
            // one-minute gap at once.
            _lastUpdatedTime = PQZDateTime.MinValue;
            _isUpdateInProcess = false;

        }

        static FENROBEXLicenseManager()
        {
            // The static constructor runs once before the first use of the type, so exactly one
            // manager exists per process.
            _instance = new FENROBEXLicenseManager();
        }

        /// <summary>
        /// Gets the instance.
        /// </summary>
        /// <value>
        /// The instance.
        /// </value>
        public static FENROBEXLicenseManager Instance
        {
            get
            {
                return _instance;
            }
        }

        /// <summary>
        /// Gets the license status.
        /// </summary>
        /// <value>
        /// The license status.
        /// </value>
        public LicenseStatus LicenseStatus
        {
            get
            {
                return _licenseStatus;
            }
        }

        /// <summary>
        /// Initiates the server type.
        /// </summary>
        public void InitiateServerType()
        {
        }

        /// <summary>
        /// Inits this instance.
        /// </summary>
        public override void Init()
        {
            // Order matters. ReadLicenseFile validates through ValidateSecretCode, which compares
            // against _secretCode, so the fingerprint must exist first. Culture should also be set
            // before this call, since it is copied into the code here.
            BuildSecretCode();
            ReadLicenseFile();

            // Publishes the outcome globally. Only the Valid and Expired statuses count as
            // installed.
            FENROBEXGlobalConfigurations.Instance.IsLicenseInstalled = IsLicenseInstalled();
        }

        public override bool IsManagerCanRunWithoutLicense
        {
            get
            {
                // Constant true: the license manager is allowed to run even when no license is
                // installed.
                return true;
            }
        }

        /// <summary>
        /// Validates the record.
        /// </summary>
        /// <param name="record">The record.</param>
        /// <returns></returns>
        public LicenseResult ValidateRecord(FENROBEXRecordBase record)
        {
            // if operation support record
            OperationRequestRecord operationRecord = record as OperationRequestRecord;
            // Requests for None, RestoreFactoryDefaultConfiguraitons and DeleteLicense return
            // before any license check, so they pass even when no license is loaded.
            if (operationRecord != null)
            {
                if (!IsLicenseRequiredForRequestRecord(operationRecord))
                {
                    return LicenseResult.NoNeedForLicenseRequested;
                }
            }

            // if there is no license file
            if (_license == null)
            {
                // On a local machine server _license is always set after Init, so this refusal
                // mainly applies to enterprise servers that have no valid file.
                return LicenseResult.LicenseInvalid;
            }

            // For EnterpriseService, only the Valid status continues on to the record and
            // operation checks below. Every other known status maps straight to a result.
            if (_licenseType == FENROBEXLicenseType.EnterpriseService)
            {
                // An unlisted status value reaches the default case and throws
                // NotSupportedException.
                switch (_licenseStatus)
                {
                    case LicenseStatus.Valid:
                        break;

                    case LicenseStatus.NotInstalled:
                        return LicenseResult.LicenseInvalid;

                    case LicenseStatus.Invalid:
                        return LicenseResult.LicenseInvalid;

                    case LicenseStatus.Expired:
                        return LicenseResult.LicenseExpired;

                    case LicenseStatus.NoMaintanence:
                        return LicenseResult.LicenseNoMaintanence;

                    default:
                        throw new NotSupportedException();
                }
            }
            else if (_licenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                // Any other non-Express type, including Unknown and LocalMachinePro, returns here
                // without record or operation checks. NoMaintanence still counts as OK for these
                // types.
                switch (_licenseStatus)
                {
                    case LicenseStatus.Valid:
                        return LicenseResult.LicenseOK;

                    case LicenseStatus.NotInstalled:
                        return LicenseResult.LicenseInvalid;

                    case LicenseStatus.Invalid:
                        return LicenseResult.LicenseInvalid;

                    case LicenseStatus.Expired:
                        return LicenseResult.LicenseExpired;

                    case LicenseStatus.NoMaintanence:
                        return LicenseResult.LicenseOK;
                }
            }

            // if record not supported
            if (!IsSupportRecrodType(record.RecordType))
            {
                return LicenseResult.LicenseNotPermitted;
            }

            // if operation not supported
            if (operationRecord != null)
            {
                // Only the map operations listed in IsSupportOperation can be refused here.
                if (!IsSupportOperation(operationRecord.OperationType))
                {
                    return LicenseResult.LicenseNotPermitted;
                }
            }

            return LicenseResult.LicenseOK;
        }

        /// <summary>
        /// Do the setup.
        /// </summary>
        public void DoSetup()
        {
            // Starts <assembly dir>\Managers\License\Setup\Service.exe and blocks the calling
            // thread, polling every 250 ms, until that process exits.
            Process process = Process.Start(Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), SETUP_FOLDER, SETUP_FILE));
            while (!process.HasExited)
            {
                Thread.Sleep(250);
            }
        }

        /// <summary>
        /// Determines whether [has license file].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [has license file]; otherwise, <c>false</c>.
        /// </returns>
        public bool IsLicenseInstalled()
        {
            // Valid and Expired count as installed. NotInstalled, Invalid, NoMaintanence and any
            // other status count as not installed.
            switch (_licenseStatus)
            {
                case LicenseStatus.Valid:
                    return true;

                case LicenseStatus.Expired:
                    return true;

                case LicenseStatus.NotInstalled:
                    return false;

                case LicenseStatus.Invalid:
                    return false;

                default:
                    return false;
            }
        }

        public string GetServerSecretCode()
        {
            // Serializes this machine's fingerprint with the current FENROBEX license file
            // version, then encrypts the XML with the Version1 TripleDES scheme.
            var operationResult = LicenseXMLUtility.SecretCodeXML(_secretCode, ProductType.FENROBEX, false, LicenseGlobals.CurrentLicenseFileVersionFENROBEX); 
            return LicenseSecurityUtils.EncryptLicenseData(operationResult, LicenseVersionEnum.Version1_TripleDES);
        }

        /// <summary>
        /// Sets the license, with all the checks of SetLicense, when it differs from the installed
        /// license file. The same license again returns false with the installed file's type.
        /// </summary>
        public bool CheckIfNotEqualAndSetLicense(string licenseAndSercretEncrypt, out FENROBEXLicenseType newLicenseType)
        {
            // Compares the raw stored text with the offered text. Any difference at all, even
            // whitespace, is treated as a new license and goes through the full SetLicense checks.
            if (File.Exists(LicenseFilePath) && File.ReadAllText(LicenseFilePath) == licenseAndSercretEncrypt)
            {
                newLicenseType = FileLicenseType;
                return false;
            }

            newLicenseType = SetLicense(licenseAndSercretEncrypt);
            return true;
        }

        /// <summary>
        /// Sets the license.
        /// </summary>
        /// <param name="licenseAndSercretEncrypt">The encrypted license and secret code.</param>
        /// <exception cref="FENROBEX.Data.Exceptions.ErrorException">
        /// </exception>
        public FENROBEXLicenseType SetLicense(string licenseAndSercretEncrypt)
        {
            LicenseFileBase licenceFile = null;
            FENROBEXLicenseType license = FENROBEXLicenseType.Unknown;
            // The decrypted XML is parsed as a PushServer product on push servers and as FENROBEX
            // on every other server type.
            string operationResult = LicenseSecurityUtils.DecryptLicenseData(licenseAndSercretEncrypt); 

            ProductType productType = ProductType.FENROBEX;
            if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.PushServer)
            {
                productType = ProductType.PushServer;
            }
            SecretCodeAndLicenseFile secretCodeAndLicenseFile = LicenseXMLUtility.XMLToSecretCodeAndLicenseFile(operationResult, productType);
            licenceFile = secretCodeAndLicenseFile.LicenseFile;

            // Both parts must be present after parsing. A missing code or file throws
            // InvalidInformation before any type check.
            if (secretCodeAndLicenseFile.SecretCode == null || licenceFile == null || licenceFile == null)
            {
                throw new ErrorException(PQZStatus.InvalidInformation, "invalid license file");
            }

            FENROBEXApplicationType serverType = FENROBEXGlobalConfigurations.Instance.ServerType;
            // Only QscadaServer and PushServer are handled here. For any other server type the
            // switch is skipped, and the method returns Unknown if the secret code matches.
            switch (serverType)
            {
                case FENROBEXApplicationType.QscadaServer:
                    FENROBEXLicenseFile localLicense = secretCodeAndLicenseFile.LicenseFile as FENROBEXLicenseFile;
                    if (localLicense == null)
                    {
                        throw new ErrorException(PQZStatus.InvalidInformation, "invalid license file");
                    }
                    if (localLicense.ServerLicense == null)
                    {
                        throw new ErrorException(PQZStatus.InvalidInformation, "invalid license file");
                    }
                    // The license's ServerVersion must be at least the running server's short
                    // version. For example, a 5.0 license on a 5.1 server throws InvalidLicense,
                    // while a 5.2 license is accepted.
                    if (localLicense.ServerLicense.ServerVersion < FENROBEXGlobalConfigurations.Instance.ServerShortVersion)
                    {
                        throw new ErrorException(PQZStatus.InvalidLicense, "license version is older");
                    }
                    license = localLicense.ServerLicense.LicenseType;
                    break;

                case FENROBEXApplicationType.PushServer:
                    if (!(secretCodeAndLicenseFile.LicenseFile is PushServerFile))
                    {
                        throw new ErrorException(PQZStatus.InvalidInformation, "invalid license file");
                    }
                    // Push server files carry no server license, so they are always reported as
                    // EnterpriseService.
                    license = FENROBEXLicenseType.EnterpriseService;
                    break;
            }

            // The code must equal the fingerprint Init built for this machine. A license issued
            // for another machine stops here, before anything on disk changes.
            if (!ValidateSecretCode(secretCodeAndLicenseFile.SecretCode as FENROBEXSecretCode))
            {
                throw new ErrorException(PQZStatus.INVALID_SECRET_CODE, "wrong secret code");
            }


            // already validated successfully, save license:
            // delete previous license file if exists
            try
            {
                // The old file is removed before the new one is written. If removal fails, an
                // ErrorException with NotFoundPermissions or Exception status is thrown and
                // nothing new is written.
                if (File.Exists(LicenseFilePath))
                {
                    File.Delete(LicenseFilePath);
                }
            }
            // there is not enough permissions to delete the license file
            catch (UnauthorizedAccessException)
            {
                throw new ErrorException(PQZStatus.NotFoundPermissions, "fail to delete existing license");
            }
            catch (Exception)
            {
                throw new ErrorException(PQZStatus.Exception, "fail to delete existing license");
            }
            // save license file
            using (var fs = File.Open(LicenseFilePath, FileMode.OpenOrCreate))
            using (var writer = new StreamWriter(fs))
            {
                // Stores the encrypted text exactly as received, which lets a later
                // CheckIfNotEqualAndSetLicense detect the same license by plain text comparison.
                writer.Write(licenseAndSercretEncrypt);
            }

            // reset license manager
            Init();

            // add ACLs
            try
            {
                // set directory permissions
                DirectoryInfo directoryInfo = new DirectoryInfo(FENROBEXGlobalConfigurations.Instance.LicenseDirectory);
                // Grants BuiltinUsers Modify on the directory (inherited by children) and on the
                // file. This runs after Init, so the new license is already active, and any
                // failure here is silently ignored.
                DirectorySecurity directorySecurity = directoryInfo.GetAccessControl();
                directorySecurity.AddAccessRule(new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.Modify,
                    InheritanceFlags.ContainerInherit | InheritanceFlags.ObjectInherit,
                    PropagationFlags.NoPropagateInherit,
                    AccessControlType.Allow));
                directoryInfo.SetAccessControl(directorySecurity);

                // set file permissions
                FileInfo fileInfo = new FileInfo(LicenseFilePath);

                FileSecurity fileSecurity = fileInfo.GetAccessControl();
                fileSecurity.AddAccessRule(
                    new FileSystemAccessRule(
                    new SecurityIdentifier(WellKnownSidType.BuiltinUsersSid, null),
                    FileSystemRights.Modify, AccessControlType.Allow));
                fileInfo.SetAccessControl(fileSecurity);
            }
            catch (Exception)
            { }
            // Returns the type derived from the file, not the effective _licenseType that Init
            // settled on. On a local machine server an EnterpriseService file is reported as
            // EnterpriseService here, while Init falls back to LocalMachineExpress.
            return license;
        }

        public FENROBEXServerLicense GetServerLicense()
        {
            FENROBEXServerLicense license = null;
            try
            {
                // Returns null when no license is loaded, so callers such as
                // RemoveUnlicencedParameters must only run once a license is present.
                _lock.EnterReadLock();
                if (_license != null)
                {
                    license = _license.ServerLicense;
                }
            }
            finally
            {
                _lock.ExitReadLock();
            }
            return license;
        }

        /// <summary>
        /// Gets the license file string.
        /// </summary>
        /// <returns></returns>
        public string GetLicenseFileString()
        {
            string license = string.Empty;
            try
            {
                _lock.EnterReadLock();
                if (_license != null)
                {
                    // Exports only the license part, always as the FENROBEX product, with no
                    // secret code. Returns an empty string when nothing is loaded.
                    license = LicenseXMLUtility.LicenseFileToXML(_license, ProductType.FENROBEX);
                }
            }
            finally
            {
                _lock.ExitReadLock();
            }
            return license;
        }
        /// <summary>
        /// Gets the license file string.
        /// </summary>
        /// <returns></returns>
        public string GetLicenseFileAndSecretCode()
        {
            // Packs the fingerprint and the loaded license together, encrypted in the same scheme
            // that SetLicense decrypts. This method does not take the lock.
            return LicenseSecurityUtils.EncryptLicenseData(LicenseXMLUtility.SecretCodeAndLicenseFileToXML(new SecretCodeAndLicenseFile(_secretCode, _license), ProductType.FENROBEX, false), LicenseVersionEnum.Version1_TripleDES);
        }

        public bool IsSupportRecrodType(RecordType recrod)
        {
            // Every record type is accepted, so the record-type check in ValidateRecord never
            // refuses.
            return true;
        }

        public bool IsSupportOperation(OperationType operation)
        {
            // The four map operations all depend on the ShowComponentsOnMap flag. Every other
            // operation is allowed.
            switch (operation)
            {
                case OperationType.ShowComponentOnMap:
                    return _license.ServerLicense.ShowComponentsOnMap;
                case OperationType.RemoveComponentOnMap:
                    return _license.ServerLicense.ShowComponentsOnMap;
                case OperationType.UpdateComponetLocationOnMap:
                    return _license.ServerLicense.ShowComponentsOnMap;
                case OperationType.UpdateComponentColorIconOnMap:
                    return _license.ServerLicense.ShowComponentsOnMap;
                default:
                    return true;
            }
        }

        public bool IsSupportAddOn(FENROBEXAddOnLicense addOn)
        {
            // The global check runs first. When it is false, the && stops evaluation and _license
            // is not read.
            return FENROBEXGlobalConfigurations.Instance.IsServerIsLocalOrLicenseIsValid() && _license.IsAddonLicensed(addOn);
        }

        /// <summary>
        /// Determines whether the specified unit type is supported.
        /// </summary>
        /// <param name="unitType">Type of the unit.</param>
        /// <returns></returns>
        public bool IsUnitSupported(string unitType)
        {
            // Some unit types depend on a shared entry rather than their own name. Fusion7000,
            // Fusion8000 and QGUARDTransmission need "Pure" in SupportedUnits, and Q800 needs
            // "SEL", unless all units are supported.
            if (unitType == ComponentUnitTypeEnum.Fusion7000.ToString()
                || unitType == ComponentUnitTypeEnum.Fusion8000.ToString()
                || unitType == ComponentUnitTypeEnum.QGUARDTransmission.ToString())
            {
                if (_license.ServerLicense.IsAllUnitsSupported || _license.ServerLicense.SupportedUnits.Contains("Pure"))
                {
                    return true;
                }
                return false;
            }
            else if (unitType == ComponentUnitTypeEnum.Q800.ToString())
            {
                if (_license.ServerLicense.IsAllUnitsSupported || _license.ServerLicense.SupportedUnits.Contains("SEL"))
                {
                    return true;
                }
                return false;
            }

            ComponentUnitTypeEnum value;
            // Other known enum names need their own name in SupportedUnits. A string that does not
            // parse as ComponentUnitTypeEnum is always allowed; for example, "Foo" returns true
            // and "Q800" follows the branch above.
            if (_license.ServerLicense.IsAllUnitsSupported
                || _license.ServerLicense.SupportedUnits.Contains(unitType)
                || !Enum.TryParse(unitType, out value))
            {
                return true;
            }

            return false;
        }
        public bool CanStartManager()
        {
            // A local machine server may always start the manager. Otherwise only an effective
            // EnterpriseService license permits it.
            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
            {
                return true;
            }

            return _licenseType == FENROBEXLicenseType.EnterpriseService;
        }

        public int MaxNumberOfDorratorAutoFetchingComponents
        {
            get
            {
                // Both limits read _license directly, so they need a loaded license. Validate
                // compares component counts against them.
                return _license.ServerLicense.MaxNumberOfDorratorAutoFetchingComponents;
            }
        }

        public int MaxNumberOfNonDorratorAutoFetchingComponents
        {
            get
            {
                return _license.ServerLicense.MaxNumberOfNonDorratorAutoFetchingComponents;
            }
        }


        /// <summary>
        /// Filters the caller's list in place; the ref is never reassigned. Apart from the
        /// phase-angle groups, each feature check skips Express licenses, so Express keeps those
        /// parameter groups and gets renamed instead.
        /// </summary>
        public void RemoveUnlicencedParameters(ref List<ParameterOfUnit> standardParameters)
        {
            FENROBEXServerLicense serverLicense = GetServerLicense();

            if (!serverLicense.ActivePowerHarmonicsSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.ActivePowerHarmonics_W));
            }

            if (!serverLicense.ApparentPowerHarmonicsSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.ApparentPowerHarmonics_VA));
            }

            if (!serverLicense.ReactivePowerHarmonicsSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.ReactivePowerHarmonics_VAr));
            }

            // Unlike the other checks, phase-angle groups are removed for every license type,
            // Express included, whenever the angles flag is off.
            if (!serverLicense.SpectrumParametersAnglesSupport)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.PhaseAngleFromX00MS));
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.PhaseAngleFromP00MS));
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(MULTI + Group.PhaseAngleFromST00MS));
            }

            if (!serverLicense.CBCFrequencySupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(STD + Group.CBCFrequency));
            }

            if (!serverLicense.CrestFactorSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(STD + Group.CRESTF));
            }

            if (!serverLicense.KFactorSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(STD + Group.KF));
            }

            if (!serverLicense.SequenceSupport &&
                serverLicense.LicenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(STD + Group.ZSEQ));
                standardParameters.RemoveAll(p => p.ParameterName.StartsWith(STD + Group.NSEQ));
            }

            // For Express, "511" in a name becomes "50" except in IHRMSB names. Replace changes
            // every occurrence, so "X_511" becomes "X_50".
            if (serverLicense.LicenseType == FENROBEXLicenseType.LocalMachineExpress)
            {
                foreach (var param in standardParameters
                    .Where(x => x.ParameterName.Contains("511")))
                {
                    if (!param.ParameterName.Contains("IHRMSB"))
                    {
                        param.ParameterName = param.ParameterName.Replace("511", "50");
                    }
                }
            }
        }

        public string GetCustomerNameFromLicense()
        {
            // Returns the customer company from the loaded license, or an empty string when there
            // is no license or no customer info.
            if (_license != null
            && _license.CustomerInfo != null)
            {
                return _license.CustomerInfo.CustomerCompany;
            }

            return string.Empty;
        }
        /// <summary>
        /// Only deletes the file. The loaded license and status stay in memory until Init or
        /// UpdateLicense rereads the file.
        /// </summary>
        public void DeleteLicnese()
        {
            try
            {
                // delete license file
                if (File.Exists(LicenseFilePath))
                {
                    File.Delete(LicenseFilePath);
                }
            }
            catch (UnauthorizedAccessException)
            {
                // there is not enough permissions to delete the license file
                throw new ErrorException(PQZStatus.NotFoundPermissions, "fail to delete existing license");
            }
            catch (Exception)
            {
                throw new ErrorException(PQZStatus.Exception, "fail to delete existing license");
            }
        }

        /// <summary>
        /// Creates the license directory if missing. If the license file exists, it is moved to a
        /// unique temporary name and back after one second; otherwise an empty temporary file is
        /// created and deleted. Returns true if every step succeeded and false on any exception,
        /// possibly with the file left under its temporary name.
        /// </summary>
        public bool ReanemLicense()
        {
            try
            {
                string tempFilePath = GetTempLicenseFilePath(); ;

                if (!Directory.Exists(FENROBEXGlobalConfigurations.Instance.LicenseDirectory))
                {
                    Directory.CreateDirectory(FENROBEXGlobalConfigurations.Instance.LicenseDirectory);
                }

                if (File.Exists(LicenseFilePath))
                {
                    File.Move(LicenseFilePath, tempFilePath);
                    System.Threading.Thread.Sleep(1000);
                    File.Move(tempFilePath, LicenseFilePath);
                }
                else
                {
                    using (File.Create(tempFilePath))
                    { }
                    File.Delete(tempFilePath);
                }

                return true;
            }
            catch (Exception)
            { }

            return false;
        }
        public bool IsLicenseUpdateNeeded()
        {
            // A window opens only for non-Express types, when no update is pending and more than
            // one minute has passed since the last reset. For example, after a reset a check 30
            // seconds later returns false and one two minutes later returns true.
            if (_licenseType != FENROBEXLicenseType.LocalMachineExpress 
                && !_isUpdateInProcess
                && (PQZDateTime.UtcNowTelroLor - _lastUpdatedTime) > TIME_DURATION_BETWEEN_LICENSE_UPDATES)
            {
                // Marks an update as pending and arms a ten-minute timer. If
                // LicenseResetUpdtaeStatuses is never called, OnTimedEvent clears the flag, so the
                // window can reopen after ten minutes.
                _isUpdateInProcess = true;

                _licenseUpdateTimer = new System.Timers.Timer();
                _licenseUpdateTimer.Elapsed += new System.Timers.ElapsedEventHandler(OnTimedEvent);
                _licenseUpdateTimer.Interval = TimeSpan.FromMinutes(10).TotalMilliseconds;
                _licenseUpdateTimer.Enabled = true;
                _licenseUpdateTimer.Start();

                return true;
            }

            return false;
        }

        /// <summary>
        /// Reloads the license file that another process replaced (OperationType.SyncLicense) and
        /// refreshes the installed flag, as Init does; the secret code built by Init stays.
        /// </summary>
        public void UpdateLicense()
        {
            // Does not rebuild _secretCode, so the reread file is still checked against the
            // fingerprint from the last Init.
            ReadLicenseFile();
            FENROBEXGlobalConfigurations.Instance.IsLicenseInstalled = IsLicenseInstalled();
        }

        public void LicenseResetUpdtaeStatuses()
        {
            // Records the completion time, so the next window opens only after
            // TIME_DURATION_BETWEEN_LICENSE_UPDATES. It also cancels the fallback timer.
            _lastUpdatedTime = PQZDateTime.UtcNowTelroLor;
            _isUpdateInProcess = false;

            if (_licenseUpdateTimer != null)
            {
                _licenseUpdateTimer.Stop();
                _licenseUpdateTimer.Dispose();
                _licenseUpdateTimer = null;
            }
        }

        /// <summary>
        /// Copied into _secretCode.Culture by BuildSecretCode. A value set after Init does not
        /// reach the fingerprint until Init runs again.
        /// </summary>
        public string Culture { get; set; }



        #region Private Members

        /// <summary>
        /// Returns the effective license type, the same value as GetLicenseType, not the
        /// application server type from the global configuration.
        /// </summary>
        public FENROBEXLicenseType ServerType
        {
            get
            {
                return _licenseType;
            }
        }
        public FENROBEXLicenseType FileLicenseType
        {
            get
            {
                return _fileLicenseType;
            }
        }

        public System.Guid LicenseID
        {
            get
            {
                // Reads _license directly, so a license must be loaded.
                return _license.ServerLicense.LicenseID;
            }
        }

        public bool IsExpressLicenseDueToEnterprisesService { get; set; }

        private string LicenseFilePath
        {
            get
            {
                return Path.Combine(FENROBEXGlobalConfigurations.Instance.LicenseDirectory, LICENSE_FILE_NAME);
            }
        }

        private string GetTempLicenseFilePath()
        {
            // Example: <LicenseDirectory>\FENROBEXLicenseFile_TEMP + a new Guid + .lcn, unique on
            // every call.
            return Path.Combine(FENROBEXGlobalConfigurations.Instance.LicenseDirectory, LICENSE_FILE_NAME_TEMP + Guid.NewGuid().ToString() + "." + LICENSE_FILE_EXTENSION);
        }

        private void RefreshLicense()
        {
            try
            {
                // Runs every minute via the operation registered in the constructor. Any exception
                // is logged instead of propagated.
                if ((_license != null) && (_license.IsLicenseExpired()))
                {
                    if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                    {
                        // On a local machine server the expired license is swapped for the Express
                        // default, but its expiry date is carried over. _licenseStatus and
                        // _licenseType are not changed here.
                        DateTime expiredDate = _license.ExpiredDate;
                        _license = GetDefaultLicenseSettingsForExpress();
                        _license.ExpiredDate = expiredDate;
                    }
                    else
                    {
                        // On other servers the license object stays and only the status changes.
                        // Because the status is Expired, ValidateRecord and Validate then refuse
                        // requests for non-Express types.
                        _licenseStatus = LicenseStatus.Expired;

                        if (LicenseExpired != null)
                        {
                            LicenseExpired(this, EventArgs.Empty);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.Message, EventLogEntryType.Error);
            }
        }

        private void ReadLicenseFile()
        {
            string licenseFilePath = LicenseFilePath;
            if (File.Exists(licenseFilePath))
            {
                try
                {
                    // Five outcomes are possible: missing file, empty file, exception while
                    // decrypting or parsing, failed validation, or success. On a local machine
                    // server every failure leaves the Express default in place.
                    string fileAllTextAsString = File.ReadAllText(licenseFilePath);
                    if (!string.IsNullOrEmpty(fileAllTextAsString))
                    {
                        string decryptedLicenseFileXML = LicenseSecurityUtils.DecryptLicenseData(fileAllTextAsString);
                        ProductType productType = ProductType.FENROBEX;
                        if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.PushServer)
                        {
                            productType = ProductType.PushServer;
                        }
                        SecretCodeAndLicenseFile secretCodeAndLicenseFile = LicenseXMLUtility.XMLToSecretCodeAndLicenseFile(decryptedLicenseFileXML, productType);

                        WriteMessageLog("License:  Start to validate", EventLogEntryType.Information);

                        // ValidateLicense checks the fingerprint and then the version or file kind
                        // for the server type. Only a pass reaches the per-server setup methods.
                        if (ValidateLicense(secretCodeAndLicenseFile))
                        {
                            WriteMessageLog("License: validate successfully", EventLogEntryType.Information);

                            // Set license for local machine or enterprise service
                            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                            {
                                SetLicenseForLocalMachine(secretCodeAndLicenseFile);
                            }
                            else
                            {
                                SetLicenseForEnterprise(secretCodeAndLicenseFile);
                            }
                        }
                        else
                        {
                            WriteMessageLog("License:  Failed to validate", EventLogEntryType.Error);
                            // If Express clear the license and set default license parametrs
                            if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                            {
                                // A file for the wrong machine or an older version on a local
                                // machine server still yields a working Express license with Valid
                                // status.
                                _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                                _license = GetDefaultLicenseSettingsForExpress();
                                _licenseStatus = LicenseStatus.Valid;
                            }
                            else
                            {
                                // On an enterprise server, a failed validation marks the status
                                // Invalid and the type Unknown. _license and _fileLicenseType are
                                // left unchanged.
                                _licenseType = FENROBEXLicenseType.Unknown;
                                _licenseStatus = LicenseStatus.Invalid;
                            }
                        }
                    }
                    // license file exists but empty
                    else
                    {
                        WriteMessageLog("License:  license file exists but empty", EventLogEntryType.Error);
                        // If Express clear the license and set default license parametrs
                        if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                        {
                            // An empty file on a local machine server gives Express with
                            // NotInstalled, so IsLicenseInstalled reports false.
                            _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                            _license = GetDefaultLicenseSettingsForExpress();
                            _licenseStatus = LicenseStatus.NotInstalled;
                        }
                        else
                        {
                            // An empty file on an enterprise server changes only the status. The
                            // type and license are left as they were.
                            _licenseStatus = LicenseStatus.Invalid;
                        }
                    }
                }
                catch (Exception ex)
                {
                    WriteMessageLog("License: " + ex.Message, EventLogEntryType.Error);
                    // If Express clear the license and set default license parametrs
                    if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                    {
                        // A decrypt or parse exception is treated like a missing license on both
                        // kinds of server. _fileLicenseType is not changed here.
                        _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                        _license = GetDefaultLicenseSettingsForExpress();
                        _licenseStatus = LicenseStatus.NotInstalled;
                    }
                    else
                    {
                        _licenseType = FENROBEXLicenseType.Unknown;
                        _licenseStatus = LicenseStatus.NotInstalled;
                    }
                }
            }
            else
            {
                WriteMessageLog("License file does not exist", EventLogEntryType.Warning);

                if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer)
                {
                    _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                    _license = GetDefaultLicenseSettingsForExpress();
                    _licenseStatus = LicenseStatus.NotInstalled;
                    // Only the missing-file path resets _fileLicenseType, to Express on a local
                    // machine server and Unknown otherwise.
                    _fileLicenseType = FENROBEXLicenseType.LocalMachineExpress;
                }
                else
                {
                    _licenseType = FENROBEXLicenseType.Unknown;
                    _licenseStatus = LicenseStatus.NotInstalled;
                    _fileLicenseType = FENROBEXLicenseType.Unknown;
                }
            }
        }

        public PQZDateTime GetLicenseExpiredDate()
        {
            if (_license != null)
            {
                // A local machine server with an expired license returns the date cached by
                // SetLicenseForLocalMachine, because _license then holds the Express default.
                if
                    (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer
                && _licenseStatus == LicenseStatus.Expired)
                {
                    return _licenseExpiredDate;
                }
                // A real expiry date on the license wins. If it is MinValue, an Unlimited license
                // reports PQZDateTime.MaxValue and any other license reports a date built from
                // DateTime.MinValue.
                if (_license.ExpiredDate != DateTime.MinValue)
                {
                    return new PQZDateTime(_license.ExpiredDate);
                }
                if (_license != null)
                {
                    if (_license.TimeLimitType == LicenseTimeLimitType.Unlimited)
                    {
                        return PQZDateTime.MaxValue;
                    }

                    return new PQZDateTime(_license.ExpiredDate);
                }
                return PQZDateTime.MinValue;
            }
            return PQZDateTime.MinValue;
        }


        /// <summary>
        /// Cached dates. _licenseExpiredDate is set only for limited enterprise licenses or expired
        /// local Pro licenses. _licenseMaintenanceExpiredDate is set by SetLicenseFor* and when
        /// clamped by the getters.
        /// </summary>
        private PQZDateTime _licenseExpiredDate;
        private PQZDateTime _licenseMaintenanceExpiredDate;

        private void SetLicenseForEnterprise(SecretCodeAndLicenseFile secretCodeAndLicenseFile)
        {
            if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.PushServer)
            {
                // Push servers wrap the push file in a license built in code, so both types are
                // always EnterpriseService.
                _license = CreatePushLicense(secretCodeAndLicenseFile);
                _licenseType = FENROBEXLicenseType.EnterpriseService;
                _fileLicenseType = FENROBEXLicenseType.EnterpriseService;
            }
            else
            {
                _license = secretCodeAndLicenseFile.LicenseFile as FENROBEXLicenseFile;
                _licenseType = _license.ServerLicense.LicenseType;
                _fileLicenseType = _license.ServerLicense.LicenseType;
            }
            // Maintenance is checked against the server's release time. The result only decides
            // between NoMaintanence and Valid below.
            bool isMaintenanceValid = ValidateMaintenance(secretCodeAndLicenseFile);

            // A file that is not Enterprise on an enterprise server is refused. _license still
            // points at it, while the type becomes Unknown.
            if (_licenseType != FENROBEXLicenseType.EnterpriseService)
            {
                _licenseStatus = LicenseStatus.Invalid;
                _licenseType = FENROBEXLicenseType.Unknown;
                return;
            }

            try
            {
                if (_license.FirstActivationTime != DateTime.MinValue)
                {
                    // Clamps the maintenance end to PQZDateTime.MaxValue when it lies beyond that
                    // limit. If AddDays goes past DateTime.MaxValue, it throws, and the catch logs
                    // a warning and leaves the cached dates as they were.
                    if (_license.FirstActivationTime.AddDays(_license.MaintenanceInDays) > PQZDateTime.MaxValue.DateTime)
                    {
                        _licenseMaintenanceExpiredDate = PQZDateTime.MaxValue;
                    }
                    else
                    {
                        _licenseMaintenanceExpiredDate = new PQZDateTime(_license.FirstActivationTime.AddDays((double)_license.MaintenanceInDays));
                    }
                }
                else
                {
                    _licenseMaintenanceExpiredDate = PQZDateTime.MinValue;
                }

                if (_license.TimeLimitType == LicenseTimeLimitType.Limited)
                {
                    _licenseExpiredDate = new PQZDateTime(_license.ExpiredDate);
                }


            }
            catch (Exception ex)
            { WriteMessageLog(ex.ToString(), EventLogEntryType.Warning); }

            // Check license time limitation
            if (_license.IsLicenseExpired())
            {
                WriteMessageLog("Enterpise service: License expired", EventLogEntryType.Warning);
                _licenseStatus = LicenseStatus.Expired;
            }
            else if (!isMaintenanceValid)
            {
                _licenseStatus = LicenseStatus.NoMaintanence;
                WriteMessageLog("Enterpise service: license maintanence expired", EventLogEntryType.Warning);
            }
            else
            {
                _licenseStatus = LicenseStatus.Valid;
            }
        }

        private FENROBEXLicenseFile CreatePushLicense(SecretCodeAndLicenseFile secretCodeAndLicenseFile)
        {
            var license = new FENROBEXLicenseFile(secretCodeAndLicenseFile.LicenseFile);

            license.ServerLicense = new FENROBEXServerLicense(FENROBEXLicenseType.EnterpriseService, new Version(1, 0, 5, 0), 10, 0,
                true, true, true, null, true, 3, 3, false, false, 0, 0, false, false);

            license.ServerLicense.MaxNumberOfDorratorAutoFetchingComponents = 300;


            return license;
        }

        private void SetLicenseForLocalMachine(SecretCodeAndLicenseFile secretCodeAndLicenseFile)
        {
            // A push server on a local machine runs with an EnterpriseService type but the Express
            // default license. _fileLicenseType is left unchanged.
            if (FENROBEXGlobalConfigurations.Instance.ServerType == FENROBEXApplicationType.PushServer)
            {
                _licenseType = FENROBEXLicenseType.EnterpriseService;
                _license = GetDefaultLicenseSettingsForExpress();
                _licenseStatus = LicenseStatus.Valid;
                return;
            }

            FENROBEXLicenseFile licenseFile = secretCodeAndLicenseFile.LicenseFile as FENROBEXLicenseFile;
            _fileLicenseType = licenseFile.ServerLicense.LicenseType;
            bool isMaintenanceValid = ValidateMaintenance(secretCodeAndLicenseFile);

            switch (licenseFile.ServerLicense.LicenseType)
            {
                // A Pro file stays active only while it is neither expired nor past maintenance.
                // Otherwise the dates are cached for the getters and the license drops to the
                // Express default, while the status keeps Expired or NoMaintanence.
                case FENROBEXLicenseType.LocalMachinePro:

                    _license = licenseFile;
                    _licenseType = licenseFile.ServerLicense.LicenseType;
                    _licenseStatus = LicenseStatus.Valid;
                    // License for Local machine was expired
                    if (_license.IsLicenseExpired())
                    {
                        _licenseStatus = LicenseStatus.Expired;
                        _licenseExpiredDate = new PQZDateTime(_license.ExpiredDate);
                        if (_license.FirstActivationTime != DateTime.MinValue)
                        {
                            _licenseMaintenanceExpiredDate = new PQZDateTime(_license.FirstActivationTime.AddDays((double)_license.MaintenanceInDays));
                        }
                        else
                        {
                            _licenseMaintenanceExpiredDate = PQZDateTime.MinValue;
                        }
                        WriteMessageLog("Local service: Proffesional license expired", EventLogEntryType.Warning);

                        _license = GetDefaultLicenseSettingsForExpress();
                        // From here _licenseType is Express with an Expired status. ValidateRecord
                        // therefore applies only the record and operation checks, and Validate
                        // skips its status checks.
                        _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                    }
                    else if (!isMaintenanceValid)
                    {
                        if (licenseFile.FirstActivationTime != DateTime.MinValue)
                        {
                            _licenseMaintenanceExpiredDate = new PQZDateTime(licenseFile.FirstActivationTime.AddDays((double)licenseFile.MaintenanceInDays));
                        }
                        else
                        {
                            _licenseMaintenanceExpiredDate = PQZDateTime.MinValue;
                        }
                        _licenseStatus = LicenseStatus.NoMaintanence;
                        _license = GetDefaultLicenseSettingsForExpress();
                        _licenseType = FENROBEXLicenseType.LocalMachineExpress;

                        WriteMessageLog("Local service: Proffesional license maintanence expired", EventLogEntryType.Warning);
                    }
                    else
                    {
                        _licenseStatus = LicenseStatus.Valid;
                    }

                    break;

                case FENROBEXLicenseType.EnterpriseService:
                    // Enterprise license is not supported for local machine
                    _fileLicenseType = FENROBEXLicenseType.LocalMachineExpress;
                    _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                    _license = GetDefaultLicenseSettingsForExpress();
                    _licenseStatus = LicenseStatus.Valid;
                    break;

                case FENROBEXLicenseType.LocalMachineExpress:
                case FENROBEXLicenseType.Unknown:
                    // Express and Unknown files both yield the built-in Express license with a
                    // Valid status.
                    _licenseType = FENROBEXLicenseType.LocalMachineExpress;
                    _license = GetDefaultLicenseSettingsForExpress();
                    _licenseStatus = LicenseStatus.Valid;
                    break;
            }
        }

        private FENROBEXLicenseFile GetDefaultLicenseSettingsForExpress()
        {
            var tempLicense = new FENROBEXLicenseFile();
            tempLicense.CustomerInfo = new LicenseCustomerInfo("Express@license.example", "Express", string.Empty, string.Empty,
                string.Empty, string.Empty);
            // Express default: LocalMachineExpress type, server version 5.0 and no time limit. The
            // other constructor arguments are positional and taken as they stand.
            tempLicense.ServerLicense = new FENROBEXServerLicense(FENROBEXLicenseType.LocalMachineExpress, new Version(5, 0), 1, 0,
                false, false, false, null, true, 3, 3, false, false, 0, 0, false, false
                );
            tempLicense.TimeLimitType = LicenseTimeLimitType.Unlimited;
            return tempLicense;
        }

        private FENROBEXLicenseFile GetDefaultLicenseSettingsForPuhsServer()
        {
            var tempLicense = new FENROBEXLicenseFile();
            tempLicense.CustomerInfo = new LicenseCustomerInfo("Push@license.example", "Push", string.Empty, string.Empty,
                string.Empty, string.Empty);
            // Like the Express default, but with EnterpriseService type and a limit of 300 for
            // auto-fetching components counted as Dorrator.
            tempLicense.ServerLicense = new FENROBEXServerLicense(FENROBEXLicenseType.EnterpriseService, new Version(5, 0), 10, 0,
                false, false, false, null, true, 3, 3, false, false, 0, 0, false, false);
            tempLicense.ServerLicense.MaxNumberOfDorratorAutoFetchingComponents = 300;
            tempLicense.TimeLimitType = LicenseTimeLimitType.Unlimited;
            return tempLicense;
        }


        private bool IsLicenseRequiredForRequestRecord(OperationRequestRecord requestRecord)
        {
            OperationType operationType = requestRecord.OperationType;
            switch (operationType)
            {
                case OperationType.None:
                case OperationType.RestoreFactoryDefaultConfiguraitons:
                case OperationType.DeleteLicense:
                    // Operations that do not require a license
                    return false;
                default:
                    return true;
            }
        }

        private bool ValidateLicense(SecretCodeAndLicenseFile license)
        {
            // The fingerprint is checked first. A QscadaServer then requires a license version at
            // least equal to the server's. Every other server type, not only PushServer, requires
            // a PushServerFile.
            if (!ValidateSecretCode(license.SecretCode as FENROBEXSecretCode))
            {
                return false;
            }

            if (FENROBEXGlobalConfigurations.Instance.ServerType
                == FENROBEXApplicationType.QscadaServer)
            {
                // The result of the as-cast is dereferenced without a null check. A license file
                // that is not a FENROBEXLicenseFile throws here instead of returning false.
                var localLicense = license.LicenseFile as FENROBEXLicenseFile;

                if (localLicense.ServerLicense.ServerVersion < FENROBEXGlobalConfigurations.Instance.ServerShortVersion)
                {
                    return false;
                }
            }
            else
            {
                if (!(license.LicenseFile is PushServerFile))
                {
                    return false;
                }
            }

            return true;
        }

        private bool ValidateMaintenance(SecretCodeAndLicenseFile license)
        {
            uint maintenanceInDays = license.LicenseFile.MaintenanceInDays;
            DateTime firstActivationTime = license.LicenseFile.FirstActivationTime;

            // Maintenance lapses when the first activation plus the maintenance days falls before
            // this build's release time. For example, activation on day 0 with 365 days and a
            // release on day 400 gives false. A file never activated always passes.
            if (firstActivationTime != DateTime.MinValue
                && firstActivationTime.AddDays(maintenanceInDays) < FENROBEXGlobalConfigurations.Instance.ReleaseTime)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Compares the fingerprint carried by the license against the one built for this machine.
        /// The caller's code is the receiver, so a null code or a failed cast to FENROBEXSecretCode
        /// throws here instead of returning false.
        /// </summary>
        private bool ValidateSecretCode(FENROBEXSecretCode secretCode)
        {
            return secretCode.Equals(_secretCode);
        }

        private void BuildSecretCode()
        {
            try
            {
                string processorID; string processorName;
                GetProcessorIDAndName(out processorID, out processorName);

                string driveSerialNumber = GetDriveSerialNumber();

                // Only this key goes into the code's constructor. Spaces are removed, so a
                // processor ID "BFEB FBFF" and serial "1A2B" give "BFEBFBFF_1A2B". If WMI fails,
                // the parts are empty, giving just "_".
                string key = processorID + "_" + driveSerialNumber;
                key = key.Replace(" ", "");

                Guid serverGuid = FENROBEXGlobalConfigurations.Instance.ServerGuid;

                _secretCode = new FENROBEXSecretCode(key);

                // Descriptive machine details stored on the code alongside the key. If anything in
                // the try throws, the error is logged and _secretCode keeps its earlier value.
                _secretCode.ComputerName = System.Environment.MachineName;
                _secretCode.OperatingSystem = System.Environment.OSVersion.VersionString;
                _secretCode.Is64Bit = Environment.Is64BitOperatingSystem;
                _secretCode.ProcessorCount = Environment.ProcessorCount;
                // Total physical memory in bytes divided by 2^30 gives gibibytes; for example,
                // 17179869184 bytes becomes 16.0.
                _secretCode.PhysicalMemmory = Convert.ToDouble(
                    new ComputerInfo().TotalPhysicalMemory / 1073741824d);
                _secretCode.Culture = Culture;
                _secretCode.CPUName = processorName;
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.Message, EventLogEntryType.Error);
            }
        }

        private void GetProcessorIDAndName(out string processorID, out string processorName)
        {
            processorID = string.Empty;
            processorName = string.Empty;
            try
            {
                processorID = "";

                processorName = "";

                // Queries WMI for every processor. With several processors, the values of the last
                // one returned win. A failure is logged and leaves empty strings.
                ManagementObjectSearcher mcInfo = new ManagementObjectSearcher("SELECT ProcessorId, Name FROM Win32_Processor");

                foreach (ManagementObject queryObj in mcInfo.Get())
                {
                    object idObj = queryObj.GetPropertyValue("ProcessorId");
                    object nameObj = queryObj.GetPropertyValue("Name");

                    if (idObj != null)
                        processorID = idObj.ToString();
                    if (nameObj != null)
                        processorName = nameObj.ToString();
                }
            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.Message, EventLogEntryType.Error);
            }
        }

        private string GetDriveSerialNumber()
        {
            string result = string.Empty;
            try
            {
                // Always reads the volume serial of drive C: through WMI. Returns an empty string
                // if the query fails or the property is null.
                string drive = "C";
                ManagementObject driveInfo = new ManagementObject("win32_logicaldisk.deviceid=\"" + drive + ":\"");

                (driveInfo).Get();

                object driveIDObject = driveInfo.GetPropertyValue("VolumeSerialNumber");

                if (driveIDObject != null)
                    result = driveIDObject.ToString();

            }
            catch (Exception ex)
            {
                WriteMessageLog(ex.Message, EventLogEntryType.Error);
            }

            return result;
        }

        private string GetMacAddress()
        {
            string result = string.Empty;

            // Keeps the non-empty physical address of at least 12 characters whose string hash
            // code is highest. Returns an empty string when no interface qualifies.
            int minHashCode = int.MinValue;
            foreach (var networkInterface in NetworkInterface.GetAllNetworkInterfaces())
            {
                string data = networkInterface.GetPhysicalAddress().ToString();
                if (data.GetHashCode() > minHashCode && !string.IsNullOrEmpty(data) && data.Length >= 12)
                {
                    minHashCode = data.GetHashCode();
                    result = data;
                }
            }

            return result;
        }

        /// <summary>
        /// Update-throttle state shared by IsLicenseUpdateNeeded, LicenseResetUpdtaeStatuses and
        /// OnTimedEvent.
        /// </summary>
        private bool _isUpdateInProcess;
        private PQZDateTime _lastUpdatedTime;
        private System.Timers.Timer _licenseUpdateTimer;

        private void OnTimedEvent(Object source, ElapsedEventArgs e)
        {
            // Fires once, ten minutes after a window opened, unless a reset already disposed the
            // timer. Clearing the flag lets IsLicenseUpdateNeeded open a new window.
            _isUpdateInProcess = false;

            _licenseUpdateTimer.Stop();
            _licenseUpdateTimer.Dispose();
            _licenseUpdateTimer = null;
        }

        #region Validate 

        internal PQZStatus Validate(Guid? objectGuid, SecurityActions securityActions, ConfigurationParameterAndValueContainer operationConfiguration)
        {
            // Non-Express types must have a Valid status; other statuses map to error codes.
            // Express licenses skip the status checks altogether.
            if (_licenseType != FENROBEXLicenseType.LocalMachineExpress)
            {
                switch (_licenseStatus)
                {
                    case LicenseStatus.Valid:
                        break;

                    case LicenseStatus.NotInstalled:
                        return PQZStatus.NoLicense;

                    case LicenseStatus.Invalid:
                        return PQZStatus.InvalidLicense;

                    case LicenseStatus.Expired:
                        return PQZStatus.LICENSE_EXPIRED;

                    default:
                        throw new NotSupportedException();
                }
            }
            PQZStatus status = PQZStatus.OK;

            // Only AutoFetch actions are limited. Every other security action returns OK once the
            // status checks pass.
            if (securityActions == SecurityActions.AutoFetch)
            {
                string unitType = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_UNIT_TYPE);
                bool isAutofetchEnabled = false;
                // If the value is missing, TryGet leaves the flag false. The component is then
                // treated as not auto-fetching and passes.
                operationConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.AutoFetchEnabledForComponent, out isAutofetchEnabled);
                if (unitType == null)
                {
                    return PQZStatus.OK;
                }

                if (!isAutofetchEnabled)
                {
                    return PQZStatus.OK;
                }

                bool isUnitInnerBrand = FENROBEXConfigurationManager.Instance.IsUnitInnerBrand(unitType);

                // Units flagged as investigation are exempt from both the auto-fetch permission
                // and the count limits.
                if (FENROBEXConfigurationManager.Instance.IsUnitInvestigation(unitType))
                {
                    return PQZStatus.OK;
                }

                if (!_license.ServerLicense.IsAutofetchAllowed())
                {
                    status = PQZStatus.AutoFetchNotAllowed;
                }
                else
                {
                    int numberOfDorratorComponents;
                    int numberOfNonDorratorComponents;

                    SolsaVelsManager.Instance.GetNumberOfComponentsType(out numberOfDorratorComponents, out numberOfNonDorratorComponents);


                    // Units flagged as inner brand count against the Dorrator limit, and all
                    // others against the non-Dorrator limit. For example, with a limit of 300, 299
                    // existing components gives OK and 300 gives LimitationOfComponentsReached.
                    if (isUnitInnerBrand)
                    {
                        if (numberOfDorratorComponents >= _license.ServerLicense.MaxNumberOfDorratorAutoFetchingComponents)
                        {
                            status = PQZStatus.LimitationOfComponentsReached;
                        }
                        else
                        {
                            status = PQZStatus.OK;
                        }
                    }
                    else
                    {
                        if (numberOfNonDorratorComponents >= _license.ServerLicense.MaxNumberOfNonDorratorAutoFetchingComponents)
                        {
                            status = PQZStatus.LimitationOfComponentsReached;
                        }
                        else
                        {
                            status = PQZStatus.OK;
                        }
                    }
                }

            }
            else
            {
                status = PQZStatus.OK;
            }


            return status;
        }

        internal bool IsConfigurationAllowedOnComponent(ConfigurationParameterBase configurationParameterBase)
        {
            // Only a null parameter is refused; every other configuration is allowed.
            if (configurationParameterBase == null)
            {
                return false;
            }

            return true;
        }

        internal bool ValidateNumberOfConcurrentUsers(IEnumerable<Session> currentNumberOfUsers, LoggedUserSourceType userType,bool isMasterAdmin)
        {
            if (_license != null)
            {
                // Gateway sessions never count toward either limit. Mobile internet sessions are
                // counted separately from all other sessions.
                var allSessionSinSystem = currentNumberOfUsers.Where(p => p.UserType != SecurityLevelType.GateWay);

                if (userType == LoggedUserSourceType.MobileInternet)
                {
                    int mobileSessionCount =
                        allSessionSinSystem.ToList().Where(p => p.SourceType == LoggedUserSourceType.MobileInternet).Count();
                    // A mobile login is allowed while fewer mobile sessions exist than
                    // NumberOfMobileUsers; for example, with a limit of 2, one open session gives
                    // true and two give false.
                    if (_license.ServerLicense.NumberOfMobileUsers <= mobileSessionCount)
                    {
                        return false;
                    }
                    else
                        return true;
                }
                else
                {
                    var nonMobileSessionCount =
                        allSessionSinSystem.ToList().Where(p => p.SourceType != LoggedUserSourceType.MobileInternet);

                    int numberOfUsers = nonMobileSessionCount.Count();

                    int numberOfMasterAdmins = 0;

                    foreach (Session usersession in nonMobileSessionCount)
                    {
                        // Sessions with the exact user name "admin" are counted so they can be
                        // excluded from the full-limit case below.
                        if (usersession.UserName == "admin")
                            numberOfMasterAdmins++;
                    }

                    if (numberOfUsers < _license.ServerLicense.NumberOfUsers)
                    {
                        return true;
                    }
                    else if (numberOfUsers == _license.ServerLicense.NumberOfUsers)
                    {
                        // At exactly the user limit, a master admin always gets in. Anyone else
                        // gets in only if removing the "admin" sessions leaves fewer sessions than
                        // the limit; for example, a limit of 5 with 5 sessions, one of them admin,
                        // leaves 4 and returns true.
                        if (isMasterAdmin == true)
                            return true;
                        else
                        {
                            var actualSessions = numberOfUsers - numberOfMasterAdmins;

                            if (_license.ServerLicense.NumberOfUsers <= actualSessions)
                            {
                                return false;
                            }
                        }
                    }
                    else
                        return false;
                }
                // Reached when the limit is met but admin sessions free room. Any count above the
                // limit returns false earlier.
                return true;
            }
            return false;
        }

        internal FENROBEXLicenseType GetLicenseType()
        {
            // Effective license type, the same value as the ServerType property.
            return _licenseType;
        }

        internal ConfigurationParameterAndValue GetTaskTriggerTypesSupportedByLicense(StandardConfiguration standartConfig)
        {
            ListValuesContainer<byte> supportedTriggerTypes = new ListValuesContainer<byte>();
            // Type 3 is always offered. Types 2 and 1 are added only for a loaded, Valid license
            // whose effective type is EnterpriseService.
            supportedTriggerTypes.Add(3);

            if (_license != null
                && _licenseStatus == LicenseStatus.Valid
                && ServerType == FENROBEXLicenseType.EnterpriseService)
            {
                supportedTriggerTypes.Add(2);
                supportedTriggerTypes.Add(1);
            }

            return new ConfigurationParameterAndValue(standartConfig,
                new FENROBEXValue<ListValuesContainer<byte>>(supportedTriggerTypes, FENROBEXType.VINT1),
                PQZStatus.OK, null);
        }

        internal bool IsComponentAllowed(Guid componentID, string unitType, bool isInvestigation)
        {
            // Investigation components are always allowed, even without any license.
            if (isInvestigation)
            {
                return true;
            }

            // Only a Valid status with an effective LocalMachinePro or EnterpriseService type can
            // allow a component. Express, Expired and every other case return false.
            if (_licenseStatus == LicenseStatus.Valid)
            {
                FENROBEXLicenseType licenseType = ServerType;
                if (licenseType == FENROBEXLicenseType.LocalMachinePro
                    || licenseType == FENROBEXLicenseType.EnterpriseService)
                {
                    if (_license.ServerLicense.IsAllUnitsSupported)
                    {
                        return true;
                    }
                    return IsUnitSupported(unitType);
                }
            }

            return false;
        }

        internal PQZDateTime GetLicenseMaintenanceExpiredDate()
        {
            if (_license != null)
            {
                // A local machine server with lapsed maintenance returns the cached date, because
                // _license then holds the Express default without activation data.
                if (FENROBEXGlobalConfigurations.Instance.IsLocalMachineServer
                    && _licenseStatus == LicenseStatus.NoMaintanence)
                {
                    return _licenseMaintenanceExpiredDate;
                }
                else if (_license.MaintenanceInDays >= 0)
                {
                    // A license never activated returns MinValue. Otherwise the result is
                    // activation time plus MaintenanceInDays, clamped to PQZDateTime.MaxValue, and
                    // the clamp is also stored in the cache field.
                    if (_license.FirstActivationTime == DateTime.MinValue)
                    {
                        return PQZDateTime.MinValue;
                    }
                    if (_license.FirstActivationTime.AddDays((double)_license.MaintenanceInDays) > PQZDateTime.MaxValue.DateTime)
                    {
                        _licenseMaintenanceExpiredDate = PQZDateTime.MaxValue;
                        return PQZDateTime.MaxValue;
                    }
                    return new PQZDateTime(_license.FirstActivationTime.AddDays((double)_license.MaintenanceInDays));
                }
                else
                {
                    return PQZDateTime.MinValue;
                }

            }
            return PQZDateTime.MinValue;
        }

        internal PQZDateTime GetLicenseFileMaintenanceExpiredDate()
        {
            string licenseFilePath = LicenseFilePath;
            // Works from the file on disk, independent of the loaded license. It always parses as
            // the FENROBEX product and returns MinValue for a missing, empty, invalid or
            // unreadable file.
            if (File.Exists(licenseFilePath))
            {
                try
                {
                    string fileAllTextAsString;
                    fileAllTextAsString = File.ReadAllText(licenseFilePath);

                    if (!string.IsNullOrEmpty(fileAllTextAsString))
                    {
                        string decryptedLicenseFileXML = LicenseSecurityUtils.DecryptLicenseData(fileAllTextAsString);
                        SecretCodeAndLicenseFile secretCodeAndLicenseFile = LicenseXMLUtility.XMLToSecretCodeAndLicenseFile(decryptedLicenseFileXML, ProductType.FENROBEX);
                        if (ValidateLicense(secretCodeAndLicenseFile))
                        {
                            if (secretCodeAndLicenseFile.LicenseFile.MaintenanceInDays >= 0)
                            {
                                if (secretCodeAndLicenseFile.LicenseFile.FirstActivationTime == DateTime.MinValue)
                                {
                                    return PQZDateTime.MinValue;
                                }
                                // Same clamp as GetLicenseMaintenanceExpiredDate. Hitting it also
                                // overwrites the cached maintenance date used by the in-memory
                                // getter.
                                if (secretCodeAndLicenseFile.LicenseFile.FirstActivationTime.AddDays((double)secretCodeAndLicenseFile.LicenseFile.MaintenanceInDays) > PQZDateTime.MaxValue.DateTime)
                                {
                                    _licenseMaintenanceExpiredDate = PQZDateTime.MaxValue;
                                    return PQZDateTime.MaxValue;
                                }
                                return new PQZDateTime(secretCodeAndLicenseFile.LicenseFile.FirstActivationTime.AddDays((double)secretCodeAndLicenseFile.LicenseFile.MaintenanceInDays));
                            }
                            else
                            {
                                return PQZDateTime.MinValue;
                            }
                        }
                        else
                        {
                            return PQZDateTime.MinValue;
                        }
                    }
                    else
                    {
                        return PQZDateTime.MinValue;
                    }
                }
                catch (Exception)
                {
                    return PQZDateTime.MinValue;
                }
            }
            else
            {
                return PQZDateTime.MinValue;
            }
        }

        internal bool IsElectricDiagramAllowed()
        {
            // Returns false when no license is loaded; otherwise returns the license's electrical
            // module flag.
            if (_license == null)
            {
                return false;
            }
            return _license.ServerLicense.EnableElectricalModule;
        }

        internal bool IsEnergyModuleEnabled
        {
            get
            {
                // Returns false without a loaded license, so callers need no null check of their
                // own.
                if (_license == null)
                {
                    return false;
                }
                return _license.ServerLicense.EnableEnergyModule;
            }
        }

        #endregion


        #endregion
    }
}
