/*
 * Creates a new physical monitoring component on the server from a caller-supplied configuration
 * container, and adds small helpers for device sessions, gateway parameter import and TOU storage.
 * AddPhysicalComponent validates the unit and license, merges unit defaults into the container,
 * strips out database connection settings, and resolves compliances and their event IDs. It then
 * creates the component folders and database under a new Guid, marks which parameters must be
 * fetched, and applies the remaining configuration. The component is registered with the server,
 * tag map and security, and an addition event is written. The container passed in is changed in
 * place throughout: entries are added, overwritten, encrypted and removed, so the order of these
 * steps matters.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component.Enum;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.StandardParameter;
using FENROBEX.Data.Component;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.DataBase.ComponentDAL;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.ServiceModel;
using FENROBEX.Service;
using FENROBEX.Server.Common.GlobalConfigurations;
using TelroLor;
using FENROBEX.Security;
using FENROBEX.Server.Managers.DataBase;
using FENROBEX.PowerQuality.Rules;
using System.Data;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.Compliance;
using FENROBEX.Server.Managers.License;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Server.Common.Data;
using FENROBEX.PQZBinary;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.EmbededGateway;
using FENROBEX.Common;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Server.DataBase;
using Microsoft.SqlServer.Management.Smo;
using FENROBEX.Data.Measurements.ParameterOfUnit;
using FENROBEX.Data.Common.Units;
using FENROBEX.Data.Common.Attributes;

namespace FENROBEX.Server.Managers.Components
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    /// <summary>
    /// Presents all information and functionaliy exposed by a PQ server service and requierd PQ server functionality
    /// </summary>
    public partial class SolsaVelsManager : FENROBEXService
    {
        #region public methods
        /// <summary>Adds to the server the given physical component and configure it with the given parameters</summary>
        /// <param name="compConfigurations">The component configurations</param>
        /// <param name="session"></param>
        public FENROBEXLocalComponent AddPhysicalComponent(ConfigurationParameterAndValueContainer compConfigurations, Guid session)
        {
            #region Validation

            // The server data access object must exist before anything is created; otherwise a
            // plain Exception stops the call before the container is touched.
            if (_serverDAL == null)
            {
                throw new Exception("Server does not exist");
            }
            if (compConfigurations == null)
            {
                throw new ArgumentNullException("must initiate parameters");
            }

            WriteMessageLog("AddPhysicalComponent: Passed validation", EventLogEntryType.Information);
            #endregion

            // The component type must be present as a byte value; without it the call fails with
            // the must-set-unit-type status.
            if (!compConfigurations.TryGetConfigurationValue<byte>(StandardConfigurationEnum.STD_COMPONENT_TYPE, out byte enumCompTypeAsByte))
            {
                throw new ErrorException(PQZStatus.ADD_COMPONENT_FAILED_MUST_SET_UNIT_TYPE, "Must set component type");

            }


            // The unit type string drives the rest of the method: the license check, the
            // default-configuration lookup and the parameter dictionary all key on it.
            if (!compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.STD_UNIT_TYPE, out string unitType))
            {
                throw new ErrorException(PQZStatus.ADD_COMPONENT_FAILED_MUST_SET_UNIT_TYPE, "Must set unit type");
            }

            // The G4 location is optional; when it is absent the empty string is passed to the
            // default-configuration lookup instead.
            if (!compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.G4Loc, out string g4Location))
            {
                g4Location = string.Empty;
            }
           

            bool isInnerBrand = FENROBEXConfigurationManager.Instance.IsUnitInnerBrand(unitType);
            bool isInvestigation = FENROBEXConfigurationManager.Instance.IsUnitInvestigation(unitType);
            // Investigation units skip the license check; every other unit type must be supported
            // by the license or the call fails and the failure is logged.
            if (!isInvestigation)
            {
                if (!FENROBEXLicenseManager.Instance.IsUnitSupported(unitType))
                {
                    WriteMessageLog("License not support unit type: " + unitType, EventLogEntryType.Error);
                    throw new ErrorException(PQZStatus.LICENSE_NOT_SUPPORT_UNIT_TYPE_ERROR, "License not support unit type");
                }
            }

            // Starts as the caller's unit type and is swapped only for G5 units whose reported
            // version is new enough; it selects both the defaults dictionary and the parameter
            // list further down.
            string validDictionaryBaseUnitType = unitType;
            Version deviceVersion = null;

            // When the unit type does not parse, unitTypeEnum keeps the enum's zero value and
            // deviceVersion stays null, so the G5 version checks here and in the fetching switch
            // below do not apply.
            if(Enum.TryParse(unitType, out ComponentUnitTypeEnum unitTypeEnum))
            {
                bool isHttps = false;
                string transportType = "";
                if (compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.G4TransportType, out transportType))
                {
                    // HTTPS is chosen only when the transport text equals the name of the Https
                    // fetch type exactly; any other value, or no value, gives a plain request.
                    isHttps = transportType == FENROBEX.Data.Common.Fetching.FetchTypeEnum.Https.ToString();
                }
                if(compConfigurations.TryGetConfigurationValue<string>(StandardConfigurationEnum.G4Url, out string url))
                {
                    // The && short-circuits, so the device is queried for its version only when
                    // the unit is a G5 type and a URL is configured; a failed query leaves
                    // isChecked false.
                    bool isChecked = unitTypeEnum.IsG5Unit() && PQZGateway.TryGetVersionFromIdentuftRequest(url, isHttps, out deviceVersion);
                    // Example: a G5UnitByVersion unit that reports a version at or above the
                    // configured G5 fetch version is configured from the fetch-based G5 dictionary
                    // instead of its own.
                    if(isChecked && unitTypeEnum == ComponentUnitTypeEnum.G5UnitByVersion && deviceVersion >= FENROBEXGlobalConfigurations.Instance.G5FetchVersion)
                    {
                        ComponentUnitTypeEnum basicG5Unit = ComponentUnitTypeEnum.G5UnitByVersionFetchBased;
                        validDictionaryBaseUnitType = basicG5Unit.ToString();
                    }
                }
            }

            var allDefaultParamsDefault = FENROBEXConfigurationManager.Instance.GetAllUnitConfiguration(validDictionaryBaseUnitType, g4Location);
            // Merges unit defaults into the caller's container: defaults with no real value are
            // ignored, missing parameters take the default, and parameters that exist but hold no
            // value also have the default passed to Add.
            foreach (var conf in allDefaultParamsDefault)
            {
                if (!(conf.ConfigurationValue is NoValue) && conf.ConfigurationValue != null)
                {
                    if (!compConfigurations.TryGetValue(conf.ConfigurationParameter, out ConfigurationParameterAndValue compConValue))
                    {
                        if (conf.ConfigurationParameter is StandardConfiguration standrdConfiguration)
                        {
                            // Default passwords are encrypted with TripleDES before being added,
                            // so stored password entries hold encrypted text.
                            if (standrdConfiguration.ParameterEnum == StandardConfigurationEnum.G4Password || standrdConfiguration.ParameterEnum == StandardConfigurationEnum.G4CloudPortalEncrPassword)
                            {
                                if (conf.ConfigurationValue is FENROBEXValue<string> defaultValueOfPassW)
                                {
                                    string encryptedSourcePassw = Encryption.EncryptWithTripleDES(defaultValueOfPassW.Value);
                                    conf.UpdateValue(new FENROBEXValue<string>(encryptedSourcePassw, FENROBEXType.STRING));
                                }
                            }
                        }
                        compConfigurations.Add(conf);
                    }
                    else
                    {
                        // An existing entry counts as empty when it is NoValue, null, or its text
                        // equals the NoValue marker string.
                        if (compConValue.ConfigurationValue is NoValue || compConValue.ConfigurationValue == null || compConValue.ConfigurationValue.ToString().Equals(NoValue.NO_VALUE_STRING))
                        {
                            compConfigurations.Add(conf);
                        }

                        // Caller-supplied values for the two password parameters are encrypted in
                        // place on the caller's entry.
                        if (compConValue.ConfigurationParameter is StandardConfiguration standrdConfiguration2)
                        {
                            if (standrdConfiguration2.ParameterEnum == StandardConfigurationEnum.G4Password || standrdConfiguration2.ParameterEnum == StandardConfigurationEnum.G4CloudPortalEncrPassword)
                            {
                                if (compConValue.ConfigurationValue is FENROBEXValue<string> valueOfPassW)
                                {
                                    string encryptedSourcePassw = Encryption.EncryptWithTripleDES(valueOfPassW.Value);
                                    compConValue.UpdateValue(new FENROBEXValue<string>(encryptedSourcePassw, FENROBEXType.STRING));
                                }
                            }
                        }
                    }
                }
            }

            // These initial values are used only when the SQL Server branch below does not
            // overwrite them.
            DataBaseType dbType = DataBaseType.SQLite;
            string source = "source";
            string user = "user";
            string pass = "pass";
            string defaultPathCompDB = string.Empty;
            bool dbIntegratedSecurity = false;
            bool snapshotCommittedConnection = false;
            bool snapshotIsolationConnection = false;

            var dbTypeConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DataBaseType];
            // On a failed parse Enum.TryParse sets dbType to the enum's zero value, not to the
            // SQLite value set above; the entry is then removed so it is not stored with the
            // component configuration.
            Enum.TryParse(compConfigurations.GetConfigurationValue<string>(dbTypeConfPar), out dbType);
            compConfigurations.Remove(dbTypeConfPar);

            try
            {
                // Connection details for a non-SQLite database are read only when the license
                // allows SQL servers; without that license source, user and pass keep their
                // initial values.
                if (dbType != DataBaseType.SQLite)
                {
                    if (FENROBEXLicenseManager.Instance.SupportSQLServers)
                    {
                        var sourceConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.CompSourceName];
                        source = compConfigurations.GetConfigurationValue<string>(sourceConfPar);
                        compConfigurations.Remove(sourceConfPar);

                        bool isOnPremise = false;
                        // When the on-premise flag is true, the user name and password are
                        // expected to be TripleDES-encrypted; a failed decryption is swallowed and
                        // the stored text is used as it is.
                        compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IniIsOnPremise, out isOnPremise);

                        var userConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.CompDBUserName];
                        user = compConfigurations.GetConfigurationValue<string>(userConfPar);
                        if (isOnPremise)
                        {
                            try
                            {
                                user = Encryption.DecryptWithTripleDES(user);
                            }
                            catch (Exception)
                            { 
                            }
                        }
                        compConfigurations.Remove(userConfPar);

                        var passConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.CompDBPassWord];
                        pass = compConfigurations.GetConfigurationValue<string>(passConfPar);
                        if (isOnPremise)
                        {
                            try
                            {
                                pass = Encryption.DecryptWithTripleDES(pass);
                            }
                            catch (Exception)
                            {
                            }
                        }
                        compConfigurations.Remove(passConfPar);

                        var dbIntegratedSecurityConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DBAuthenticationWindows];
                        compConfigurations.TryGetConfigurationValue(dbIntegratedSecurityConfPar, out dbIntegratedSecurity);
                        compConfigurations.Remove(dbIntegratedSecurityConfPar);

                        var snapshotIsolationConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DBSqlServerSnapShotIsolation];
                        // The snapshot flags are optional and are removed from the container only
                        // when they were present.
                        if (compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DBSqlServerSnapShotIsolation, out snapshotIsolationConnection))
                        {
                            compConfigurations.Remove(snapshotIsolationConfPar);
                        }

                        var snapshotCommittedConnectionConfPar = StandardConfigurationMapping.Instance[StandardConfigurationEnum.DBSqlServerSnapShotCommittedOn];
                        if (compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.DBSqlServerSnapShotCommittedOn, out snapshotCommittedConnection))
                        {
                            compConfigurations.Remove(snapshotCommittedConnectionConfPar);
                        }
                    }
                }
                else
                {
                    // For SQLite, CompPath becomes the database folder; if it is absent the path
                    // stays empty and is handed to folder creation that way.
                    compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.CompPath, out defaultPathCompDB);
                }
            }
            catch (Exception ex)
            {
                // Any failure while reading the connection settings is reported with the
                // must-set-unit-type status, carrying the original exception message.
                throw new ErrorException(PQZStatus.ADD_COMPONENT_FAILED_MUST_SET_UNIT_TYPE, ex.Message);
            }

            // The user name is resolved from the session now so it can be recorded on the
            // component-addition event at the end.
            string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session);

            // The server's current UTC offset is converted to TelroLor ticks and stored only when
            // the caller did not configure an offset.
            long tzTicks = PQZTimeSpan.FromDateTimeTicks(TimeZone.CurrentTimeZone.GetUtcOffset(DateTime.UtcNow).Ticks).TicksTelroLor;
            if (!compConfigurations.TryGetConfigurationValue<long>(StandardConfigurationEnum.CompServerUTCOffset, out long configuredTzTicks))
                compConfigurations.AddParamWithValue(StandardConfigurationEnum.CompServerUTCOffset, tzTicks);

            bool isComplianceAutoLimitValues;
            // When the flag is absent it defaults to false; the value later sets
            // IsShowSummaryWhenBinaryExists on the new component.
            if (!compConfigurations.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsComplianceAutoLimitValues, out isComplianceAutoLimitValues))
            {
                isComplianceAutoLimitValues = false;
            }

            List<ComplianceData> complianceDataList = new List<ComplianceData>();
            ListValuesContainer<string> comListValuesList = new ListValuesContainer<string>();
            // Temporary list holds the compliances that determined to run
            ListValuesContainer<uint> copmRunnintEvents = new ListValuesContainer<uint>();
            // get the compliance parameters to the server DB           
            if (!compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.CompCompliances, out comListValuesList) || comListValuesList.Contains(AUTO_COPMLIANCE))// If the specified standerd is "Auto" the data of the S'tandard is fetched according the required limit values 
            {
                // The auto compliance is used when no compliance list is given or the list
                // contains the auto marker; if none is available, the compliance setting is stored
                // as an empty list value.
                var com = FENROBEXComplianceManager.Instance.GetAutoCompliance();
                if (com != null)
                {
                    copmRunnintEvents = SetEventsForCompliance(ref compConfigurations, ref complianceDataList, ref copmRunnintEvents, com);
                }
                else
                {
                    compConfigurations.Add(StandardConfigurationEnum.CompCompliances, new NoValue(FENROBEXType.List));
                }
            }
            else if (comListValuesList != null)
            {
                // Each requested compliance ID is looked up; IDs the compliance manager does not
                // return are dropped and contribute no events or parameters.
                List<string> listOfCompToValid = new List<string>();
                foreach (string comID in comListValuesList)
                {
                    var compToAdd = FENROBEXComplianceManager.Instance.GetComplianceData(comID);

                    if (compToAdd != null)
                    {
                        copmRunnintEvents = SetEventsForCompliance(ref compConfigurations, ref complianceDataList, ref copmRunnintEvents, compToAdd);
                        listOfCompToValid.Add(comID);
                    }
                }

                // There where removed unexisting compliances, we need to update the ListValues
                if (listOfCompToValid.Count != comListValuesList.Count)
                {
                    // Example: three IDs requested with one unknown leaves two valid IDs, so the
                    // stored list is rebuilt from those two.
                    comListValuesList = new ListValuesContainer<string>(listOfCompToValid);
                }

                // Written after the loop, so the filtered full list follows the single-code
                // entries that SetEventsForCompliance writes for each compliance.
                compConfigurations.Add(StandardConfigurationEnum.CompCompliances, new FENROBEXValue<ListValuesContainer<string>>(comListValuesList, FENROBEXType.List));
            }

            // This Guid identifies the component everywhere below: folder names, database name,
            // the STD_GUID setting and the root folder.
            Guid newGuid = Guid.NewGuid();
            #region Create Server Component Folders
            try
            {
                // CreateComponentFolders receives the database path by ref, so the path passed to
                // database creation is the one it leaves behind.
                CreateComponentFolders(newGuid, ref defaultPathCompDB);
            }
            catch
            {
                throw;
            }
            WriteMessageLog("AddPhysicalComponent: Folder is created", EventLogEntryType.Information);
            #endregion

            #region Create Component DB
            FENROBEXLocalComponentDAL localComponentDAL;
            try
            {

                // Opens or creates the component's own database using the connection values
                // gathered above and the name derived from the new Guid.
                localComponentDAL = FENROBEXDataBaseManager.Instance.CreateComponentDB(dbType, defaultPathCompDB, GetComponentDataBaseName(newGuid), source, user, pass, isInvestigation, dbIntegratedSecurity, snapshotCommittedConnection, snapshotIsolationConnection);

            }
            catch// Error in connecting and creating DB for component
            {
                // If database creation fails, the folders created just before are deleted before
                // the exception is rethrown, so a failed call leaves no folders behind.
                DeleteComponentFolders(newGuid);
                throw;
            }

            WriteMessageLog("AddPhysicalComponent: Database is created", EventLogEntryType.Information);
            #endregion

            // We never chanage isInvestigation, so let's take the initial value of it (this might not be efficient !!!)
            FENROBEXPhysicalComponent physicalComponnet = new FENROBEXPhysicalComponent(newGuid, localComponentDAL, isInnerBrand, unitType, isInvestigation);
            // The compliance auto-limit flag read earlier decides whether summaries are shown when
            // binary data exists.
            physicalComponnet.IsShowSummaryWhenBinaryExists = isComplianceAutoLimitValues;

            // Identity and version settings are added to the container so they are stored with the
            // rest of the component configuration.
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_GUID, newGuid.ToString());
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.STD_DB_VERSION, COMPONENT_DB_VERSION.ToString());
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.CompDBInstVersion, System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString());

            // We need only to get the required parameters so we can insert them in the local component
            List<ParameterOfUnit> paramList = FENROBEXConfigurationManager.Instance.GetParameterDetailsList(validDictionaryBaseUnitType);
            // You can add the required parameters from the compliance as following 
            HashSet<string> requiredParameters = new HashSet<string>();
            // Required-parameter keys are collected from every selected compliance, then from the
            // parameters of the events that will run; the HashSet keeps each key once.
            if (complianceDataList != null)
            {
                foreach (ComplianceData complianceData in complianceDataList)
                {
                    SetParametersForCalculationCompliance(ref requiredParameters, complianceData);
                }
            }
            if (copmRunnintEvents.Count > 0)
            {
                // getting events has Params 
                foreach (MeasurementParameterBase prmOfEvent in FENROBEXEventDetectionManager.Instance.GetParametersOfEvents(copmRunnintEvents.ToList()))
                {
                    AddParamToRequierdParams(prmOfEvent, ref requiredParameters);
                }
            }
            // Each key is matched against the unit's parameter list by substring, so one key can
            // select several rows; the matched rows are changed in place in paramList before it is
            // inserted.
            foreach(var paramLong in requiredParameters)
            {
                string param = paramLong;
                bool isHarmonic = paramLong.StartsWith(HARMONIC_HEADER);
                string gPhaseType = string.Empty;
                if (isHarmonic)
                {
                    // Harmonic keys are split on underscores: segment 2 becomes the name fragment
                    // to match and segment 3 the phase fragment a row's name must also contain; a
                    // key with fewer than four segments would throw here.
                    var ps = paramLong.Split('_');
                    param = $"{HARMONIC_HEADER}{ps[2]}_";
                    gPhaseType = $"_{ps[3]}_";
                }
                foreach (var row in paramList.Where(v => v.ParameterName.Contains(param)).ToList())
                {
                    if (row != null)
                    {
                        // If its the harmonic parameter we ned the G_Phase
                        if ((!isHarmonic) || (isHarmonic && row.ParameterName.Contains(gPhaseType)))
                        {
                            // set to fetch if there's fetch option
                            if (row.FetchingMethod == FetchingMethodEnum.TakeFromPQSoftware || row.FetchingMethod == FetchingMethodEnum.PurelyReady)
                            {
                                // Maps what the device supports to how the row is fetched;
                                // NoSupport and unlisted values leave the row unchanged.
                                switch (row.SupportFetching)
                                {
                                    case SupportFetchingMethodEnum.NoSupport:
                                        break;
                                    case SupportFetchingMethodEnum.Fetch4:
                                        row.FetchingMethod = FetchingMethodEnum.Fetch4;
                                        break;
                                    case SupportFetchingMethodEnum.FetchEvents:
                                        row.FetchingMethod = FetchingMethodEnum.FetchEvents;
                                        break;
                                    case SupportFetchingMethodEnum.FetchBuffer:
                                        row.FetchingMethod = FetchingMethodEnum.FetchBuffer;
                                        break;
                                    case SupportFetchingMethodEnum.FetchBinary:
                                        row.FetchingMethod = FetchingMethodEnum.FetchBinary;
                                        break;
                                    case SupportFetchingMethodEnum.FetchVersionDependedUnitG5:
                                        {
                                            // A G5UnitByVersion unit with a known version below
                                            // the G5 fetch version uses Fetch4; every other case,
                                            // including an unknown version, uses FetchEvents.
                                            if (unitTypeEnum == ComponentUnitTypeEnum.G5UnitByVersion && deviceVersion != null && deviceVersion < FENROBEXGlobalConfigurations.Instance.G5FetchVersion)
                                            {
                                                row.FetchingMethod = FetchingMethodEnum.Fetch4;
                                                break;
                                            }
                                            
                                            row.FetchingMethod = FetchingMethodEnum.FetchEvents;
                                            break;
                                            
                                        }
                                    // The AndG4Event variants map to the same fetching method as
                                    // their plain counterparts.
                                    case SupportFetchingMethodEnum.Fetch4AndG4Event:
                                        row.FetchingMethod = FetchingMethodEnum.Fetch4;
                                        break;
                                    case SupportFetchingMethodEnum.FetchEventsAndG4Event:
                                        row.FetchingMethod = FetchingMethodEnum.FetchEvents;
                                        break;
                                    case SupportFetchingMethodEnum.FetchBufferAndG4Event:
                                        row.FetchingMethod = FetchingMethodEnum.FetchBuffer;
                                        break;
                                    case SupportFetchingMethodEnum.FetchBinaryAndG4Event:
                                        row.FetchingMethod = FetchingMethodEnum.FetchBinary;
                                        break;
                                    case SupportFetchingMethodEnum.FetchVersionDependedUnitC3:
                                        {
                                            row.FetchingMethod = FetchingMethodEnum.FetchBuffer;
                                           
                                            break;

                                        }
                                    // A row whose support is plain Fetch is set to PurelyReady
                                    // rather than to a fetch method.
                                    case SupportFetchingMethodEnum.Fetch:
                                        {
                                            row.FetchingMethod = FetchingMethodEnum.PurelyReady;
                                            break;
                                        }
                                    default:
                                        break;
                                }
                            }
                        }
                    }
                }
            }
            // The parameter rows, including the fetching methods changed above, are written to the
            // component database only when the list has entries.
            if (paramList != null && paramList.Count > 0)
            {
                #region Add fetch\calculate parameteres to DB
                physicalComponnet.InsertParameters(paramList);
                #endregion
            }
            // Start the optimiation only if first this initital data commited to DB
            physicalComponnet.UpdateIsServerNeedsToCalculate();

            // The database source, user and password entries are removed again here, since the
            // SQLite path and an unlicensed SQL Server never removed them.
            compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CompSourceName));
            compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CompDBUserName));
            compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.CompDBPassWord));

            bool isOnPremiseValid = false;
            bool isIDNRegisteredValid = false;
            // Both flags must be present and true; the two values are then set on the component
            // directly and IDNIsRegistered is removed so the bulk configuration below does not
            // apply it again.
            if (compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IniIsOnPremise, out isOnPremiseValid) && compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.IDNIsRegistered, out isIDNRegisteredValid) && isOnPremiseValid && isIDNRegisteredValid)
            {
                physicalComponnet.SetConfiguration(compConfigurations[StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IniIsOnPremise)], TelroLor.PQZDateTime.MinValue, "");
                physicalComponnet.SetConfiguration(compConfigurations[StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IDNIsRegistered)], TelroLor.PQZDateTime.MinValue, "");
                compConfigurations.Remove(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.IDNIsRegistered));
            }

            // A newly created component always starts marked as not reset.
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.IsMarkAsResetted, false);
            // Up to here we have done with creating the component

            bool isSucceeded;
            // The whole remaining container is applied in one call; isSucceeded is returned by
            // that call and not checked here.
            physicalComponnet.SetConfigurationWithoutIsValidChange(compConfigurations, PQZDateTime.MinValue, out isSucceeded);

            physicalComponnet.Initiate();

            // Log handler is hooked here after the building of the component is finished -- because otherwise we would create log folder boefore we delete it
            physicalComponnet.Log += new FENROBEXLocalComponent.LogHandler(WriteMessageLog);

            // The component is given its root folder and then registered with the server, the tag
            // map and security, in that order.
            physicalComponnet.RootFolder = GetComponentRootFolder(newGuid);
            AddComponentToServer(dbType, physicalComponnet);
            AddComponentToTagMap(physicalComponnet);
            AddComponentToSecurity(physicalComponnet);

            // The addition event records the user resolved from the session at the start.
            WriteNewEventOnComponent(physicalComponnet.CompGuid.ToString(), EventClass.COMPONENT_ADDITION, userName);
            #region Add parameters from Gateway
            // Runs after registration; its own errors are logged, not thrown, so a gateway failure
            // does not undo the new component.
            AddParametersFromGateway(physicalComponnet);
            #endregion

            WriteMessageLog("AddPhysicalComponent: Finished creating component", EventLogEntryType.Information);

            #region Creates compliance for historical data
            physicalComponnet.BuildComplianceForOldData();
            #endregion

            return physicalComponnet;
        }

        /// <summary>
        /// if there are som compliances that should be calculated on runtime add data about them to the required params
        /// </summary>
        /// <param name="requiredParameters"></param>
        /// <param name="complianceData"></param>
        private static void SetParametersForCalculationCompliance(ref HashSet<string> requiredParameters, ComplianceData complianceData)
        {
            // A null compliance adds nothing; otherwise every measurement parameter in every rule,
            // topology and statistic is turned into a required-parameter key.
            if (complianceData != null)
            {
                // ToArray iterates over a snapshot of the compliance parameter list rather than
                // the live collection.
                foreach (var complianceParam in complianceData.ComplianceParamList.ToArray())
                {
                    foreach (var statisticRuleAndParam in complianceParam.ListOfStatisticRuleAndParams)
                    {
                        foreach (KeyValuePair<TopologyEnum, List<MeasurementParameterBase>> topologyToParamListPair in statisticRuleAndParam.TopologyToParamListMap)
                        {
                            foreach (MeasurementParameterBase measurementParameterBase in topologyToParamListPair.Value)
                            {
                                AddParamToRequierdParams(measurementParameterBase, ref requiredParameters);
                            }
                        }
                    }
                }

                // Parameters named outside the rules are given by ID; each '#' in an ID is
                // replaced with "1" before a REAL4 parameter with no unit is generated just to
                // derive its key.
                if (complianceData.MsrPrmNotInRules != null)
                {
                    foreach (string paramID in complianceData.MsrPrmNotInRules)
                    {
                        var idPar = paramID;
                        if (idPar.Contains("#"))
                        {
                            idPar = paramID.Replace("#", "1");
                        }
                        var paramToAdd = MeasurementParameterFactory.GenerateNewMesurmentParameterWithoutSplit(idPar, FENROBEXType.REAL4, (UnitBase)null, true);
                        AddParamToRequierdParams(paramToAdd, ref requiredParameters);
                    }
                }
            }
        }

        /// <summary>
        /// Adds the compliance to the list and stores its code as the compliance setting, then
        /// returns the running-event list extended with the compliance's events; the caller assigns
        /// the return value back to the same variable it passed by ref.
        /// </summary>
        private static ListValuesContainer<uint> SetEventsForCompliance(ref ConfigurationParameterAndValueContainer compConfigurations, ref List<ComplianceData> complianceDataList, ref ListValuesContainer<uint> copmRunnintEvents, ComplianceData complianceData)
        {
            complianceDataList.Add(complianceData);
            ListValuesContainer<string> complianceIDListValue = new ListValuesContainer<string>();
            complianceIDListValue.Add(complianceData.ComplianceCode);
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.CompCompliances, complianceIDListValue);

            ListValuesContainer<uint> eventIDToDo;
            if (!compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.CompEventIDToDo, out eventIDToDo))
            {
                eventIDToDo = new ListValuesContainer<uint>();
            }

            ListValuesContainer<uint> eventToIgnore;
            if (!compConfigurations.TryGetConfigurationValue(StandardConfigurationEnum.CompEventIDToIgnore, out eventToIgnore))
            {
                eventToIgnore = new ListValuesContainer<uint>();
            }

            // An empty or null running list is first seeded from the configured to-do event IDs,
            // so those events are kept.
            if (copmRunnintEvents == null || copmRunnintEvents.Count == 0)
            {
                copmRunnintEvents = new ListValuesContainer<uint>(eventIDToDo);
            }

            // Example: to-do {1,2}, ignore {3}, compliance events {2,3,4}; event 2 is already to
            // do and 3 is ignored, so only 4 is added if it is configurable, giving {1,2,4}.
            foreach (uint eventID in complianceData.EventsIDForCompliance)
            {
                if (!eventIDToDo.Contains(eventID) && !eventToIgnore.Contains(eventID))
                {
                    if (FENROBEXEventDetectionManager.Instance.isEventIDIsConfigurable(eventID))
                    {
                        copmRunnintEvents.Add(eventID);
                    }
                }
            }

            // The running list is written back as the to-do event setting, so the next compliance
            // processed reads it as its to-do list.
            compConfigurations.AddParamWithValue(StandardConfigurationEnum.CompEventIDToDo, copmRunnintEvents);

            return copmRunnintEvents;
        }

        /// <summary>
        /// Use when need to communicate with the device
        /// </summary>
        /// <param name="operationConfiguration">Must contains the opertion type enum</param>
        /// <param name="ID">Component's ID</param>
        /// <returns></returns>
        internal FENROBEXRecordBase OpenSessionOnDevice(ConfigurationParameterAndValueContainer operationConfiguration, Guid ID)
        {
            // Requests go only to a component found by ID; otherwise an ErrorRecord with the
            // component-not-found status is returned instead of an exception.
            SolsaVel component;
            if (TryGetComponent(ID, false, true, out component))
                return component.RequestXML(new OperationRequestRecord(ID, OperationType.OPEN_SESSION_ON_DEVICE, operationConfiguration));
            else
                return new ErrorRecord(ID, PQZStatus.ComponentNotFoundError);
        }

        /// <summary>
        /// Imports parameter definitions reported by the device gateway into the component
        /// database, but only when G4Active is configured true; a missing flag counts as false.
        /// </summary>
        private void AddParametersFromGateway(FENROBEXPhysicalComponent component)
        {
            try
            {
                bool isGateway = false;
                if (!component.TryGetLastConfiguration<bool>(StandardConfigurationEnum.G4Active, out isGateway))
                {
                    isGateway = false;
                }

                if (isGateway)
                {
                    List<ParameterOfUnit> paramOfUnitList = new List<ParameterOfUnit>();
                    // A null DeviceGateway yields a null result, and the count check then treats
                    // it like an empty reply, so nothing is inserted.
                    ConfigurationParameterAndValueContainer result = component.DeviceGateway?.OperationRequest(OperationType.GetAllParameterDetails, new ConfigurationParameterAndValueContainer(), true, false);
                    if (result?.Count > 0)
                    {
                        // The gateway returns the parameter details as one string, which is parsed
                        // into parameter rows before they are inserted.
                        paramOfUnitList = ParameterOfUnitUtils.ReadParameterOfUnits(result.GetConfigurationValue<string>(StandardConfigurationEnum.IniParameterDetails));
                        component.InsertParameters(paramOfUnitList);
                    }
                }
            }
            catch (Exception exc)
            {
                WriteMessageLog("Failed to add parameters from gateway with the following error:\n "+ exc.Message, EventLogEntryType.Error);
            }
        }

        /// <summary>
        /// Will remove the TOU from server DB.
        /// </summary>
        /// <param name="touID">is the ID of the TOU.</param>
        internal void RemoveTOU(string touID)
        {
            this.ServerDAL.DeleteTOU(touID);
        }

        /// <summary>
        /// Will add the TOU to the server
        /// </summary>
        /// <param name="touConf">is the touConf as string.</param>
        internal void AddTOU(string touConf, string touID)
        {
            ServerDAL.InsertOrUpdateTOU(touID, touConf);
        }

        /// <summary>
        /// will return the TOUs of the server.
        /// </summary>
        /// <returns>IEnumerable of the tous as strings.</returns>
        internal IEnumerable<string> GetTOUSofServer()
        {
            // Copies the stored TOU values into a new list; the keys of the map returned by the
            // data layer are not returned.
            List<string> TOUsList = new List<string>();
            foreach (var lastData in ServerDAL.GetAllTOU().Values)
            {
                TOUsList.Add(lastData);
            }
            return TOUsList;
        }
        #endregion

        /// <summary>
        /// Builds the key that marks a parameter as required, as GroupCode, underscore,
        /// CalcultionBase, underscore; for example group G and base B give "G_B_".
        /// </summary>
        private static void AddParamToRequierdParams(MeasurementParameterBase param, ref HashSet<string> requiredParameters)
        {
            string key = $"{param.GroupCode}_{param.CalcultionBase}_";
            // Only standard parameters get a prefix: the harmonic header when harmonic, otherwise
            // the standard header; other parameter types keep the bare key, which the matching
            // loop in AddPhysicalComponent treats as non-harmonic.
            if (param is StandardMeasurementParameter)
            {
                if (param.IsHarmonicParameter)
                {
                    key = $"{HARMONIC_HEADER}{key}";
                }
                else
                {
                    key = $"{STANDARD_HEADER}{key}";
                }
            }
            requiredParameters.Add(key);
        }
    }
}
