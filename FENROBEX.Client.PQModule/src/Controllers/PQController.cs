/*
 * MEF-exported controller, shared as a single instance, that opens the report dialog and the list
 * of sliding windows. Each method builds a fresh view model and window and shows it modally, so
 * the call returns only once the dialog is closed. The data, communication and logging services
 * arrive through the importing constructor.
 */
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.Practices.Prism.Logging;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.PQModule.Data;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.Client.PQModule.ViewModels.Dialogs;
using FENROBEX.Client.PQModule.Views.Dialogs;

namespace FENROBEX.Client.PQModule.Controllers
{
    [Export(typeof(IPQController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class PQController : IPQController
    {
        private readonly IDataService _dataservice;
        private readonly ILoggerFacade _logger;
        private readonly ICommunicationService _communicationService;


        [ImportingConstructor]
        public PQController(IDataService dataservice, ICommunicationService communicationService, ILoggerFacade logger)
        {
            this._dataservice = dataservice;
            _communicationService = communicationService;
            this._logger = logger;
        }

        public void GenerateReport(GenerateReportParameterSettings settings)
        {
            var viewModel = new GenerateReportViewModel(settings);
            GenerateReportDialog window = new GenerateReportDialog();
            window.DataContext = viewModel;
            window.ShowDialog();
        }


        public void OpenListOfSlidingWindow(SlidingWindowViewModule sw)
        {
            // Requires more than one aggregated window: with exactly one nothing opens, and a null
            // argument is ignored.
            if (sw != null && sw.AggregatedSlidingWindows != null && sw.AggregatedSlidingWindows.Count() > 1)
            {
                var viewModel = new ListOfSlidingWindowsViewModel(sw.AggregatedSlidingWindows);
                ListOfSlidingWindowsView window = new ListOfSlidingWindowsView();
                window.DataContext = viewModel;
                window.ShowDialog();
            }
        }
    }
}
