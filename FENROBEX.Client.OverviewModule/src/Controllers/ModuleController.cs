/*
 * Opens the overview map in separate floating windows, each running on its own UI thread. This
 * MEF-shared controller holds the module's services and subscribes to CreateFloatingWindowEvent
 * when it is constructed. Each event starts an STA background thread that builds a FloatingWindow,
 * whose view model wraps an OverviewModuleMapContainer built from these services and the event's
 * Placeholder. That thread runs its own dispatcher loop until the dispatcher shuts down, then
 * cleans up both view models.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Regions;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.OverviewModule.Controllers;
using FENROBEX.Client.OverviewModule.Events;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using FENROBEX.Client.OverviewModule.Views.Overview;
using FENROBEX.CommonUI.Utils;
using System;
using System.ComponentModel.Composition;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Threading;

namespace FENROBEX.Client.OverviewModule.Controllers
{
    [Export(typeof(IModuleController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class ModuleController : IModuleController
    {
        private readonly IEventAggregator _eventAggregator;
        private readonly IViewsControllerService _viewsControllerService;
        readonly IDataService _service;
        readonly IRealTimeDataService _rtService;
        readonly IMapProviderService _mapProviderService;
        readonly IConfigurationService _confService;
        readonly IOverviewController _overviewController;
        readonly Services.IOverviewService _overviewService;

        [ImportingConstructor]
        public ModuleController
        (
         IEventAggregator eventAggregator,
         IViewsControllerService viewsControllerService,
         IDataService service,
         IRealTimeDataService rtService,
         IOverviewController overviewController,
         IMapProviderService mapProviderService,
         IConfigurationService confService,
         Services.IOverviewService overviewService
        )
        {
            _viewsControllerService = viewsControllerService;
            _service = service;
            _mapProviderService = mapProviderService;
            _rtService = rtService;
            _eventAggregator = eventAggregator;
            _confService = confService;
            _overviewController = overviewController;
            _overviewService = overviewService;
            // The subscription uses Prism's default thread option, so the handler runs on the
            // publisher's thread. It only starts a new thread and returns.
            _eventAggregator.GetEvent<CreateFloatingWindowEvent>().Subscribe(this.OnCreatingFloatingWindow);
        }

        private void OnCreatingFloatingWindow(CreateFloatingWindowEventArgs args)
        {
            
            // A thread per request gives each floating window its own Dispatcher, separate from
            // the main UI. WPF windows need an STA thread, and IsBackground lets the process exit
            // without waiting for these loops.
            Thread thread = new Thread(new ParameterizedThreadStart(this.CreateMap));
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start(args);
            
        }

        private void CreateMap(object o)
        {
            // If the argument is not a CreateFloatingWindowEventArgs, args is null, reading
            // Placeholder throws, and the catch path runs.
            CreateFloatingWindowEventArgs args = o as CreateFloatingWindowEventArgs;
            OverviewModuleMapContainer vm = null;
            FloatingWindowViewModel fvm = null;
            try
            {
                FloatingWindow f = new FloatingWindow();
                vm = new OverviewModuleMapContainer(_service, _eventAggregator, _rtService, _overviewController, _mapProviderService, _confService, _overviewService, args.Placeholder);
                fvm = new FloatingWindowViewModel(vm, _eventAggregator);

                f.DataContext = fvm;
                f.Show();
                // EnableSplitEvent is published once the window is shown, and published again in
                // the catch block, so subscribers are notified after both success and failure.
                _eventAggregator.GetEvent<EnableSplitEvent>().Publish(null);
                // Dispatcher.Run blocks this thread while it pumps messages for the window, until
                // the thread's dispatcher is shut down. Only then does the finally block run.
                System.Windows.Threading.Dispatcher.Run();
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e);
                _eventAggregator.GetEvent<EnableSplitEvent>().Publish(null);
            }
            finally
            {
                // CleanUp is skipped for any object that was never created. An exception from the
                // first call skips the second and is logged, instead of escaping the thread, which
                // would terminate the process.
                try
                {
                    if (vm!=null)
                    {
                        vm.CleanUp();
                    }
                   
                    if (fvm != null)
                    {
                        fvm.CleanUp();
                    }
                }
                catch (Exception e)
                {
                    UILoggerUtils.LogException(e);
                }
            }
        }
    }
}
