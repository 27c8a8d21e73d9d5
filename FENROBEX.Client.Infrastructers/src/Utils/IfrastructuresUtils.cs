/*
 * Static helpers for the client: they build the window title, list event classes, keep the server
 * list in the client configuration XML file, and turn server responses into a status and a result.
 * The server-file methods share one pattern: deserialize the whole FENROBEXClientConfig, change
 * its ServersContainer in memory, then serialize the whole object back to the same path.
 * LoadServersDataFromFile makes sure the inner server entry exists on disk and puts it first in
 * the returned list. The parsing helpers look at the first record of a response and branch on
 * whether it is an ErrorRecord or the expected record type. Each parser has its own status for an
 * unexpected record type, so callers can't treat those statuses as interchangeable.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using System.Xml;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Globals;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Attributes;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Translator;
using TelroLor;
using GMap.NET;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;
using System.Windows.Controls;
using FENROBEX.Security;

namespace FENROBEX.Client.Infrastructers.Utils
{
    public static class IfrastructuresUtils
    {
        /// <summary>
        /// Resolved once, when the class is first initialized, from the translation key with the
        /// English text as fallback. ParseReleaseNotes uses them as section headings, so a language
        /// change after that point does not reach them.
        /// </summary>
        private static string BUGS_FIXED = TranslationManager.Instance.TranslateOrSetDefault("Common_DownloadNewVersion_Bugs_Fixed_title", "Bugs fixed");
        private static string FEATURES = TranslationManager.Instance.TranslateOrSetDefault("Common_DownloadNewVersion_Features_title", "Features");

        /// <summary>
        /// Product labels used as the first word of the string built by GetApplicationName; the
        /// Pusher application type gets the second one.
        /// </summary>
        private const string APPLICATION_NAME = "Sapphire";        
        private const string PUSH_APPLICATION_NAME = "Push";

        /// <summary>
        /// Get the name of the application.
        /// </summary>
        /// <param name="state">The state of the application.</param>
        /// <returns>The name of the application combined with the version and the state if given.</returns>
        public static string GetApplicationName(string state = null)
        {
            // The result is built by appending to this empty string, so the title always starts
            // with the application type label.
            string applicationName = string.Empty;
            // A null state is turned into an empty string so the concatenations below never insert
            // the text of a null.
            string stateString = string.IsNullOrEmpty(state) ? string.Empty : state;
            // The update-number attribute is read from this library's assembly, while the main
            // version number below comes from the entry (executable) assembly, so the two parts of
            // the title can come from different assemblies.
            Assembly currentAssembly = Assembly.GetExecutingAssembly();
            string appVersion = Assembly.GetEntryAssembly().GetName().Version.ToString();
            string versionStr = TranslationManager.Instance.TranslateOrSetDefault("Inf_ClientStartUp_Version", "Version");
            int updatedNumber = 0;
            int updatedVersion = 0;

            try
            {
                // GetCustomAttributes returns an array, so the null check never blocks indexing.
                // If the attribute is absent, attributes[0] throws, the catch logs it, and both
                // update numbers stay 0, which selects the shorter title format.
                Object[] attributes = currentAssembly.GetCustomAttributes(typeof(UpdateNumberAttribute), false);
                if (attributes != null)
                {
                    updatedNumber = ((UpdateNumberAttribute)attributes[0]).UpdateNumber;
                    updatedVersion = ((UpdateNumberAttribute)attributes[0]).UpdateSubVersion;
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }

            string appType = APPLICATION_NAME;

            if (FENROBEXClientGlobals.ApplicationType == FENROBEXApplicationType.Pusher)
            {
                appType = PUSH_APPLICATION_NAME;
            }

            if (updatedNumber > 0)
            {
                applicationName += appType + " [" + versionStr + ":" + appVersion + " - " + updatedNumber.ToString() + "." + updatedVersion.ToString() + "]" + stateString;
            }
            else
            {
                applicationName += appType + " [" + versionStr + ":" + appVersion + "]" + stateString;
            }

            return applicationName;
        }

        /// <summary>
        /// Builds the list of event classes the client works with: the numeric range first, then
        /// the named system and communication classes, in that order.
        /// </summary>
        public static List<EventClass> InitEventClasses()
        {
            var res = new List<EventClass>();

            // Each value from 30000 to 30012 except 30011 is cast straight to EventClass, which
            // gives twelve entries. A cast to an enum does not check that the number is defined,
            // so any value in this range is added even if it has no named member.
            for (ushort i = 30000; i <= 30012; i++)
            {
                if (i == 30011)
                {
                    continue;
                }

                try
                {
                    EventClass evtClass = (EventClass) i;
                    res.Add(evtClass);
                }
                catch { }
            }

            // The named classes are appended after the numeric range, so callers that show the
            // list keep this order. ClassIEC61000_4_30 is added at two positions.
            res.Add(EventClass.SystemAlert);
            res.Add(EventClass.SystemAlertASDUOff);
            res.Add(EventClass.SystemAlertASDUOn);
            res.Add(EventClass.SystemAlertDeviceOff);
            res.Add(EventClass.SystemAlertDeviceOn);
            res.Add(EventClass.SystemAlertDSP);
            res.Add(EventClass.ClassIEC61000_4_30);
            res.Add(EventClass.SystemAlertInformation);
            res.Add(EventClass.CommunicationEventClass);
            res.Add(EventClass.ClassIEC61000_4_30);

            return res;
        }

        /// <summary>
        /// Adds a given server connection to Servers.xml file
        /// If the server's url already exists only updates the credentials if requested
        /// </summary>
        /// <param name="serverToAdd">The server to add.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="logger">The prism system logger</param>
        /// <param name="saveCredentials">Indicates whether to save the credentials on file</param>
        public static bool AddServerToFile(ServerSettings serverToAdd, string filePath, ILoggerFacade logger, bool saveCredentials = true)
        {
            // Set to true only when an entry with the same URL is already in the file, and then no
            // new entry is inserted. Despite the name, true means the server already existed.
            bool freshServer = false;

            // Checked before any file access. Returns false only when the final save fails; a load
            // failure is logged and the method carries on.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("FENROBEXClient Configuration file");
            }

            var res = true;

            FENROBEXClientConfig clientConfig = null;
            /* if the file does not exists, create a new client configuration */
            if (!File.Exists(filePath))
            {
                // A missing file is not an error: a new configuration is built and written out by
                // the save at the end.
                clientConfig = new FENROBEXClientConfig();
            }
            else
            {
                try
                {
                    clientConfig = XmlSerializationUtils.DeserializeFromFile<FENROBEXClientConfig>(filePath);
                }
                catch (Exception ex)
                {
                    /* in case of a failure log the exception and continue with 'clientConfig' = null */
                    logger.Log("Failed to load FENROBEXClient configuration file: " + ex.Message, Category.Exception, Priority.Medium);
                }

                // When the existing file cannot be deserialized, a fresh configuration replaces
                // it. The save below then overwrites the unreadable file with that configuration
                // plus this server.
                if (clientConfig == null)
                {
                    clientConfig = new FENROBEXClientConfig();
                }
            }

            /* search for the server of the same url in the server container list, if exists update the credentials */
            foreach (ServerConfig entry in clientConfig.ServersContainer.Servers)
            {
                // URLs are compared with exact, case-sensitive string equality, so the same
                // address written differently becomes a second entry. Only the first match is
                // updated, because of the break.
                if (entry.URL == serverToAdd.URL)
                {
                    if (saveCredentials)
                    {
                        entry.UserName = serverToAdd.Credentials.UserName;
                        entry.Password = serverToAdd.Credentials.Password;
                        freshServer = true;
                    }
                    else
                    {
                        // Without saveCredentials an existing entry is not left as it was: its
                        // stored user name and password are cleared to empty strings.
                        entry.UserName = "";
                        entry.Password = "";
                        freshServer = true;
                    }
                    break;
                }
            }

            /* the server does not exists in the server's configurations */
            if (!freshServer && serverToAdd.URL != FENROBEXClientGlobals.FENROBEXInnerServerURL)
            {
                ServerConfig serverToInsert = null;
                // serverToAdd.Credentials is read only on this branch and on the matching update
                // branch, so a caller that passes saveCredentials false does not need credentials
                // set.
                if (saveCredentials)
                {
                    serverToInsert = new ServerConfig(
                    serverToAdd.URL,
                    serverToAdd.Credentials.UserName,
                    serverToAdd.Credentials.Password);
                }
                else
                {
                    serverToInsert = new ServerConfig(
                    serverToAdd.URL,
                    string.Empty,
                    string.Empty);
                }

                clientConfig.ServersContainer.Servers.Add(serverToInsert);
                
            }

            try
            {
                // The whole configuration is written back even when nothing changed, for example
                // when the inner server URL was passed and matched no entry.
                XmlSerializationUtils.SerializeToFile(clientConfig, filePath);
            }
            catch (Exception ex)
            {
                logger.Log("Failed to save FENROBEXClient configuration file: " + ex.Message, Category.Exception, Priority.Medium);
                res = false;
            }

            return res;
        }

        /// <summary>
        /// Removes server from the client's configuration XML file.
        /// </summary>
        /// <param name="server">The server.</param>
        /// <param name="filePath">The file path.</param>
        /// <param name="logger">The prism system logger.</param>
        /// <returns></returns>
        public static bool RemoveServerFromFile(Data.Server server, string filePath, ILoggerFacade logger)
        {
            // Returns false when the file is missing, cannot be loaded, or cannot be saved. A URL
            // that is not in the file still counts as success, and the unchanged configuration is
            // rewritten.
            if (string.IsNullOrEmpty(filePath))
            {
                throw new ArgumentNullException("FENROBEXClient Configuration file");
            }

            var res = true;
            FENROBEXClientConfig existingConfig = null;
            ServerConfig serverToRemove = null;

            // Nothing is created for a missing file, unlike AddServerToFile and
            // LoadServersDataFromFile.
            if (!File.Exists(filePath))
            {
                res = false;
            }
            else
            {
                try
                {
                    existingConfig = XmlSerializationUtils.DeserializeFromFile<FENROBEXClientConfig>(filePath);
                }
                catch (Exception ex)
                {
                    /* in case of a failure log the exception and continue with 'clientConfig' = null */
                    logger.Log("Failed to load FENROBEXClient configuration file: " + ex.Message, Category.Exception, Priority.Medium);
                }

                if (existingConfig == null)
                {
                    res = false;
                }
                else
                {
                    // The match is found first and removed after the loop, because removing from
                    // Servers inside the foreach would invalidate the enumerator. Only the first
                    // entry with the URL is removed.
                    foreach (ServerConfig srvConfig in existingConfig.ServersContainer.Servers)
                    {
                        if (srvConfig.URL == server.URL)
                        {
                            serverToRemove = srvConfig;
                            break;
                        }
                    }

                    if (serverToRemove != null)
                    {
                        existingConfig.ServersContainer.Servers.Remove(serverToRemove);
                    }

                    try
                    {
                        XmlSerializationUtils.SerializeToFile(existingConfig, filePath);
                    }
                    catch (Exception ex)
                    {
                        // Save failures here go to UILoggerUtils instead of the logger that was
                        // passed in, which AddServerToFile uses for the same case.
                        UILoggerUtils.LogException(ex);
                        res = false;
                    }
                }
            }

            return res;
        }

        /// <summary>
        /// Loads all servers credentials/urls from a given filepath XML file
        /// appends a new element for the Inner Server
        /// </summary>
        /// <param name="filePath">Path of the FENROBEX client configuration XML file</param>
        /// <param name="logger">The prism system logger</param>
        /// <returns>A list containing all servers added to recent list</returns>
        public static List<ServerSettings> LoadServersDataFromFile(string filePath, ILoggerFacade logger)
        {
            // The returned list holds the inner server first, then each stored server in file
            // order, every one with a new Guid and the Initializing state. The Guids are created
            // on each call, so they don't identify a server across calls.
            var res = new List<ServerSettings>();

            FENROBEXClientConfig clientConfig = null;
            
            // A missing file is created on disk with only the inner server entry. SerializeToFile
            // is not wrapped in a try here, so a failure to write it reaches the caller.
            if (!File.Exists(filePath))
            {
                clientConfig = new FENROBEXClientConfig();

                clientConfig.ServersContainer.InnerServer = new InnerServerConfig(FENROBEXClientGlobals.FENROBEXInnerServerURL, "", "");

                XmlSerializationUtils.SerializeToFile(clientConfig, filePath);
            }
            else
            {
                try
                {
                    // If deserialization fails the exception is only logged, clientConfig stays
                    // null, and the method returns an empty list without the inner server.
                    clientConfig = XmlSerializationUtils.DeserializeFromFile<FENROBEXClientConfig>(filePath);
                }
                catch(Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }

            if (clientConfig != null)
            {
                /* insert the inner server to the list */
                if (clientConfig.ServersContainer.InnerServer == null)
                {
                    clientConfig.ServersContainer.InnerServer = new InnerServerConfig(FENROBEXClientGlobals.FENROBEXInnerServerURL, "", "");

                    XmlSerializationUtils.SerializeToFile(clientConfig, filePath);
                }

                var innerServer = clientConfig.ServersContainer.InnerServer;
                var newServerData = new ServerSettings(
                        Guid.NewGuid(),
                        innerServer.URL,
                        new Credentials(
                            innerServer.UserName,
                            innerServer.Password),
                        connectionState: ConnectionState.Initializing);
                res.Add(newServerData);

                /* add the rest of the servers from the server settings */
                foreach (ServerConfig srvConfig in clientConfig.ServersContainer.Servers)
                {
                    var serverToInsert = new ServerSettings(
                        Guid.NewGuid(),
                        srvConfig.URL,
                        new Credentials(
                            srvConfig.UserName,
                            srvConfig.Password),
                        connectionState: ConnectionState.Initializing);
                    res.Add(serverToInsert);
                }                
            }
            return res;
        }

        /// <summary>
        /// Attempts to load an image from application BIN folder returns null if file doesn't exists
        /// </summary>
        /// <param name="imagePath">Relative path of the in image in the bin folder</param>
        /// <returns>The loaded image or null</returns>
        public static System.Windows.Media.Imaging.BitmapImage LoadImageFromApplicationBin(string imagePath)
        {
            // The relative path is resolved against the folder of this library's assembly, not
            // against the current working directory.
            string completePath = Path.Combine(GetBinPath(), imagePath);

            // Returns null when the file does not exist or when BitmapImage construction throws;
            // the exception is logged in the second case.
            if (File.Exists(completePath))
            {
                System.Windows.Media.Imaging.BitmapImage res = null;

                try
                {
                    res = new System.Windows.Media.Imaging.BitmapImage(new Uri(completePath));
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }

                return res;
            }

            return null;
        }

        /// <summary>
        /// Gets the folder of the executing assembly.
        /// </summary>
        /// <returns>System.String.</returns>
        public static string GetBinPath()
        {
            // Uses the executing assembly, which is this library. The result is the application
            // folder only when the library is loaded from there.
            return Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
        }

        /// <summary>
        /// Parses the DTM server operation request result to Pair.
        /// </summary>
        /// <param name="res">The result of the operation.</param>
        /// <returns></returns>
        public static FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> ParseOperationResponse(FENROBEXResultStatusPair<FENROBEXResponse> res)
        {
            // Unwraps the pair and hands it to the overload below, which holds all the logic.
            return ParseOperationResponse(res.Response, res.ResponseStatus);
        }

        /// <summary>
        /// Parses the operation response to a pair.
        /// </summary>
        /// <param name="res">The result of the operation.</param>
        /// <param name="resStatus">The status of the operation.</param>
        /// <returns></returns>
        public static FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> ParseOperationResponse(FENROBEXResponse res, PQZStatus resStatus)
        {
            PQZStatus operationStatus = PQZStatus.OK;
            ConfigurationParameterAndValueContainer result = null;

            // Only the first record is parsed; any further records are ignored. An OK transport
            // status with zero records is reported as NoRecordsInResponse, and a non-OK transport
            // status is passed through with a null result.
            if (resStatus == PQZStatus.OK && res.RecordsCount == 0)
            {
                operationStatus = PQZStatus.NoRecordsInResponse;
            }
            else if (resStatus == PQZStatus.OK)
            {
                // If the first record is neither an ErrorRecord nor an OperationResponseRecord,
                // the ref call changes nothing, so the result is OK with a null container.
                ParseOperationRecord(res.GetRecords()[0], ref operationStatus, ref result);
            }
            else
            {
                operationStatus = resStatus;
            }

            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(result, operationStatus);
        }

        /// <summary>
        /// Parses the operation response record.
        /// </summary>
        /// <param name="resRecord">The res record.</param>
        /// <param name="operationStatus">The operation status.</param>
        /// <param name="resultContainer">The result container.</param>
        public static void ParseOperationRecord(FENROBEXRecordBase resRecord, ref PQZStatus operationStatus, ref ConfigurationParameterAndValueContainer resultContainer)
        {
            // Writes to the ref arguments only for the two known record types. For any other type
            // both keep the values the caller passed in.
            if (resRecord is ErrorRecord)
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                operationStatus = errorRecord.Status;
            }
            else if (resRecord is OperationResponseRecord)
            {
                OperationResponseRecord opRes = resRecord as OperationResponseRecord;
                operationStatus = opRes.Status;
                resultContainer = opRes.OperationConfigurationResult;
            }
        }

        /// <summary>
        /// Parses the operation response record to its status.
        /// </summary>
        /// <param name="resRecord">The response record.</param>
        /// <returns>The pqz status</returns>
        public static PQZStatus ParseOperationRecord(FENROBEXRecordBase resRecord)
        {
            // Returns the record's own status for the two known types and GENERAL_ERROR, logged,
            // for anything else. A null record reaches GetType in the log message and throws
            // there.
            if (resRecord is ErrorRecord) /* if ErrorRecord then must have failed, return the error status */
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                return errorRecord.Status;
            }
            else if (resRecord is OperationResponseRecord) /* If OperationResult then the request processed successfully */
            {
                OperationResponseRecord opRes = resRecord as OperationResponseRecord;
                return opRes.Status;
            }

            /* error , that shoudln't happened */
            UILoggerUtils.LogError(string.Format("ParseOperationRecord:Expected OperationRecord,arrived {0}", resRecord.GetType()));

            return PQZStatus.GENERAL_ERROR;
        }

        /// <summary>
        /// Parses the operation response to PQZStatus.
        /// </summary>
        /// <param name="res">The res.</param>
        /// <returns></returns>
        public static PQZStatus ParseOperationResponseToPQZStatus(FENROBEXResultStatusPair<FENROBEXResponse> res)
        {
            PQZStatus operationStatus = PQZStatus.OK;

            // Follows the same flow as ParseOperationResponse but returns only the status. An
            // unknown first record type becomes FAILED_TO_CONNECT here, while the ref overload of
            // ParseOperationRecord leaves the status at OK.
            if (res.ResponseStatus == PQZStatus.OK && res.Response.RecordsCount == 0)
            {
                operationStatus = PQZStatus.NoRecordsInResponse;
            }
            else if (res.ResponseStatus == PQZStatus.OK)
            {
                FENROBEXRecordBase resRecord = res.Response.GetRecords()[0];

                if (resRecord is ErrorRecord) /* if ErrorRecord then must have failed, return the error status */
                {
                    ErrorRecord errorRecord = resRecord as ErrorRecord;
                    operationStatus = errorRecord.Status;
                }
                else if (resRecord is OperationResponseRecord) /* If OperationResult then the request processed successfully */
                {
                    OperationResponseRecord opRes = resRecord as OperationResponseRecord;
                    operationStatus = opRes.Status;
                }
                else
                {
                    /* Not suppose to arrive ;) , error shouldn't happened */
                    operationStatus = PQZStatus.FAILED_TO_CONNECT;
                }
            }
            else
            {
                operationStatus = res.ResponseStatus;
            }

            return operationStatus;
        }

        /// <summary>
        /// Parses the operation response record.
        /// </summary>
        /// <param name="resRecord">The resource record.</param>
        /// <returns></returns>
        public static FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> ParseOperationResponseRecord(FENROBEXRecordBase resRecord)
        {
            // Status starts at OK. It is overwritten by the record's status for ErrorRecord and
            // OperationResponseRecord, and becomes FAILED_TO_CONNECT for any other type. The
            // container is filled only for OperationResponseRecord.
            PQZStatus operationStatus = PQZStatus.OK;
            ConfigurationParameterAndValueContainer result = null;

            if (resRecord is ErrorRecord)
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                operationStatus = errorRecord.Status;
            }
            else if (resRecord is OperationResponseRecord)
            {
                OperationResponseRecord opRes = resRecord as OperationResponseRecord;
                operationStatus = opRes.Status;
                result = opRes.OperationConfigurationResult;
            }
            else
            {
                /* Not suppose to arrive ;) , error shouldn't happened */
                operationStatus = PQZStatus.FAILED_TO_CONNECT;                
            }

            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(result, operationStatus);
        }

        /// <summary>
        /// Parses the base configuration response record.
        /// </summary>
        /// <param name="resRecord">The resource record.</param>
        /// <returns></returns>
        public static FENROBEXResultStatusPair<Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>> ParseBaseConfigurationResponseRecord(FENROBEXRecordBase resRecord)
        {
            PQZStatus operationStatus = PQZStatus.OK;
            Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer> result = null;

            if (resRecord is ErrorRecord)
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                operationStatus = errorRecord.Status;
            }
            else if (resRecord is BaseConfigurationRecord)
            {
                // A BaseConfigurationRecord's own status is not read, so a record of this type
                // always yields OK together with its time-to-configuration dictionary.
                BaseConfigurationRecord opRes = resRecord as BaseConfigurationRecord;
                result = opRes.TimeToConfigurationContainerDictionary;
            }
            else
            {
                /* Not suppose to arrive ;) , error shouldn't happened */
                operationStatus = PQZStatus.FAILED_TO_CONNECT;
            }

            return new FENROBEXResultStatusPair<Dictionary<PQZDateTime, ConfigurationParameterAndValueContainer>>(result, operationStatus);
        }

        /// <summary>
        /// Parses the base data record response.
        /// </summary>
        /// <param name="resRecord">The response record.</param>
        /// <returns></returns>
        public static FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>> ParseBaseDataRecordResponse(FENROBEXRecordBase resRecord)
        {
            PQZStatus operationStatus = PQZStatus.OK;
            Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>> result = null;

            // A null record means the response had no records. It is reported as OK with a null
            // result, not as an error, so callers must check the result for null.
            if (resRecord == null) /* no records in the result */
            {
                return new FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>>(result, operationStatus);
            }

            if (resRecord is ErrorRecord)
            {
                ErrorRecord errorRecord = resRecord as ErrorRecord;
                operationStatus = errorRecord.Status;
            }
            else if (resRecord is BaseDataRecord)
            {
                BaseDataRecord dataRecord = resRecord as BaseDataRecord;
                operationStatus = dataRecord.Status;
                // Both the measurement container and the timestamp list are taken by reference
                // from the record into the returned tuple.
                result = new Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>(dataRecord.MeasurementContainer, dataRecord.DataTimeStamps);
            }
            else
            {
                /* Not suppose to arrive ;) , error shouldn't happened */
                operationStatus = PQZStatus.UnHandledAlgorithmType;
            }

            return new FENROBEXResultStatusPair<Tuple<MeasurementParameterAndValuesContainer, List<PQZDateTime>>>(result, operationStatus);
        }

        /// <summary>
        /// Parses the order response.
        /// </summary>
        /// <param name="status">The FENROBEX Server order status.</param>
        /// <returns></returns>
        public static string ParseAndTranslatePQZStatus(PQZStatus status)
        {
            // Returns whatever text EnumHelper.Description gives for the status value; no further
            // formatting is done here.
            return EnumHelper.Description(status);
        }

        /// <summary>
        /// Converts the state of the connection to PQZ status.
        /// </summary>
        /// <param name="state">The state.</param>
        /// <returns>PQZStatus.</returns>
        public static PQZStatus ConvertConnectionStateToPQZStatus(ConnectionState state)
        {
            // FailToConnect and AuthenticationRequired both map to SERVER_LOGIN_REQUIRED. Every
            // state not listed, including connected states, maps to OK, so a new ConnectionState
            // value is treated as success unless a case is added for it.
            switch(state)
            {
                case ConnectionState.FailToConnect:
                case ConnectionState.AuthenticationRequired:
                    return PQZStatus.SERVER_LOGIN_REQUIRED;

                case ConnectionState.LicenceRequired:
                    return PQZStatus.LICENSE_NOT_INSTALLED;

                case ConnectionState.ServerNotExists:
                    return PQZStatus.SERVER_NOT_EXISTS;

                case ConnectionState.LicenseExpired:
                    return PQZStatus.LICENSE_EXPIRED;

                case ConnectionState.LicenseInvalid:
                    return PQZStatus.LICENSE_INVALID;

                case ConnectionState.LicenseUpgradeNeeded:
                    return PQZStatus.LICENSE_UPGRADE_NEEDED;

                case ConnectionState.Initializing:
                    return PQZStatus.SERVER_INITIALIZING;

                default:
                    return PQZStatus.OK;
            }
        }
        
        /// <summary>
        /// Gets the default location for map.
        /// </summary>
        /// <returns>PointLatLng.</returns>
        public static PointLatLng GetDefaultGeographicLocation()
        {
            PointLatLng? startLocation;
            try
            {
                // The current map provider is used for geocoding only if it implements
                // GeocodingProvider; otherwise the fixed fallback point is used without a lookup.
                GeocodingProvider geoCoder = ServiceLocator.Current.GetInstance<IMapProviderService>().GetCurrentGMapProvider() as GeocodingProvider;

                // The lookup text is the display name of the current Windows region, so the start
                // point follows regional settings, not the user's actual position.
                var regionName = RegionInfo.CurrentRegion.DisplayName;
                if (geoCoder != null)
                {
                    var status = GeoCoderStatusCode.Unknow;
                    // GetPoint may return a point while reporting a non-success status; in that
                    // case the point is discarded and the fallback is used.
                    startLocation = geoCoder.GetPoint(regionName, out status);

                    /* for cases that the geo coder didn't find the location OR it's a fake/non-defined region, change on the default map configuration
                        Israel is the default location */
                    if (status != GeoCoderStatusCode.G_GEO_SUCCESS)
                    {
                        startLocation = new PointLatLng(31.47, 35.13);
                    }
                }
                else
                {
                    startLocation = new PointLatLng(31.47, 35.13);
                }                
            }
            catch (Exception)
            {
                // Any exception, including a failed ServiceLocator lookup, also leads to the
                // fallback point. Each path assigns startLocation, so .Value below always has a
                // value.
                startLocation = new PointLatLng(31.47, 35.13);
            }

            return startLocation.Value;
        }

        /// <summary>
        /// Parses the instant configuration response.
        /// </summary>
        /// <param name="response">The response.</param>
        /// <returns>ConfigurationParameterAndValueContainer.</returns>
        public static FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> ParseInstantConfigurationResponse(FENROBEXResultStatusPair<FENROBEXResponse> response)
        {
            // Transport status is checked before the record count, so a failed request reports its
            // own status even when it has no records.
            if (response.ResponseStatus != PQZStatus.OK)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(response.ResponseStatus);
            }

            if (response.Response.RecordsCount == 0)
            {
                return FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.GetErrorResult(PQZStatus.NoRecordsInResponse);
            }

            /* just one record should arrive */
            return ParseInstantConfigurationResponseRecord(response.Response.GetRecord(0));
        }

        /// <summary>
        /// Parses the instant configuration response record.
        /// </summary>
        /// <param name="resRecord">The response record.</param>
        /// <returns>FENROBEXResultStatusPair&lt;ConfigurationParameterAndValueContainer&gt;.</returns>
        public static FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> ParseInstantConfigurationResponseRecord(FENROBEXRecordBase resRecord)
        {
            /* is error record */
            if (resRecord is ErrorRecord)
            {
                // An error record gives a null configuration with the error's status.
                ErrorRecord errRec = resRecord as ErrorRecord;
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, errRec.Status);
            }

            // The as-cast returns null for any other record type, including a null record, which
            // is then reported as FAILED_TO_CONNECT.
            var instRec = resRecord as InstantConfigurationRecord;

            /* wrong record type */
            if (instRec == null)
            {
                UILoggerUtils.LogError("Wrong type of record: expected InstantConfigurationRecord ,arrived ");
                return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.FAILED_TO_CONNECT);
            }

            // A successful parse always reports OK; any status on the InstantConfigurationRecord
            // is not read.
            return new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(instRec.Configuration, PQZStatus.OK);
        }

        /// <summary>
        /// Enctripts database password
        /// </summary>
        /// <param name="componentConfiguration">The configuration container - If contains inforamtion</param>
        public static void EnctriptDBPaasword(ConfigurationParameterAndValueContainer componentConfiguration)
        {
            try
            {
                var password = string.Empty; 
                var username = string.Empty;

                // Encryption happens only when the IsEncrypted flag is not true and both the user
                // name and the password are present. If either is missing, neither value is
                // changed.
                bool alreadyEncripted = false;

                componentConfiguration.TryGetConfigurationValue<bool>(StandardConfigurationEnum.IsEncrypted, out alreadyEncripted);

                if (!alreadyEncripted && componentConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.DatabaseServerUserName, out username) && 
                    componentConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.DatabaseServerPassword, out password))
                {
                    // Each value is encrypted and written back under the same parameter, replacing
                    // the plain text in the container the caller passed in.
                    username = Encryption.EncryptWithTripleDES(username);
                    componentConfiguration.AddParamWithValue(StandardConfigurationEnum.DatabaseServerUserName, username);

                    password = Encryption.EncryptWithTripleDES(password);                    
                    componentConfiguration.AddParamWithValue(StandardConfigurationEnum.DatabaseServerPassword, password);

                    // Setting IsEncrypted is what makes a second call skip the values through the
                    // check above; without it the values would be encrypted again on top of their
                    // encrypted form.
                    componentConfiguration.AddParamWithValue(StandardConfigurationEnum.IsEncrypted, true);
                }
            }
            catch(Exception ex)
            {
                // Any exception is only logged, so the caller cannot tell whether encryption
                // happened. A failure between the writes can leave the user name encrypted while
                // the password and the flag are unchanged.
                UILoggerUtils.LogException(ex);
            }
        }

        /// <summary>
        /// Parses the release notes XML.
        /// </summary>
        /// <param name="notesXML">The notes as XML.</param>
        /// <returns></returns>
        public static string ParseReleaseNotes(string notesXML)
        {
            // Collects (type, details) pairs from the XML, then builds text with a Features
            // section followed by a Bugs fixed section. Notes of any other type are read but left
            // out of the output.
            var notesAndTypes = new List<Tuple<string, string>>();

            string type = string.Empty;
            string details = string.Empty;

            // Counts the Type and Details values read since the last pair. A pair is stored when
            // the count reaches two, whichever of the two elements comes first.
            int i = 0;

            if (string.IsNullOrEmpty(notesXML))
            {
                return string.Empty;
            }

            // Example: <Note><Type>Feature</Type><Details>Faster load</Details></Note> reads
            // "Feature" (i=1), then "Faster load" (i=2), stores ("Feature", "Faster load") and
            // resets i to 0.
            using (XmlReader reader = XmlReader.Create(new StringReader(notesXML)))
            {
                while (reader.Read())
                {
                    if (reader.IsStartElement())
                    {
                        switch (reader.Name)
                        {
                            case "Note":
                                break;

                            case "Type":
                                // Read() moves from the start element to its content, so Value is
                                // the element text. For an empty element it moves to the next node
                                // instead, and its value is taken.
                                if (reader.Read())
                                {
                                    type = reader.Value;
                                }
                                ++i;

                                if (i == 2)
                                {
                                    // type and details are not cleared after a pair is stored. A
                                    // note missing one element is therefore paired with the next
                                    // note's value, and the pairs after it shift.
                                    notesAndTypes.Add(new Tuple<string, string>(type, details));
                                    i = 0;
                                }
                                
                                break;

                            case "Details":
                                if (reader.Read())
                                {
                                    details = reader.Value;
                                }
                                ++i;

                                if (i == 2)
                                {
                                    notesAndTypes.Add(new Tuple<string, string>(type, details));
                                    i = 0;
                                }
                                
                                break;
                        }
                    }
                }
            }

            string notes = string.Empty;

            bool feauteraes = false;
            // Example: one Feature "A" and one BugFix "B" produce the Features heading, "● A", a
            // blank line, the Bugs fixed heading and "● B", each line ending with
            // Environment.NewLine.
            if (notesAndTypes.Exists(x => x.Item1 == "Feature"))
            {
                feauteraes = true;
                notes += FEATURES + ":" + Environment.NewLine;
                foreach (var detail in notesAndTypes.Where(x => x.Item1 == "Feature"))
                {
                    notes += "● " + detail.Item2 + Environment.NewLine;
                }
            }

            if (notesAndTypes.Exists(x => x.Item1 == "BugFix"))
            {
                // The blank separator line is added only when a Features section came before, so
                // bug fixes alone start without a leading empty line.
                if (feauteraes)
                {
                    notes += Environment.NewLine;
                }
                notes += BUGS_FIXED + ":" + Environment.NewLine;
                foreach (var detail in notesAndTypes.Where(x => x.Item1 == "BugFix"))
                {
                    notes += "● " + detail.Item2 + Environment.NewLine;
                }
            }

            // The result is empty when the XML holds no Feature or BugFix notes. A malformed XML
            // string makes XmlReader throw, and that exception reaches the caller.
            return notes;
        }

        /// <summary>
        /// Gets a list of valid calculation bases. filter the hidden ones.
        /// </summary>
        /// <returns>IEnumerable&lt;CalculationBase&gt;.</returns>
        public static IEnumerable<CalculationBase> GetValidCalculationBases()
        {
            // A fixed list of five calculation bases; values not listed here are the hidden ones
            // and are never returned. A new list is built on each call, so callers may change it
            // without affecting later calls.
            var calculationBases = new List<CalculationBase>()
            {
                CalculationBase.SupplyVoltage1SecPeriod,
                CalculationBase.SupplyVoltage3SecPeriod,
                CalculationBase.SelectableIntervalPeriod_Aggregated,
                CalculationBase.SelectableIntervalPeriod_Aggregated_3s,
                CalculationBase.SelectableIntervalPeriod_Aggregated_Normalized

            };

            return calculationBases;
        }
    }
}
