/*
 * Backs a dialog for picking a number of ranges from 5 to 100. The constructor seeds the selection
 * with a default from the caller, Apply closes keeping the current SelectedRange, and Cancel
 * restores the default before closing. Both paths end by raising RequestClose, so the owner reads
 * SelectedRange after that event to get the outcome.
 */
using System;
using System.Collections.ObjectModel;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.CommonUI.Events;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class ChangeNumberOfRangesDialogViewModel : NotificationObject, ICloseViewModel
    {
        /// <summary>
        /// Kept apart from selectedRange so Cancel can restore the value the dialog opened with.
        /// </summary>
        private uint _defaultSelectedRange;

        private ObservableCollection<uint> ranges = new ObservableCollection<uint>();

        private uint selectedRange;

        public ChangeNumberOfRangesDialogViewModel(uint defaultSelectedRange)
        {
            _defaultSelectedRange = defaultSelectedRange;
            // Sets the field rather than the property, so no change notification fires during
            // construction.
            this.selectedRange = defaultSelectedRange;
            this.InitData();
            ApplyChangeNumberOfRangesCommand = new DelegateCommand(ApplyChangeNumberOfRangesCommandHandler);
            CancelCommand = new DelegateCommand(Cancel);
        }

        public DelegateCommand ApplyChangeNumberOfRangesCommand { get; set; }

        public DelegateCommand CancelCommand { get; set; }

        public ObservableCollection<uint> Ranges
        {
            get
            {
                return ranges;
            }
            set
            {
                ranges = value;
                RaisePropertyChanged("Ranges");
            }
        }

        public uint SelectedRange
        {
            get
            {
                return selectedRange;
            }
            set
            {
                selectedRange = value;
                RaisePropertyChanged("SelectedRange");
            }
        }

        private void InitData()
        {
            // The bound i < 101 yields 96 entries, 5 through 100 inclusive.
            for (uint i = 5; i < 101; i++)
            {
                ranges.Add(i);
            }
            // Reassigns the same collection only so that a Ranges change notification is raised.
            Ranges = ranges;
        }

        private void Close(bool isCanceled)
        {
            if (isCanceled)
            {
                // Writes the field directly, so SelectedRange reverts to the default without
                // raising a change notification.
                selectedRange = _defaultSelectedRange;
            }
            RaiseRequestClose();
        }

        private void ApplyChangeNumberOfRangesCommandHandler()
        {
            Close(false);
        }

        public event EventHandler RequestClose;
        private void RaiseRequestClose()
        {
            if (RequestClose != null)
                RequestClose(this, EventArgs.Empty);
        }

        /// <summary>
        /// Always false, whatever the dialog's state.
        /// </summary>
        public bool CanClose { get { return false; } }

        public void Cancel()
        {
            Close(true);
        }
    }
}
