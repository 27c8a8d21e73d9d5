/*
 * Lists fetch transports and fetcher kinds as one int-backed enum whose values count up implicitly
 * from FTP = 0; it holds no behaviour.
 */
namespace FENROBEX.Data.Common.Fetching
{
    /// <summary>
    /// Represent the fetching type
    /// </summary>
    public enum FetchTypeEnum
    {
        /// <summary>
        /// FTP = 0 is also the value of an unassigned FetchTypeEnum, so a default instance reads as
        /// FTP rather than Disabled or NoDefined.
        /// </summary>
        FTP,
        FTPS,
        SFTP,
        Browse,
        Http,
        Https,
        IEC61850,
        Modbus,
        Jalrino,
        PMU,
        LOCAL,
        Disabled,
        // Names the server and other parts use.
        Folder,
        AddonAdvaPMU,
        ModbusWiresharkTCP,
        AddonPacAcustream,
        AddonPqzIp,
        AddonChromatHttp,
        IoTOperation,
        FTP_PASSIVE,
        GatewayHTTPFileFetcher,
        LocalFileFetcher,
        GatewayHTTPTransferFileFetcher,
        GatewayHTTPTransferFileFetcherPlcCore,
        FTPFileFetcher,
        SFTPFileFetcher,
        PQZIP,
        PQZIP_DIRECTORY,
        SFTP_IMPLICIT_FOLDER_FILE,
        GATEWAY_DIRECTORY,
        LOCAL_DIRECTORY,
        USB_DEVICE_DIRECTORY,
        ALIAN_DIRECTORY,
        GATEWAY,
        INHERITED_FROM_GATEWAY,
        POWERFLASH,
        FTPES,
        NetworkShare,
        ModbusTcp,
        Insite,
        PartialInstantConfigurationFetch,
        eTiger,
        RTFetch,
        RTEthernet,
        NoDefined,
        FtpFetch,
        BrowseFetch,
        SftpFetch,
        WindowsFetching,
        ActiveFetch,
        FTPSecure,
        async_sorted_by_time,
        async_reverse_sorted_by_time,
        FetchFile,
        FetchCIT,
        alarms
    }
}
