/*
 * Prism event whose payload has two public fields, a server key and a component ID; no constructor
 * sets them, so the publisher must fill both.
 */
using FENROBEX.Client.Infrastructers.Data;
using Microsoft.Practices.Prism.Events;
using System;
namespace FENROBEX.Client.Infrastructers.Events.UploadFilesEvents
{
    public class CancelUploadAndProcessFilesEvent : CompositePresentationEvent<CancelUploadAndProcessFilesEventArgs> { }
    public class CancelUploadAndProcessFilesEventArgs
    {
        public ServerCompositeKey ServerKey;
        public Guid CompID;
    }
}
