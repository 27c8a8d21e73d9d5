/*
 * Handles client requests that change or read events, each taking the request's configuration
 * container, its operation type and a target object id, and returning a reply record. The four
 * update methods read their parameters, then send the change to the running server's data layer, a
 * remote server or a component, in that lookup order. The name-list, mask and insert methods look
 * for a local component first, and pass the unchanged request on through
 * SendOperationRequestToRemoteServer when the id belongs to a remote one. Each method catches
 * exceptions from its body, logs them at Error level and turns them into a reply record.
 */
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Security.Cryptography;

using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Data.Exceptions;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Data.RecordsContainer.Records;
using FENROBEX.PQZxml;
using FENROBEX.Server.Common.Comunication;
using FENROBEX.Server.Components;
using FENROBEX.Server.Managers.Components;
using FENROBEX.Server.Managers.Configurations;
using FENROBEX.Server.Managers.EventsDetection;
using FENROBEX.Server.Managers.Security;
using FENROBEX.Server.Managers.Tasks;
using FENROBEX.Translator;
using FENROBEX.Server.Common;
using FENROBEX.Service;

namespace FENROBEX.Server.Managers.Requests
{
    using SolsaVel = FENROBEX.Server.Components.SolsaVel;
    public partial class FENROBEXRequestManager : FENROBEXService
    {
        #region Events

        /// <summary>
        /// Needs EVENT_ID as an Int64 and EVENT_STATUS as a Byte. If either read fails, it replies
        /// ERROR_INVALID_PARAMETER before any target is looked up. Replies for success and bad
        /// input carry EVENT_UPDATE_STATUS_RESPONSE, but replies built in the catch blocks carry
        /// the incoming operationType instead.
        /// </summary>
        private FENROBEXRecordBase UpdateEventStatus(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                Int64 eventID;
                Byte eventStatus;

                // The || short-circuits, so EVENT_STATUS is read only after EVENT_ID was found;
                // both out values are set only when both reads succeed.
                if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventID) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_STATUS, out eventStatus))
                {
                    result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_STATUS_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                    return result;
                }

                // The cast is unchecked. Any byte from 0 to 255 becomes an EventStatusEnum value,
                // whether or not the enum defines a member for it.
                EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                // The running server is checked first. If objectID is null and IsRunningServer
                // returns false, objectID.Value below throws InvalidOperationException. The
                // general catch turns that into ERROR_GENERAL.
                if (IsRunningServer(objectID))
                {
                    SolsaVelsManager.Instance.ServerDAL.UpdateEventStatus(eventID, eventStatusEnum);
                }
                else
                {
                    FENROBEXRemoteServer remoteServer;

                    // Remote servers are checked before components, so an id found by both lookups
                    // is always sent to the remote server.
                    if (SolsaVelsManager.Instance.TryGetRemoteServer(objectID.Value, out remoteServer))
                    {
                        remoteServer.UpdateEventStatus(eventID, eventStatusEnum);
                    }
                    else
                    {
                        SolsaVel component;

                        if (SolsaVelsManager.Instance.TryGetComponent(objectID.Value, true, true, out component))
                        {
                            component.UpdateEventStatus(eventID, eventStatusEnum);
                        }
                        else
                        {
                            // An id that matches neither a remote server nor a component is
                            // reported as ERROR_INVALID_PARAMETER here, not as
                            // ERROR_OBJECT_ID_INVALID as in the lookup methods further down.
                            result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_STATUS_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                            return result;
                        }
                    }
                }

                // OK is sent only after the chosen target returned without throwing. Any
                // exception skips it and the catch blocks build the reply instead.
                result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_STATUS_RESPONSE, PQZStatus.OK, null);
            }
            catch (ErrorException e)
            {
                // An ErrorException already carries a PQZStatus, and it is passed back unchanged;
                // for example, a target that throws with some status returns that same status to
                // the client. Every other exception becomes ERROR_GENERAL in the next catch.
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Follows the same read-then-route steps as UpdateEventStatus. The attachment is read from
        /// EVENT_ATTACHMENT as a String and handed to the chosen target as is, with no further
        /// checks in this method.
        /// </summary>
        private FENROBEXRecordBase UpdateEventAttachment(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                Int64 eventID;
                String eventAttachment;

                if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventID) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ATTACHMENT, out eventAttachment))
                {
                    result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                    return result;
                }

                if (IsRunningServer(objectID))
                {
                    SolsaVelsManager.Instance.ServerDAL.UpdateEventAttachment(eventID, eventAttachment);
                }
                else
                {
                    FENROBEXRemoteServer remoteServer;

                    // Same lookup order as the status update: remote server before component, and
                    // an unknown id ends in ERROR_INVALID_PARAMETER.
                    if (SolsaVelsManager.Instance.TryGetRemoteServer(objectID.Value, out remoteServer))
                    {
                        remoteServer.UpdateEventAttachment(eventID, eventAttachment);
                    }
                    else
                    {
                        SolsaVel component;

                        if (SolsaVelsManager.Instance.TryGetComponent(objectID.Value, true, true, out component))
                        {
                            component.UpdateEventAttachment(eventID, eventAttachment);
                        }
                        else
                        {
                            result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                            return result;
                        }

                    }
                }

                // Reached only when the running server's DAL, the remote server or the component
                // returned normally.
                result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.OK, null);
            }
            catch (ErrorException e)
            {
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Reads EVENT_ID and the text under STD_EVENT_ADDITIONAL_DATA, then routes it through the
        /// same three targets. Every reply built outside the catch blocks uses the fixed response
        /// type below, not the incoming operationType.
        /// </summary>
        private FENROBEXRecordBase UpdateEventAddionalData(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                Int64 eventID;
                String eventAdditionalData;

                if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventID) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.STD_EVENT_ADDITIONAL_DATA, out eventAdditionalData))
                {
                    result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                    return result;
                }

                if (IsRunningServer(objectID))
                {
                    SolsaVelsManager.Instance.ServerDAL.UpdateEventAdditionalData(eventID, eventAdditionalData);
                }
                else
                {
                    FENROBEXRemoteServer remoteServer;

                    // The remote server and the component each receive the event id and the
                    // additional-data string exactly as read from the request.
                    if (SolsaVelsManager.Instance.TryGetRemoteServer(objectID.Value, out remoteServer))
                    {
                        remoteServer.UpdateEventAddionalData(eventID, eventAdditionalData);
                    }
                    else
                    {
                        SolsaVel component;

                        if (SolsaVelsManager.Instance.TryGetComponent(objectID.Value, true, true, out component))
                        {
                            component.UpdateEventAdditionalData(eventID, eventAdditionalData);
                        }
                        else
                        {
                            result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                            return result;
                        }

                    }
                }

                result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_ATTACHMENT_RESPONSE, PQZStatus.OK, null);
            }
            catch (ErrorException e)
            {
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Replaces status, description, classification and attachment together. All five keys must
        /// be present; one missing key rejects the whole request before any target is touched, so
        /// no partial update starts here.
        /// </summary>
        private FENROBEXRecordBase UpdateEventParams(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                Int64 eventID;
                Byte eventStatus;
                String eventDescription;
                String eventClassification;
                String eventAttachment;

                // Reading stops at the first key that fails, so the values after it stay
                // unassigned; the early return keeps them from being used.
                if (!operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ID, out eventID) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_STATUS, out eventStatus) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_DESCRIPTION, out eventDescription) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_CLASSIFICATION, out eventClassification) ||
                    !operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_ATTACHMENT, out eventAttachment))
                {
                    result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                    return result;
                }

                EventStatusEnum eventStatusEnum = (EventStatusEnum)eventStatus;

                if (IsRunningServer(objectID))
                {
                    // Each target gets the five values in one call, so whether they are stored
                    // together is up to that target.
                    SolsaVelsManager.Instance.ServerDAL.UpdateEvent(eventID, eventStatusEnum, eventDescription, eventClassification, eventAttachment);
                }
                else
                {
                    FENROBEXRemoteServer remoteServer;

                    if (SolsaVelsManager.Instance.TryGetRemoteServer(objectID.Value, out remoteServer))
                    {
                        remoteServer.UpdateEvent(eventID, eventStatusEnum, eventDescription, eventClassification, eventAttachment);
                    }
                    else
                    {
                        SolsaVel component;

                        if (SolsaVelsManager.Instance.TryGetComponent(objectID.Value, true, true, out component))
                        {
                            component.UpdateEvent(eventID, eventStatusEnum, eventDescription, eventClassification, eventAttachment);
                        }
                        else
                        {
                            result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_RESPONSE, PQZStatus.ERROR_INVALID_PARAMETER, null);
                            return result;
                        }
                    }
                }

                result = new OperationResponseRecord(objectID, OperationType.EVENT_UPDATE_RESPONSE, PQZStatus.OK, null);
            }
            catch (ErrorException e)
            {
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Answers with the ids and names of configured events when objectID is a local component.
        /// The list comes from the FENROBEXEventDetectionManager singleton, not from
        /// localComponent, which only confirms that the id is local.
        /// </summary>
        private FENROBEXRecordBase GetEventNameAndConfigIDFromComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                FENROBEXLocalComponent localComponent;
                FENROBEXRemoteComponent remoteComponent;

                if (SolsaVelsManager.Instance.TryGetLocalComponent(objectID.Value, out localComponent))
                {
                    // Wraps the strings from GetEventsIdAndName in a ListValuesContainer tagged
                    // VSTRING, so the client can decode the value as a list of strings.
                    FENROBEXValue<ListValuesContainer<String>> eventNameAndConfigIDs = new FENROBEXValue<ListValuesContainer<String>>(new ListValuesContainer<String>(FENROBEXEventDetectionManager.Instance.GetEventsIdAndName()), FENROBEXType.VSTRING);

                    ConfigurationParameterAndValue eventNameAndConfigIDsConfiguration = new ConfigurationParameterAndValue(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID_AND_NAME, eventNameAndConfigIDs);

                    ConfigurationParameterAndValueContainer getDetectedEventsResult = new ConfigurationParameterAndValueContainer();
                    getDetectedEventsResult.Add(eventNameAndConfigIDsConfiguration);

                    // The reply's container holds exactly one entry, keyed
                    // DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID_AND_NAME.
                    result = new OperationResponseRecord(objectID, operationType, PQZStatus.OK, getDetectedEventsResult);
                }
                else if (SolsaVelsManager.Instance.TryGetRemoteComponent(objectID.Value, out remoteComponent))
                {
                    // The original configuration and operationType are forwarded unchanged, and
                    // whatever record the remote server returns becomes this method's result.
                    result = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectID);
                }
                else
                {
                    // The id is neither a local nor a remote component.
                    result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_OBJECT_ID_INVALID, null);
                }
            }
            catch (ErrorException e)
            {
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }


        /// <summary>
        /// Sets the mask flag on a list of event ids for a local component, or forwards the request
        /// when the id is a remote component. Unlike the update methods, bad input and failed
        /// updates come back as ErrorRecord, while success and unknown ids come back as
        /// OperationResponseRecord.
        /// </summary>
        private FENROBEXRecordBase MaskUnmaskEventromComponent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID)
        {
            FENROBEXRecordBase result;

            try
            {
                FENROBEXLocalComponent localComponent;
                FENROBEXRemoteComponent remoteComponent;

                if (SolsaVelsManager.Instance.TryGetLocalComponent(objectID.Value, out localComponent))
                {
                    ListValuesContainer<Int64> eventsIDs;
                    Boolean visibility;

                    // Needs the id list under DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID and a Boolean
                    // under EVENT_MASK; the Boolean is passed to UpdateEventMask as the visibility
                    // argument.
                    if (operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.DETECTED_EVENTS_TABLE_EVENT_CONFIG_ID, out eventsIDs) && operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_MASK, out visibility))
                    {
                        try
                        {
                            localComponent.UpdateEventMask(eventsIDs.ToList(), visibility);

                            result = new OperationResponseRecord(objectID, operationType, PQZStatus.OK, null);
                        }
                        catch (Exception e)
                        {
                            // This catch takes every failure of the mask update, ErrorException
                            // included, so the outer catch blocks never see it and the thrown
                            // status is lost. The client always gets
                            // ERROR_UPDATING_DATA_FROM_DATABASE, and only the exception text is
                            // logged.
                            base.WriteMessageLog(e.ToString(), EventLogEntryType.Error);

                            result = new ErrorRecord(objectID, PQZStatus.ERROR_UPDATING_DATA_FROM_DATABASE);
                        }
                    }
                    else
                    {
                        // Either key is missing or holds the wrong type.
                        result = new ErrorRecord(objectID, PQZStatus.ERROR_INVALID_PARAMETER);
                    }
                }
                else if (SolsaVelsManager.Instance.TryGetRemoteComponent(objectID.Value, out remoteComponent))
                {
                    // Forwarding skips the parameter check above; the remote side gets the request
                    // as it arrived.
                    result = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectID);
                }
                else
                {
                    result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_OBJECT_ID_INVALID, null);
                }
            }
            catch (ErrorException e)
            {
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }

        /// <summary>
        /// Adds an event given as XML. The target is tried in this order: a local component, then
        /// the running server, then a remote component or remote server, where the request is
        /// forwarded. The same parse-and-stamp steps run in both local paths, and only the store
        /// call differs.
        /// </summary>
        private FENROBEXRecordBase InsertEvent(ConfigurationParameterAndValueContainer operationConfiguration, OperationType operationType, Guid? objectID, Session session)
        {
            FENROBEXRecordBase result;

            try
            {
                FENROBEXLocalComponent localComponent;
                FENROBEXRemoteComponent remoteComponent;
                FENROBEXRemoteServer remoteServer;

                if (SolsaVelsManager.Instance.TryGetLocalComponent(objectID.Value, out localComponent))
                {
                    String eventXML;

                    if (operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_XML, out eventXML))
                    {
                        try
                        {
                            // Parsing happens before the user lookup, so malformed XML fails here
                            // and never reaches the session lookup. The inner catch turns it into
                            // ERROR_UPDATING_DATA_FROM_DATABASE.
                            EventBase evento = PQZxmlReader.ReadEvent(eventXML);

                            // If session is null, reading SessionID throws NullReferenceException,
                            // which the inner catch also reports as
                            // ERROR_UPDATING_DATA_FROM_DATABASE.
                            String user = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session.SessionID);

                            // Overwrites whatever GeneratedBy value the reader produced with the
                            // user who owns the session, so clients cannot set the author through
                            // the XML.
                            evento.GeneratedBy = user;

                            localComponent.InsertEvent(evento,true);

                            result = new OperationResponseRecord(objectID, operationType, PQZStatus.OK, null);
                        }
                        catch (Exception e)
                        {
                            // As in the mask method, every exception from parsing, the user lookup
                            // or the insert ends here, including an ErrorException with its own
                            // status.
                            base.WriteMessageLog(e.ToString(), EventLogEntryType.Error);

                            result = new ErrorRecord(objectID, PQZStatus.ERROR_UPDATING_DATA_FROM_DATABASE);
                        }
                    }
                    else
                    {
                        result = new ErrorRecord(objectID, PQZStatus.ERROR_INVALID_PARAMETER);
                    }
                }
                else if (IsRunningServer(objectID.Value))
                {
                    String eventXML;

                    if (operationConfiguration.TryGetConfigurationValue(StandardConfigurationEnum.EVENT_XML, out eventXML))
                    {
                        try
                        {
                            EventBase evento = PQZxmlReader.ReadEvent(eventXML);

                            String user = FENROBEXSecurityManager.Instance.GetUserNameFromSessionID(session.SessionID);

                            evento.GeneratedBy = user;

                            // Uses the same second argument as the component branch, so both local
                            // paths insert the event the same way.
                            SolsaVelsManager.Instance.ServerDAL.InsertEvent(evento, true);

                            result = new OperationResponseRecord(objectID, operationType, PQZStatus.OK, null);
                        }
                        catch (Exception e)
                        {
                            base.WriteMessageLog(e.ToString(), EventLogEntryType.Error);

                            result = new ErrorRecord(objectID, PQZStatus.ERROR_UPDATING_DATA_FROM_DATABASE);
                        }
                    }
                    else
                    {
                        result = new ErrorRecord(objectID, PQZStatus.ERROR_INVALID_PARAMETER);
                    }
                }
                else if (SolsaVelsManager.Instance.TryGetRemoteComponent(objectID.Value, out remoteComponent) || SolsaVelsManager.Instance.TryGetRemoteServer(objectID.Value, out remoteServer))
                {
                    // The || short-circuits, so TryGetRemoteServer runs only when no remote
                    // component matched. The out values are not used; forwarding relies on
                    // objectID alone.
                    result = this.SendOperationRequestToRemoteServer(operationType, operationConfiguration, objectID);
                }
                else
                {
                    // No local component, running server, remote component or remote server
                    // matched the id.
                    result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_OBJECT_ID_INVALID, null);
                }
            }
            catch (ErrorException e)
            {
                // Only code outside the inner try blocks reaches these catches, such as the
                // lookups, objectID.Value on a null id, or the forwarding call.
                result = new OperationResponseRecord(objectID, operationType, e.ErrorStatus, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e + ". Error Status : " + e.ErrorStatus.ToString(), EventLogEntryType.Error);
            }
            catch (Exception e)
            {
                result = new OperationResponseRecord(objectID, operationType, PQZStatus.ERROR_GENERAL, null);

                base.WriteMessageLog("Operation request fail : " + operationType.ToString() + ". Exception : " + e, EventLogEntryType.Error);
            }

            return result;
        }
        #endregion
    }
}
