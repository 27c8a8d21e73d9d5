/*
 * Transport-neutral server access: identify and general requests, each blocking and task-based,
 * returning the response paired with a status; disposable, with an explicit CloseConnection.
 */
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.RecordsContainer;
using System;
using System.Threading.Tasks;

namespace FENROBEX.Client.Communication.Interfaces
{
    public interface IServerProxy : IDisposable
    {
        FENROBEXResultStatusPair<IdentifyResponse> IdentifyRequest(IdentifyRequest request);

        Task<FENROBEXResultStatusPair<IdentifyResponse>> IdentifyRequestAsync(IdentifyRequest request);

        FENROBEXResultStatusPair<FENROBEXResponse> Request(FENROBEXRequest request);

        Task<FENROBEXResultStatusPair<FENROBEXResponse>> RequestAsync(FENROBEXRequest request);

        void CloseConnection();
    }
}
