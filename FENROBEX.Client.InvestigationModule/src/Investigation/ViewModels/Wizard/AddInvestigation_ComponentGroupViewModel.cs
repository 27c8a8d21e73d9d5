/*
 * Keeps the wizard's list of selected components in step with a shared
 * SelectedComponentsDataSource, in both directions. The constructor copies the source's current
 * selection and subscribes to its ComponentsSelectionChanged event, which adds or drops rows. When
 * the user removes one row or clears them all, the rows are removed here and the deselection is
 * reported back to the source tagged as Workspace; the handler ignores changes carrying that same
 * tag. A dictionary keyed by component id and the observable SelectedItems list hold the same
 * entries and are always changed together. Saving and loading groups go to delegates passed in by
 * the caller, and saving is enabled only while at least one item is listed.
 */
using Microsoft.Practices.Prism;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class ComponentsGroupViewModel: BaseNamedViewModel
    {
        protected readonly IInvestigationDialogController _investigationDialogController = null;
        protected readonly IInvestigationService _investigationService = null;
        protected readonly IEventAggregator _eventAggregator = null;
        protected readonly ILoggerFacade _logger = null;
        private readonly SelectedComponentsDataSource _dataSource = null;
        private readonly Action<IEnumerable<Guid>> _saveComponentsGroupCommand = null;
        private readonly Action _loadComponentsGroupCommand = null;
        /// <summary>
        /// Mirrors SelectedItems by component id, so duplicates can be rejected and the row to
        /// remove can be found without scanning the list.
        /// </summary>
        private Dictionary<Guid, SelectedComponentViewModel> _selectedComponents = null;

        public ObservableCollection<SelectedComponentViewModel> SelectedItems { get; private set; }

        public DelegateCommand LoadItemsGroupCommand { get; private set; }

        public DelegateCommand SaveItemsGroupCommand { get; private set; }

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public string ItemsGroupCaption { get; private set; }

        public bool IsLoadSaveGroupFunctionalityEnabled { get; private set; } = true;

        public ComponentsGroupViewModel(IEventAggregator eventAggregator,
            IInvestigationService investigationService,
            ILoggerFacade logger,
            IInvestigationDialogController investigationDialogController,
            SelectedComponentsDataSource dataSource,
            Action<IEnumerable<Guid>> saveComponentsGroupCommand,
            Action loadComponentsGroupCommand) : base("")
        {
            _investigationService = investigationService;
            _eventAggregator = eventAggregator;
            _logger =  logger;
            _investigationDialogController = investigationDialogController;
            _dataSource = dataSource;
            // Subscribed before InitData reads the current selection; both paths check the id
            // first, so a component that arrives both ways is still listed only once.
            _dataSource.ComponentsSelectionChanged += SelectUnselectComponentsHandler;
            _saveComponentsGroupCommand = saveComponentsGroupCommand;
            _loadComponentsGroupCommand = loadComponentsGroupCommand;

            _selectedComponents = new Dictionary<Guid, SelectedComponentViewModel>();
            SelectedItems = new ObservableCollection<SelectedComponentViewModel>();

            LoadItemsGroupCommand = new DelegateCommand(() => { LoadComponentsGroup(); });

            // Prism re-queries CanSaveComponentsGroup only when RaiseCanExecuteChanged is called,
            // which is why every method that changes SelectedItems calls it at the end.
            SaveItemsGroupCommand = new DelegateCommand(() => { SaveComponentsGroup(); }, () => { return CanSaveComponentsGroup(); });

            ClearAllItemsCommand = new DelegateCommand(() => { ClearAllComponents(); });

            ItemsGroupCaption = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectedComponentsCaption", "Selected Components");

            InitData();
        }

        private void InitData()
        {
            // Each tuple carries the root server URL in Item1 and the component id in Item2; a
            // null result simply leaves the list empty.
            var selectedComponents=_dataSource.GetSelectedComponents();
            if(selectedComponents!=null)
            {
                foreach(var comp in selectedComponents)
                {
                    if(!_selectedComponents.ContainsKey(comp.Item2))
                    {
                        // A row is enabled only when the source does not report its component as
                        // disabled, and UnselectComponent is the callback that the row's remove
                        // command invokes.
                        var compVM=new SelectedComponentViewModel(comp.Item1,comp.Item2,_investigationService, UnselectComponent,!_dataSource.IsComponentDisabled(comp.Item2));
                        _selectedComponents[compVM.CompID]=compVM;
                        SelectedItems.Add(compVM);
                    }
                }
            }
            SaveItemsGroupCommand.RaiseCanExecuteChanged();
        }

        private void LoadComponentsGroup()
        {
            _loadComponentsGroupCommand.Invoke();
        }

        private bool CanSaveComponentsGroup()
        {
            return SelectedItems.Count>0;
        }

        /// <summary>
        /// Collects the ids in display order and hands them to the caller's save delegate; the
        /// command's CanExecute keeps this from running on an empty list.
        /// </summary>
        private void SaveComponentsGroup()
        {
            var saveCompsIDs= new List<Guid>();
            foreach(var comp in SelectedItems)
            {
                saveCompsIDs.Add(comp.CompID);
            }
            _saveComponentsGroupCommand.Invoke(saveCompsIDs);
        }

        private void ClearAllComponents()
        {
            // The keys are copied first because entries are removed from the dictionary inside the
            // loop, and enumerating it while it changes would throw.
            var itTemp=new List<Guid>(_selectedComponents.Keys);
            List<Tuple<string, Guid, bool>> newSelectedComponnetsIDs = new List<Tuple<string, Guid, bool>>();
            foreach(var item in itTemp)
            {
                // Disabled components are kept; for example, with three selected and one disabled,
                // two are removed, one stays, and saving stays enabled because the count is 1.
                if(!_dataSource.IsComponentDisabled(item))
                {
                    SelectedComponentViewModel selectedItem = null;
                    if(_selectedComponents.TryGetValue(item,out selectedItem))
                    {
                        _selectedComponents.Remove(item);
                        SelectedItems.Remove(selectedItem);
                        newSelectedComponnetsIDs.Add(new Tuple<string, Guid, bool>(selectedItem.RootServerURL,item,false));
                        _dataSource.SelectUnselectComponents(newSelectedComponnetsIDs, SelectComponentsSourceType.Workspace);
                    }
                }
            }
            SaveItemsGroupCommand.RaiseCanExecuteChanged();
        }

        /// <summary>
        /// Runs from a row's UnselectGroupItemCommand; an id that is no longer listed does nothing,
        /// and the source is told about the removal only after both collections are updated.
        /// </summary>
        private void UnselectComponent(Guid compID)
        {
            SelectedComponentViewModel selectedItem=null;
            if(_selectedComponents.TryGetValue(compID, out selectedItem))
            {
                _selectedComponents.Remove(compID);
                SelectedItems.Remove(selectedItem);
                SaveItemsGroupCommand.RaiseCanExecuteChanged();
                List<Tuple<string, Guid, bool>> newSelectedComponnetsIDs = new List<Tuple<string, Guid, bool>>()
                {
                    new Tuple<string, Guid, bool>(selectedItem.RootServerURL,compID,false)
                };
                _dataSource.SelectUnselectComponents(newSelectedComponnetsIDs, SelectComponentsSourceType.Workspace);
            }
        }

        private void SelectUnselectComponentsHandler(object sender, ComponentsSelectionChangedEventArgs args)
        {
            // Changes tagged Workspace are the ones this class reports itself, so they are skipped
            // here.
            if (args.SourceType == SelectComponentsSourceType.Workspace) { return; }
            SelectedComponentViewModel selectedItem = null;
            foreach (var comp in args.CompsIDsWithValues)
            {
                // Item3 true means selected: the component is added if it is not already listed.
                // False removes it if present, and unknown ids are ignored.
                if (comp.Item3)
                {
                    if (!_selectedComponents.ContainsKey(comp.Item2))
                    {
                        selectedItem=new SelectedComponentViewModel(comp.Item1, comp.Item2, _investigationService, UnselectComponent, !_dataSource.IsComponentDisabled(comp.Item2));
                        _selectedComponents[selectedItem.CompID] = selectedItem;
                        SelectedItems.Add(selectedItem);
                    }
                }
                else
                {
                    if(_selectedComponents.TryGetValue(comp.Item2,out selectedItem))
                    {
                        _selectedComponents.Remove(selectedItem.CompID);
                        SelectedItems.Remove(selectedItem);
                    }
                }
            }
            SaveItemsGroupCommand.RaiseCanExecuteChanged();
        }
    }

    /// <summary>
    /// Carries a batch of selection changes, each as (root server URL, component id, selected
    /// flag), together with the kind of source that made them.
    /// </summary>
    public class ComponentsSelectionChangedEventArgs : EventArgs
    {
        public IEnumerable<Tuple<string,Guid,bool>> CompsIDsWithValues { get; private set; }

        public SelectComponentsSourceType SourceType { get; private set; }

        public ComponentsSelectionChangedEventArgs(IEnumerable<Tuple<string, Guid,bool>> compsIDsWithValues,SelectComponentsSourceType sourceType)
        {
            CompsIDsWithValues = compsIDsWithValues;
            SourceType = sourceType;
        }
    }

    /// <summary>
    /// One row in the selected list; its display name is fetched once from the investigation
    /// service when the row is built and is not refreshed afterwards.
    /// </summary>
    public class SelectedComponentViewModel: NotificationObject
    {
        protected readonly IInvestigationService _investigationService = null;

        public string DisplayName { get; private set; }

        public DelegateCommand UnselectGroupItemCommand { get; private set; }

        public string RootServerURL { get; private set; }

        public Guid CompID { get; private set; }

        public bool IsEnabled { get; private set; }

        public SelectedComponentViewModel(string rootServerURL, Guid compID, IInvestigationService investigationService, Action<Guid> unselectComponent,bool isEnabled)
        {
            RootServerURL = rootServerURL;
            CompID = compID;
            _investigationService = investigationService;
            IsEnabled = isEnabled;
            InitData();
            // The command captures the row's own CompID, so the callback always receives the id of
            // the row it belongs to.
            UnselectGroupItemCommand = new DelegateCommand(() => { unselectComponent(CompID); });
        }

        private void InitData()
        {
            var compName=_investigationService.GetComponentName(RootServerURL,CompID);
            DisplayName=compName;
        }
    }
}
