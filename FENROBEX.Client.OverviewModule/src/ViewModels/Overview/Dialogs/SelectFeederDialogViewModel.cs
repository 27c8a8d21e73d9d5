/*
 * Shows the feeders from an id-to-name dictionary as a list to pick from. Assigning SelectedFeeder
 * stores the pick and raises RequestClose with null args. Cancel raises RequestClose with
 * EventArgs.Empty. CanClose returns true.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
    using Microsoft.Practices.Prism.Commands;
    using Microsoft.Practices.Prism.ViewModel;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Client.OverviewModule.ViewModels.PQ.FilterConfiguration.Presentation;

    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;

    public class SelectFeederDialogViewModel : NotificationObject, ICloseViewModel
    {
        private FeederItemViewModel _selectedFeeder;
        public ObservableCollection<FeederItemViewModel> FeederListItems { get; protected set; }

        public DelegateCommand  CancelCommand { get; set; }

        public FeederItemViewModel SelectedFeeder
        {
            get { return _selectedFeeder; }
            set
            {
                _selectedFeeder = value;

                // Null args set the pick apart from Cancel, which passes EventArgs.Empty.
                this.RequestClose?.Invoke(this, null);
            }
        }

        public SelectFeederDialogViewModel(Dictionary<uint, string> feeders)
        {
            CancelCommand = new DelegateCommand(Cancel, () => CanClose);

            FeederListItems = new ObservableCollection<FeederItemViewModel>();

            foreach (var item in feeders)
            {
               
                // In an unchecked context, keys above int.MaxValue wrap negative; for example,
                // 4294967295 becomes -1.
                var feeder = new FeederItemViewModel((int)item.Key, item.Value);
                FeederListItems.Add(feeder);
            }
            // Notifies once the list is complete, after the constructor has replaced the
            // collection.
            RaisePropertyChanged("FeederListItems");
        }

        #region ICloseViewModel

        public bool CanClose
        {
            get { return true; }
        }

        public event EventHandler RequestClose;

        public void Cancel()
        {
            this.RequestClose?.Invoke(this, EventArgs.Empty);
        }

        #endregion

    }
}
