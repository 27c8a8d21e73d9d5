/*
 * Top-level energy module view model, exported through MEF as a new instance per import. It
 * registers the module's toolbar view token and holds the list of dashboards. The list always
 * starts with the home dashboard at index 0, followed by custom dashboards. Saved custom
 * dashboards are read from .eng files in Globals.EnergyPath on a background task. When the
 * application exits, that folder is emptied and rewritten from the current list. The _dashesLoaded
 * flag ties the two together: saving is skipped until loading has finished. This stops an early
 * exit, or a load that threw, from deleting files whose dashboards were never loaded into the
 * list.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.Utils;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Permissions.Enums;
using FENROBEX.Data.Tasks;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel.Composition;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Measurements;
using System.IO;
using System.Linq;

namespace FENROBEX.Client.EnergyModule.ViewModel
{

    [Export]
    [PartCreationPolicy(System.ComponentModel.Composition.CreationPolicy.NonShared)]
    public class MainEnergyViewModel : NotificationObject
    {
      
        [ImportingConstructor]
        public MainEnergyViewModel(IEventAggregator eventAggregator, 
            ILoggerFacade logger, 
            IViewsControllerService viewsControllerService, 
            IDataService dataService, 
            IDialogController commonDialogController,
            ICommunicationService comService,
            IEnergyService energyService,
            IEnergyController eController)
        {        
            string translatedName = TranslationManager.Instance.TranslateOrSetDefault("Energy_ModuleDisplayName", Globals.ToolbarDisplayName);
            var settings = new ToolbarSettings(translatedName, Globals.ToolBarItemImageName,
              Infrastructers.Enums.ToolBarLocation.Top, 4, "");

            // Registers the module under the "EnergyModule" key in "MainRegion", with the
            // ViewModule security action.
            ViewToken viewToken = new ViewToken("EnergyModule", "MainRegion",settings, SecurityActions.ViewModule);
            viewsControllerService.AddViewToken(viewToken);
            Dashboards = new ObservableCollection<DashboardViewModelBase>();
            _eController = eController;
            _eventAggregator = eventAggregator;
            _dataService = dataService;
            _comService = comService;
            _logger = logger;
            _energyService = energyService;
            _commonDialogController = commonDialogController;

            // The home dashboard is added before any custom ones. SaveDashboard and the delete
            // command rely on its position at index 0.
            InitExportEnergyMenuItems();
            InitViewModules();
            ExportIsVisible = false;

            // At this point the selection is the home dashboard, so ExportIsVisible stays false.
            // The SelectedDashboard setter keeps the flag in sync from here on.
            if (SelectedDashboard != null && (SelectedDashboard is CustomDashboardViewModel))
                ExportIsVisible = true;
            
            AddNewDashboardCommand = new DelegateCommand(() =>
          {

              try
              {
                  // The controller may return null, and then nothing is added. Marking the new
                  // source as selected makes AddEnergyDash make it the current dashboard.
                  CustomDashboardDatasource ds = _eController.AddNewCustomDashboard();

                  if (ds == null)
                 { return; }

                  ds.IsSelected = true;
                  AddEnergyDash(ds);

              }
              catch (Exception ex)
              {
                  UILoggerUtils.LogException(ex, false);
              }

          });

            // Takes the dashboard ID, finds the matching dashboard and removes it. The dashboard
            // just before it in the list becomes selected. Any exception is logged, not rethrown.
            DeleteDashboardCommand = new DelegateCommand<Guid?>((dashbordID) =>
              {
                  try
                  {
                      // A null ID or an ID that is not in the list leaves the list unchanged.
                      var dashboardToBeDeleted = Dashboards.FirstOrDefault(b => b.ID == dashbordID);

                      if (dashboardToBeDeleted == null)
                          return;

                      var index = Dashboards.IndexOf(dashboardToBeDeleted);
                      Dashboards.Remove(dashboardToBeDeleted);
                      SelectedDashboard = Dashboards[index - 1];
                      SelectedDashboard.DashboardIsSelected = true;
                      RaisePropertyChanged(() => SelectedDashboard);                     
                  }
                  catch (Exception ex)
                  {
                      UILoggerUtils.LogException(ex, false);
                  }

              });

            // Saving happens only on application exit. Adding or deleting a dashboard does not
            // write any file.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(SaveDashboard);
            // Called without await. The constructor returns while saved dashboards are still being
            // read.
            LoadEnergyDashes();
        }

        /// <summary>
        /// Runs on ApplicationExitEvent. It deletes every file in the energy folder and then writes
        /// one file per custom dashboard. A file that cannot be deleted is logged and skipped. A
        /// failure at the folder level returns before anything is written.
        /// </summary>
        private void SaveDashboard(object obj)
        {
            if (!_dashesLoaded)
                return;

            try
            {
                if (!Directory.Exists(Globals.EnergyPath))
                    Directory.CreateDirectory(Globals.EnergyPath);

                DirectoryInfo di = new DirectoryInfo(Globals.EnergyPath);

                foreach (FileInfo file in di.GetFiles())
                {
                    try
                    {
                        file.Delete();
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("Failed to remove temporary file: " + ex.Message, Category.Exception, Priority.Low);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Log("Removing temporary Energy failed: " + ex.Message, Category.Exception, Priority.Low);
                return;
            }

            // Starts at 1 to skip the home dashboard at index 0. File names combine the list
            // position and the dashboard ID, for example "1_<ID>.eng" for the first custom
            // dashboard.
            for (int i = 1; i < Dashboards.Count; i++)
            {
                try
                {
                    CustomDashboardViewModel investigationViewModel = Dashboards[i] as CustomDashboardViewModel;
                    string investigationParseRes = EnergyXMLUtility.WriteEnergyDashboard(investigationViewModel,true);
                    // A dashboard that serializes to an empty string gets no file. It will not
                    // come back on the next start.
                    if (string.IsNullOrEmpty(investigationParseRes))
                        continue;
                    File.WriteAllText(Globals.EnergyPath + "\\" + i + "_" + investigationViewModel.ID + ".eng", investigationParseRes);
                }
                catch (Exception ex)
                {
                    _logger.Log("Failed to store enery file: " + ex.Message, Category.Exception, Priority.Low);
                }
            }
        }


        /// <summary>
        /// Parses the files on a thread-pool task. The await then resumes on the constructor's
        /// context when one exists, and the dashboards are added there. If anything throws,
        /// _dashesLoaded stays false, so SaveDashboard will not touch the folder on exit.
        /// </summary>
        private async void LoadEnergyDashes()
        {
            try
            {
                IEnumerable<CustomDashboardDatasource> investigationSources = await System.Threading.Tasks.Task.Factory.StartNew(() => ParseEnergyFiles());

                // No files, or a folder error, still counts as loaded. The next exit may then save
                // whatever dashboards the user creates.
                if (investigationSources == null || investigationSources.Count() == 0)
                {
                    _dashesLoaded = true;
                    return;
                }

                foreach (CustomDashboardDatasource investigation in investigationSources)
                    AddEnergyDash(investigation, true);

                _dashesLoaded = true;
             
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to load investigations" + ex.Message, Category.Exception, Priority.Low);
            }
        }

        /// <summary>
        /// Returns false and adds nothing when the source is null. This covers null entries that
        /// ParseEnergyFiles may return. A source marked selected becomes SelectedDashboard, so with
        /// several marked, the last one added wins.
        /// </summary>
        private bool AddEnergyDash(CustomDashboardDatasource ds,bool isOnSoftLoad=false)
        {
            bool res = false;
            if (ds != null)
            {
                CustomDashboardViewModel investigationViewModel = new CustomDashboardViewModel(_eventAggregator, _dataService, _comService, _energyService, _commonDialogController,_eController, ds,isOnSoftLoad);
                Dashboards.Add(investigationViewModel);
               
                if (ds.IsSelected)
                {
                    SelectedDashboard = investigationViewModel;
                }
                
               
                res = true;
            }

            return res;
        }


        /// <summary>
        /// Returns null when the folder is empty or cannot be read. A file that fails to parse is
        /// logged and skipped, so one bad file does not stop the others from loading.
        /// </summary>
        private IEnumerable<CustomDashboardDatasource> ParseEnergyFiles()
        {
            List<CustomDashboardDatasource> resDs = new List<CustomDashboardDatasource>();

            try
            {
                if (!Directory.Exists(Globals.EnergyPath))
                    Directory.CreateDirectory(Globals.EnergyPath);

                DirectoryInfo di = new DirectoryInfo(Globals.EnergyPath);

                FileInfo[] files = di.GetFiles();

               
                if (files.Length == 0)
                    return null;

                foreach (FileInfo file in files)
                {
                    try
                    {
                        CustomDashboardDatasource inv = ParseEnergyFile(file.FullName);
                        resDs.Add(inv);
                    }
                    catch (Exception ex)
                    {
                        _logger.Log("Failed to load energy file: " + ex.Message, Category.Exception, Priority.Low);
                    }
                }
            }
            catch (Exception ex)
            {
                _logger.Log("Failed to load investigations" + ex.Message, Category.Exception, Priority.Low);
                return null;
            }

            return resDs;
        }

        /// <summary>
        /// Builds a single "Export Energy" parent item with no command. Its one child runs
        /// ExportEnergy with the Word format.
        /// </summary>
        private void InitExportEnergyMenuItems()
        {
            ExportEnergyMenuItems = new ObservableCollection<BaseMenuItemViewModel>();

            BaseMenuItemViewModel exportEnergyMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Energy_ExportEnergyMenu_ToolTip", "Export Energy"), null, null);

            BaseMenuItemViewModel exportToWordMenuItem = new BaseMenuItemViewModel(TranslationManager.Instance.TranslateOrSetDefault("Energy_ExportEnergyMenu_ExportEnergyToWord", "Export Energy to Word"), new DelegateCommand(() =>
            {
                ExportEnergy(ExportDataType.Word);
            }), null);

            exportEnergyMenuItem.Children.Add(exportToWordMenuItem);
            ExportEnergyMenuItems.Add(exportEnergyMenuItem);

        }

        /// <summary>
        /// Does nothing unless a custom dashboard is selected. It walks every widget container in
        /// order and sorts the widgets into typed lists. commonWidgets collects every exported
        /// widget, and widgetsPerContainer records each container's count alongside them.
        /// </summary>
        private void ExportEnergy(ExportDataType exportDataType)
        {

            if (SelectedDashboard is CustomDashboardViewModel)
            {
                CustomDashboardViewModel customDashboard = SelectedDashboard as CustomDashboardViewModel;
                List<IChartLayoutProvider> behaviors = new List<IChartLayoutProvider>();
                List<IWidgetBillingLayoutProvider> billingWidgets = new List<IWidgetBillingLayoutProvider>();
                List<IWidgetTableLayoutProvider> tableWidgets = new List<IWidgetTableLayoutProvider>();
                List<IWidgetCommonLayoutProvider> commonWidgets = new List<IWidgetCommonLayoutProvider>();
                List<int> widgetsPerContainer = new List<int>();

                foreach (var container in customDashboard.Widgets)
                {

                    // The count covers all widgets in the container, including types that none of
                    // the branches below add to the lists.
                    widgetsPerContainer.Add(container.CurrentWidgets.Count); 

                    foreach (var widget in container.CurrentWidgets)
                    {

                        // Pie, trend and bar widgets contribute their Behavior. Billing widgets
                        // contribute their Behavior too, while table widgets contribute the view
                        // model itself.
                        if (widget is CustomPieWidgetViewModel || widget is CustomTrendWidgetViewModel || widget is CustomBarsWidgetViewModel)
                        {
                            
                            behaviors.Add((widget as CustomWidgetBaseViewModel).Behavior);
                            commonWidgets.Add((IWidgetCommonLayoutProvider)(widget as CustomWidgetBaseViewModel).Behavior);
                        }
                        else if (widget is CustomBillingWidgetViewModel)
                        {
                            CustomBillingWidgetViewModel billingWidget = widget as CustomBillingWidgetViewModel;
                          
                            billingWidgets.Add(billingWidget.Behavior);
                            commonWidgets.Add((IWidgetCommonLayoutProvider)billingWidget.Behavior);
                        }
                        else if (widget is CustomTableWidgetViewModel)
                        {
                            CustomTableWidgetViewModel tableWidget = widget as CustomTableWidgetViewModel;
                           
                            tableWidgets.Add((IWidgetTableLayoutProvider)tableWidget);
                            commonWidgets.Add((IWidgetCommonLayoutProvider)tableWidget);
                        }
                    }

                    
                }

                _eController.ExportWidgetDataCommand(behaviors, billingWidgets, tableWidgets, commonWidgets, widgetsPerContainer, exportDataType);
            }
            
        }

        /// <summary>
        /// Reads the whole file as text and passes it to EnergyXMLUtility with the data service.
        /// Any read or parse exception reaches ParseEnergyFiles, which logs it.
        /// </summary>
        private CustomDashboardDatasource ParseEnergyFile(string filePath)
        {
            string content = System.IO.File.ReadAllText(filePath);
            return EnergyXMLUtility.ReadEnergyDash(content, _dataService);
        }


        private void InitViewModules()
        {           
                Dashboards.Add(new HomeDashboardViewModel(_eventAggregator, _dataService, _comService, _energyService,_commonDialogController, _eController));  
            
            SelectedDashboard = Dashboards[0];            
        }

        public ObservableCollection<DashboardViewModelBase> Dashboards { get; set; }

        private DashboardViewModelBase _selectedDashboard;
        public DashboardViewModelBase SelectedDashboard
        {
            get
            {
                return _selectedDashboard;
            }
            // Clears the flag on the old dashboard, sets it on the new one and shows export only
            // for custom dashboards. Assigning null clears the selection without raising
            // PropertyChanged.
            set
            {
                if (_selectedDashboard != null)
                    _selectedDashboard.DashboardIsSelected = false;

                if (value != null)
                    value.DashboardIsSelected = true;
                if (value != null && value is CustomDashboardViewModel)
                {

                    ExportIsVisible = true;
                   
                }
                else
                {
                    ExportIsVisible = false;
                }


                _selectedDashboard = value;

                if (_selectedDashboard != null)
                    RaisePropertyChanged(() => SelectedDashboard);
            }
        }

        private bool _exportIsVisible;
        /// <summary>
        /// Raises PropertyChanged on every assignment, even when the value does not change.
        /// </summary>
        public bool ExportIsVisible
        {
            get 
            {
                return _exportIsVisible;
            }
            set 
            {
                _exportIsVisible = value;
                RaisePropertyChanged(()=>ExportIsVisible);
            }
        }
        public DelegateCommand AddNewDashboardCommand { get; set; }

        public DelegateCommand<Guid?> DeleteDashboardCommand { get; set; }

        public ObservableCollection<BaseMenuItemViewModel> ExportEnergyMenuItems { get; private set; }

        private readonly IEventAggregator _eventAggregator;
        private readonly IDataService _dataService;
        private readonly ICommunicationService _comService;
        private readonly IEnergyService _energyService;
        private readonly IDialogController _commonDialogController;
        private readonly IEnergyController _eController;
        private readonly ILoggerFacade _logger;
        /// <summary>
        /// Set only by LoadEnergyDashes once loading completes. SaveDashboard checks it before
        /// clearing the folder.
        /// </summary>
        private bool _dashesLoaded;
    }
}
