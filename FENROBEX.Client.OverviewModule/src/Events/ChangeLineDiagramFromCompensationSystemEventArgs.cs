/*
 * Payload holding one line diagram Guid, set once by the constructor and readonly afterwards.
 */
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class ChangeLineDiagramFromCompensationSystemEventArgs : EventArgs
    {
        public readonly Guid LineDiagramID;
        public ChangeLineDiagramFromCompensationSystemEventArgs(Guid lineDiagramID)
        {
            LineDiagramID = lineDiagramID;
        }
    }
}
