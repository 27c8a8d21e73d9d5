/*
 * Shared base for containers of investigation views. It holds the master view model and the
 * currently selected view, forwards that view's top-panel menu items, toggles the visibility of
 * the charts tree, and delegates cleanup to the master. Subclasses must set MasterVM and
 * SelectedView in their constructors.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using System.Linq;
using FENROBEX.CommonUI.Data;
using System.Collections.ObjectModel;
using FENROBEX.Client.Investigation.Enums;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Investigation.ViewModels
{
    public class InvestigationViewContainerViewModelBase : BaseNamedViewModel
    {
        private InvestigationViewViewModelBase _selectedView;
        private InvestigationViewViewModelBase _masterVM;
        private CreationMode _mode;
        private bool _isSelected;
        private bool _isChartsTreesVisible = true;
        

        public InvestigationViewContainerViewModelBase(IEventAggregator eventAggregator, 
                                                    ILoggerFacade logger,
                                                    IInvestigationService investigationService, 
                                                    IInvestigationDialogController investigationDialogController,
                                                    InvestigationViewDataSource viewDataSource,
                                                    InvestigationViewModel investigationsViewsHolder,
                                                    CreationMode mode)
            : base("")
        {
            _mode = mode;

            ShowHideParametersTreeCommand = new DelegateCommand(ShowHideParametersTree);
        }

        public DelegateCommand ShowHideParametersTreeCommand { get; private set; }

        public InvestigationViewViewModelBase MasterVM
        {
            get { return _masterVM; }
            set { _masterVM = value; RaisePropertyChanged("MasterVM"); }
        }

        /// <summary>
        /// Switching views is ignored when a view is already selected and the incoming view already
        /// reports IsSelected. Otherwise the old view is deselected and the new one is selected.
        /// Assigning null clears the field but raises no notifications.
        /// </summary>
        public InvestigationViewViewModelBase SelectedView
        {
            get { return _selectedView; }
            set
            {
                if (_selectedView != null && value != null && value.IsSelected)
                    return;

                if (_selectedView != null)
                    _selectedView.IsSelected = false;

                _selectedView = value;

                if (_selectedView != null)
                {
                    _selectedView.IsSelected = true;

                    // If the new view has charts but none is selected, the first chart is
                    // selected. For example, with three unselected charts, the chart at index 0
                    // becomes selected.
                    if (_selectedView.ChartsContainer.Count > 0)
                        if (_selectedView.ChartsContainer.All(x => !x.IsSelected))
                            _selectedView.ChartsContainer[0].IsSelected = true;

                    RaisePropertyChanged("SelectedView");
                    RaisePropertyChanged("ViewTopPanelMenuItems");
                }
            }
        }

        public ObservableCollection<BaseMenuItemViewModel> ViewTopPanelMenuItems
        {
            get
            {
                // Returns null when no view is selected, otherwise the selected view's own
                // collection.
                return SelectedView != null ? SelectedView.ViewTopPanelMenuItems : null;
            }
        }
        public bool IsSelected
        {
            get
            {
                // This is a plain flag with no change notification.
                return _isSelected;
            }
            set
            {
                _isSelected = value;
            }
        }

        protected CreationMode Mode { get { return _mode; } }


        public bool IsChartsTreesVisible
        {
            get { return _isChartsTreesVisible; }
        }

        public bool IsChartsTreesCollapsed
        {
            get { return !_isChartsTreesVisible; }
        }

        public virtual void RefreshTopMenuPanel()
        {
            RaisePropertyChanged("ViewTopPanelMenuItems");
        }

        /// <summary>
        /// Assumes MasterVM has been assigned, which every constructor shown here does.
        /// </summary>
        public virtual void CleanUp()
        {
            MasterVM.CleanUp();
        }

        /// <summary>
        /// Flips the flag and notifies both properties, because IsChartsTreesCollapsed is always
        /// the opposite of IsChartsTreesVisible.
        /// </summary>
        private void ShowHideParametersTree()
        {
            if (_isChartsTreesVisible)
                _isChartsTreesVisible = false;
            else
                _isChartsTreesVisible = true;

            RaisePropertyChanged(new string[] { "IsChartsTreesVisible", "IsChartsTreesCollapsed" });
        }
    }
}
