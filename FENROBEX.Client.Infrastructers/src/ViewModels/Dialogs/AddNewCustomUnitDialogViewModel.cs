/*
 * Backs a dialog that asks for a new unit name and rejects names that are already in the set
 * passed in. Each edit to NewUnit re-checks that the name is unique, updates IsValueValid and
 * re-queries OKCommand. OK and Cancel both end by raising RequestClose, and Cancel clears the
 * value first.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.CommonUI.ViewModels;
using System;
using System.Collections.Generic;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    public class AddNewCustomUnitDialogViewModel : NotificationObject, ICloseViewModel
    {
      

        String _newValue;

        public AddNewCustomUnitDialogViewModel(HashSet<String> names)
        {
            // The copy uses the default string comparer, so matching is case-sensitive and later
            // changes to the caller's set have no effect here.
            _existingNames = new HashSet<string>(names);
            CancelCommand = new DelegateCommand(Cancel);
            OKCommand = new DelegateCommand(() => Close(),
                () => IsValueValid && !String.IsNullOrEmpty(NewUnit));
        }

        #region ICloseViewModel
        public bool CanClose => true;

        public event EventHandler RequestClose;
        #endregion


        public void Cancel()
        {
            // Clearing before closing means anyone reading NewUnit after the close sees an empty
            // string.
            this._newValue = String.Empty;
            Close();
        }


        private void Close()
        {
            if (RequestClose != null)
            {
                RequestClose(this, new EventArgs());
            }
        }
        

        public String NewUnit
        {
            get { return _newValue; }
            set
            {
                _newValue = value;
                // Example: with existing names "kg" and "m", typing "kg" sets IsValueValid to
                // false and disables OK, while "Kg" is accepted.
                IsValueValid = !_existingNames.Contains(value);

                RaisePropertyChanged(() => NewUnit);
                // DelegateCommand does not re-evaluate CanExecute by itself, so the OK button is
                // refreshed after every edit.
                RefreshCommands();
            }
        }

        private bool _isValueValid;
        public bool IsValueValid
        {
            get { return _isValueValid; }
            set
            {
                _isValueValid = value;
                RaisePropertyChanged(() => IsValueValid);
            }
        }

        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand CancelCommand { get; set; }

        HashSet<String> _existingNames;

        private void RefreshCommands()
        {
            OKCommand.RaiseCanExecuteChanged();
        }
    }
}
