namespace FENROBEX.Client.Infrastructers.Enums.Download
{
    /// <summary>
    /// Download state. None is the last member, so it is not the default value.
    /// </summary>
    public enum DownloadStatus
    {
        Downloading,Completed,Error,None,
        // Names the server and other parts use.
        Done,
        Downloaded,
        Canceled
    }
}
