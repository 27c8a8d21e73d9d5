/*
 * Builds the model for the top-level Overview screen. At construction it registers the module's
 * view token, which carries the toolbar entry and MainRegion. It also creates the map container
 * and the PQ widgets model, then subscribes to widget show/hide events. The three Show flags
 * change only through HideShowWidgetEvent, which the widget view models publish; for example,
 * ComplianceViewModel publishes it when its IsOpen changes. The handler copies the event's value
 * into the matching flag and raises change notification for that flag.
 */
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Events.SwitchViewEvents;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Services;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.ViewModels.PQ;
using FENROBEX.Translator;
using System.ComponentModel.Composition;
using System.Security.Permissions;
using System.Windows;
using System.Windows.Input;
using FENROBEX.Client.OverviewModule.Events;

namespace FENROBEX.Client.OverviewModule.ViewModels
{
    /// <summary>
    /// With the non-shared creation policy, every import gets a new instance, so the constructor
    /// runs again for each one, including AddViewToken and the event subscription.
    /// </summary>
    [Export]
    [PartCreationPolicy(CreationPolicy.NonShared)]    
    public class OverviewMainViewModule : NotificationObject
    {
        private readonly Microsoft.Practices.Prism.Events.IEventAggregator _eventAggregator;
        private readonly FENROBEX.Client.OverviewModule.Controllers.IModuleController _controller;        
        private bool _isPQSectionHidden;
        private IDialogController _commonDialogController;
        private IConfigurationService _confService;

        /// <summary>
        /// These auto-properties raise no notification themselves, so the widget handler raises
        /// PropertyChanged after each write. They start true, so all three widgets show until an
        /// event hides one.
        /// </summary>
        public bool ShowSystemFaults { get; set; } = true;
        public bool ShowCompliance { get; set; } = true;
        public bool ShowPQFaults { get; set; } = true;

        [ImportingConstructor]
        public OverviewMainViewModule(Microsoft.Practices.Prism.Events.IEventAggregator eventAggregator,
                                      IViewsControllerService viewsControllerService,
                                      FENROBEX.Client.Infrastructers.Services.IDataService service,
                                      FENROBEX.Client.Infrastructers.Services.IRealTimeDataService rtService,
                                      FENROBEX.Client.Infrastructers.Services.IOverviewController overviewController,
                                      FENROBEX.Client.Infrastructers.Services.IMapProviderService mapProviderService,
                                      IConfigurationService confService,                                  
                                      FENROBEX.Client.OverviewModule.Controllers.IModuleController controller,
                                      Microsoft.Practices.Prism.Logging.ILoggerFacade logger,
                                      ISetupDialogController dcontroller,
                                      IDialogController commonDialogController,
                                      FENROBEX.Client.OverviewModule.Services.IOverviewService overviewService)
        {
            _commonDialogController = commonDialogController;
            _controller = controller;
            _confService = confService;
            _eventAggregator = eventAggregator;
            // The toolbar caption is looked up under the translation key, with
            // Globals.ToolbarDisplayName passed as the default text.
            var toolbarName = TranslationManager.Instance.TranslateOrSetDefault("Overview_ModuleDisplayName", Globals.ToolbarDisplayName);

            var viewTokenTool = new ToolbarSettings(toolbarName, Globals.ToolBarItemImageName, ToolBarLocation.Both, 1);
            // The token ties the module name to MainRegion and to the toolbar entry, and it
            // carries the Access security action.
            var overviewModuleToken = new ViewToken("OverviewModule", "MainRegion", viewTokenTool, FENROBEX.Data.Permissions.Enums.SecurityActions.Access);
            viewsControllerService.AddViewToken(overviewModuleToken);

            // The map container gets the same region name as the view token.
            this.OverviewContainer = new OverviewModuleMapContainer(service, eventAggregator, rtService, overviewController, mapProviderService, confService, overviewService, "MainRegion");
            // The PQ model creates its own widget view models, and they resolve their services
            // through the service locator, not through this constructor.
            OverviewPQModuleModel = new OverviewPQModuleViewModel();

            _eventAggregator.GetEvent<HideShowWidgetEvent>().Subscribe(a =>
            {
                // Any widget type other than the three handled here falls to the default branch
                // and leaves every flag unchanged.
                switch (a.Type)
                {
                    case Enums.WidgetType.Compliance:
                        ShowCompliance = a.Value;                      
                        RaisePropertyChanged(nameof(ShowCompliance));
                        break;
                    case Enums.WidgetType.PQEvents:
                        ShowPQFaults = a.Value;
                        RaisePropertyChanged(nameof(ShowPQFaults));
                        break;
                    case Enums.WidgetType.SystemEvents:
                        ShowSystemFaults = a.Value;
                        RaisePropertyChanged(nameof(ShowSystemFaults));
                        break;
                    default:
                        break;
                }
            });

            // Both section commands only raise change notification for IsPQSectionHidden. The
            // stored flag changes only through the property setter.
            this.HidePQSectionCommand = new DelegateCommand(() => {
                RaisePropertyChanged("IsPQSectionHidden");
            });

            this.ShowPQSectionCommand = new DelegateCommand(() =>
            {
                RaisePropertyChanged("IsPQSectionHidden");
            });
        }


        /// <summary>
        /// The setter raises notification on every assignment, even when the value stays the same.
        /// </summary>
        public bool IsPQSectionHidden
        {
            get { return this._isPQSectionHidden; }
            set
            {
                this._isPQSectionHidden = value;
                this.RaisePropertyChanged("IsPQSectionHidden");
            }
        }

        public OverviewModuleMapContainer OverviewContainer { get; private set; }

        public OverviewPQModuleViewModel OverviewPQModuleModel { get; set; }

        public ICommand HidePQSectionCommand { get; set; }
        public ICommand ShowPQSectionCommand { get; set; }
    }
}
