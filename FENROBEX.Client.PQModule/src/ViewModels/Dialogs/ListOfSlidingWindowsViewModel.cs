/*
 * Presents a list of sliding windows in a dialog that can always be closed; CloseCommand calls
 * Cancel, which raises RequestClose when a handler is attached.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using System;
using System.Collections.Generic;


namespace FENROBEX.Client.PQModule.ViewModels.Dialogs
{
    public class ListOfSlidingWindowsViewModel : NotificationObject, ICloseViewModel
    {
        public ListOfSlidingWindowsViewModel(IEnumerable<SlidingWindowViewModule> slidingWindows)
        {
            // Copies the windows into a new list, so later changes to the source sequence do not
            // appear here.
            AggregatedSlidingWindows = new List<SlidingWindowViewModule>(slidingWindows);
            CloseCommand = new DelegateCommand(() => { Cancel(); });
        }

        public event EventHandler RequestClose;

        public bool CanClose
        {
            get { return true; }
        }

        public IEnumerable<SlidingWindowViewModule> AggregatedSlidingWindows
        {
            get;
            set;
        }

        public void Cancel()
        {
            // Raised with a null sender and null arguments.
            if (RequestClose != null)
                RequestClose(null, null);
        }

        public System.Windows.Input.ICommand CloseCommand { get; set; }
    }
}
