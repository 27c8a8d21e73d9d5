/*
 * Drives the energy module's modal screens: it opens the add-energy wizard to create a custom
 * dashboard or to add a widget to one, and it exports chart or widget data to a file. An export
 * first shows a Save As dialog whose default extension and filter depend on the export type. If
 * the user confirms, it builds an export view model for the chosen file, runs ExportData and then
 * shows the export dialog, turning any exception into ErrorDataExport. Where templates live
 * depends on SCADA_ENV: under the nearest folder holding a .sln file in development, otherwise
 * under the user's application data folder.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.IO;
using System.Linq;
using System.Windows;
using FENROBEX.Client.EnergyModule.Data;
using FENROBEX.Client.EnergyModule.Services;
using FENROBEX.Client.EnergyModule.View;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View;
using FENROBEX.Client.Infrastructers.ViewModels.Export;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;

namespace FENROBEX.Client.EnergyModule.Controllers
{
    /// <summary>
    /// With the shared creation policy, MEF hands out one instance per container, so _templatePath
    /// is state shared by every caller of this controller.
    /// </summary>
    [Export(typeof(IEnergyController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class EnergyController : IEnergyController
    {
        private readonly IDataService _dataservice;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private IDialogController _commonDialogController;
        private IEnergyService _energyService;
        /// <summary>
        /// Written by each widget export just before its Save As dialog opens and read only by that
        /// export; chart export never uses it.
        /// </summary>
        private string _templatePath;

        public static string FENROBEXClientPath
        {
            get
            {
                var scadaEnv = Environment.GetEnvironmentVariable("SCADA_ENV");
                // Only the exact, case-sensitive value "development" selects the solution-relative
                // path; any other value, or no variable at all, uses application data.
                if (!string.IsNullOrEmpty(scadaEnv) && scadaEnv == "development")
                {
                    // The search starts at the process's current directory and climbs parents to
                    // the first one holding a .sln, giving for example <solution>\bin\FENROBEX.
                    return Path.Combine(TryGetSolutionDirectoryInfo().FullName, "bin", "FENROBEX");
                }

                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "FENROBEX");
            }
        }

        /// <summary>
        /// A static initializer, so SCADA_ENV and the current directory are read once when the type
        /// is initialized; later changes to either don't move the templates folder.
        /// </summary>
        public static string TemplatesPath = Path.Combine(FENROBEXClientPath, "Templates");
        private readonly string EXPORT_CAPTION = "Export";
        private readonly string ENERGY_DOC_TEMPLATE = "EnergyViewWordTemplate.xml";
        
        [ImportingConstructor]
        public EnergyController(IDataService dataService, IEventAggregator eventAggregator, ILoggerFacade logger, IDialogController commonDialogController, IEnergyService energyService)
        {
            _dataservice = dataService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _commonDialogController = commonDialogController;
            _energyService = energyService;
            

            // Callers that hold these Func properties run the same handler methods defined below.
            ExportChartDataCommand = ExportChartDataCommandHandler;
            ExportWidgetDataCommand = ExportWidgetsDataCommandHandler;
        }

        public Func<IChartLayoutProvider, ExportDataType, PQZStatus> ExportChartDataCommand { get; private set; }

        public Func<List<IChartLayoutProvider>, List<IWidgetBillingLayoutProvider>, List<IWidgetTableLayoutProvider>, List<IWidgetCommonLayoutProvider>, List<int>, ExportDataType, PQZStatus> ExportWidgetDataCommand { get; private set;  }
        
        /// <summary>
        /// Gives back the wizard's data source only when the wizard reports a successful finish; a
        /// cancel or any logged exception returns null.
        /// </summary>
        public CustomDashboardDatasource AddNewCustomDashboard()
        {
            try
            {
                var wizardDialog = new WizardDialog();
                var addEnergyWizard = new AddEnergyWizardViewModel(_dataservice, _eventAggregator, _logger, _commonDialogController, _energyService, null, null);
                wizardDialog.ViewModel = addEnergyWizard;
                wizardDialog.ShowDialog();

                if (addEnergyWizard.IsSuccessfulFinish)
                {
                    return addEnergyWizard.GetDashboardDataSource();
                }
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
            }   

            return null;
        }

        /// <summary>
        /// Hands the existing dashboard and an optional widget ID to the wizard and returns its
        /// success flag; a cancel or an exception gives false.
        /// </summary>
        public bool AddWidgetToDashboardWizard(CustomDashboardDatasource customDashboardDatasource, Guid? widgetID = null)
        {
            try
            {
                var wizardDialog = new WizardDialog();
                var addEnergyWizard = new AddEnergyWizardViewModel(_dataservice, _eventAggregator, _logger,
                    _commonDialogController, _energyService, customDashboardDatasource, widgetID);
                wizardDialog.ViewModel = addEnergyWizard;
                wizardDialog.ShowDialog();

                return addEnergyWizard.IsSuccessfulFinish;
            }
            catch (Exception e)
            {
                UILoggerUtils.LogException(e, false);
                return false;
            }
        }

        /// <summary>
        /// Only Word has a template; Excel, PDF and any other value give string.Empty.
        /// </summary>
        private string GetWidgetsTemplatePath(ExportDataType exportDataType)
        {
            string templatePath = string.Empty;

            switch (exportDataType)
            {
                case ExportDataType.Word:
                    // For example TemplatesPath\Export\EnergyViewWordTemplate.xml.
                    templatePath = Path.Combine(TemplatesPath, EXPORT_CAPTION, ENERGY_DOC_TEMPLATE);
                    break;
                case ExportDataType.Excel:
                case ExportDataType.PDF:
                default:
                    break;

            }

            return templatePath;
        }

        public PQZStatus ExportWidgetsDataCommandHandler(List<IChartLayoutProvider> layoutProvider, List<IWidgetBillingLayoutProvider> billingLayoutProvider, List<IWidgetTableLayoutProvider> tableLayout, List<IWidgetCommonLayoutProvider> commonLayoutProviderList, List<int> numOfWidgetsOnPage, ExportDataType exportDataType)
        {
            PQZStatus retVal = PQZStatus.OK;

            // The suggested file name is the translated "Energy_ExportEnergyWidgets" text, falling
            // back to "Energy_Widgets".
            var fileDlg = SetSaveAsFileDialog(exportDataType, TranslationManager.Instance.TranslateOrSetDefault("Energy_ExportEnergyWidgets", "Energy_Widgets"));

            // Computed before the dialog is shown, so the field is updated even when the user then
            // cancels.
            _templatePath = GetWidgetsTemplatePath(exportDataType);
            // ShowDialog returns a nullable bool; a cancel or close gives false or null, and the
            // handler returns OK without exporting.
            if (fileDlg.ShowDialog() == true)
            {
                try
                {
                    var exportDataDialogView = new ExportDataDialogView();
                    ExportDataDialogViewModelBase exportDataDialogViewModelBase = new ExportDataDialogViewModelChart(fileDlg.FileName, exportDataType, _logger, layoutProvider, billingLayoutProvider, tableLayout, commonLayoutProviderList, numOfWidgetsOnPage, false, false, _templatePath);
                    exportDataDialogView.DataContext = exportDataDialogViewModelBase;
                    // ExportData is started before the dialog is shown. Any exception from
                    // building the view model, exporting or showing the dialog is logged at low
                    // priority and becomes ErrorDataExport; it is not rethrown.
                    exportDataDialogViewModelBase.ExportData();
                    exportDataDialogView.ShowDialog();
                }
                catch (Exception e)
                {
                    _logger.Log("Failed to export file: " + e.Message, Category.Exception, Priority.Low);
                    retVal = PQZStatus.ErrorDataExport;
                }
            }
            return retVal;
        }


        public PQZStatus ExportChartDataCommandHandler(IChartLayoutProvider layoutProvider, ExportDataType exportDataType)
        {
            PQZStatus retVal = PQZStatus.OK;

            // The suggested file name is the chart type's enum name. This runs outside the try
            // block, so a null provider or chart data source throws to the caller and is not
            // turned into a status.
            var fileDlg = SetSaveAsFileDialog(exportDataType, layoutProvider.ChartDataSource.ChartType.ToString());

            if (fileDlg.ShowDialog() == true)
            {
                try
                {
                    var exportDataDialogView = new ExportDataDialogView();
                    // Single-chart export passes null for the template path, so it never uses
                    // _templatePath.
                    ExportDataDialogViewModelBase exportDataDialogViewModelBase = new ExportDataDialogViewModelChart(fileDlg.FileName, exportDataType, _logger, layoutProvider, false, null);
                    exportDataDialogView.DataContext = exportDataDialogViewModelBase;
                    exportDataDialogViewModelBase.ExportData();
                    exportDataDialogView.ShowDialog();
                }
                catch (Exception e)
                {
                    _logger.Log("Failed to export file: " + e.Message, Category.Exception, Priority.Low);
                    retVal = PQZStatus.ErrorDataExport;
                }
            }
            return retVal;
        }
        
        /// <summary>
        /// A null or empty name falls back to "ExportData"; the title is translated, with "Save As"
        /// as the fallback.
        /// </summary>
        private SaveFileDialog SetSaveAsFileDialog(ExportDataType exportDataType, string fileName)
        {
            var tuple = ExportDataCreateSaveFileDiaglogFilterAndDefaultExtension(exportDataType);
            return new SaveFileDialog
            {
                FileName = string.IsNullOrEmpty(fileName) ? "ExportData" : fileName,
                Title = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveAs", "Save As"),
                DefaultExt = tuple.Item1,
                Filter = tuple.Item2,
                InitialDirectory = @""
            };
        }
        
        /// <summary>
        /// Item1 is the default extension and Item2 the dialog filter. For example, Word gives
        /// ".docx" and "Microsoft Word (.docx)|*.docx"; a type with no case gives two empty
        /// strings.
        /// </summary>
        private Tuple<string, string> ExportDataCreateSaveFileDiaglogFilterAndDefaultExtension(ExportDataType exportDataType)
        {
            var defaultExtension = string.Empty;
            var filter = string.Empty;

            switch (exportDataType)
            {
                case ExportDataType.Excel:
                    defaultExtension = ".xlsx";
                    filter = "Microsoft Excel (.xlsx)|*.xlsx";
                    break;
                case ExportDataType.Word:
                    defaultExtension = ".docx";
                    filter = "Microsoft Word (.docx)|*.docx";
                    break;
                case ExportDataType.PDF:
                    defaultExtension = ".pdf";
                    filter = "PDF (.pdf)|*.pdf";
                    break;

            }

            return new Tuple<string, string>(defaultExtension, filter);
        }

        /// <summary>
        /// Checks the starting folder and then each parent for a *.sln file and returns the first
        /// match. If no folder up to the root matches, it returns null.
        /// </summary>
        private static DirectoryInfo TryGetSolutionDirectoryInfo(string currentPath = null)
        {
            var directory = new DirectoryInfo(currentPath ?? Directory.GetCurrentDirectory());
            while (directory != null && !directory.GetFiles("*.sln").Any())
            {
                directory = directory.Parent;
            }
            return directory;
        }
    }
}
