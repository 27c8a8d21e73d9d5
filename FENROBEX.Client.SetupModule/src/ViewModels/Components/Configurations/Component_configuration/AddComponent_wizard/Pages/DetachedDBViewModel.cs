/*
 * Selectable row for a detached database in the add-component wizard. Its ID, version and
 * component info come from the constructor. Selection, enabled state and status raise change
 * notifications when set, so bound controls update.
 */
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Data.Component;
using System;

namespace FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages
{
    public class DetachedDBViewModel : BaseNamedViewModel
    {
        private bool _isEnabled;
        private bool _isSelected;

        /// <summary>
        /// A new row starts with the available status, enabled, and not selected.
        /// </summary>
        private PQZStatus _status = PQZStatus.ServerComponentStatus_Available;

        public DetachedDBViewModel(string name, Guid ID, Version version, ComponentInfo info)
            : base(name)
        {
            this.ID = ID;
            this.Version = version;
            this.ComponentInfo = info;
            _isEnabled = true;
        }

        public Guid ID { get; set; }

        public Version Version { get; set; }

        public bool IsSelected
        {
            get { return _isSelected;}
            set { _isSelected = value; RaisePropertyChanged("IsSelected"); }
        }

        public ComponentInfo ComponentInfo { get; set; }

        public PQZStatus Status
        {
            get {return _status;}
            set { _status = value; RaisePropertyChanged("Status");}
        }
        public bool IsEnabled
        {
            get { return _isEnabled; }
            set { _isEnabled = value; RaisePropertyChanged("IsEnabled"); }
        }
    }
}
