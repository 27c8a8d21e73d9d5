/*
 * Event data that says whether tags mode is being turned on or off, fixed when the object is
 * constructed.
 */
using System;

namespace FENROBEX.CommonUI.ViewModels.Wizard.Pages.SelectComponentsPage.TreeItems
{
    public class WorkingInTagsModeStateChangedEventArgs : EventArgs
    {
        public bool DoWorkingInTagsMode { get; private set; }

        public WorkingInTagsModeStateChangedEventArgs(bool doWorkingInTagsMode)
        {
            DoWorkingInTagsMode = doWorkingInTagsMode;
        }
    }
}
