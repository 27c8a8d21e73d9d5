/*
 * Base upload payload holding a server key and a component ID, both fixed at construction.
 * ProceesComponentStatus and UploadFileStatusArg extend it, and UploadFileStatusChangedEvent
 * publishes it.
 */
using System;
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class UploadStatusArgs : EventArgs
    {
        /// <summary>
        /// ctor
        /// </summary>
        public UploadStatusArgs(ServerCompositeKey serverKey, Guid componentID)
        {
            ServerKey = serverKey;
            ComponentID = componentID;
        }

        public ServerCompositeKey ServerKey { get; private set; }

        public Guid ComponentID { get; private set; }
    }
}
