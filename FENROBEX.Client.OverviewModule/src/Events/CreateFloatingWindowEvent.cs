/*
 * Prism event and payload that carry one map placeholder view model, which the args expose
 * read-only after construction.
 */
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System;

namespace FENROBEX.Client.OverviewModule.Events
{
    public class CreateFloatingWindowEvent : Microsoft.Practices.Prism.Events.CompositePresentationEvent<CreateFloatingWindowEventArgs>
    {
    }

    public class CreateFloatingWindowEventArgs:EventArgs
    {
        public OverviewMapPlaceholderViewModel Placeholder { get; private set; }
        public CreateFloatingWindowEventArgs(OverviewMapPlaceholderViewModel ph)
        {
            Placeholder = ph;
        }
    }
}
