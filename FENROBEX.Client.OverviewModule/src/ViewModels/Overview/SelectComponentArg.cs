/*
 * Event arguments carrying a single CenterComp flag, which is false unless the constructor is
 * given true.
 */
using System;

namespace FENROBEX.Client.OverviewModule.ViewModels.Overview
{
    public class SelectComponentArg : EventArgs
    {
        public SelectComponentArg(bool centerComp = false)
        {
            CenterComp = centerComp;
        }

        public bool CenterComp { get; set; }
    }
}
