using FENROBEX.CommonUI.ViewModels;
using System;

namespace FENROBEX.Client.Infrastructers.ViewModels.Dialogs
{
    /// <summary>
    /// Implements NotificationObject, which supports others to subscribe
    /// for property changes on this instance. The Fireware version setting item view model.
    /// </summary>
    public class UpgradeFirwareVersionItemViewModel : BaseNamedViewModel
    {
        
        /// <summary>
        /// Backing field so that setting Status raises a change notification. ID and Version raise
        /// none.
        /// </summary>
        private string _status;

        // Constructor
        public UpgradeFirwareVersionItemViewModel(string descriptionName, string descriptionCode, Version version)
                : base(descriptionName)
        {
            this.ID = descriptionCode;
            this.Version = version;
        }

        /// <summary>
        /// Description.Code of Firmware version setting item
        /// </summary>
        public string ID { get; set; }

        /// <summary>
        /// Firmware version
        /// </summary>
        public Version Version { get; set; }

        /// <summary>
        /// Firmware version setting status
        /// </summary>
        public string Status
        {
            get { return _status; }
            set
            {
                _status = value;
                this.RaisePropertyChanged("Status");
            }
        }
    }
}
