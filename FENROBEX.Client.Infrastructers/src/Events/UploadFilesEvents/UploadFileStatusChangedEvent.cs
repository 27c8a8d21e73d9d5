/*
 * Per-file upload status payload for one component, plus the event that carries upload updates.
 * The event is typed to the base UploadStatusArgs, so both this payload and ProceesComponentStatus
 * go out on it. Subscribers must check the runtime type to know which they got.
 */
using System.Collections.Generic;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Upload;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class UploadFileStatusArg : UploadStatusArgs
    {
        public UploadFileStatusArg(ServerCompositeKey key, System.Guid component, IEnumerable<FileUploadDownloadStatus> fileStatuses)
            : base(key, component)
        {
            // The status sequence is kept by reference, not copied, so a lazy sequence is
            // evaluated each time it is enumerated.
            FileStatuses = fileStatuses;
        }

        public IEnumerable<FileUploadDownloadStatus> FileStatuses { get; set; }
    }

    public class UploadFileStatusChangedEvent : CompositePresentationEvent<UploadStatusArgs>
    {
    }
}
