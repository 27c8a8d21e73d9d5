using System;
using System.Collections.Generic;
using System.ServiceModel;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.Exceptions;
using FENROBEX.Server.Common.RequestResponse.Common;
using FENROBEX.Server.Common.RequestResponse.FENROBEXRequestGroup;
using FENROBEX.Server.Common.RequestResponse.FENROBEXResponseGroup;

namespace FENROBEX.Server.Common.SolsaVel
{
    /// <summary>
    /// Defines the methods the implements a basic FENROBEX component.
    /// </summary>
    [ServiceContract(Namespace = "FENROBEXServer")]
    public interface ISolsaVelBase
    {
        /// <summary>
        /// Sends a Ping request to the service.
        /// </summary>
        /// <returns>Returns a string represents the service type and service physical name.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string Ping();

        /// <summary>
        /// Gets the component type.
        /// </summary>
        /// <returns>The component type.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelType GetObjectType();

        /// <summary>
        /// Gets the current component status.
        /// </summary>
        /// <returns>The component status.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelStatus GetStatus();
        
        /// <summary>
        /// Tell the component to start and returns immediately.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void Start();

        /// <summary>
        /// Tell the component to start a block until timeout expires.
        /// </summary>
        /// <param name="Timeout">Timeout defines how much time to block until timeout expires.</param>
        /// <returns>True to indicate that the component running, otherwise false.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool StartSync(TimeSpan Timeout);

        /// <summary>
        /// Tell the component to Stop and returns immediately.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void Stop();

        /// <summary>
        /// Tell the component to Stop a block until timeout expires.
        /// </summary>
        /// <param name="Timeout">Timeout defines how much time to block until timeout expires.</param>
        /// <returns>True to indicate that the component is stopped, otherwise false.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool StopSync(TimeSpan Timeout);

        /// <summary>
        /// Checks if all services are running.
        /// </summary>
        /// <param name="Timeout">Timeout defines how much time to block until timeout expires.</param>
        /// <returns>True to indicate that all the components are running, otherwise false.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool WaitForAllServicesRunning(TimeSpan Timeout);

        /// <summary>
        /// Checks if all services are stopped.
        /// </summary>
        /// <param name="Timeout">Timeout defines how much time to block until timeout expires.</param>
        /// <returns>True to indicate that all the components are stopped, otherwise false.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        bool WaitForAllServicesStopped(TimeSpan Timeout);
        
        /// <summary>
        /// Get the version of the client database either its outdated or up to date.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        Version GetDatabaseVersion();

        /// <summary>
        /// Get the component descriptor.
        /// </summary>
        /// <returns>The component descriptor that contains all the required information of this component.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        SolsaVelDescriptor GetComponentDescriptor();

        /// <summary>
        /// Gets the physical name of this object.
        /// </summary>
        /// <returns>The component physical name.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetPhysicalName();
        
        /// <summary>
        /// Gets the virtual name of this object.
        /// </summary>
        /// <returns>The component virtual name.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        string GetVirtualName();

        /// <summary>
        /// Refresh components information to current stream changes.
        /// </summary>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        void Refresh();

        /// <summary>
        /// Sends a request to the component, and returns a response to this request.
        /// </summary>
        /// <param name="Request">The request to send.</param>
        /// <returns>The response to the request.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        FENROBEXResponse FENROBEXRequest(FENROBEXRequest Request);

        /// <summary>
        /// Get the last event ID of all types.
        /// </summary>
        /// <returns>Last event ID.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        int GetLastEventID();

        /// <summary>
        /// Get the last event ID of type PQEvent.
        /// </summary>
        /// <returns>Last event ID.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        int GetLastPQEventID();

        /// <summary>
        /// Get the last event ID of type SystemEvent.
        /// </summary>
        /// <returns>Last event ID.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        int GetLastSystemEventID();
        
        /// <summary>
        /// Gets an event by specifying its Id.
        /// </summary>
        /// <param name="EventID">The requested event Id.</param>
        /// <returns>The requested event.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        EventBase GetEvent(int EventID);

        /// <summary>
        /// Gets events data according to specifications.
        /// </summary>
        /// <param name="Request">The requested events data specifications.</param>
        /// <returns>A list of events that matched the specifications.</returns>
        [OperationContract]
        [FaultContract(typeof(FENROBEXFault))]
        List<EventBase> GetEvents(EventRequest Request);
    }
}
