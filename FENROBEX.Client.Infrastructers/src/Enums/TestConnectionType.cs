namespace FENROBEX.Client.Infrastructers.Enums
{
    /// <summary>
    /// Kind of operation a connection test is made for.
    /// </summary>
    public enum TestConnectionType
    {
        FileFetch,
        DataFetch,
        Upgrade,
        // Names the server and other parts use.
        FetchConfiguration,
        SerialNumber,
        Gateway,
        UserPermission,
        LicenseCheck,
        ServerConnection,
        FTP,
        ANSI,
        ANSI_ALARMS
    }
}
