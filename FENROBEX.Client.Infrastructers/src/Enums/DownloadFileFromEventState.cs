namespace FENROBEX.Client.Infrastructers.Enums
{
    public enum DownloadFileFromEventState
    {
        /// <summary>
        /// Progress of a file download started from an event.
        /// </summary>
        Downloading,
        FailedToDownload,
        FinishToDownload,
        CanceledByUser,
        // Names the server and other parts use.
        Error,
        Completed,
        Progress
    }
}
