/*
 * Event arguments carrying one read-only flag, set in the constructor, that tells handlers whether
 * overview functionality should be shown.
 */
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components.Component_tree_items
{
    public class CurrentVorkspaceChangedArgs : EventArgs
    {
        public bool ShowOverviewFunctionality { get; private set; }
        public CurrentVorkspaceChangedArgs(bool showOverviewFunctionality)
        {
            ShowOverviewFunctionality = showOverviewFunctionality;
        }
    }
}
