using System;
using FENROBEX.Server.Common.RequestResponse.Node;

namespace FENROBEX.Node.DataComposers
{
    /// <summary>
    /// Answers a PQZIPGetFileRequest (missing from the sources; written from its caller,
    /// NodeRequestManager, and the request/response types): the node's records of inserted PQZIP
    /// files, filtered by insert outcome and limited to TotalResults.
    /// </summary>
    public static class PQZIPFileRequestHandler
    {
        public static PQZIPGetFileResponse GetPQZIPFilesInfo(PQZIPGetFileRequest request, FENROBEXNode node)
        {
            PQZIPGetFileResponse response = new PQZIPGetFileResponse();
            response.PQZIPFilesInfo = node.GetPQZIPFilesInfo(request.SuccessfullyInsertedFiles, request.UnsuccessfullyInsertedFiles, request.TotalResults);
            return response;
        }
    }
}
