namespace FENROBEX.Server.Managers.FileFetcher
{
    /// <summary>
    /// Data is 0 and therefore the default. Auto is 2.
    /// </summary>
    public enum FetchMethodEnum : byte
    {
        Data = 0,
        File =1,
        Auto = 2,
        // Names the server and other parts use.
        SSHShell = 3,
        Scanner = 4,
        Downloader = 5
    }
}
