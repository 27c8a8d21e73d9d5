/*
 * Bundles what an asynchronous server call carries to its completion: the request's Guid, the
 * proxy used, an object supplied by the caller, and the callback to invoke. The two holders differ
 * only in proxy type. One holds an IServerProxy for the general service and the other a
 * FENROBEXLicenseServerClient for the license service. Each constructor copies its four arguments
 * unchanged, and every property stays settable afterwards.
 */
using System;
using FENROBEX.Client.Communication.Interfaces;
using FENROBEX.Client.Communication.FENROBEX.LicenseProxy;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;

namespace FENROBEX.Client.Communication
{
    public class AsyncComminicationState
    {
        public AsyncComminicationState(Guid requestID, IServerProxy proxy, object innerState, Action<FENROBEXResponse, Guid, object, PQZStatus> callback)
        {
            RequestID = requestID;
            ClientProxy = proxy;
            InnerState = innerState;
            Callback = callback;
        }
        public Guid RequestID { get; set; }
        public IServerProxy ClientProxy { get; set; }
        public object InnerState { get; set; }
        
        /// <summary>
        /// The callback's Guid and object parameters have the same types as RequestID and
        /// InnerState, with a FENROBEXResponse and a PQZStatus added.
        /// </summary>
        public Action<FENROBEXResponse, Guid, object, PQZStatus> Callback { get; set; }

    }

    public class AsyncLicenseComminicationState
    {
        public AsyncLicenseComminicationState(Guid requestID, FENROBEXLicenseServerClient proxy, object innerState, Action<FENROBEXResponse, Guid, object, PQZStatus> callback)
        {
            RequestID = requestID;
            ClientProxy = proxy;
            InnerState = innerState;
            Callback = callback;
        }
        public Guid RequestID { get; set; }
        public FENROBEXLicenseServerClient ClientProxy { get; set; }
        public object InnerState { get; set; }

        public Action<FENROBEXResponse, Guid, object, PQZStatus> Callback { get; set; }

    }
}
