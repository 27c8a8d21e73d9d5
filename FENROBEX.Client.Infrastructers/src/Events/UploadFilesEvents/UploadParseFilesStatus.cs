/*
 * Prism event reporting a file parsing status for a whole server rather than for one component;
 * the server key and FileStatus are both fixed at construction.
 */
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class UploadParseFilesStatusArgs : EventArgs
    {
        public UploadParseFilesStatusArgs(ServerCompositeKey serverKey, FileStatus status)
        {
            ServerKey = serverKey;
            Status = status;
        }

        public ServerCompositeKey ServerKey { get; private set; }

        public FileStatus Status { get; private set; }
    }

    public class UploadParseFilesStatusEvent : CompositePresentationEvent<UploadParseFilesStatusArgs> { }
}
