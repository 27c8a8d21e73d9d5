/*
 * Manages the investigation tabs: a permanent home tab at position 0, followed by investigation
 * tabs that are also kept in a dictionary by ID. The constructor registers the module's toolbar
 * view, subscribes to the application exit event, builds the import menu, deletes the Temp
 * workspace subfolder and starts an asynchronous load of the saved investigations. New tabs come
 * from the wizard, dropped files, the import dialog or a navigation event. Each path builds an
 * InvestigationViewModel, adds it to both the dictionary and the collection, and then calls
 * SetSelected, which chooses the selected tab and refreshes the tabs' move arrows. On application
 * exit, every top-level file in the workspace folder is deleted, and each investigation tab is
 * then written back as an .inv file.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

using DevExpress.Data.Extensions;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;

using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents;

using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.CommonUI.Data;
using FENROBEX.Translator;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Client.Infrastructers.Events.InvestigationEvents.DualPane;

namespace FENROBEX.Client.Investigation.ViewModels
{
    /// <summary>
    /// MEF export with NonShared creation, so each import of this view model receives its own
    /// instance, with its own tabs, counter and exit-event subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public class MainInvestigationViewModel : BaseNamedViewModel, IModuleNavigate
    {
        /// <summary>
        /// Bound to AddNewInvestigation, which runs the wizard, adds every investigation it returns
        /// and selects the last tab.
        /// </summary>
        public DelegateCommand AddNewInvestigationCommand
        {
            get; private set;
        }

        /// <summary>
        /// The parameter is the investigation ID. A null value, or an ID that is not in the map,
        /// removes nothing.
        /// </summary>
        public DelegateCommand<Guid?> DeleteInvestigationCommand
        {
            get; private set;
        }

        /// <summary>
        /// Currently Selected InvestigationViewModel property
        /// </summary>		
        public InvestigationViewModelBase SelectedInvestigation
        {
            get { return _selectedInvestigation; }

            // Order matters: the old tab is unmarked and its not-in-use timer is started before
            // the new tab is loaded and its timer stopped. Re-assigning the current tab starts and
            // then stops its timer, leaves it selected and still raises PropertyChanged; the move
            // methods rely on this.
            set
            {
                if (_selectedInvestigation != null)
                {
                    _selectedInvestigation.IsSelected = false;
                }

                // The home tab has no timer. When the previous value is null the cast yields null,
                // and the null-conditional call skips the timer.
                if (_selectedInvestigation as HomeInvestigationViewModel == null)
                {
                    var prevInv = _selectedInvestigation as InvestigationViewModel;
                    prevInv?.StartNotInUseTimer();
                }

                if (value as HomeInvestigationViewModel == null)
                {
                    var investigationVM = value as InvestigationViewModel;
                    if (investigationVM != null)
                    {
                        // A tab whose content is not cached is loaded here, before it becomes the
                        // selected tab.
                        if (investigationVM.IsNotCached)
                        {
                            investigationVM.LoadInvestigation();
                        }

                        investigationVM.StopNotInUseTimer();
                    }
                }

                _selectedInvestigation = value;

                if (_selectedInvestigation != null)
                {
                    _selectedInvestigation.IsSelected = true;
                }

                this.RaisePropertyChanged(nameof(SelectedInvestigation));
            }
        }

        /// <summary>
        /// Index 0 is always the home tab, because it is added first and is never moved or deleted.
        /// Each later entry is an InvestigationViewModel that is also present in
        /// _investigationViewModelsMap.
        /// </summary>
        public ObservableCollection<InvestigationViewModelBase> Investigations { get; private set; }

        /// <summary>
        /// Holds one root menu item whose only child runs the import dialog.
        /// </summary>
        public ObservableCollection<BaseMenuItemViewModel> InvestigationMenuItems { get; private set; }

        /// <summary>
        /// Name of the subfolder under the workspace folder that is deleted at startup.
        /// SaveInvestigations deletes only top-level files, so it does not touch this subfolder.
        /// </summary>
        private const string TEMP_DIR = "Temp";

        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly IInvestigationService _investigationService;
        private readonly IInvestigationDialogController _investigationDialogController;

        /// <summary>
        /// Investigation ViewModel collection factory by id
        /// </summary>
        private Dictionary<Guid, InvestigationViewModel> _investigationViewModelsMap;

        /// <summary>
        /// Reference to view model associated with selected investigation
        /// </summary>	
        private InvestigationViewModelBase _selectedInvestigation;

        #region Private Members

        /// <summary>
        /// First investigation (always present) LHS tab.
        /// </summary>
        private HomeInvestigationViewModel _homeInvestigation;

        #endregion //Private Members

        /// <summary>
        /// Captured in the constructor. Navigate uses it to get back to the constructing thread
        /// from a thread-pool task before it changes the selection.
        /// </summary>
        private System.Windows.Threading.Dispatcher _dispatcher;

        /// <summary>
        /// Number used for the next default tab name, such as "Investigation 1". It starts at 1 and
        /// rises each time a default name is used or the wizard's suggested name is kept. It never
        /// goes down, so numbers are not reused after a tab is deleted.
        /// </summary>
        private int nextValidFreeSheetIndex;

        #region ctor

        /// <summary>
        /// Constructor for MainInvestigationViewModel.
        /// </summary>
        /// <param name="eventAggregator">
        /// Event aggregator service instance.
        /// </param>
        /// <param name="logger">
        /// Logger instance.
        /// </param>
        [ImportingConstructor]
        public MainInvestigationViewModel(IEventAggregator eventAggregator, ILoggerFacade logger, IViewsControllerService viewsControllerService, IInvestigationService investigationService, IInvestigationDialogController investigationDialogController)
            : base("")

        {
            // Dependencies are stored first, because InitData starts LoadInvestigations, whose
            // continuation builds view models from these services.
            _eventAggregator = eventAggregator;
            _logger = logger;
            _investigationService = investigationService;
            _investigationDialogController = investigationDialogController;

            var toolbarTitle = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ModuleDisplayName", Globals.ToolbarDisplayName);
            var toolbarSettings = new ToolbarSettings(toolbarTitle, Globals.ToolBarItemImageName, ToolBarLocation.Right, 3, "");
            var viewToken = new ViewToken("InvestigationModule", "MainRegion", toolbarSettings, SecurityActions.View);
            // Registers the module's toolbar button and its target region with the views
            // controller, gated by the View security action.
            viewsControllerService.AddViewToken(viewToken); ;

            // CurrentDispatcher returns the dispatcher of the calling thread, so this is the
            // thread that builds the view model.
            _dispatcher = System.Windows.Threading.Dispatcher.CurrentDispatcher;

            //Init main workspace storages
            _investigationViewModelsMap = new Dictionary<Guid, InvestigationViewModel>();

            //Init investigation commands
            AddNewInvestigationCommand = new DelegateCommand(() => AddNewInvestigation());
            DeleteInvestigationCommand = new DelegateCommand<Guid?>(id => DeleteInvestigation(id));

            // The event payload is ignored. On exit, the workspace folder is rewritten from the
            // current tabs.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(SaveInvestigations);
            nextValidFreeSheetIndex = 1;

            // The template and parameter colour managers are initialised before InitData runs, so
            // they are ready before any investigation view model is created.
            ParametersTemplatesManager.Instance.Init();
            ExportTemplatesManager.Instance.Init();
            FENROBEX.CommonUI.ParameterColorManager.ParameterColorManager.Instance.Init(Globals.TemplatesPath);

            // InitMenu and InitData both assign collection properties without raising change
            // notifications, so they run here in the constructor, before any binding reads them.
            InitMenu();
            InitData();
        }

        /// <summary>
        /// The import item's command calls the async void import handler, so the menu click returns
        /// before parsing finishes.
        /// </summary>
        private void InitMenu()
        {
            var items = new List<BaseMenuItemViewModel>();

            var rootMenuItem = new BaseMenuItemViewModel("InvestigationMainMenu", null, null);

            var command = new DelegateCommand(() =>
            {
                ImportInvestigationCommandHandler();
            });

            var importsMenuItem = new BaseMenuItemViewModel(
                TranslationManager.Instance.TranslateOrSetDefault("Investigation_MenuItemTitle_ImportInvestigation", "Import investigation"), command, null);

            rootMenuItem.Children.Add(importsMenuItem);
            items.Add(rootMenuItem);

            InvestigationMenuItems = new ObservableCollection<BaseMenuItemViewModel>(items);
        }

        /// <summary>
        /// The home tab is created and selected before any file work. A failure while loading or
        /// parsing later still leaves a usable home tab.
        /// </summary>
        private void InitData()
        {
            Investigations = new ObservableCollection<InvestigationViewModelBase>();

            //Add home LHS tab (and initialize it's VM)
            _homeInvestigation = new HomeInvestigationViewModel(this);
            Investigations.Add(_homeInvestigation);
            // The backing field is set directly and the setter is bypassed, so IsSelected is not
            // set on the home tab and no PropertyChanged is raised.
            _selectedInvestigation = _homeInvestigation; //Select home by default

            //First remove investigations from temp (inconsistent) state
            string tempDir = Path.Combine(Globals.InvestigationsPath, TEMP_DIR);
            // The recursive delete removes everything under Temp. An IO error here is not caught
            // and would leave this method, and therefore the constructor.
            if (Directory.Exists(tempDir))
            {
                Directory.Delete(tempDir, true);
            }

            //Load investigations previously loaded by user
            LoadInvestigations();
        }


        #endregion //ctor

        #region Commands Handling Methods

        /// <summary>
        /// Picks the tab to select after investigations are added, then refreshes the move arrows
        /// of every tab. Saved investigations restore their own selection; the other three sources
        /// select the newly appended last tab.
        /// </summary>
        private void SetSelected(AddInvestigationSourceType AddInvestigationType)
        {
            InvestigationViewModelBase investigationVM = null;
            switch (AddInvestigationType)
                {
                    case AddInvestigationSourceType.LoadSavedInvestigations:
                        SetSelecedtInvestigationOnLoadingInvestigations();
                        break;
                    case AddInvestigationSourceType.NewInvestigationWizard:
                    case AddInvestigationSourceType.DragAndDropFiles:
                    case AddInvestigationSourceType.ImportAction:
                        // New tabs are always appended, so Count - 1 is the most recently added
                        // one. The lookup fails only on an empty collection, which cannot occur
                        // while home exists.
                        if (Investigations.TryGetValue(Investigations.Count - 1, out investigationVM))
                        {
                            SelectedInvestigation = investigationVM;
                        }
                        break;
                }

            RefreshInvestigationsMenuItems();
        }

        /// <summary>
        /// With at least one investigation, the first tab that already reports IsSelected wins.
        /// Otherwise the first investigation, at index 1, is chosen. With only the home tab
        /// present, home is selected.
        /// </summary>
        private void SetSelecedtInvestigationOnLoadingInvestigations()
        {
            InvestigationViewModelBase investigationVM = null;
            if (Investigations.Count > 1)
            {
                bool valInvestigationSelected = false;
                foreach (var investigationViewModel in Investigations)
                {
                    if (investigationViewModel.IsSelected == true)
                    {
                        SelectedInvestigation = investigationViewModel;
                        valInvestigationSelected = true;
                        break;
                    }
                }
                if (!valInvestigationSelected)
                {
                    // Index 1 is the leftmost investigation, right after home.
                    if (Investigations.TryGetValue(1, out investigationVM))   
                        SelectedInvestigation = investigationVM;
                }
            }
            else
            {
                if (Investigations.TryGetValue(0, out investigationVM))
                    SelectedInvestigation = investigationVM;
            }
        }

        /// <summary>
        /// Swaps the tab one position to the left. Exceptions are swallowed, so a failed move
        /// leaves the tabs as they were at that point, with no error shown.
        /// </summary>
        public void MoveInvestigationLeft(Guid id)
        {
            try
            {
                InvestigationViewModel investigationVM;
                if (_investigationViewModelsMap.TryGetValue(id, out investigationVM))
                {
                    int index = Investigations.IndexOf(investigationVM);
                    // Index 1 is the leftmost allowed position, so a tab there cannot move into
                    // home's slot at 0.
                    if (index != 1)
                    {
                        bool isSelected = IsInvestigationSelected(id);

                        // For tabs [Home, A, B], moving B: index 2, Remove gives [Home, A], and
                        // Insert at 1 gives [Home, B, A].
                        Investigations.Remove(investigationVM);
                        Investigations.Insert(index - 1, investigationVM);

                        // Removing the item from the bound collection can disturb the selection.
                        // Re-assigning through the setter marks the tab selected again and raises
                        // PropertyChanged.
                        if (isSelected)
                        {
                            SelectedInvestigation = investigationVM;
                        }

                        RefreshInvestigationsMenuItems();
                        // Published with a null payload after the tab order changes.
                        _eventAggregator.GetEvent<GridResizedEvent>().Publish(null);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Mirror of MoveInvestigationLeft. The guard stops at the last index, and the tab is
        /// re-inserted at index + 1, the slot after its old neighbour.
        /// </summary>
        public void MoveInvestigationRight(Guid id)
        {
            try
            {
                InvestigationViewModel investigationVM;
                if (_investigationViewModelsMap.TryGetValue(id, out investigationVM))
                {
                    var index = Investigations.IndexOf(investigationVM);
                    if (index != Investigations.Count - 1)
                    {
                        bool isSelected = IsInvestigationSelected(id);

                        Investigations.Remove(investigationVM);
                        Investigations.Insert(index + 1, investigationVM);

                        if (isSelected)
                        {
                            SelectedInvestigation = investigationVM;
                        }

                        RefreshInvestigationsMenuItems();
                        _eventAggregator.GetEvent<GridResizedEvent>().Publish(null);
                    }
                }
            }
            catch { }
        }

        /// <summary>
        /// Returns false when the selection is the home tab or null, because only
        /// InvestigationViewModel carries an ID.
        /// </summary>
        private bool IsInvestigationSelected(Guid id)
        {
            var investigationVM = SelectedInvestigation as InvestigationViewModel;
            if (investigationVM != null)
            {
                if (investigationVM.ID.Equals(id))
                {
                    return true;
                }
            }

            return false;
        }

        //Refresh the LHS move left/right arrows status
        private void RefreshInvestigationsMenuItems()
        {
            try
            {
                // Starts at 1 to skip home. For [Home, A, B, C]: A gets left off and right on, B
                // gets both on, and C gets left on and right off. A single investigation gets both
                // arrows off.
                for (int viewIndex = 1; viewIndex < Investigations.Count; viewIndex++)
                {
                    var moveLeftArrowEnable = true;
                    var moveRightArrowEnable = true;
                    var investigationViewModel = Investigations[viewIndex] as InvestigationViewModel;

                    if (viewIndex == 1)
                        moveLeftArrowEnable = false;

                    if (viewIndex == Investigations.Count - 1)
                        moveRightArrowEnable = false;

                    investigationViewModel.SetMoveInvestigationLeftRightIsEnabled(moveLeftArrowEnable, moveRightArrowEnable);
                }
            }
            catch { }
        }

        /// <summary>
        /// Suggests "Investigation N" using the counter, runs the wizard, adds each returned data
        /// source and selects the last tab.
        /// </summary>
        private void AddNewInvestigation()
        {
              var addInvestigationDataSource = new AddInvestigationDataSource();
              // With the counter at 1 this produces "Investigation 1", or the translated caption
              // followed by " 1".
              string selectedName = TranslationManager.Instance.TranslateOrSetDefault("Investigation_DefaultInvestigationTabCaption", "Investigation") + " "  + nextValidFreeSheetIndex.ToString();


            addInvestigationDataSource.InvestigationName = selectedName;

              var investigationDataSources = _investigationDialogController.AddInvestigationWizardCommand(addInvestigationDataSource);

              // A null or empty result means nothing was created, so selection and the arrows are
              // left unchanged.
              if (investigationDataSources == null || investigationDataSources.Count() == 0)//Wizard canceled
              {
                  return;
              }

              foreach ( var investigationDataSource in investigationDataSources)
              {
                    if (AddInvestigation(investigationDataSource, CreationMode.Regular))
                    {
                        // The wizard's input object is compared with the suggested name. If the
                        // user kept "Investigation N", the counter advances so the next suggestion
                        // is N + 1. AddInvestigation may already have advanced it for data sources
                        // that use a default name.
                        if (selectedName == addInvestigationDataSource.InvestigationName)
                        {
                            nextValidFreeSheetIndex++;
                        }
                    }
              }

              SetSelected(AddInvestigationSourceType.NewInvestigationWizard);
        }


        /// <summary>
        /// Shared creation path for the wizard, drag-and-drop, import and load paths. It returns
        /// false only for a null data source, and callers then skip selection.
        /// </summary>
        private bool AddInvestigation(InvestigationDataSource investigationDataSource, CreationMode mode)
        {
            var isAdded = false;
            if (investigationDataSource != null)
            {
                // A data source flagged to use a default name takes the current counter value, and
                // the counter then moves on. With the counter at 3, the tab gets number 3 and the
                // counter becomes 4.
                if (investigationDataSource.IsDisplayNameDeafault == true)
                {
                    investigationDataSource.SetDefaultName(nextValidFreeSheetIndex);
                    nextValidFreeSheetIndex++;
                }
                
                InvestigationViewModel investigationViewModel = new InvestigationViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, investigationDataSource, this, mode);

                // Dictionary.Add throws on a duplicate key. An investigation whose ID is already
                // open is therefore not added, and the exception reaches the caller. This is why
                // imports get new IDs.
                _investigationViewModelsMap.Add(investigationViewModel.ID, investigationViewModel);
                Investigations.Add(investigationViewModel);
                isAdded = true;
            }
            return isAdded;
        }

        /// <summary>
        /// Public entry point for dropped files and for Navigate. The dialog controller turns the
        /// paths into data sources, and each one is added in DragAndDrop mode.
        /// </summary>
        public void AddNewInvestigation(IEnumerable<string> files)
        {
            var investigationDataSources = _investigationDialogController.AddInvestigationByDragAndDropFilesCommand(files);

            if (investigationDataSources == null || investigationDataSources.Count() == 0)//Wizard canceled
            {
                return;
            }

            foreach (var investigationDataSource in investigationDataSources)
            {
                AddInvestigation(investigationDataSource, CreationMode.DragAndDrop);
            }

            SetSelected(AddInvestigationSourceType.DragAndDropFiles);
        }

        /// <summary>
        /// Removes the tab from the map and the collection and cleans it up. If it was selected, a
        /// neighbour is selected instead, then the arrows are refreshed and a delayed garbage
        /// collection is scheduled.
        /// </summary>
        private void DeleteInvestigation(Guid? investigationID)
        {
            int index = 0;
            var alreadySelected = false;

            if (investigationID.HasValue == true)
            {
                InvestigationViewModel investigationViewModel;
                if (_investigationViewModelsMap.TryGetValue(investigationID.Value, out investigationViewModel))
                {
                    _investigationViewModelsMap.Remove(investigationID.Value);
                    // The position is read before removal, because it decides which neighbour
                    // takes the selection.
                    index = Investigations.IndexOf(investigationViewModel);

                    if (SelectedInvestigation == investigationViewModel)
                    {
                        alreadySelected = true;
                    }

                    Investigations.Remove(investigationViewModel);

                    // CleanUp runs after the tab leaves the collection, so bindings no longer show
                    // it while it is being torn down.
                    investigationViewModel.CleanUp();
                }

                if (alreadySelected == true)
                {
                    // For [Home, A, B] with B selected and deleted: index 2 is out of range for
                    // [Home, A], so index - 1 selects A. Deleting a selected A instead leaves
                    // index 1 valid, and B, which slid into that slot, is selected.
                    if (Investigations.Count == 1) //home is mandatorry
                    {
                        SelectedInvestigation = Investigations[0];
                    }
                    else if ((Investigations.Count > 1) && (Investigations.IsValidIndex(index)))
                    {
                        SelectedInvestigation = Investigations[index];
                    }
                    else
                    {
                        SelectedInvestigation = Investigations[index - 1];
                    }
                }

                RefreshInvestigationsMenuItems();
                // Runs on the thread pool 25 seconds later: a forced, blocking collection of all
                // generations, which frees the memory of the removed tab once nothing holds it.
                Task.Run(async () =>
                {
                    await Task.Delay(25000);
                    GC.Collect(GC.MaxGeneration, GCCollectionMode.Forced, true);
                });
            }
        }


        #endregion //Default Commands Handling Methods

        #region Files handling

        /// <summary>
        /// Runs on ApplicationExitEvent. It first deletes the workspace's top-level files and then
        /// writes each investigation tab as XML. If the folder cannot be prepared, nothing is
        /// written.
        /// </summary>
        private void SaveInvestigations(object item)
        {
            try
            {
                //Create or flush workspace directory
                if (!Directory.Exists(Globals.InvestigationsPath))
                {
                    Directory.CreateDirectory(Globals.InvestigationsPath);
                }

                var dirInfo = new DirectoryInfo(Globals.InvestigationsPath);
                // Each file is deleted separately, so one locked file is logged and the rest are
                // still removed.
                foreach (FileInfo file in dirInfo.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception es)
                    {
                        _logger.Log("Failed to remove temporary file: " + es.Message, Category.Exception, Priority.Low);
                    }
                }
            }
            catch (Exception ea)
            {
                _logger.Log("Removing temporary Investigations failed: " + ea.Message, Category.Exception, Priority.Low);
                // Returning here avoids writing new files into a folder that could not be created
                // or listed.
                return;
            }

            // Starts at 1 because the home tab is not persisted.
            for (int i = 1; i < Investigations.Count; i++)
            {
                try
                {
                    InvestigationViewModel investigationVM = Investigations[i] as InvestigationViewModel;
                    // An uncached tab has to be loaded first, so that its full content is
                    // serialised.
                    if (investigationVM.IsNotCached)
                    {
                        investigationVM.LoadInvestigation();
                    }
                    string has = InvestigationXMLUtility.WriteInvestigation(investigationVM, true, false, false);

                    if (string.IsNullOrEmpty(has) == false)
                    {
                        // The file name carries the tab position and the ID. For a tab at position
                        // 2 with ID g, the file is "2_g.inv" in the workspace folder.
                        File.WriteAllText(Globals.InvestigationsPath + "\\" + i.ToString() + "_" + investigationVM.ID.ToString() + ".inv", has);
                    }
                }
                catch (Exception eh)
                {
                    _logger.Log("Failed to store investigation file: " + eh.Message, Category.Exception, Priority.Low);
                }
            }
        }

        /// <summary>
        /// async void command handler. A true dialog result parses the chosen .inv file off the UI
        /// thread and adds it in Import mode. A false or null result does nothing.
        /// </summary>
        async void ImportInvestigationCommandHandler()
        {
            var dlg = new Microsoft.Win32.OpenFileDialog
            {
                Title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_DialogCaption_ImportInvestigation", "Import investigation"),
                InitialDirectory = "",
                FileName = "Investigation",
                DefaultExt = ".inv",
                Filter = "Investigation Files (.inv)|*.inv",
            };

            var result = dlg.ShowDialog();
            if (result == true)
            {
                try
                {
                    // Reading and parsing run on a task. The await resumes on the calling UI
                    // thread's context, which is then used to add the tab to the bound collection.
                    var investigationDataSource = await Task.Factory.StartNew(() => ParseInvestigationFile(dlg.FileName));

                    //Imported investigation gets new identities
                    if (investigationDataSource != null && investigationDataSource.ViewDataSources != null)
                    {
                        // The investigation and each of its views get fresh GUIDs. Importing a
                        // file whose investigation is already open would otherwise hit a duplicate
                        // key in the ID map.
                        investigationDataSource.ID = Guid.NewGuid();
                        foreach (InvestigationViewDataSource viewDataSource in investigationDataSource.ViewDataSources)
                        {
                            viewDataSource.ID = Guid.NewGuid();
                        }
                    }

                    // A null parse result adds nothing, and the current selection is kept.
                    if (AddInvestigation(investigationDataSource, CreationMode.Import))
                    {
                        SetSelected(AddInvestigationSourceType.ImportAction);
                    }
                }
                catch (Exception ei)
                {
                    // Any read, parse or add failure is logged and reported in an OK message
                    // window. No partial tab is selected.
                    _logger.Log("Failed to load investigation file: " + ei.Message, Category.Exception, Priority.Low);

                    string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                    string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Msg_FailedtoImportFile", "Failed to import file");
                    _investigationDialogController.ShowOKMessageWindowCommand(title, message);
                }
            }
        }

        /// <summary>
        /// async void, called from InitData. The constructor returns before the saved tabs are
        /// added, and the tabs appear when the continuation runs.
        /// </summary>
        private async void LoadInvestigations()
        {
            try
            {
                // Parsing runs on the thread pool. The tabs are added after the await, in the
                // context that called this method.
                var investigationDataSources = await Task.Run(() => ParseInvestigationFiles());
                if (investigationDataSources == null || investigationDataSources.Count() == 0)
                    return;

                foreach (var investigationDataSource in investigationDataSources)
                    AddInvestigation(investigationDataSource, CreationMode.LoadFromWorkspace);

                // Restores the tab that reports itself as selected, or falls back to the first
                // investigation.
                SetSelected(AddInvestigationSourceType.LoadSavedInvestigations);
            }
            catch (Exception ea)
            {
                _logger.Log("Failed to load investigations" + ea.Message, Category.Exception, Priority.Low);
                return;
            }
        }

        /// <summary>
        /// Creates the workspace folder if it is missing. Every top-level file is parsed, whatever
        /// its extension. A null result means there are no files or the folder could not be read; a
        /// file that fails to parse is logged and skipped.
        /// </summary>
        private IEnumerable<InvestigationDataSource> ParseInvestigationFiles()
        {
            var datasources = new List<InvestigationDataSource>();
            try
            {
                //Create or flush workspace directory
                if (Directory.Exists(Globals.InvestigationsPath) == false)
                {
                    Directory.CreateDirectory(Globals.InvestigationsPath);
                }

                var dirInfo = new DirectoryInfo(Globals.InvestigationsPath);

                //Iterate over sessions dir an try to load matching sessions
                FileInfo[] fileInvestigations = dirInfo.GetFiles();
                // An empty workspace returns null rather than an empty list. The caller treats
                // both the same way, so only home stays open.
                if (fileInvestigations.Length == 0)
                {
                    return null; //No files to load, start working as usual
                }

                foreach (FileInfo fileInvestigation in fileInvestigations)
                {
                    try
                    {
                        // Exceptions are caught per file, so one damaged file does not stop the
                        // others from loading.
                        var datasource = ParseInvestigationFile(fileInvestigation.FullName);
                        datasources.Add(datasource);
                    }
                    catch (Exception el)
                    {
                        _logger.Log("Failed to load investigation file: " + el.Message, Category.Exception, Priority.Low);
                    }
                }
            }
            catch (Exception ea)
            {
                _logger.Log("Failed to load investigations" + ea.Message, Category.Exception, Priority.Low);
                return null;
            }

            return datasources;
        }

        /// <summary>
        /// Reads the whole file and deserialises it with the data service. Exceptions propagate to
        /// the caller's handler.
        /// </summary>
        private InvestigationDataSource ParseInvestigationFile(string filePath)
        {
            string invXML = File.ReadAllText(filePath);

            return InvestigationXMLUtility.ReadInvestigation(invXML, _investigationService.GetDataService());
        }

        #endregion //Files handling

        #region IModuleNavigate
        /// <summary>
        /// Implementation of IModuleNavigate interface. Used to navigate module when is already loaded
        /// </summary>
        /// <param name="navigateConfiguration">Navigation event arguments</param>
        public void Navigate(object navigateConfiguration)
        {
            // Home is selected first. If no new tab is created, the module opens on home.
            SelectedInvestigation = _homeInvestigation;
            var switchArgs = navigateConfiguration as SwitchToInvestigationEventArgs;
            // A switch carrying file arguments is treated like a file drop, so the files go
            // through the drag-and-drop path.
            if (switchArgs != null && switchArgs.Args != null) //SwitchToInvestigationEventArgs
            {
                List<string> files = new List<string>();
                files.AddRange(switchArgs.Args);
                AddNewInvestigation(files);
                return;
            }

            // CreateNewInvestigationBasedOnPQEventArgs is passed as the
            // AddEventInvestigationViewEventArgs parameter below. It builds a one-component
            // investigation and adds views from the event.
            var createNewInvArgs = navigateConfiguration as CreateNewInvestigationBasedOnPQEventArgs;
            if (createNewInvArgs != null) //CreateNewInvestigationBasedOnPQEventArgs
            {
                try
                {
                    // A null result means the server URL or component ID in the event did not
                    // resolve, so the failure is logged and nothing is added.
                    InvestigationDataSource investigationDataSource = CreateInvestigationDataSourceFromEvent(createNewInvArgs);
                    if (investigationDataSource == null)
                    {
                        UILoggerUtils.LogError("MainInvestigationViewModule: On Adding events template => failed to createw new investigation datatsource", false);
                        return;
                    }

                    if (investigationDataSource != null)
                    {
                        if (investigationDataSource.IsDisplayNameDeafault == true)
                        {
                            investigationDataSource.SetDefaultName(nextValidFreeSheetIndex);
                            nextValidFreeSheetIndex++;
                        }

                        InvestigationViewModel investigationVM = new InvestigationViewModel(_eventAggregator, _logger, _investigationService, _investigationDialogController, investigationDataSource, this, CreationMode.Regular);
                        investigationVM.AddViewsBasedOnEvent(createNewInvArgs);
                        _investigationViewModelsMap.Add(investigationVM.ID, investigationVM);
                        Investigations.Add(investigationVM);
                        // Selection is delayed by 500 ms after the tab is appended. The delayed
                        // step also refreshes whether the tab's save and share commands can run.
                        Task.Run(async() =>
                        {
                        await Task.Delay(500);
                        // Invoke marshals the selection and command refresh back to the dispatcher
                        // captured in the constructor, because the delay resumes on a thread-pool
                        // thread.
                        _dispatcher.Invoke(new Action( () =>
                        {
                            SetSelected(AddInvestigationSourceType.NewInvestigationWizard);
                            RaisePropertyChanged(nameof(SelectedInvestigation));
                            investigationVM.SaveInvestigationCommand?.RaiseCanExecuteChanged();
                            investigationVM.ShareInvestigationCommand?.RaiseCanExecuteChanged();
                        }));
                        });
                    }
                }
                catch (Exception ep)
                {
                    UILoggerUtils.LogException(ep, false);
                }
                return;
            }
        }

        /// <summary>
        /// Resolves the event's server URL and component ID through the data service. It returns
        /// null if either lookup fails.
        /// </summary>
        private InvestigationDataSource CreateInvestigationDataSourceFromEvent(AddEventInvestigationViewEventArgs eargs)
        {
            IDataService dataService = _investigationService.GetDataService();

            HashSet<Tuple<string, Guid>> items = new HashSet<Tuple<string, Guid>>();
            var rootServer = dataService.GetRootServerByURL(eargs.EventDataSource.ServerURL);

            if (rootServer == null)
                return null;

            FENROBEX.Client.Infrastructers.Data.Component component;
            if (rootServer.TryGetComponent(eargs.EventDataSource.ComponentID, out component) == false)
                return null;

            // The pair uses the resolved root server's own URL, not the URL text from the event,
            // together with the component's ID.
            items.Add(new Tuple<string, Guid>(rootServer.RootServer.URL, component.ID));
            return new InvestigationDataSource(items);
        }
        #endregion

    }
}
