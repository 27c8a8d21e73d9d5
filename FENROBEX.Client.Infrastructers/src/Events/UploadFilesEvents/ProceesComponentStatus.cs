/*
 * Upload progress payload for one component on one server. It extends UploadStatusArgs with a
 * progress value, a transfer status and a deleted flag, all set in the constructor and changeable
 * afterwards. It can be published on UploadFileStatusChangedEvent because that event is typed to
 * the base class.
 */
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Data;
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class ProceesComponentStatus : UploadStatusArgs
    {
        public ProceesComponentStatus(ServerCompositeKey serverKey, Guid componentKey, double progress, ComponentTransferFilesStatus status, bool componentDeleted = false)
            : base(serverKey, componentKey)
        {
            // Progress is stored without any range check; a value of 0.5 means half done, and
            // out-of-range values pass through unchanged.
            Progress = progress;
            Status = status;
            IsComponentDeleted = componentDeleted;
        }

        /// <summary>
        /// Progress between 0,00-1,00
        /// </summary>
        public double Progress { get; set; }

        /// <summary>
        /// If component has wrong status,
        /// it's hidden from the server overview.
        /// </summary>
        public ComponentTransferFilesStatus Status { get; set; }

        /// <summary>
        /// False unless the caller passes true, since the constructor's componentDeleted parameter
        /// defaults to false.
        /// </summary>
        public bool IsComponentDeleted { get; set; }
    }
}
