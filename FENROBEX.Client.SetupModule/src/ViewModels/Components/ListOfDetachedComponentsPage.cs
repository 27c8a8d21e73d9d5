/*
 * Wizard selection page listing components with detached databases, one DetachedDBViewModel per
 * ComponentInfo. The same row objects are indexed by component GUID, so status and enablement can
 * be pushed to individual rows. SelectAll sets every row's selection at once. IsValid needs at
 * least one row selected, and SaveData stores nothing.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.SetupModule.ViewModels.Components.Configurations.Component_configuration.AddComponent_wizard.Pages;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;
using System;
using FENROBEX.Data.Component;
using FENROBEX.Data.Common;

namespace FENROBEX.Client.SetupModule.ViewModels.Components
{
    public class ListOfDetachedComponentsPage : BaseWorkspaceViewModel, IWizardPage
    {
        private bool _isEnabled;
        /// <summary>
        /// Points at the same objects as DetachedDatabases. When two components share a GUID, both
        /// are listed, but only the later one is reachable here.
        /// </summary>
        private Dictionary<Guid, DetachedDBViewModel> _componentsMap;
        private PageStepType _pageStepType;
        private WizardPageLocation _pageLocation;
        
        private bool _selectAll = false;
        public ListOfDetachedComponentsPage(AddComponentDataSource datasource, IEnumerable<ComponentInfo> availableDetachedDBs) :base()
        {
            this.DisplayName = TranslationManager.Instance.TranslateOrSetDefault("Setup_AddCompopnentWithExistingDBWizard_SelectDataBase", "Select datatbase");
            this.DetachedDatabases = new ObservableCollection<DetachedDBViewModel>();
            this.PageType = PageStepType.SelectionPage;
            this._componentsMap = new Dictionary<Guid, DetachedDBViewModel>();
            // Loaded before _isEnabled is set, and the field is assigned directly, so the rows'
            // own IsEnabled values are not touched by the constructor.
            LoadDatabases(availableDetachedDBs);
            this._isEnabled = true;
        }

        public bool SelectAll 
        {
            get
            {
                return _selectAll;
            }
            // Overwrites every row's selection with the new value; there is no property-change
            // notification for SelectAll itself. Exceptions during the loop are logged and
            // swallowed, so some rows may already have been changed.
            set
            {
                this._selectAll = value;
                try
                {
                    foreach (DetachedDBViewModel detachedDB in this.DetachedDatabases)
                    {
                        detachedDB.IsSelected = this._selectAll;
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e, false);
                }
            }
        }

        public System.Windows.Input.ICommand SelectAllCommand
        {
            get;
            set;
        }
        /// <summary>
        /// Clears both the list and the map first, so a second call replaces the contents instead
        /// of appending to them.
        /// </summary>
        public void LoadDatabases(IEnumerable<ComponentInfo> availableDetachedDBs)
        {
            this.DetachedDatabases.Clear();
            this._componentsMap.Clear();

            foreach (ComponentInfo component in availableDetachedDBs)
            {
                DetachedDatabases.Add(new DetachedDBViewModel(component.ComponentVirtualName, component.ComponentGuid, component.ComponentVersion, component));
                // Maps the GUID to the row just added, the last element of the list.
                this._componentsMap[component.ComponentGuid] = DetachedDatabases[DetachedDatabases.Count - 1];
            }
        }

        public ObservableCollection<DetachedDBViewModel> DetachedDatabases
        {
            get;
            set;
        }

        #region IWizardPage implementation
        public bool IsValid()
        {
            // Needs a non-empty list and at least one selected row. Example: three rows with none
            // selected is invalid; selecting one makes it valid.
            return this.DetachedDatabases.Count > 0 && AreComponentsSelected();
        }

        private bool AreComponentsSelected()
        {
            return this.DetachedDatabases.Where(db => db.IsSelected).Count() > 0;
        }
        public PageStepType PageType
        {
            get
            {
                return this._pageStepType;
            }
            set
            {
                this._pageStepType = value;
                this.RaisePropertyChanged("PageType");
            }
        }

        public WizardPageLocation PageLocation
        {
            get
            {
                return _pageLocation;
            }
            set
            {
                this._pageLocation = value;
                this.RaisePropertyChanged("PageLocation");
            }
        }
        public void SaveData()
        {
        }

        public bool IsEnabled
        {
            get
            {
                return this._isEnabled;
            }
            set
            {
                this._isEnabled = value;
                // Propagates through the map rather than the list, so a row displaced by a
                // duplicate GUID keeps its old enabled state.
                foreach (DetachedDBViewModel vm in _componentsMap.Values)
                {
                    vm.IsEnabled = value;
                }
            }
        }
        internal void SetStatusOfComponent(Guid componentID, PQZStatus status)
        {
            // Unknown GUIDs are ignored without error.
            if (this._componentsMap.TryGetValue(componentID, out DetachedDBViewModel vm))
            {
                vm.Status = status;
            }
        }
        #endregion
    }
}
