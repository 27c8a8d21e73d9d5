/*
 * Payload that names an overview element by type and instance, with two settable flags that start
 * false and that a handler can set on this shared payload object.
 */
using FENROBEX.Client.OverviewModule.Enums;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class AlertSaveChangesArgs:EventArgs
    {
        public OverviewElementType ElementType;
        public IOverviewElement OverviewElement;
        public AlertSaveChangesArgs(OverviewElementType type, IOverviewElement overviewElement)
        {
            ElementType = type;
            OverviewElement = overviewElement;
        }
        public bool Canceled { get; set; } 
        public bool DontSaveChanges { get; set; }
    }
}
