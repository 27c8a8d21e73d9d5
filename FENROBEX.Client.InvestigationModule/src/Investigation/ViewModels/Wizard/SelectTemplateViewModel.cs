/*
 * Keeps the investigation wizard's choice of templates for each feeder, where a feeder is keyed by
 * a (component Guid, feeder number) tuple. At construction each template from
 * ParametersTemplatesManager is wrapped in an available-template view model, which calls back into
 * DeleteTemplate and OnSelectUnselect. Selecting an available template adds it to the list of
 * every currently chosen feeder and shows one row in SelectedTemplates. A row's remove callback
 * takes the template out of all feeder lists and clears the available item's selection. When the
 * components tree selection changes, the set of chosen feeders is updated first, and then the rows
 * are rebuilt from the per-feeder map.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Events.ComponentTreeEvents;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Security.Policy;
using System.Timers;
using System.Windows.Threading;
using InvestigateViewModels = FENROBEX.Client.Investigation.ViewModels.Wizard.Pages.SelectTemplatesPage;
using TranslationManager = FENROBEX.Translator.TranslationManager;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    /// <summary>
    /// Represents the view model for viewing/interacting with the selected system template.
    /// </summary>
    public class SelectTemplateViewModel : BaseNamedViewModel
    {
        /// <summary>
        /// Delay before the first focus attempt, passed to the one-shot timer in
        /// SetFocusToParametersSearchField.
        /// </summary>
        protected const int DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS = 200;

        private string _filter;

        /// <summary>
        /// Stays true until SetFocusToParametersSearchField first runs with at least one feeder
        /// chosen; after that, focus is toggled directly without a timer.
        /// </summary>
        private bool _isFirstTimeFocus = true;

        private readonly String FILTER_WATERMARK_MSG = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameters_Msg_FilterWatermark", "Search...");

        private TemplateBase _selectedTemplate;
        /// <summary>
        /// Feeders currently chosen in the tree. SELECT and DESELECT change this set in place,
        /// while SET replaces it with a new set.
        /// </summary>
        private HashSet<Tuple<Guid, uint>> _currentSelectedComponents;
        /// <summary>
        /// Templates chosen for each feeder. This outlives tree selection changes, so a feeder
        /// regains its rows when it is chosen again.
        /// </summary>
        private Dictionary<Tuple<Guid, uint>, List<TemplateBase>> _selectedComponentToTemplateMap;
        /// <summary>
        /// Maps each template to its row in SelectedTemplates, so a template shared by several
        /// feeders gets one row and the row can be found by template.
        /// </summary>
        private Dictionary<TemplateBase, SelectedTemplateViewModel> _selectedTemplates;

        private IInvestigationDialogController _investigationDialogController;
        private bool _isFocused;
        private Timer _isFocusTimer;
        private Dispatcher _dispatcher;
        /// <summary>
        /// True only while OnComponentsTreeSelectionChanged rebuilds the rows; unselect callbacks
        /// arriving then are ignored, so they cannot strip templates from the map.
        /// </summary>
        private bool _inSelectChanged;
        private AddInvestigationDataSource _addInvestigationDataSource;

        public SelectTemplateViewModel(IEventAggregator eventAggregator, IInvestigationService investigationService, ILoggerFacade logger, IInvestigationDialogController investigationDialogController, AddInvestigationDataSource addInvestigationDataSource)
            : base("")
        {
            // Captured here so the timer's Elapsed handler, which System.Timers.Timer raises on a
            // thread-pool thread, can set IsFocused on this dispatcher's thread.
            _dispatcher = Dispatcher.CurrentDispatcher;
            AvailableTemplates = new ObservableCollection<InvestigateViewModels.AvailableTemplateViewModel>();
            _investigationDialogController = investigationDialogController;
            SelectedTemplates = new ObservableCollection<SelectedTemplateViewModel>();
            _selectedTemplates = new Dictionary<TemplateBase, SelectedTemplateViewModel>();
            _addInvestigationDataSource = addInvestigationDataSource;
            _currentSelectedComponents = new HashSet<Tuple<Guid, uint>>();
            _selectedComponentToTemplateMap = new Dictionary<Tuple<Guid, uint>, List<TemplateBase>>();
            SelectedAvailableTemplates = new ObservableCollection<InvestigateViewModels.AvailableTemplateViewModel>();
            ClearAllItemsCommand = new DelegateCommand(
                () => 
                {
                    ClearAllTemplatesForSelectedComponentsOnTreeAndResetAvailableTempletesSelection();
                });

            // Runs last, because the callbacks handed to each available item use the collections
            // and dictionaries created above.
            InitData();
        }

        /// <summary>
        /// True is if the parameters chooser filter TextBox should be focused
        /// </summary>
        public bool IsFocused
        {
            get { return _isFocused; }
            set
            {
                _isFocused = value;
                RaisePropertyChanged("IsFocused");
            }
        }

        public TemplateBase SelectedTemplate 
        { 
            get { return _selectedTemplate; } 
            set 
            { 
                // Raises no change notification; ClearPreviousSelections and the clear command
                // raise "SelectedTemplate" themselves after nulling the field.
                _selectedTemplate = value;
            }
        }

        public ObservableCollection<InvestigateViewModels.AvailableTemplateViewModel> SelectedAvailableTemplates { get; set; }

        public DelegateCommand ClearAllItemsCommand { get; private set; }

        public ObservableCollection<InvestigateViewModels.AvailableTemplateViewModel> AvailableTemplates { get; set; }

        public IEnumerable<InvestigateViewModels.AvailableTemplateViewModel> FilteredAvailableTemplates
        {
            get
            {
                // While the filter still holds the watermark text, every template is shown.
                // The same applies while _filter is still null. Otherwise the match is a
                // case-insensitive substring test on the display name.
                return (_filter == null || _filter.Equals(FilterWatermark)) ? AvailableTemplates : AvailableTemplates.Where(param => param.DisplayName.IndexOf(_filter.ToLower(), 0, StringComparison.InvariantCultureIgnoreCase) > -1).ToList();
            }
        }

        public ObservableCollection<SelectedTemplateViewModel> SelectedTemplates { get; set; }

        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;

                //We don't want to filter the list if the filter is the watermark.
                //In case of no filter, the list will be exactly the same, unless the search gets triggered, so 
                //we don't need to trigger the search without filter.
                if(!_filter.Equals(FilterWatermark))
                {
                    RaisePropertyChanged("FilteredAvailableTemplates");
                }
            }
        }

        public string FilterWatermark 
        {
            get { return FILTER_WATERMARK_MSG; }
        }

        public bool IsSelectionEmpty
        {
            // A feeder whose list was emptied by UnselectTemplate or DeleteTemplate keeps its key,
            // so this stays false after its last template is removed.
            get { return _selectedComponentToTemplateMap.Count() == 0; }
        }

        public bool IsTemplatesMapEmpty
        {
            get { return ParametersTemplatesManager.Instance.TemplatesMap.InvestigationTemplatesCount() == 0; }
        }

        public string AdditionalMessage
        {
            get
            {
                return TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectTemplates_CreateInvestigationTemplateMsg", "In order to create template, create an investigation and save it as template");
            }
        }

        /// <summary>
        /// Gets the selected hosting/system types mapped to their corresponding selected templates
        /// </summary>
        /// <returns>Selected component mapped to their corresponding selected templates</returns>
        public Dictionary<Tuple<Guid, uint>, List<TemplateBase>> GetSelectedComponentToTemplateMap()
        {
            // Returns the live dictionary, not a copy, so callers see later changes to it.
            return _selectedComponentToTemplateMap;
        }

        /// <summary>
        /// Passed to every available item as its delete callback. It finds the item by reference
        /// equality on the template.
        /// </summary>
        private void DeleteTemplate(TemplateBase template)
        {
            // Find the available item being deleted and delete its associated chosen and in-viewer nodes as well
            InvestigateViewModels.AvailableTemplateViewModel item = AvailableTemplates.First(s => s.Template == template);
            if(item != null)
            {
                // Local state changes only when the controller reports that the deletion
                // succeeded; otherwise the lists stay as they are.
                if(_investigationDialogController.DeleteTemplateCommand(template))
                {
                    SelectedTemplateViewModel vm;

                    if (_selectedTemplates.TryGetValue(template, out vm))
                    {
                        SelectedTemplates.Remove(vm);
                        _selectedTemplates.Remove(template);
                    }

                    // The template is removed from every feeder, not just the chosen ones. Emptied
                    // lists stay in the map as keys.
                    foreach (var templatesForComponent in _selectedComponentToTemplateMap.Values)
                    {
                        templatesForComponent.RemoveAll(t => t == template);
                    }

                    AvailableTemplates.Remove(item);
                    // Needed because, with a filter active, FilteredAvailableTemplates returns a
                    // separate list that does not track AvailableTemplates.
                    RaisePropertyChanged("FilteredAvailableTemplates");
                }
            }
        }

        private void InitData()
        {
            // Copies the manager's templates into a local list; each one becomes an available item
            // with this view model's callbacks.
            List<TemplateBase> investigationTemplates = new List<TemplateBase>(
                ParametersTemplatesManager.Instance.TemplatesMap.GetInvestigationTemplates());

            if (investigationTemplates != null)
            {
                foreach (TemplateBase template in investigationTemplates)
                {
                    InvestigateViewModels.AvailableTemplateViewModel addtemplate = new InvestigateViewModels.AvailableTemplateViewModel(template, DeleteTemplate, OnSelectUnselect);

                    AvailableTemplates.Add(addtemplate);
                }

            }

        }

        /// <summary>
        /// Callback from an available item when its selection changes. While no feeder is chosen,
        /// neither selecting nor unselecting has any effect.
        /// </summary>
        private void OnSelectUnselect(bool selectVal, InvestigateViewModels.AvailableTemplateViewModel vm)
        {
            if(_currentSelectedComponents.Count > 0)
            {
                if(selectVal)
                {
                    // If the template already has a row, nothing is added, not even for feeders
                    // chosen later. Example: with feeders A and B chosen, selecting T appends T to
                    // both lists and adds one row.
                    if(!_selectedTemplates.ContainsKey(vm.Template))
                    {
                        // The template is added to every currently chosen feeder, and a single
                        // row is shown for it.
                        foreach (var selectedComponent in _currentSelectedComponents)
                        {
                            List<TemplateBase> templatesForComponent;

                            // Lookup with a freshly built tuple works because Tuple compares its
                            // items by value.
                            if (!_selectedComponentToTemplateMap.TryGetValue(new Tuple<Guid, uint>(selectedComponent.Item1, selectedComponent.Item2), out templatesForComponent))
                            {
                                templatesForComponent = new List<TemplateBase>();
                                _selectedComponentToTemplateMap[new Tuple<Guid, uint>(selectedComponent.Item1, selectedComponent.Item2)] = templatesForComponent;
                            }
                            
                            templatesForComponent.Add(vm.Template);
                        }

                        // The row's callback is the single-argument UnselectTemplate, which also
                        // clears IsSelected on the matching available item.
                        SelectedTemplateViewModel tvm = new SelectedTemplateViewModel(vm.Template, true, UnselectTemplate);
                        SelectedTemplates.Add(tvm);
                        _selectedTemplates[vm.Template] = tvm;
                    }
                }
                else if(!_inSelectChanged)
                {
                    // Passes raiseUnselect false because the notification came from the available
                    // item, whose selection is already off.
                    UnselectTemplate(vm.Template, false);
                }
            }
        }

        /// <summary>
        /// First step of the rebuild: it drops the rows and their index but leaves the per-feeder
        /// map untouched.
        /// </summary>
        private void ClearPreviousSelections()
        {
            SelectedTemplates.Clear();
            _selectedTemplates.Clear();
            _selectedTemplate = null;
            RaisePropertyChanged("SelectedTemplate");
        }

        /// <summary>
        /// Rebuilds the displayed rows from the map for the chosen feeders. A template shared by
        /// several feeders gets a single row.
        /// </summary>
        private void SetSelectedTemplates()
        {
            // Example: if feeder A has [T1] and feeder B has [T1, T2], the rows become T1 and T2,
            // because the ContainsKey filter skips T1 the second time.
            foreach (var comp in _currentSelectedComponents)
            {
                List<TemplateBase> templates;

                if (_selectedComponentToTemplateMap.TryGetValue(new Tuple<Guid, uint>(comp.Item1, comp.Item2), out templates))
                {
                    foreach (TemplateBase template in templates.Where(t => !_selectedTemplates.ContainsKey(t)))
                    {
                        SelectedTemplateViewModel tvm = new SelectedTemplateViewModel(template, true, UnselectTemplate);

                        SelectedTemplates.Add(tvm);
                        _selectedTemplates[template] = tvm;
                    }
                }
            }
        }

        /// <summary>
        /// Runs after the rows are rebuilt on each tree selection change.
        /// </summary>
        private void SetFocusToParametersSearchField()
        {
            //Don't focus on the field if there are no selected components.
            if (_currentSelectedComponents == null || _currentSelectedComponents.Count == 0)
            {
                return;
            }

            /*We must initialize the focus only after the UI is drawn for the first time.
            This because the focus wouldn't work otherwise (no event will be raised to refocus).
            The drawing of the UI is asynchronous, so there is no event to capture that we can use.
            We use a timer for this purpose.*/
            if (_isFirstTimeFocus)
            {
                // The timer is created only once; later calls take the toggle branch instead.
                _isFirstTimeFocus = false;
                _isFocusTimer = new Timer(DEFAULT_FIRST_TIME_FOCUS_IN_MILLISECONDS);
                _isFocusTimer.Elapsed += _isFocusTimer_Elapsed;
                _isFocusTimer.Start();
            }
            else
            {
                // Setting false and then true raises two notifications, so the bound field
                // refocuses even when IsFocused was already true.
                IsFocused = false;
                IsFocused = true;
            }
        }

        private void _isFocusTimer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Stopping, unhooking and disposing the timer on its first tick makes it fire only
            // once.
            _isFocusTimer.Stop();
            _isFocusTimer.Elapsed -= _isFocusTimer_Elapsed;
            _isFocusTimer.Dispose();

            // Invoke blocks this timer thread until the toggle has run at Background priority,
            // which is below input and rendering, so it runs once the UI has been drawn.
            _dispatcher.Invoke(new Action(() =>
                {
                    IsFocused = false;
                    IsFocused = true;
                }), DispatcherPriority.Background);
        }

        /// <summary>
        /// Remove callback for rows. Passing true also clears the matching available item's
        /// IsSelected.
        /// </summary>
        private void UnselectTemplate(TemplateBase template)
        {
            UnselectTemplate(template, true);
        }

        private void UnselectTemplate(TemplateBase template, bool raiseUnselect)
        {
            SelectedTemplateViewModel vm = null;

            // Removes the template from every feeder's list, including feeders that are not
            // currently chosen. The row is removed the first time it is found in the index.
            foreach (var mapping in _selectedComponentToTemplateMap)
            {
                mapping.Value.Remove(template);

                if (_selectedTemplates.TryGetValue(template, out vm))
                {
                    _selectedTemplates.Remove(template);
                    SelectedTemplates.Remove(vm);
                }
            }

            if (raiseUnselect)
            {
                // Clears IsSelected only on the first available item that holds this template.
                for (int i = 0; i < AvailableTemplates.Count; ++i)
                {
                    if (AvailableTemplates[i].Template == template)
                    {
                        AvailableTemplates[i].IsSelected = false;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// For each chosen component, the cached electrical map for its Guid gives the feeders to
        /// remove. Every available feeder is removed, not only the chosen ones, and components with
        /// no cached map keep their entries. Afterwards all rows are cleared.
        /// </summary>
        private void ClearAllTemplatesForSelectedComponentsOnTree()
        {
            foreach (var comp in _currentSelectedComponents)
            {
                FENROBEX.Data.Configurations.ElectricalMapping.SystemElectricalMap sem;
                if (_addInvestigationDataSource.SystemElecticalMapCash.TryGetValue(comp.Item1, out sem))
                {
                    var hostings = sem.GetAvailableFeeders();

                    foreach (var host in hostings)
                    {
                        _selectedComponentToTemplateMap.Remove(new Tuple<Guid, uint>(comp.Item1, host));
                    }
                }
            }

            _selectedTemplates.Clear();
            SelectedTemplates.Clear();
        }

        /// <summary>
        /// Bound to ClearAllItemsCommand. It also resets the selected template and notifies the
        /// view.
        /// </summary>
        private void ClearAllTemplatesForSelectedComponentsOnTreeAndResetAvailableTempletesSelection()
        {
            ClearAllTemplatesForSelectedComponentsOnTree();
            _selectedTemplate = null;
            RaisePropertyChanged("SelectedTemplate");
        }

        #region Event Handling

        /// <summary>
        /// A null argument or item list returns early, leaving the chosen feeders and the rows
        /// unchanged.
        /// </summary>
        public void OnComponentsTreeSelectionChanged(object sender, SelectionChangedArgs arg)
        {
            if (arg == null || arg.SelectedTreeItems == null)
            {
                return;
            }

            HashSet<Tuple<Guid, uint>> selectedGuids = new HashSet<Tuple<Guid, uint>>();
            foreach (var selectedItem in arg.SelectedTreeItems)
            {
                // Only feeder items count; component items and any other item kinds are skipped.
                if (!(selectedItem is FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.ComponentTreeItemViewModel))
                {
                    var feederTreeItem = selectedItem as FENROBEX.Client.Infrastructers.ViewModels.ComponentsTree.FeederTreeItemViewModel;

                    if (feederTreeItem != null)
                    {
                        selectedGuids.Add(new Tuple<Guid, uint>(feederTreeItem.ComponentKey, feederTreeItem.Feeder));
                    }
                }
            }

            // SELECT adds the given feeders, DESELECT removes them, and SET replaces the whole
            // set. Any other state leaves the set as it is, but the rebuild below still runs.
            switch (arg.SelectionState)
            {
                case FENROBEX.CommonUI.Enums.SelectionState.SELECT:
                    {
                        foreach (var tuple in selectedGuids)
                        {
                            _currentSelectedComponents.Add(tuple);
                        }
                        break;
                    }
                case FENROBEX.CommonUI.Enums.SelectionState.DESELECT:
                    {
                        foreach (var tuple in selectedGuids)
                        {
                            _currentSelectedComponents.Remove(tuple);
                        }
                        break;
                    }

                case FENROBEX.CommonUI.Enums.SelectionState.SET:
                    {
                        _currentSelectedComponents = selectedGuids;
                        break;
                    }
            }

            // The order matters: clear the rows, rebuild them from the map for the new feeder set,
            // then refocus. Exceptions are logged and not rethrown, and the finally block always
            // lowers the flag.
            try
            {
                _inSelectChanged = true;
                ClearPreviousSelections();
                SetSelectedTemplates();
                SetFocusToParametersSearchField();
            }
            catch (Exception ex)
            {
                FENROBEX.CommonUI.Utils.UILoggerUtils.LogException(ex, false);
            }
            finally
            {
                _inSelectChanged = false;
            }
        }
        #endregion Event Handling
    }
}
