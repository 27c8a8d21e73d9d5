/*
 * Declares an object-payload Prism event, plus an args type whose IsCanceled flag defaults to
 * false.
 */
using System;
using Microsoft.Practices.Prism.Events;

namespace FENROBEX.Client.Infrastructers.Events
{
    public class SaveConfigurationsEvent : CompositePresentationEvent<object> { }

    public class SaveConfigurationsEventArgs : EventArgs
    {
        public bool IsCanceled { get; set; }
    }
}
