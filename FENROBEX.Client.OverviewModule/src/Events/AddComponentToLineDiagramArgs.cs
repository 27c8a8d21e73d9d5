/*
 * Payload carrying one overview component view model, passed with AddComponentToLineDiagramEvent
 * so subscribers know which component is meant.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class AddComponentToLineDiagramArgs : EventArgs
    {
        public OverviewComponentViewModel Component;

        public AddComponentToLineDiagramArgs(OverviewComponentViewModel component)
        {
            Component = component;
        }
    }
}
