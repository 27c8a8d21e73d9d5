/*
 * Starts a background download pass for one physical component unless its fetcher is disabled. It
 * marks the component as downloading, reads the scanning type and configured scan order, then
 * queues an asynchronous job on the file-fetcher scheduler that calls DownloadFiles and then sets
 * the fetcher status. The downloading flag is set here and cleared either by the job's finally
 * block or just before the invalid-order throw. Execute returns once the job is queued, not when
 * the download ends.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using FENROBEX.Common;
using FENROBEX.Data.Common.Fetching;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Data.File;
using FENROBEX.Data.File.Common;
using FENROBEX.Data.FileProcess;
using FENROBEX.Logging;
using FENROBEX.Security;
using FENROBEX.Server.Common.Scheduler;
using FENROBEX.Server.Components;
using WinSCP;

namespace FENROBEX.Server.Managers.FileFetcher
{
    public sealed partial class FENROBEXFileFetcherManager : FENROBEX.Service.FENROBEXService
    {
        public async Task Execute(FENROBEXPhysicalComponent localComponent, List<StatusItem> downloadingRequired)
        {
            // A disabled fetcher leaves the component untouched, and the downloading flag is not
            // set.
            if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disable)
            {
                localComponent.IsComponentDownloading = true;
                var type = GetComponentScanningType(localComponent);
                var orderString = localComponent.GetLastConfiguration<string>(StandardConfigurationEnum.IntervalTypeOrder);
                // An unparsable order stops the method before anything is queued, so
                // IsComponentDownloading is cleared here before throwing.
                if (!Enum.TryParse(orderString, out ScanOrder Order)) { localComponent.IsComponentDownloading = false; throw new Exception($"Not Valud Order : {orderString}"); };
                // The component is passed as the task state. The Task returned by StartNew is not
                // awaited, so the download runs independently of this call.
                new TaskFactory(PQTaskScheduler.FileFetcherInstance).StartNew(async LocalCompObj =>
                {
                    if (LocalCompObj is FENROBEXPhysicalComponent)
                    {
                        try
                        {
                            try
                            {
                                await DownloadFiles(localComponent, Order, type, downloadingRequired);
                                // Error or Disable set during the download are kept. Otherwise, a
                                // component still scanning becomes Waiting. A Warning or
                                // non-scanning component becomes Stoped; for example, scanning
                                // with Warning gives Stoped.
                                if (localComponent.FileFetcherStatus != FileFetcherStatusEnum.Error && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disable)
                                {
                                    if (localComponent.IsComponentScanning && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Disable && localComponent.FileFetcherStatus != FileFetcherStatusEnum.Warning)
                                    {
                                        localComponent.FileFetcherStatus = FileFetcherStatusEnum.Waiting;
                                    }
                                    else
                                    {
                                        localComponent.FileFetcherStatus = FileFetcherStatusEnum.Stoped;
                                    }
                                }
                            }
                            catch
                            {
                                throw;
                            }
                        }
                        finally
                        {
                            // The flag is cleared here so it resets even when DownloadFiles
                            // throws.
                            localComponent.IsComponentDownloading = false;
                        }
                    }
                }, localComponent);
            }
        }
    }
}
