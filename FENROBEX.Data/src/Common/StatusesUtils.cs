/*
 * Merges a live data-fetching status and a file-fetcher status into one device connection status
 * through nested switches.
 */
using FENROBEX.Data.Common.Enums;
using FENROBEX.Data.Device;
using FENROBEX.Data.FileProcess;
using FENROBEX.Data.Common.Statuses;

namespace FENROBEX.Data.Common
{
    public static class StatusesUtils
    {
        /// <summary>
        /// A connected fetch is Connect unless the file fetcher failed to connect. A timeout or
        /// failed connection gives FailedToReadDataFromDevice, or FailedToReadAndFetch when the
        /// fetcher failed too.
        /// </summary>
        public static DeviceConnectionStatusEnum SetDeviceConnectionStatus(FetchingDataStatusEnum cs, FileFetcherStatusEnum s)
        {
            switch (cs)
            {
                case FetchingDataStatusEnum.Connected:
                    if (s == FileFetcherStatusEnum.FailToConnect) { return DeviceConnectionStatusEnum.FailedToReadDataFromDevice; }
                    return DeviceConnectionStatusEnum.Connect;
                case FetchingDataStatusEnum.TimeOut:
                case FetchingDataStatusEnum.FailedToConnect:
                    if (s == FileFetcherStatusEnum.FailToConnect) { return DeviceConnectionStatusEnum.FailedToReadAndFetch; }
                    return DeviceConnectionStatusEnum.FailedToReadDataFromDevice;
                case FetchingDataStatusEnum.NotConnected:
                    // With no live connection the fetcher decides. Any active fetcher state
                    // (waiting, scanning, downloading, fetching or waiting for a schedule) still
                    // counts as Connect. Disable and any unlisted value give NotConnect.
                    switch (s)
                    {
                        case FileFetcherStatusEnum.Disable:
                            return DeviceConnectionStatusEnum.NotConnect;
                        case FileFetcherStatusEnum.WaitForData:
                        case FileFetcherStatusEnum.Scanning:
                        case FileFetcherStatusEnum.Downloading:
                        case FileFetcherStatusEnum.FetchingData:
                        case FileFetcherStatusEnum.WaitForDownloadSchedule:
                            return DeviceConnectionStatusEnum.Connect;
                        case FileFetcherStatusEnum.FailToConnect:
                            return DeviceConnectionStatusEnum.FailedToReadAndFetch;
                        default:
                            return DeviceConnectionStatusEnum.NotConnect;
                    }
                default:
                    return DeviceConnectionStatusEnum.NotConnect;
            }
        }
    }
}
