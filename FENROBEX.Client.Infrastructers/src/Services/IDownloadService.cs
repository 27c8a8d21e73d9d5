/*
 * Contract for downloading task attachments and event files from a server identified by a
 * ServerCompositeKey, with cancellation and progress reporting.
 */
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Data.Common;
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;

namespace FENROBEX.Client.Infrastructers.Services
{
    public interface IDownloadService
    {
        /// <summary>
        /// Returns nothing, so progress and outcome reach the caller only through progressCallback,
        /// which receives a double and a PQZStatus.
        /// </summary>
        void StartDownloadTaskAttachment(ServerCompositeKey serverKey, string filePath, long resultID, Guid taskID, Stream fileStream, long fileSize, long fileOffset, CancellationToken ct, Action<double, PQZStatus> progressCallback);

        /// <summary>
        /// Unlike the void variant, takes no stream and instead yields one paired with a PQZStatus.
        /// </summary>
        Task<Tuple<Stream, PQZStatus>> DownloadTaskAttachment(ServerCompositeKey serverKey, string filePath, long fileSize, long resultID, Guid taskID, CancellationToken ct, Action<double, PQZStatus> progressCallback);
        Task DownloadFileFromEvent(DownloadFileFromEventSettings downloadFileFromEventSettings);
    }
}
