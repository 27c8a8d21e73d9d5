using FENROBEX.CommonUI.Data;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    /// <summary>
    /// Serivce that provides methods for sending a <see cref="FENROBEXRequest"/> object and receiving a <see cref="FENROBEXResponse"/> object from the server.
    /// </summary>
    public interface ICommunicationService
    {
        /// <summary>
        /// Send a request for specified server. 
        /// </summary>
        /// <param name="request">A request that will be sent to the server.</param>
        /// <param name="serverURL">An URL address of the server.</param>
        /// <param name="timeout">If null, then <see cref="ServerConstants.DEFAULT_TIMEOUT"/> is used.</param>
        /// <param name="logRequest">Log the request data </param>
        /// <param name="prefix">When we log call aditinall prefix</param>
        /// <returns>A pair that has a <see cref="FENROBEXResponse"/> as a result and <see cref="PQZStatus"/> as a execution status indicator of a send operation.</returns>
        FENROBEXResultStatusPair<FENROBEXResponse> Request(FENROBEXRequest request, string serverURL, TimeSpan? timeout = null, bool logRequest = false, string prefix = null);

        /// <summary>
        /// Send an identify request to the specified port range.
        /// </summary>
        /// <param name="request">An identification request.</param>
        /// <param name="urlL">Remote server to send request.</param>
        /// <param name="timeout">Timeout delay for a successful response.</param>
        /// <param name="reattemptUsingScanningPorts">if this is true communication will try to resend request for every port in range <see cref="FENROBEX.Client.Infrastructers.Services.ICommunicationService.IdentifyRequestAsync"/>. Default is false.</param>
        Task<FENROBEXResultStatusPair<IdentifyResponseObject>> IdentifyRequestAsync(IdentifyRequest request, string urlL, TimeSpan? timeout = null,bool reattemptUsingScanningPorts = false);

        /// <summary>
        /// Send an asynchronous request for specified server.
        /// </summary>
        /// <param name="request">A request that will be sent to the server.</param>
        /// <param name="serverURL">An URL address of the server.</param>
        /// <param name="responseCallback">A inner response that is passed from a caller method to a callback. A callee should verify a value type of this object.</param>
        /// <param name="asyncState">This parameter is send back to a callback during invocation a callback method in order to a callback can make a discrimination between multiple requests.</param>
        /// <param name="timeout">If null, then <see cref="ServerConstants.DEFAULT_TIMEOUT"/> is used.</param>
        void RequestAsync(FENROBEXRequest request, string serverURL,
            Action<FENROBEXResponse, Guid, object, PQZStatus> responseCallback,
            object asyncState,
            TimeSpan? timeout = null
            );


        /// <summary>
        /// This method sends a asynchronous communication to remote server with a request. You can wait until you get response from the server using Task class and async/await keywords.
        /// </summary>
        /// <param name="request">Request to send to remote server.</param>
        /// <param name="serverURL">Server URL address</param>
        /// <param name="ct">If you want to halt a request, you can pass a cancelation token as a parameter, and communication will stop to listen when cancelation token is called.</param>
        /// <param name="timeout">After this timeout has passed, the communication stops to listen and may resends the message.</param>
        /// <returns>This method returns awaitable Task. When the result is received or error has occured, the task is completed and result is returned to the caller from a remote server.</returns>
        Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestAsync(FENROBEXRequest request, string serverURL, CancellationToken? ct = null,
          TimeSpan? timeout = null, bool logRequest = false, string prefix = null);

        /// <summary>
        /// Sends a asynchronous request to license servers.
        /// </summary>
        void RequestToLicenseSerevrAsync(FENROBEXRequest request, string serverURL,
            Action<FENROBEXResponse, Guid, object, PQZStatus> responseCallback,
            object asyncState,
            TimeSpan? timeout = null
            );
        /// <summary>
        /// Sends request to license server.
        /// </summary>
        /// <param name="request">Request</param>
        /// <param name="serverUR">License URL</param>
        /// <param name="timeout">Timeout</param>
        FENROBEXResultStatusPair<FENROBEXResponse> RequestToLicenceServer(FENROBEXRequest request, string serverUR, TimeSpan? timeout = null);

        /// <summary>
        /// Sends a request to license servers as a task.
        /// </summary>
        Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestToLicenseSerevrAsyncTask(FENROBEXRequest request, TimeSpan? timeout);

        /// <summary>
        /// Sends a asynchronous request for specified server.
        /// </summary>
        /// <param name="request">A request that will be sent as one way message to the server.</param>
        /// <param name="timeout">If null, then <see cref="ServerConstants.DEFAULT_TIMEOUT"/> is used.</param>
        Task<FENROBEXResultStatusPair<FENROBEXResponse>> NotifyRemoteServer(FENROBEXRequest request, TimeSpan? timeout = null);
        /// <summary>
        /// Cancels the request for passed ID.
        /// </summary>
        /// <param name="requestID">ID of the request which needs to be canceled</param>
        void CancelRequest(Guid requestID);
        /// <summary>
        /// Cancels the requests for passed IDs.
        /// </summary>
        /// <param name="requestsIDs">IDs of the requests which needs to be canceled</param>
        void CancelRequests(IEnumerable<Guid> requestsIDs);

        /// <summary>
        /// This method opens a listener to which remote server can connect to send async response for specified request.
        /// </summary>
        void OpenClientListening();

        /// <summary>
        /// Asynchroních pokreće instalaciju klijenta. Ova rutina je potrebna kako bi aplikacija sama nadogradila trenutnu verziju od-te-do.
        /// </summary>
        /// <param name="installPath">Putanja do lokacije na HDD-u gde treba instalirati nov klijent</param>
        /// <returns>Status pokretanja klijentske instalacije</returns>
        Task<PQZStatus> StartInstallApplication(string installPath);
    
    }
}
