/*
 * Carries the inputs of one file download, namely server address, component ID, event
 * configuration ID and file name, all fixed at construction. Callers set Stream and Callback
 * afterwards, and the callback receives a download state, a status and a double.
 */
using System;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using System.Threading;

namespace FENROBEX.Client.Infrastructers.Data
{
    public class DownloadFileFromEventSettings
    {
        public DownloadFileFromEventSettings(string serverUrl, Guid compID, int eventConfigurationID, string fileName)
        {
            ServerUrl = serverUrl;
            CompID = compID;
            EventConfigurationID = eventConfigurationID;
            FileName = fileName;
            // Each instance creates its own token source, so cancelling it affects only tokens
            // taken from this instance.
            CancellationTokenSource = new CancellationTokenSource();
        }
        public string ServerUrl { get; private set; }
        public Guid CompID { get; private set; }
        public int EventConfigurationID { get; private set; }
        public string FileName { get; private set; }
        public MemoryStream Stream { get; set; }
        public CancellationTokenSource CancellationTokenSource { get; private set; }
        public Action<Enums.DownloadFileFromEventState, FENROBEX.Data.Common.PQZStatus, double> Callback { get; set; }
    }
}
