/*
 * Prism event reporting that parsing uploaded files failed for one component, identified by server
 * key and component ID; both are set in the constructor and can be changed later.
 */
using System;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Data;

namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class UploadParseFilesErrorEventArgs : EventArgs
    {
        public UploadParseFilesErrorEventArgs(ServerCompositeKey sk, Guid componentID)
        {
            ServerKey = sk;
            ComponentID = componentID;
        }

        public ServerCompositeKey ServerKey { get; set; }

        public Guid ComponentID { get; set; }
    }

    public class UploadParseFilesErrorEvent : CompositePresentationEvent<UploadParseFilesErrorEventArgs> { }

}
