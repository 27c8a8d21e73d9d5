/*
 * Handles the diagram and SMS-test operation requests of the request manager, each turning a
 * configuration container into a response record. Every diagram handler first asks the license
 * manager whether electric diagrams are allowed, and the upload and delete handlers also require a
 * session opened by an administrator, while the two download handlers and the two listing handlers
 * skip that admin check. Once the checks pass, IsRunningServer(objectGuid) decides whether the
 * work is done here through the configuration manager singleton or handed to a remote server. Two
 * parallel families exist: line diagrams use the PQ_ELECTRIC_DIAGRAM_* keys and electric diagrams
 * use ELECTRIC_DIAGRAM_UNIQUE_ID and the STD_ELECTRIC_DIAGRAM_* keys, while both carry their bytes
 * under ELECTRIC_DIAGRAM_DATA. Exceptions become response records: an ErrorException keeps its own
 * status, anything else becomes Failure, and both are written to the message log.
 */
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Notifications;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Service;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

namespace FENROBEX.Server.Managers.Requests
{
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Instances

        #endregion

        #region Testing Methods

        /// <summary>
        /// Runs an SMS test through the notification manager when this server owns objectGuid, and
        /// otherwise forwards the request. Unlike the diagram handlers it has no license or admin
        /// check. Its try block covers only the local branch, so an exception thrown while
        /// forwarding reaches the caller instead of being turned into a status.
        /// </summary>
        private FENROBEXRecordBase TestSMS(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue;
            // objectGuid is nullable and is passed to IsRunningServer as is; the same ownership
            // test routes every handler in this file.
            if (IsRunningServer(objectGuid))
            {
                try
                {
                    ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
                    // The whole request container is handed to the notification manager; reaching
                    // the next line means the test raised no exception, which is the only
                    // condition for OK.
                    FENROBEXNotificationManager.Instance.TestSMS(operationConfiguration);
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, retVal);
                }
                catch (ErrorException error)
                {
                    // An ErrorException carries its own status, which is returned as is rather
                    // than collapsed into Failure; the log line adds the exception text and that
                    // status.
                    retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
                }
                catch (Exception ex)
                {
                    // Any other exception maps to the generic Failure status.
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                    WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
                }
            }
            else
            {
                // This server does not run the object, so the remote server's record becomes the
                // result.
                retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
            }
            return retValue;
        }

        #endregion

        #region Diagram management

        /// <summary>
        /// Stores one chunk of a line diagram. The container must supply the diagram's ID as a GUID
        /// string, its name, type, LENGTH, OFFSET and the chunk bytes. All of these are read and
        /// the ID is parsed before the configuration manager is called, so a malformed ID fails the
        /// request before anything is stored.
        /// </summary>
        private FENROBEXRecordBase UploadLineDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                // License is checked before admin rights, so a request that is both unlicensed and
                // non-admin gets ElectricDiagramNotAllowed. These early returns yield an
                // ErrorRecord, not an OperationResponseRecord, and they sit inside the try, so a
                // throw from either manager is still mapped to a status.
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                // Both checks run on this server before any forwarding, so a remote server is
                // contacted only for licensed admin sessions.
                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new ErrorRecord(objectGuid, PQZStatus.AdminPrivilegeRequired);
                }

                if (IsRunningServer(objectGuid))
                {                    
                    string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID);
                    string name = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_NAME);
                    string type = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_TYPE);
                    long length = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.LENGTH);
                    long offset = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OFFSET);                                     
                    // The chunk bytes travel under ELECTRIC_DIAGRAM_DATA, the same key the
                    // electric-diagram handlers use, and are copied out of the value container
                    // into a plain array.
                    byte[] value = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA).ToList().ToArray();
                    // Parsing happens here. For example, a uniqueID of "abc" makes the constructor
                    // throw FormatException, which falls to the general catch and returns Failure;
                    // a null ID throws ArgumentNullException with the same result.
                    Guid guidOfDiagram = new Guid(uniqueID);
                    // LENGTH and OFFSET are passed to the configuration manager untouched; this
                    // handler does no range checking on them.
                    FENROBEXConfigurationManager.Instance.UploadLineDiagram(guidOfDiagram, name, type, length, offset, value);
                    // The OK response carries no payload and only confirms that no exception was
                    // raised.
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK);
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Removes a line diagram identified by the GUID string under
        /// PQ_ELECTRIC_DIAGRAM_UNIQUE_ID, behind the same license-then-admin gate and the same
        /// local-or-remote routing as the upload.
        /// </summary>
        private FENROBEXRecordBase DeleteLineDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new ErrorRecord(objectGuid, PQZStatus.AdminPrivilegeRequired);
                }

                if (IsRunningServer(objectGuid))
                {
                    if (operationConfiguration != null)
                    {
                        string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID);
                        Guid guidOfDiagram = new Guid(uniqueID);
                        // If DeleteLineDiagramByID throws an ErrorException, for instance for an
                        // unknown ID, that status is returned; otherwise the result is OK.
                        FENROBEXConfigurationManager.Instance.DeleteLineDiagramByID(guidOfDiagram);
                        retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK);
                    }
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Reads line diagram bytes from the configuration manager starting at the requested OFFSET
        /// and returns them together with the total size the manager reports.
        /// </summary>
        private FENROBEXRecordBase DownloadLineDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                // Only the license is checked here; reading needs no admin session.
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (IsRunningServer(objectGuid))
                {
                    if (operationConfiguration != null)
                    {
                        string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_UNIQUE_ID);
                        Guid guidOfDiagram = new Guid(uniqueID);
                        long offSet = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OFFSET);
                        byte[] values;
                        long totalSize;
                        // The manager reports through two out parameters, and a null values array
                        // is the signal for missing data that is checked next.
                        FENROBEXConfigurationManager.Instance.GetLineDiagramByID(guidOfDiagram, (int)offSet, out values, out totalSize);
                        if (values != null)
                        {
                            ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
                            ListValuesContainer<byte> diagram = new ListValuesContainer<byte>(values);
                            retVal.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, diagram);
                            // LENGTH in the response carries totalSize as reported by the manager,
                            // next to the bytes under ELECTRIC_DIAGRAM_DATA; these are the same
                            // two keys the upload reads.
                            retVal.AddParamWithValue(StandardConfigurationEnum.LENGTH, totalSize);
                            retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, retVal);
                        }
                        else
                        {
                            // No bytes means NoDataFound. It is returned directly as an
                            // ErrorRecord instead of an OperationResponseRecord, so it never
                            // passes through the catch blocks or the log.
                            return new ErrorRecord(objectGuid, PQZStatus.NoDataFound);
                        }
                    }
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Lists the stored line diagrams as strings under PQ_ELECTRIC_DIAGRAM_LIST. The request
        /// container is not read on the local path and is only passed on when forwarding.
        /// </summary>
        private FENROBEXRecordBase DownloadLineDiagrams(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (IsRunningServer(objectGuid))
                {
                    // The manager's list is wrapped without filtering, so an empty list still
                    // produces an OK response with an empty value container.
                    List<string> listAllDiagram = FENROBEXConfigurationManager.Instance.GetAllLineDiagrams();
                    ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> listAllDiagram_Value = new ListValuesContainer<string>(listAllDiagram);
                    retVal.AddParamWithValue(StandardConfigurationEnum.PQ_ELECTRIC_DIAGRAM_LIST, listAllDiagram_Value);
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, retVal);
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Electric-diagram twin of UploadLineDiagram, with the same checks, chunk parameters and
        /// error mapping. The ID, name and type come from ELECTRIC_DIAGRAM_UNIQUE_ID and the
        /// STD_ELECTRIC_DIAGRAM_* keys, and the data goes to UploadElectricDiagram.
        /// </summary>
        private FENROBEXRecordBase UploadElectricDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new ErrorRecord(objectGuid, PQZStatus.AdminPrivilegeRequired);
                }

                if (IsRunningServer(objectGuid))
                {
                    // Only the ID, name and type keys differ from the line-diagram upload; LENGTH,
                    // OFFSET and ELECTRIC_DIAGRAM_DATA are shared.
                    string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID);
                    string name = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_ELECTRIC_DIAGRAM_NAME);
                    string type = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.STD_ELECTRIC_DIAGRAM_TYPE);
                    long length = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.LENGTH);
                    long offset = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OFFSET);
                    byte[] value = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA).ToList().ToArray();
                    Guid guidOfDiagram = new Guid(uniqueID);
                    // Stored through UploadElectricDiagram rather than UploadLineDiagram, with
                    // length and offset passed unchanged.
                    FENROBEXConfigurationManager.Instance.UploadElectricDiagram(guidOfDiagram, name, type, length, offset, value);
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK);
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Deletes an electric diagram by the GUID string under ELECTRIC_DIAGRAM_UNIQUE_ID, gated
        /// like the other write handlers by license and then admin session.
        /// </summary>
        private FENROBEXRecordBase DeleteElectricDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
                {
                    return new ErrorRecord(objectGuid, PQZStatus.AdminPrivilegeRequired);
                }

                if (IsRunningServer(objectGuid))
                {
                    if (operationConfiguration != null)
                    {
                        string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID);
                        // A malformed ID throws here, before DeleteElectricDiagramByID is called,
                        // and the request ends with Failure.
                        Guid guidOfDiagram = new Guid(uniqueID);
                        FENROBEXConfigurationManager.Instance.DeleteElectricDiagramByID(guidOfDiagram);
                        retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK);
                    }
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Electric-diagram counterpart of DownloadLineDiagram: it serves licensed callers only,
        /// makes no admin check, and reads the bytes from GetElectricDiagramByID at the requested
        /// OFFSET.
        /// </summary>
        private FENROBEXRecordBase DownloadElectricDiagram(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (IsRunningServer(objectGuid))
                {
                    if (operationConfiguration != null)
                    {
                        string uniqueID = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.ELECTRIC_DIAGRAM_UNIQUE_ID);
                        Guid guidOfDiagram = new Guid(uniqueID);
                        long offSet = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.OFFSET);
                        byte[] values;
                        long totalSize;
                        FENROBEXConfigurationManager.Instance.GetElectricDiagramByID(guidOfDiagram, (int)offSet, out values, out totalSize);
                        // A null array again maps to an ErrorRecord with NoDataFound, while any
                        // bytes are returned with the manager's total size under LENGTH.
                        if (values != null)
                        {
                            ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
                            ListValuesContainer<byte> diagram = new ListValuesContainer<byte>(values);
                            retVal.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_DATA, diagram);
                            retVal.AddParamWithValue(StandardConfigurationEnum.LENGTH, totalSize);
                            retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, retVal);
                        }
                        else
                        {
                            return new ErrorRecord(objectGuid, PQZStatus.NoDataFound);
                        }
                    }
                }
                else
                {
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            return retValue;
        }

        /// <summary>
        /// Lists stored electric diagrams under ELECTRIC_DIAGRAM_LIST. It mirrors
        /// DownloadLineDiagrams but reads from GetAllElectricDiagrams.
        /// </summary>
        private FENROBEXRecordBase DownloadElectricDiagrams(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            FENROBEXRecordBase retValue = null;
            try
            {
                if (!FENROBEXLicenseManager.Instance.IsElectricDiagramAllowed())
                {
                    return new ErrorRecord(objectGuid, PQZStatus.ElectricDiagramNotAllowed);
                }

                if (IsRunningServer(objectGuid))
                {
                    List<string> listAllDiagram = FENROBEXConfigurationManager.Instance.GetAllElectricDiagrams();
                    ConfigurationParameterAndValueContainer retVal = new ConfigurationParameterAndValueContainer();
                    ListValuesContainer<string> listAllDiagram_Value = new ListValuesContainer<string>(listAllDiagram);
                    retVal.AddParamWithValue(StandardConfigurationEnum.ELECTRIC_DIAGRAM_LIST, listAllDiagram_Value);
                    retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, retVal);
                }
                else
                {
                    // The container is passed along when forwarding even though the local path
                    // never reads it.
                    retValue = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                }
            }
            catch (ErrorException error)
            {
                // Same mapping as every handler here: an ErrorException keeps its status and other
                // exceptions become Failure, both logged as errors.
                retValue = new OperationResponseRecord(objectGuid, operationType, error.ErrorStatus);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + error + ". Error Status : " + error.ErrorStatus, EventLogEntryType.Error);
            }
            catch (Exception ex)
            {
                retValue = new OperationResponseRecord(objectGuid, operationType, PQZStatus.Failure);
                WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + ex, EventLogEntryType.Error);
            }
            // Reached for every outcome except the early license return above.
            return retValue;
        }
        #endregion
    }
}
