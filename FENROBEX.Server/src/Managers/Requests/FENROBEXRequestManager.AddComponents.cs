/*
 * Handles the component requests of the request manager: adding a new component, listing servers
 * and components not connected to a server, attaching existing components, and adding or
 * cancelling a component backed by an existing database. Most handlers share one sequence: a tag
 * permission check built from ExctractTags, a license check for SecurityActions.AddComp, then
 * local work through SolsaVelsManager when IsRunningServer holds for objectGuid, or forwarding to
 * a remote server otherwise. Local failures become response records: an ErrorException keeps its
 * own status, any other exception becomes OperationFail, and both are written to the message log.
 * Several forwarding paths write an AddLiveComponent event on the component named in an OK remote
 * response.
 */
#region

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Description;
using FENROBEX.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.License;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Requests;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Server.Managers.Events;
using System.Deployment.Internal;
using System.Net.Sockets;
using FENROBEX.Server.DAL;
using FENROBEX.Common;
using FENROBEX.Server.Managers;
using FENROBEX.Security;
using FENROBEX.Server.Managers.Tag;
using FENROBEX.Data.Permissions;
	using System.Collections.Concurrent;
using System.Diagnostics.Eventing.Reader;
using FENROBEX.Service;
using TelroLor;

#endregion

namespace FENROBEX.Server.Managers.Requests
{
	public partial class FENROBEXRequestManager : FENROBEXService
	{		
		/// <summary>
		/// Creates a new component. Unlike the other tag-checked handlers, the license is validated
		/// only on the local path, and an Expired license does not reject the request. The remote
		/// branch reads objectGuid.Value, so it requires objectGuid to carry a value whenever
		/// IsRunningServer returns false for it.
		/// </summary>
		private FENROBEXRecordBase AddComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			// The security manager judges only the tag parameters of the request. Any non-OK
			// answer is reported as TaggingConflictWithNotRemovedTagTemplateName, whatever status
			// CanAddComponent actually returned.
			var tagConfigurations = ExctractTags(operationConfiguration);
			if (FENROBEXSecurityManager.Instance.CanAddComponent(sessionID, tagConfigurations) != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
			}

			if (IsRunningServer(objectGuid))
			{
				// License validation happens inside the local branch, so requests forwarded
				// through AddComponentToRemoteServer skip it here.
				PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
				// An Expired license lets the add go ahead with Backloader forced to false.
				// licenseStatus is later passed into the success response, so the caller receives
				// Expired together with the new component guid.
				if (licenseStatus == PQZStatus.Expired)
				{
					operationConfiguration.AddParamWithValue(StandardConfigurationEnum.Backloader, false);
				}
				else if (licenseStatus != PQZStatus.OK)
				{
					// Every status other than OK or Expired stops the request before any component
					// is created.
					return new ErrorRecord(objectGuid, licenseStatus);
				}

				try
				{
					// The session id is written into the caller's own container, so
					// SolsaVelsManager receives it both as a parameter and inside the
					// configuration.
					operationConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessionID.ToString());
					var component = SolsaVelsManager.Instance.AddComponent(operationConfiguration, sessionID);
					var configuration = new ConfigurationParameterAndValueContainer();
					// The reply carries only the new component's guid, as a string under
					// Information.
					configuration.AddParamWithValue(StandardConfigurationEnum.Information, component.CompGuid.ToString());

					return new OperationResponseRecord(objectGuid, operationType, licenseStatus, configuration);
				}
				catch (ErrorException e)
				{
					OperationResponseRecord ret = new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
					// When the settings already exist in the database, a certificate stored for
					// e.URI is taken out of the security manager's store and returned to the
					// caller. A SystemEvent of class SettingsReadyFromUserMachine is raised and
					// stored, carrying the URI and the status text and attributed to the session's
					// user. If no certificate is found, the response carries only the error
					// status.
					if(e.ErrorStatus == PQZStatus.DB_SettingsExistsInTheDB)
					{
						string bck = string.Empty;
						if(FENROBEXSecurityManager.Instance.TryGetAndRemoveCertificate(e.URI,out bck))
						{
							ret.OperationConfigurationResult.AddParamWithValue(StandardConfigurationEnum.Certificate, bck);
							string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
							SystemEvent systemEvent = new SystemEvent(SolsaVelsManager.Instance.ServerDAL.ServerGuid, EventClass.SettingsReadyFromUserMachine, PQZDateTime.UtcNowTelroLor,
												  new List<string> { e.URI, e.ErrorStatus.ToString() }, 120, string.Empty, userName, string.Empty, "",EventStatusEnum.New);
							FENROBEXEventManager.Instance.RaiseAndStoreEvent(systemEvent);
						}
					}
					// The record is returned after logging. Whether it contains a certificate
					// depends on the branch above.
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
					return ret;
				}
				catch (Exception exp)
				{
					// Any exception other than ErrorException is reduced to OperationFail. The
					// details are kept only in the log.
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
				}
			}
			else
			{
				// The request is delegated as a whole, so no status or event handling happens here
				// for the remote case.
				return SolsaVelsManager.Instance.AddComponentToRemoteServer(operationConfiguration, objectGuid.Value, sessionID);
			}
		}

		/// <summary>
		/// Both the tag check and a strict license check run before the local-or-remote decision,
		/// so they apply to forwarded requests as well. Here Expired is rejected, unlike in
		/// AddComponent. A local result is returned under GetExistingCompNotCon_Result.
		/// </summary>
		private FENROBEXRecordBase GetExistingComponentNotConnectedToServer(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			var tagConfigurations = ExctractTags(operationConfiguration);
			if (FENROBEXSecurityManager.Instance.CanAddComponent(sessionID, tagConfigurations) != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
			}
			PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
			if (licenseStatus != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, licenseStatus);
			}

			if (IsRunningServer(objectGuid))
			{
				try
				{
					var info = SolsaVelsManager.Instance.GetNotInServerComponentsInfo(operationConfiguration);
					var configuration = new ConfigurationParameterAndValueContainer();
					configuration.AddParamWithValue(StandardConfigurationEnum.GetExistingCompNotCon_Result, info);
					return new OperationResponseRecord(objectGuid, operationType, configuration);
				}
				catch (ErrorException e)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
				}
				catch (Exception exp)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
				}
			}
			else
			{
				// The forwarded reply is returned unchanged, and no event is written.
				return SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
			}
		}

		/// <summary>
		/// Follows the same checks and dispatch as GetExistingComponentNotConnectedToServer, but
		/// queries server information and returns it under GetExistingServers_Result.
		/// </summary>
		private FENROBEXRecordBase GetExistingServers(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			var tagConfigurations = ExctractTags(operationConfiguration);
			if (FENROBEXSecurityManager.Instance.CanAddComponent(sessionID, tagConfigurations) != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
			}
			PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
			if (licenseStatus != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, licenseStatus);
			}

			if (IsRunningServer(objectGuid))
			{
				try
				{
					var info = SolsaVelsManager.Instance.GetServersInfo(operationConfiguration);
					var configuration = new ConfigurationParameterAndValueContainer();
					configuration.AddParamWithValue(StandardConfigurationEnum.GetExistingServers_Result, info);
					return new OperationResponseRecord(objectGuid, operationType, configuration);
				}
				catch (ErrorException e)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
				}
				catch (Exception exp)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
				}
			}
			else
			{
				return SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
			}
		}

		/// <summary>
		/// Attaches an existing component. On the local path, the status from SolsaVelsManager
		/// becomes the response status and no payload is added. On the remote path, an OK reply
		/// also records an AddLiveComponent event locally.
		/// </summary>
		private FENROBEXRecordBase AddExistingComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			var tagConfigurations = ExctractTags(operationConfiguration);
			if (FENROBEXSecurityManager.Instance.CanAddComponent(sessionID, tagConfigurations) != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
			}
			PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
			if (licenseStatus != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, licenseStatus);
			}

			if (IsRunningServer(objectGuid))
			{
				try
				{
					PQZStatus stat = SolsaVelsManager.Instance.AddExistingComponent(operationConfiguration, sessionID);
					return new OperationResponseRecord(objectGuid, operationType, stat);
				}
				catch (ErrorException e)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
				}
				catch (Exception exp)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
				}
			}
			else
			{
				FENROBEXRecordBase localServerRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
				// The type test comes before the casts. ErrorRecords and non-OK responses are
				// returned untouched and write no event.
				if (localServerRecord is OperationResponseRecord && ((OperationResponseRecord)localServerRecord).Status == PQZStatus.OK)
				{
					string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
					// The remote reply's Information value is used as the component name for the
					// event, so the remote side is expected to fill it in on success.
					string componentName = ((OperationResponseRecord)localServerRecord).OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.Information);
					SolsaVelsManager.Instance.WriteNewEventOnComponent(componentName, EventClass.AddLiveComponent, userName);
				}
				return localServerRecord;
			}
		}

		/// <summary>
		/// Adds a component built on an existing database. Here the admin check replaces the tag
		/// check. A license of OK or Expired proceeds, with no Backloader change. Any other license
		/// status falls through to the ErrorRecord at the end.
		/// </summary>
		private FENROBEXRecordBase AddComponentFromDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
			if (licenseStatus == PQZStatus.OK || licenseStatus == PQZStatus.Expired)
			{
				// A session not opened by an admin is refused with the same tagging-conflict
				// status used by the tag checks elsewhere.
				if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
				{
					return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
				}
				if (IsRunningServer(objectGuid))
				{
					try
					{
						// Host, port, timeout, database name and encrypted password are read with
						// GetConfigurationValue, which treats them as required. A failure there is
						// caught below and turned into a response.
						string host = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DBConnections_Host_Address);
						long port = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.DBConnections_Port);
						long connectionTimeoutSec = operationConfiguration.GetConfigurationValue<long>(StandardConfigurationEnum.DBConnections_TimeoutSeconds);
						string dbName = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DBConnections_Name);
						// The encrypted password arrives as a ListValuesContainer of bytes and is
						// copied into an array for the call.
						byte[] encPassword = operationConfiguration.GetConfigurationValue<ListValuesContainer<byte>>(StandardConfigurationEnum.DBConnections_EncryptedPassword).ToList().ToArray();
						//mandatory, at current login version we don't give to the user choose the cryptoid, so, we need to send as optional one,OK we don't have any admin cryptoid, but, it shall not be a bug
						string cryptoID;
						// The crypto id is optional, and an empty string is passed when it is
						// absent.
						if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.Security_CryptoID, out cryptoID))
							cryptoID = string.Empty;
						Guid compGuid;
						// stat becomes the response status. compGuid is added under Information
						// whatever stat is.
						PQZStatus stat = SolsaVelsManager.Instance.AddComponentOnExistingDB(host, encPassword, port, connectionTimeoutSec, dbName, cryptoID, sessionID, out compGuid);

						var respComfiguartion = new ConfigurationParameterAndValueContainer();
						respComfiguartion.AddParamWithValue(StandardConfigurationEnum.Information, compGuid.ToString());
						return new OperationResponseRecord(objectGuid, operationType, stat, respComfiguartion);
					}
					catch (ErrorException e)
					{
						WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
						return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
					}
					catch (Exception exp)
					{
						WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
						return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
					}
				}
				else
				{
					// Forwarding works as in AddExistingComponent, including the AddLiveComponent
					// event on an OK reply.
					FENROBEXRecordBase localServerRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
					if (localServerRecord is OperationResponseRecord && ((OperationResponseRecord)localServerRecord).Status == PQZStatus.OK)
					{
						string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
						string componentName = ((OperationResponseRecord)localServerRecord).OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.Information);
						SolsaVelsManager.Instance.WriteNewEventOnComponent(componentName, EventClass.AddLiveComponent, userName);
					}
					return localServerRecord;
				}
			}

			// Reached only when the license status is neither OK nor Expired. The license status
			// itself is returned.
			return new ErrorRecord(objectGuid, licenseStatus);
		}

		/// <summary>
		/// Cancels a database-backed component. It requires an OK license (Expired is rejected) and
		/// an admin session. The local path passes only the host and the optional crypto id.
		/// </summary>
		private FENROBEXRecordBase CancelComponentFromDB(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
		{
			PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
			if (licenseStatus != PQZStatus.OK)
			{
				return new ErrorRecord(objectGuid, licenseStatus);
			}
			if (!FENROBEXSecurityManager.Instance.IsSessionOpenedByAdmin(sessionID))
			{
				return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
			}
			if (IsRunningServer(objectGuid))
			{
				try
				{
					string host = operationConfiguration.GetConfigurationValue<string>(StandardConfigurationEnum.DBConnections_Host_Address);
					string cryptoID;
					if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.Security_CryptoID, out cryptoID))
						cryptoID = string.Empty;
					// No status is returned from this call, so local failure can only surface
					// through the exceptions below.
					SolsaVelsManager.Instance.CancelComponentOnExistingDB(host, cryptoID);

					var respComfiguartion = new ConfigurationParameterAndValueContainer();
					// Success is always reported as OK with an empty configuration.
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OK, respComfiguartion);
				}
				catch (ErrorException e)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
				}
				catch (Exception exp)
				{
					WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
					return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
				}
			}
			else
			{
				// Forwarded replies follow the same rule as the other handlers: an OK reply writes
				// an AddLiveComponent event on the component named under Information.
				FENROBEXRecordBase localServerRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
				if (localServerRecord is OperationResponseRecord && ((OperationResponseRecord)localServerRecord).Status == PQZStatus.OK)
				{
					string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
					string componentName = ((OperationResponseRecord)localServerRecord).OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.Information);
					SolsaVelsManager.Instance.WriteNewEventOnComponent(componentName, EventClass.AddLiveComponent, userName);
				}
				return localServerRecord;
			}
		}

        /// <summary>
        /// Runs the same tag and strict license checks as the other lookups. On the local path, it
        /// only adds the session id to the caller's container and replies with an empty
        /// configuration, without querying SolsaVelsManager.
        /// </summary>
        private FENROBEXRecordBase GetExistingComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid sessionID, Guid? objectGuid)
        {
            var tagConfigurations = ExctractTags(operationConfiguration);
            if (FENROBEXSecurityManager.Instance.CanAddComponent(sessionID, tagConfigurations) != PQZStatus.OK)
            {
                return new ErrorRecord(objectGuid, PQZStatus.TaggingConflictWithNotRemovedTagTemplateName);
            }
            PQZStatus licenseStatus = FENROBEXLicenseManager.Instance.Validate(objectGuid, SecurityActions.AddComp, operationConfiguration);
            if (licenseStatus != PQZStatus.OK)
            {
                return new ErrorRecord(objectGuid, licenseStatus);
            }

            if (IsRunningServer(objectGuid))
            {
                try
                {
                    // This changes the caller's container, which is then not passed to anything
                    // else in this branch.
                    operationConfiguration.AddParamWithValue(StandardConfigurationEnum.STD_SESSION_ID, sessionID.ToString());
                    var configuration = new ConfigurationParameterAndValueContainer();

                    return new OperationResponseRecord(objectGuid, operationType, configuration);
                }
                catch (ErrorException e)
                {
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + e + ". Error Status : " + e.ErrorStatus, EventLogEntryType.Error);
                    return new OperationResponseRecord(objectGuid, operationType, e.ErrorStatus);
                }
                catch (Exception exp)
                {
                    WriteMessageLog("Operation request fail : " + operationType + ". Exception : " + exp, EventLogEntryType.Error);
                    return new OperationResponseRecord(objectGuid, operationType, PQZStatus.OperationFail);
                }
            }
            else
            {
                // Forwarding matches AddExistingComponent, including the event written when the
                // remote reply is OK.
                FENROBEXRecordBase localServerRecord = SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectGuid);
                if (localServerRecord is OperationResponseRecord && ((OperationResponseRecord)localServerRecord).Status == PQZStatus.OK)
                {
                    string userName = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(sessionID);
                    string componentName = ((OperationResponseRecord)localServerRecord).OperationConfigurationResult.GetConfigurationValue<string>(StandardConfigurationEnum.Information);
                    SolsaVelsManager.Instance.WriteNewEventOnComponent(componentName, EventClass.AddLiveComponent, userName);
                }
                return localServerRecord;
            }
        }

		/// <summary>
		/// Builds a new container holding only the parameters the tag manager recognises as tags,
		/// in their original order; the input is left unchanged. For example, a request with three
		/// parameters, one of them a tag, yields a container with that one entry. A request without
		/// tags yields an empty container, which is what CanAddComponent then receives.
		/// </summary>
		private ConfigurationParameterAndValueContainer ExctractTags(ConfigurationParameterAndValueContainer compConfigurations)
		{
			var tags = new ConfigurationParameterAndValueContainer();
			foreach (var configurationParam in compConfigurations.GetAllConfigurationsParameterAndValues())
			{
				if (FENROBEXTagManager.Instance.IsConfigurationIsTag(configurationParam.ConfigurationParameter))
					tags.Add(configurationParam);
			}
			return tags;
		}
	}
}
