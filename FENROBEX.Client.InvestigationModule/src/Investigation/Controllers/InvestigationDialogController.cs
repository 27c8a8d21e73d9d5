/*
 * Serves as the investigation module's single source of modal dialogs. Each public delegate
 * property is bound in the constructor to a private handler. Each handler builds a WPF window and
 * its view model, shows it modally, and turns the view model's state after closing into a return
 * value. When the user cancels or something fails, handlers fall back to a default: the caller's
 * current value, null, NaN, 0, int.MinValue or a FAIL status, depending on the command. The wizard
 * commands all reuse AddInvestigationWizardViewModel with a different InvestigationWizardType and
 * call CleanUp once the result has been read. The export commands first ask for a target file,
 * then run an export view model inside a progress-style dialog.
 */
using Microsoft.Practices.Prism.Events;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Win32;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.Enums.Upload;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.View;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.Client.Infrastructers.ViewModels.Export;
using FENROBEX.Client.Investigation.Controllers;
using FENROBEX.Client.Investigation.CustomControls;
using FENROBEX.Client.Investigation.CustomControls.ColorPicker;
using FENROBEX.Client.Investigation.CustomControls.SetNumberBins;
using FENROBEX.Client.Investigation.Data;
using FENROBEX.Client.Investigation.Interfaces;
using FENROBEX.Client.Investigation.Services;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using FENROBEX.Client.Investigation.Views;
using FENROBEX.Client.InvestigationModule.CustomControls;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Template;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Translator;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Threading;
using FENROBEX.Client.Investigation.Enums;

namespace FENROBEX.Client.Investigation.Controllers
{
    /// <summary>
    /// Registered with MEF as a shared part, so every importer of IInvestigationDialogController
    /// gets this one instance and the same delegate set.
    /// </summary>
    [Export(typeof(IInvestigationDialogController))]
    [PartCreationPolicy(CreationPolicy.Shared)]
    public class InvestigationDialogController : IInvestigationDialogController
    {
        /// <summary>
        /// Injected services. Most of them are only handed on to the view models created here.
        /// _logger also records export failures, and _dialogController receives the
        /// MaskUnmaskEvents calls.
        /// </summary>
        private readonly IDataService _dataservice;
        private readonly IEventAggregator _eventAggregator;
        private readonly ILoggerFacade _logger;
        private readonly ICommunicationService _communicationService;
        private readonly ILicenseService _licenseService;
        private readonly IInvestigationService _investigationService;
        private readonly ITransferFilesService _uploadService;
        private readonly IDialogController _dialogController;

        /// <summary>
        /// Gets the add investigation wizard command.
        /// </summary>
        public Func<AddInvestigationDataSource, IEnumerable<InvestigationDataSource>> AddInvestigationWizardCommand { get; private set; }

        /// <summary>
        /// Gets the add investigation view wizard command.
        /// </summary>
        public Func<AddInvestigationDataSource, IEnumerable<InvestigationViewDataSource>> AddInvestigationViewWizardCommand { get; private set; }
        /// <summary>
        /// Runs the wizard in AddChart mode. Returns null unless the wizard finished successfully.
        /// </summary>
        public Func<AddInvestigationDataSource, IEnumerable<ChartDataSourceBase>> AddInvestigationViewChartWizardCommand { get; private set; }
        /// <summary>
        /// Returns one chart data source. The wizard mode is picked from the chart type of the
        /// argument. Returns null on cancel or on any exception.
        /// </summary>
        public Func<AddInvestigationDataSource, ChartDataSourceBase> AddRemoveInvestigationParametersWizardCommand { get; private set; }
        /// <summary>
        /// Returns the XY parameter set chosen on the wizard's last page. Returns null when that
        /// page or its result is of another type.
        /// </summary>
        public Func<AddInvestigationDataSource, MeasurementParametersXYDataSource> SelectParameterWizardCommand { get; private set; }
        /// <summary>
        /// Opens the local-file import window for the given paths. Returns null unless the import
        /// ends with an OK status.
        /// </summary>
        public Func<IEnumerable<string>, IEnumerable<InvestigationDataSource>> AddInvestigationByDragAndDropFilesCommand { get; private set; }
        
        /// <summary>
        /// Gets the save components group to XML command.
        /// </summary>
        public Action<IEnumerable<Guid>> SaveComponentsGroupCommand { get; private set; }

        /// <summary>
        /// Gets the load components group from XML command.
        /// </summary>
        public Func<IEnumerable<Guid>> LoadComponentsGroupCommand { get; private set; }

        /// <summary>
        /// Shows a title and message in a modal window that has only an OK button.
        /// </summary>
        public Action<string, string> ShowOKMessageWindowCommand { get; private set; }

        /// <summary>
        /// Gets the get color command.
        /// </summary>
        public Func<Color?, Color?> GetColorCommand { get; private set; }

        /// <summary>
        /// Returns whatever SelectedRange holds once the dialog closes; the handler checks no
        /// confirm or cancel flag.
        /// </summary>
        public Func<uint, uint> GetChangeNumberOfRangesCommand { get; private set; }

        /// <summary>
        /// Returns the caller's (low, high) pair unchanged on cancel. On confirm, each bound is
        /// replaced only if its text could be read.
        /// </summary>
        public Func<float, float, Tuple<float, float>> ChangePercentageLowHighCommand { get; private set; }

        /// <summary>
        /// Nullable variant of the low/high pair. A successfully read null is kept as null.
        /// </summary>
        public Func<float?, float?, Tuple<float?, float?>> SetMinMaxValuesCommand { get; private set; }

        /// <summary>
        /// Returns OK when the user cancels the file dialog. FAIL comes only from an exception
        /// during export.
        /// </summary>
        public Func<IChartLayoutProvider,ExportDataType, PQZStatus> ExportChartDataCommand { get; private set; }
        /// <summary>
        /// Excel opens a separate export window. DOCX and PDF go through a file dialog and the
        /// default view Word template when one applies.
        /// </summary>
        public Func<IViewLayoutProvider, ExportDataType, PQZStatus> ExportViewDataCommand { get; private set; }
        /// <summary>
        /// Same flow as the view export, without the Excel special case.
        /// </summary>
        public Func<IInvestigationLayoutProvider, ExportDataType, PQZStatus> ExportInvestigationDataCommand { get; private set; }


        /// <summary>
        /// Returns the original name when the rename dialog is cancelled.
        /// </summary>
        public Func<string, string> RenameCommand { get; private set; }

        /// <summary>
        /// The handler never returns null: a cancel yields the scale that was passed in.
        /// </summary>
        public Func<CyclicHistogramAxisYScalingType, CyclicHistogramAxisYScalingType?> GetYScaleTypeCommand { get; private set; }

        /// <summary>
        /// As with the Y scale command, a cancel returns the current spacing, never null.
        /// </summary>
        public Func<CyclicHistogramGridLinesSpacingEnum, CyclicHistogramGridLinesSpacingEnum?> ChangeGridLinesSpacingCommand { get; private set; }

        /// <summary>
        /// Runs on the UI thread via the dispatcher, so it may be called from a worker thread.
        /// </summary>
        public Func<ConfigurationParameterAndValueContainer, bool, bool, SupportedFileFormatType, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>> DisplayPresetConfigurationWindowCommand { get; private set; }

        /// <summary>
        /// The image format list and the actual saving are both supplied by the IExportChartToImage
        /// argument.
        /// </summary>
        public Func<IExportChartToImage, PQZStatus> ExportChartToImageCommand { get; private set; }
        
        /// <summary>
        /// Returns nothing. The caller's axis settings provider is handed to the dialog's view
        /// model.
        /// </summary>
        public Action<string, IAxisSettingsProvider, bool> AxisSettingsCommand { get; private set; }

        /// <summary>
        /// Opens the template dialog for the given view. Exceptions thrown while it is shown are
        /// logged, not rethrown.
        /// </summary>
        public Action<InvestigationViewDataSource> SaveInvestigationViewAsTemplateCommand { get; private set; }

        /// <summary>
        /// Returns float.NaN when the dialog is not confirmed.
        /// </summary>
        public Func<float> SetLimitValueCommand { get; private set; }
        /// <summary>
        /// Returns 0 when the dialog is not confirmed.
        /// </summary>
        public Func<int> SetNumberBins { get; private set; }

        /// <summary>
        /// Returns int.MinValue when the dialog is not confirmed, whatever current value was passed
        /// in.
        /// </summary>
        public Func<int, int> SetMaxEventsToDisplayCommand { get; private set; }

        /// <summary>
        /// Returns 0 on cancel, not the default value passed in.
        /// </summary>
        public Func<double, double> FilterEventsByComponentDataAvailabilityCommand { get; private set; }

        /// <summary>
        /// Yields (string, Guid) pairs picked in the wizard. Returns null on cancel or error.
        /// </summary>
        public Func<AddInvestigationDataSource, IEnumerable<Tuple<string, Guid>>> AddComponentsToExistingInvestigationCommand { get; private set; }

        /// <summary>
        /// True only when the user confirmed and the window reported OK. Cancel, any other status
        /// or an exception gives false.
        /// </summary>
        public Func<TemplateBase, bool> DeleteTemplateCommand { get; private set; }

        /// <summary>
        /// Returns null when the percentile dialog is cancelled, so callers must test for null
        /// before using Item1 and Item2.
        /// </summary>
        public Func<Tuple<CalculationBase, double>, Tuple<CalculationBase, double>> GetPercentileConfigurationsChartDataCommand { get; private set; }

        /// <summary>
        /// Shows the percentile dialog seeded with the current interval (Item1) and percentile
        /// value (Item2). Returns the edited pair, or null if the user cancelled.
        /// </summary>
        private Tuple<CalculationBase, double> GetPercentaleConfigurations(Tuple<CalculationBase, double> arg)
        {
            SetPercentileViewModel viewModel = new SetPercentileViewModel(arg.Item1, arg.Item2);
            SetPercentelView view = new SetPercentelView();
            view.DataContext = viewModel;
            // ShowDialog blocks until the window closes, so the view model's values below are
            // final.
            view.ShowDialog();
            // The cancel flag takes priority: the edited values are ignored entirely and null is
            // returned.
            if(viewModel.IsCanceled)
            {
                return null;
            }

            return new Tuple<CalculationBase, double>(viewModel.Interval,viewModel.PercentileValue);
        }

        #region ctor

        /// <summary>
        /// MEF builds the controller through this constructor. The delegate properties stay null
        /// until the assignments below have run.
        /// </summary>
        [ImportingConstructor]
        public InvestigationDialogController(IDataService dataservice,
                                                    ICommunicationService communicationService,
                                                    IEventAggregator eventAggregator,
                                                    ILoggerFacade logger,
                                                    ILicenseService licenseService,
                                                    IConfigurationService configurationService,
                                                    IInvestigationService investigationService,
                                                    ITransferFilesService uploadService,
                                                    IDialogController dialogController)
        {
            _dataservice = dataservice;
            _communicationService = communicationService;
            _eventAggregator = eventAggregator;
            _logger = logger;
            _licenseService = licenseService;
            _investigationService = investigationService;
            _uploadService = uploadService;
            _dialogController = dialogController;

            // Each assignment turns a method group into a delegate bound to this instance. Callers
            // holding a property therefore invoke the private handlers without seeing them.
            AddInvestigationWizardCommand = AddInvestigationWizard;
            AddInvestigationViewWizardCommand = AddInvestigationViewWizard;
            AddInvestigationViewChartWizardCommand = AddInvestigationViewChartWizard;
            AddRemoveInvestigationParametersWizardCommand = AddRemoveInvestigationParametersWizard;
            SelectParameterWizardCommand = SelectParameterWizard;

            AddInvestigationByDragAndDropFilesCommand = AddInvestigationByDragAndDropFiles;
            
            SaveComponentsGroupCommand = SaveComponentsGroup;
            LoadComponentsGroupCommand = LoadComponentsGroup;
            ShowOKMessageWindowCommand = ShowOKMessage;
            GetColorCommand = GetColorCommandHandler;
            GetChangeNumberOfRangesCommand = GetChangeNumberOfRangesCommandHander;
            ChangePercentageLowHighCommand = ChangePercentageLowHighCommandHandler;
            SetMinMaxValuesCommand = SetMinMaxValuesCommandHandler;
            ExportChartDataCommand = ExportChartDataCommandHandler;
            ExportViewDataCommand = ExportViewDataCommandHandler;
            ExportInvestigationDataCommand = ExportInvestigationDataCommandHandler;
            RenameCommand = RenameCommandHandler;
            GetYScaleTypeCommand = GetYScaleTypeCommandHandler;
            ChangeGridLinesSpacingCommand = ChangeGridLinesSpacingCommandHandler;
            DisplayPresetConfigurationWindowCommand = DisplayPresetConfigurationWindowCommandHandler;
            ExportChartToImageCommand = ExportChartToImageCommandHandler;
            AxisSettingsCommand = AxisSettingsCommandhandler;
            SaveInvestigationViewAsTemplateCommand = SaveInvestigationViewAsTemplate;
            SetLimitValueCommand = SetLimitValueCommandHandler;
            SetNumberBins = SetNumberBinsCommandHandler;
            SetMaxEventsToDisplayCommand = SetMaxEventsToDisplayCommandHandler;
            FilterEventsByComponentDataAvailabilityCommand = FilterEventsByComponentDataAvailabilityCommandHandler;
            AddComponentsToExistingInvestigationCommand = AddComponentsToExistingInvestigationCommandHandler;
            // The property is spelled "Percentile" while the handler it points to is
            // GetPercentaleConfigurations.
            GetPercentileConfigurationsChartDataCommand = GetPercentaleConfigurations;
            DeleteTemplateCommand = DeleteTemplate;
        }

        /// <summary>
        /// Asks for confirmation in a MessageWindow. The window is given the worker overload below
        /// as its operation, plus the template to pass to it.
        /// </summary>
        private bool DeleteTemplate(TemplateBase template)
        {
            // Starts true and is cleared only by a non-OK result, a cancel flag or an exception.
            bool result = true;

            try
            {
                string message = TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectTemplates_DeleteTemplateApprovelMessage", "Are your sure you want to delete the template?");

                // The DeleteTemplate method group resolves to the three-parameter overload, whose
                // data, cancel token and progress callback signature fits an operation delegate.
                // The template is wrapped in an object array that becomes that overload's data
                // argument.
                MessageWindow msgWindow = new MessageWindow(
                    TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectTemplates_DeleteTemplateMessage", "Delete template"),
                    message,
                    MessageWindowButtonType.OKCancel,
                    DeleteTemplate,
                    new object[] { template });

                msgWindow.ShowDialog();
                // Both checks are needed: a window whose Result is OK but whose IsCancelled flag
                // is set still counts as not deleted.
                if ((msgWindow.Result != PQZStatus.OK) || (msgWindow.IsCancelled))
                    result = false;

            }
            catch (Exception ex)
            {
                // Exceptions while building or showing the window are logged and reported as not
                // deleted rather than thrown to the caller.
                result = false;
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        /// <summary>
        /// Worker run through the MessageWindow. It reports its outcome as a (status, message) pair
        /// instead of throwing, so the window can show either result.
        /// </summary>
        private Tuple<PQZStatus, string> DeleteTemplate(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            // Expects the object array built in the confirmation overload, with the template at
            // index 0.
            TemplateBase template = (data as object[])[0] as TemplateBase;

            PQZStatus result = PQZStatus.OK;
            string resultMessage = string.Empty;

            try
            {
                ParametersTemplatesManager.Instance.DeleteInvestigationTemplate(template);
                // On success, the message is the text description of PQZStatus.OK.
                resultMessage = EnumHelper.Description(PQZStatus.OK);
            }
            catch (Exception ex)
            {
                // Any exception from the templates manager becomes a FAIL status carrying the
                // exception's own message.
                resultMessage = ex.Message;
                result = PQZStatus.FAIL;
            }

            return new Tuple<PQZStatus, string>(result, resultMessage);
        }
        #endregion ctor

        #region Wizard Methods

        /// <summary>
        /// Add investigation wizard command.
        /// </summary>
        private IEnumerable<InvestigationDataSource> AddInvestigationWizard(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            // Runs the wizard in AddInvestigation mode. After it closes, the chosen data source
            // type decides how investigations are actually produced.
            WizardDialog wizardDialog = new WizardDialog();

            // The controller passes itself in, so the wizard holds a reference to this same shared
            // instance. The same addinvestigationViewDataSource object is given to the wizard and
            // read back after it closes.
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = new AddInvestigationWizardViewModel(Enums.InvestigationWizardType.AddInvestigation,
                _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource);

            wizardDialog.ViewModel = addInvestigationWizardViewModel;

            IEnumerable<InvestigationDataSource> investigationDataSource = null;

            try
            {

                // Blocks until the wizard window closes. Nothing is produced for a wizard that is
                // closed without a successful finish.
                wizardDialog.ShowDialog();

                if (addInvestigationWizardViewModel.IsSuccessfulFinish)
                {
                    // DataSource, the paths, the FTP settings and the name are all read from the
                    // object that was handed to the wizard.
                    switch (addinvestigationViewDataSource.DataSource)
                    {
                        case InvestigationDataSourceType.Component:
                            // Component mode yields exactly one investigation, built by the wizard
                            // view model and wrapped in a one-item list.
                            investigationDataSource = new List<InvestigationDataSource>() { addInvestigationWizardViewModel.GetInvestigationData() };
                            break;
                        case InvestigationDataSourceType.FileFolder:
                            // File and folder mode opens a second modal window, the local import,
                            // for the paths gathered by the wizard. That window may return null.
                            investigationDataSource = AddInvestigationByDragAndDropFiles(addinvestigationViewDataSource.FilesAndFoldersPathes);
                            break;
                        case InvestigationDataSourceType.FTPFolder:
                            // FTP mode uses the same import window in FTP mode, together with the
                            // FTP configuration collected in the wizard.
                            investigationDataSource = AddInvestigationByFTPFiles(addinvestigationViewDataSource.FilesAndFoldersPathes, addinvestigationViewDataSource.FTPConfigurations);
                            break;
                        // None, or any unknown type, leaves the result null even after a
                        // successful finish.
                        case InvestigationDataSourceType.None:
                        default:
                            break;
                    }

                    // The imports can return null, for example when the import window closes
                    // without an OK status.
                    if (investigationDataSource != null)
                    {
                        foreach (InvestigationDataSource newInvestigation in investigationDataSource)
                        {
                            // Every investigation produced, including each one from a multi-file
                            // import, takes the single name entered in the wizard.
                            newInvestigation.DisplayName = addinvestigationViewDataSource.InvestigationName;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // An exception is logged and not rethrown. The caller then receives whatever the
                // result held at that moment, possibly null.
                UILoggerUtils.LogException(ex);
            }
            finally
            {
                // CleanUp runs even after a failure. Its own exceptions are swallowed so they
                // cannot replace the result being returned.
                try
                {
                    addInvestigationWizardViewModel.CleanUp();
                }
                catch
                {
                }
            }

            return investigationDataSource;
        }

        /// <summary>
        /// Add investigation view wizard command.
        /// </summary>
        private IEnumerable<InvestigationViewDataSource> AddInvestigationViewWizard(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            // View wizard. This method has no try block, so an exception from the wizard reaches
            // the caller directly.
            WizardDialog wizardDialog = new WizardDialog();

            // AddView mode. The result is read from GetViewData, not from the data source object.
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = new AddInvestigationWizardViewModel(Enums.InvestigationWizardType.AddView,
                _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource);

            wizardDialog.ViewModel = addInvestigationWizardViewModel;

            wizardDialog.ShowDialog();

            IEnumerable<InvestigationViewDataSource> investigationViewDataSource = null;

            // A wizard closed without a successful finish returns null.
            if (addInvestigationWizardViewModel.IsSuccessfulFinish)
            {
                investigationViewDataSource = addInvestigationWizardViewModel.GetViewData();
            }

            // CleanUp is called only after the view data has been collected.
            addInvestigationWizardViewModel.CleanUp();

            return investigationViewDataSource;
        }

        /// <summary>
        /// Add investigation view chart wizard command.
        /// </summary>
        private IEnumerable<ChartDataSourceBase> AddInvestigationViewChartWizard(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            // Chart wizard. Like the view wizard, it has no exception handling of its own.
            WizardDialog wizardDialog = new WizardDialog();

            // AddChart mode. A successful finish yields the chart data sources from GetChartData.
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = new AddInvestigationWizardViewModel
            (
                Enums.InvestigationWizardType.AddChart,
                _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource
            );

            wizardDialog.ViewModel = addInvestigationWizardViewModel;

            wizardDialog.ShowDialog();

            IEnumerable<ChartDataSourceBase> chartDataSource = null;

            if (addInvestigationWizardViewModel.IsSuccessfulFinish)
            {
                chartDataSource = addInvestigationWizardViewModel.GetChartData();
            }

            // CleanUp is called only after the chart data has been read.
            addInvestigationWizardViewModel.CleanUp();

            return chartDataSource;

        }

        /// <summary>
        /// Add Remove Investigation Parameters Wizard Command.
        /// </summary>
        private ChartDataSourceBase AddRemoveInvestigationParametersWizard(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            // Stays null unless the wizard finishes successfully. Any exception is swallowed, so
            // the caller sees the same null as for a cancel.
            ChartDataSourceBase result = null;
            // Declared outside the try so that CleanUp below can reach it. It stays null if an
            // exception occurs before the view model is created.
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = null;

            try
            {
                WizardDialog wizardDialog = new WizardDialog();

                // AddRemoveParameters is the default mode. A scatter chart switches to
                // ChangeScatterEventType and a DataView chart to AddRemoveEventTypes. Any other
                // chart type keeps the default.
                Enums.InvestigationWizardType workspaceType = Enums.InvestigationWizardType.AddRemoveParameters;
                switch (addinvestigationViewDataSource.ChartType)
                {
                    case ChartDisplayType.ScatterChart:
                        workspaceType = Enums.InvestigationWizardType.ChangeScatterEventType;
                        break;
                    case ChartDisplayType.DataView:
                        workspaceType = Enums.InvestigationWizardType.AddRemoveEventTypes;
                        break;
                    default:
                        break;
                }

                addInvestigationWizardViewModel = new AddInvestigationWizardViewModel
                (
                    workspaceType,  
                    _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource
                );

                wizardDialog.ViewModel = addInvestigationWizardViewModel;

                wizardDialog.ShowDialog();
               
                if (addInvestigationWizardViewModel.IsSuccessfulFinish)
                {
                    // The result is built by the view model's add/remove conversion, not by
                    // GetChartData as in the chart wizard.
                    result = addInvestigationWizardViewModel.GetChartDataFromAddRemoveParamters();
                }
            }
            catch 
            {
            }

            // CleanUp is skipped when construction never happened. It sits outside the try, so an
            // exception from CleanUp itself would reach the caller.
            if(addInvestigationWizardViewModel != null)
            {
                addInvestigationWizardViewModel.CleanUp();
            }
           
            return result;

        }

        /// <summary>
        /// Public, and also exposed through SelectParameterWizardCommand. It runs the wizard in
        /// SelectParameter mode and reads the choice from the page shown at the finish.
        /// </summary>
        public MeasurementParametersXYDataSource SelectParameterWizard(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            MeasurementParametersXYDataSource result = null;
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = null;

            try
            {
                WizardDialog wizardDialog = new WizardDialog();

                Enums.InvestigationWizardType workspaceType = Enums.InvestigationWizardType.SelectParameter;

                addInvestigationWizardViewModel = new AddInvestigationWizardViewModel
                (
                    workspaceType,
                    _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource
                );

                wizardDialog.ViewModel = addInvestigationWizardViewModel;

                wizardDialog.ShowDialog();

                if (addInvestigationWizardViewModel.IsSuccessfulFinish)
                {
                    // Only the page current when the wizard closes is examined. If it is not a
                    // SelectParametersPageViewModel, the result stays null.
                    var selectParamerPageViewModel = addInvestigationWizardViewModel.CurrentPage as SelectParametersPageViewModel;
                    if(selectParamerPageViewModel != null)
                    {
                        // The selection comes from that page's current workspace rather than from
                        // the wizard view model itself.
                        var wokspaceParameters = selectParamerPageViewModel.CurrentWorkspace.GetSelectedParameters();
                                               
                        // The is test rejects null as well as any other result type. Either way
                        // the result stays null.
                        if((wokspaceParameters != null) && (wokspaceParameters is MeasurementParametersXYDataSource))
                        {
                            result = (wokspaceParameters as MeasurementParametersXYDataSource);
                        }
                    }

                }
            }
            catch(Exception)
            {
            }

            // Same guarded CleanUp as in the add/remove wizard. It runs after both success and a
            // swallowed exception.
            if (addInvestigationWizardViewModel != null)
            {
                addInvestigationWizardViewModel.CleanUp();
            }

            return result;

        }
        #endregion Wizard Methods


        #region ImportFiles

        /// <summary>
        /// Local-file import. It passes UploadMethodType.LocalFile and no FTP configuration to the
        /// view model, which performs the upload.
        /// </summary>
        private IEnumerable<InvestigationDataSource> AddInvestigationByDragAndDropFiles(IEnumerable<string> filesAndFolders)
        {
            AddInvestigationByDragAndDropFilesWindow addInvestigationByDragAndDropFilesWindow = new AddInvestigationByDragAndDropFilesWindow();
            AddInvestigationByDragAndDropViewModel viewModel = new AddInvestigationByDragAndDropViewModel(_investigationService, this, _uploadService, _eventAggregator, _logger, filesAndFolders, UploadMethodType.LocalFile, null);
            addInvestigationByDragAndDropFilesWindow.DataContext = viewModel;
            addInvestigationByDragAndDropFilesWindow.ShowDialog();

            IEnumerable<InvestigationDataSource> investigationsDataSource = null;
            // Result is nullable. It has no value when the window closes without producing an
            // outcome, for example on cancel.
            if (viewModel.Result.HasValue)
            {
                // Any status other than OK discards the response, so the method returns null
                // instead of a partial list.
                if (viewModel.Result.Value.ResponseStatus == PQZStatus.OK)
                {
                    investigationsDataSource = viewModel.Result.Value.Response;
                }
            }

            return investigationsDataSource;
        }

        /// <summary>
        /// FTP import. Same window and view model as the local import, with UploadMethodType.FTP
        /// and the caller's FTP configuration.
        /// </summary>
        private IEnumerable<InvestigationDataSource> AddInvestigationByFTPFiles(IEnumerable<string> filesAndFolders, ConfigurationParameterAndValueContainer ftpConfigurations)
        {
            AddInvestigationByDragAndDropFilesWindow addInvestigationByDragAndDropFilesWindow = new AddInvestigationByDragAndDropFilesWindow();
            AddInvestigationByDragAndDropViewModel viewModel = new AddInvestigationByDragAndDropViewModel(_investigationService, this, _uploadService, _eventAggregator, _logger, filesAndFolders, UploadMethodType.FTP, ftpConfigurations);
            addInvestigationByDragAndDropFilesWindow.DataContext = viewModel;
            addInvestigationByDragAndDropFilesWindow.ShowDialog();

            IEnumerable<InvestigationDataSource> investigationsDataSource = null;
            // As with the local import, only a present Result with an OK status yields
            // investigations; everything else yields null.
            if (viewModel.Result.HasValue)
            {
                if (viewModel.Result.Value.ResponseStatus == PQZStatus.OK)
                {
                    investigationsDataSource = viewModel.Result.Value.Response;
                }
            }

            return investigationsDataSource;
        }


        /// <summary>
        /// Saves components group to XML file.
        /// </summary>
        /// <param name="components">The components group.</param>
        private void SaveComponentsGroup(IEnumerable<Guid> components)
        {
            // Suggests "Components" as the file name and limits the dialog to .xml files.
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.FileName = "Components";
            dlg.InitialDirectory = "";
            dlg.DefaultExt = ".xml";
            dlg.Filter = "XML Format Files (.xml)|*.xml";
            // ShowDialog returns bool?, so the comparison with true below treats both false and
            // null as a cancel.
            bool? result = dlg.ShowDialog();

            // On cancel nothing is saved and no message is shown.
            if (result == true)
            {
                // Save document
                if (!ComponentsGroupXMLUtility.SaveComponentsGroupToXML(components, dlg.FileName, _logger))
                {
                    // Show fail message.
                    string title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ComponentsGroup_SaveComponentsgroupTitle", "Save Components group");
                    // Only a false return from the XML utility is reported. This method has no try
                    // block, so exceptions thrown by the utility reach the caller.
                    string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToSaveFile", "Failed to save file");
                    MessageWindow msgWindow = new MessageWindow(title, message, MessageWindowButtonType.OK);
                    msgWindow.ShowDialog();
                }
            }
        }

        /// <summary>
        /// Loads components group from XML file.
        /// </summary>
        /// <returns>components group guids list.</returns>
        private IEnumerable<Guid> LoadComponentsGroup()
        {
            // Stays null on cancel or on any failure. A null return does not tell the caller which
            // of the two happened.
            IEnumerable<Guid> componentsGroup = null;
            try
            {
                // Create OpenFileDialog 
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.FileName = "Components";
                dlg.InitialDirectory = "";
                dlg.DefaultExt = ".xml";
                dlg.Filter = "XML Format Files (.xml)|*.xml";

                // Display OpenFileDialog by calling ShowDialog method 
                Nullable<bool> result = dlg.ShowDialog();

                // The group is only read when the user confirmed a file.
                if (result == true)
                {
                    // Returns the GUIDs read from the chosen XML file.
                    componentsGroup = ComponentsGroupXMLUtility.XMLToComponentsGroupIDs(dlg.FileName);
                }
            }
            catch (System.IO.FileNotFoundException)
            {
                // Show fail message invalid file path.
                string title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ComponentsGroup_SaveComponentsgroupTitle", "Save Components group");
                // The FileNotFoundException clause must come before the general Exception clause,
                // or it could never be reached. Both reuse the save-group title key.
                string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_InvalidFilePath", "Invalid file path");
                MessageWindow msgWindow = new MessageWindow(title, message, MessageWindowButtonType.OK);
                msgWindow.ShowDialog();
            }
            catch (Exception)
            {
                // Show fail message to load file.
                string title = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ComponentsGroup_SaveComponentsgroupTitle", "Save Components group");
                // Any other error, such as a malformed file, gets the generic failed-to-load text.
                string message = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_FailedToLoadFile", "Failed to load file");
                MessageWindow msgWindow = new MessageWindow(title, message, MessageWindowButtonType.OK);
                msgWindow.ShowDialog();
            }

            return componentsGroup;
        }

        #endregion ImportFiles

        #region GetColor

        /// <summary>
        /// Shows an OK message window.
        /// </summary>
        private void ShowOKMessage(string title,string message)
        {
            // Used directly by the image export error path and exposed through
            // ShowOKMessageWindowCommand.
            MessageWindow messageWindow = new MessageWindow(title, message, MessageWindowButtonType.OK);
            messageWindow.ShowDialog();
        }

        /// <summary>
        /// Gets the color command.
        /// </summary>
        private Color? GetColorCommandHandler(Color? color)
        {
            // Opens the colour picker preset to the caller's colour, which may be null.
            ColorPickerView colorPicker = new ColorPickerView();
            ColorPickerViewModel colorPickerViewModel = new ColorPickerViewModel(color);
            colorPicker.DataContext = colorPickerViewModel;

            colorPicker.ShowDialog();

            // The as conversion returns null for anything that is not a Color. A null
            // SelectedValue therefore comes back as null.
            return colorPickerViewModel.SelectedValue as Color?;
        }
        #endregion GetColor

        /// <summary>
        /// Seeds the dialog with the current count and returns SelectedRange unconditionally after
        /// it closes.
        /// </summary>
        private uint GetChangeNumberOfRangesCommandHander(uint currentNumberOfRanges)
        {
            ChangeNumberOfRangesDialogView dialogView = new ChangeNumberOfRangesDialogView();
            ChangeNumberOfRangesDialogViewModel viewModel = new ChangeNumberOfRangesDialogViewModel(currentNumberOfRanges);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            return viewModel.SelectedRange;
        }

        private Tuple<float, float> ChangePercentageLowHighCommandHandler(float currentLow, float currentHigh)
        {
            // Defaults to the caller's pair, so a dialog closed without confirming returns the
            // inputs unchanged.
            Tuple<float, float> result = new Tuple<float, float>(currentLow, currentHigh);
            ChangePercentageHighLowView dialogView = new ChangePercentageHighLowView();
            ChangePercentageHighLowViewModel viewModel = new ChangePercentageHighLowViewModel(currentLow, currentHigh);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Result is the view model's confirm flag. Each bound is then parsed separately.
            if (viewModel.Result)
            {
                float low;
                // A bound that fails to parse falls back on its own. For example, with current
                // (10, 90), a failed low and a parsed high of 80 give (10, 80).
                if (!viewModel.TryGetLow(out low))
                {
                    low = currentLow;
                }

                float high;
                if (!viewModel.TryGetHigh(out high))
                {
                    high = currentHigh;
                }

                result = new Tuple<float, float>(low, high);
            }

            return result;
        }

        private Tuple<float?, float?> SetMinMaxValuesCommandHandler(float? currentMin, float? currentMax)
        {
            // Starts as the caller's pair, which is returned as-is when the dialog is not
            // confirmed.
            Tuple<float?, float?> result = new Tuple<float?, float?>(currentMin, currentMax);
            SetMinMaxValuesView dialogView = new SetMinMaxValuesView();
            SetMinMaxValuesViewModel viewModel = new SetMinMaxValuesViewModel(currentMin, currentMax);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            if (viewModel.Result)
            {
                float? min;
                // A failed parse restores the current value. A successful parse that yields null
                // is kept, so a confirmed empty bound can clear an existing one. For example,
                // current (0, 100) with max read as null gives (0, null).
                if (!viewModel.TryGetMin(out min))
                {
                    min = currentMin;
                }

                float? max;
                if (!viewModel.TryGetMax(out max))
                {
                    max = currentMax;
                }

                result = new Tuple<float?, float?>(min, max);
            }

            return result;
        }

        private string RenameCommandHandler(string displayName)
        {
            // Starts with the original name, so cancelling leaves it unchanged.
            string result = displayName;
            RenameView dialogView = new RenameView();
            RenameViewModel viewModel = new RenameViewModel(displayName);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Only a confirmed dialog replaces the name with the edited one. Any checks on the new
            // name happen in the view model.
            if (viewModel.Result)
            {
                result = viewModel.DisplayName;
            }

            return result;
        }

        private PQZStatus ExportChartDataCommandHandler(IChartLayoutProvider layoutProvider, ExportDataType exportDataType)
        {
            // Starts as OK and only an exception changes it, so a cancelled file dialog also
            // reports OK.
            PQZStatus exportStatus = PQZStatus.OK;

            // The suggested file name is the chart type's enum name, and the extension and filter
            // come from the export type.
            var dlg = SetSaveAsFileDialog(exportDataType, layoutProvider.ChartDataSource.ChartType.ToString());
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    Infrastructers.View.ExportDataDialogView dialogView = new Infrastructers.View.ExportDataDialogView();
                    // The export also uses the scale units from the current investigation settings
                    // in the client workspace.
                    Infrastructers.ViewModels.Export.ExportDataDialogViewModelBase viewModel = new Infrastructers.ViewModels.Export.ExportDataDialogViewModelChart(dlg.FileName, exportDataType, _logger, layoutProvider, FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits);

                    dialogView.DataContext = viewModel;

                    // ExportData is invoked before ShowDialog. Because ShowDialog blocks, swapping
                    // the two would start the export only after the user had closed the dialog.
                    viewModel.ExportData();

                    dialogView.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Failures are logged at low priority and reported only through the FAIL
                    // status. No message window is shown here.
                    _logger.Log("Failed to export file: " + ex.Message, Category.Exception, Priority.Low);
                    exportStatus = PQZStatus.FAIL;
                }
                
            }
            return exportStatus;
        }

        /// <summary>
        /// Builds a SaveFileDialog without showing it. Callers decide when to show it and read
        /// FileName afterwards.
        /// </summary>
        private SaveFileDialog SetSaveAsFileDialog(ExportDataType exportDataType, string fileName)
        {
            Tuple<string, string> filter = ExportDataCreateSaveFileDiaglogFilterAndDefaultExtension(exportDataType);

            // Configure save file dialog box
            SaveFileDialog dlg = new SaveFileDialog();

            // A null or empty name falls back to "ExportData".
            dlg.FileName = string.IsNullOrEmpty(fileName) ? "ExportData" : fileName;
            dlg.Title = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveAs", "Save As");
            // For an export type without a mapping, the extension and filter are both empty
            // strings.
            dlg.DefaultExt = filter.Item1;
            dlg.Filter = filter.Item2;
            dlg.InitialDirectory = "";

            return dlg;
        }

        /// <summary>
        /// Returns (default extension, filter string) for the export type. Excel, DOCX and PDF are
        /// mapped; any other type gives two empty strings.
        /// </summary>
        private Tuple<string, string> ExportDataCreateSaveFileDiaglogFilterAndDefaultExtension(ExportDataType exportDataType)
        {
            string ext = string.Empty;
            string filter = string.Empty;
            // Create file name by export type:
            switch (exportDataType)
            {
                case ExportDataType.Excel:
                    ext = ".xlsx";
                    filter = "Microsoft Excel (.xlsx)|*.xlsx";
                    break;
                case ExportDataType.DOCX:
                    ext = ".docx";
                    filter = "Microsoft Word (.docx)|*.docx";
                    break;
                case ExportDataType.PDF:
                    ext = ".pdf";
                    filter = "PDF (.pdf)|*.pdf";
                    break;
                default:
                    break;
            }

            return new Tuple<string, string>(ext, filter);
        }

        private PQZStatus ExportViewDataCommandHandler(IViewLayoutProvider viewLayoutProvider, ExportDataType exportDataType)
        {
            // Stays OK for the Excel branch, for a cancelled file dialog and for any export type
            // not covered by the switch.
            PQZStatus exportStatus = PQZStatus.OK;

            switch (exportDataType)
            {
                // Excel uses its own export window, bound to the layout provider. Its outcome is
                // not reflected in the returned status.
                case ExportDataType.Excel:
                    {
                        ExportViewToExcelView exportViewExcel = new ExportViewToExcelView();
                        ExportViewToExcelViewModel viewExcelModel = new ExportViewToExcelViewModel(viewLayoutProvider);
                        exportViewExcel.DataContext = viewExcelModel;
                        exportViewExcel.ShowDialog();
                        break;
                    }

                case ExportDataType.DOCX:
                case ExportDataType.PDF:

                    // The file name is suggested from the view's display name.
                    var dlg = SetSaveAsFileDialog(exportDataType, viewLayoutProvider.ViewDataSource.DisplayName);
                    // The template path is resolved before the file dialog is shown, even if the
                    // user then cancels.
                    string templatePath = GetViewTemplatePath(exportDataType);
                    if (dlg.ShowDialog() == true)
                    {
                        try
                        {
                            Infrastructers.View.ExportDataDialogView dialogView = new Infrastructers.View.ExportDataDialogView();
                            // Unlike the chart export, this base type resolves to the module's own
                            // ViewModels namespace. The view export model also receives the
                            // template path.
                            ViewModels.ExportDataDialogViewModelBase viewModel = new ExportDataDialogViewModelView(dlg.FileName, exportDataType, _logger, viewLayoutProvider, templatePath);
                            dialogView.DataContext = viewModel;

                            // As in the chart export, ExportData must run before the blocking
                            // ShowDialog call.
                            viewModel.ExportData();

                            dialogView.ShowDialog();
                        }
                        catch (Exception ex)
                        {
                            // Logged at low priority and reported as FAIL, with no message to the
                            // user.
                            _logger.Log("Failed to export file: " + ex.Message, Category.Exception, Priority.Low);
                            exportStatus = PQZStatus.FAIL;
                        }    
                    }
                break;
            }

            return exportStatus;
        }

        /// <summary>
        /// Only DOCX gets a template, the default view Word template. Excel, PDF and any other type
        /// get an empty path.
        /// </summary>
        private string GetViewTemplatePath(ExportDataType exportDataType)
        {
            string templatePath = string.Empty;
            switch (exportDataType)
            {
                case ExportDataType.DOCX:
                    templatePath = ExportTemplatesManager.Instance.GetDefaultViewWordTemplatePath();
                    break;

                case ExportDataType.Excel:
                    break;

                case ExportDataType.PDF:
                    break;

                default:
                    break;
            }

            return templatePath;
        }

        /// <summary>
        /// Same flow as the DOCX and PDF view export, but for a whole investigation. Excel gets no
        /// separate window and also goes through the file dialog.
        /// </summary>
        private PQZStatus ExportInvestigationDataCommandHandler(IInvestigationLayoutProvider investigationLayoutProvider, ExportDataType exportDataType)
        {
            PQZStatus exportStatus = PQZStatus.OK;

            // The investigation's display name is the suggested file name.
            var dlg = SetSaveAsFileDialog(exportDataType, investigationLayoutProvider.InvestigationDataSource.DisplayName);
            // The template is resolved before the dialog is shown, as in the view export.
            string templatePath = GetInvestigationTemplatePath(exportDataType);
            if (dlg.ShowDialog() == true)
            {
                try
                {
                    Infrastructers.View.ExportDataDialogView dialogView = new Infrastructers.View.ExportDataDialogView();
                    ViewModels.ExportDataDialogViewModelBase viewModel = new ExportDataDialogViewModelInvestigation(dlg.FileName, exportDataType, _logger, investigationLayoutProvider, templatePath);
                    dialogView.DataContext = viewModel;

                    // Started before the blocking ShowDialog, for the same reason as the other
                    // exports.
                    viewModel.ExportData();

                    dialogView.ShowDialog();
                }
                catch (Exception ex)
                {
                    // Same low-priority logging and FAIL status as the other export handlers.
                    _logger.Log("Failed to export file: " + ex.Message, Category.Exception, Priority.Low);
                    exportStatus = PQZStatus.FAIL;
                }
            }

            return exportStatus;
        }

        /// <summary>
        /// Mirrors GetViewTemplatePath, using the default investigation Word template. Every type
        /// other than DOCX gets an empty path.
        /// </summary>
        private string GetInvestigationTemplatePath(ExportDataType exportDataType)
        {
            string templatePath = string.Empty;
            switch (exportDataType)
            {
                case ExportDataType.DOCX:
                    templatePath = ExportTemplatesManager.Instance.GetDefaultInvestigationWordTemplatePath();
                    break;

                case ExportDataType.Excel:
                    break;

                case ExportDataType.PDF:
                    break;

                default:
                    break;
            }

            return templatePath;
        }


        private CyclicHistogramAxisYScalingType? GetYScaleTypeCommandHandler(CyclicHistogramAxisYScalingType currentScale)
        {
            // Held as a non-nullable value, so the nullable return is never null. On cancel it is
            // the scale passed in.
            CyclicHistogramAxisYScalingType result = currentScale;
            CyclicHistogramEditAxisYScaleDialogView dialogView = new CyclicHistogramEditAxisYScaleDialogView();
            CyclicHistogramEditAxisYScaleDialogViewModel viewModel = new CyclicHistogramEditAxisYScaleDialogViewModel(currentScale);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Only a confirmed dialog replaces the scale with the selected one.
            if (viewModel.Result)
            {
                result = viewModel.SelectedScale;
            }

            return result;
        }

        private CyclicHistogramGridLinesSpacingEnum? ChangeGridLinesSpacingCommandHandler(CyclicHistogramGridLinesSpacingEnum currentGridLinesSpacing)
        {
            // Non-nullable like the Y scale result, so cancelling returns the current spacing,
            // never null.
            CyclicHistogramGridLinesSpacingEnum result = currentGridLinesSpacing;
            CyclicHistogramChangeGridLinesSpacingDialogView dialogView = new CyclicHistogramChangeGridLinesSpacingDialogView();
            CyclicHistogramChangeGridLinesSpacingDialogViewModel viewModel = new CyclicHistogramChangeGridLinesSpacingDialogViewModel(currentGridLinesSpacing);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Only a confirmed dialog replaces the spacing with the selected one.
            if (viewModel.Result)
            {
                result = viewModel.SelectedGridSpacing;
            }

            return result;
        }

        private FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer> DisplayPresetConfigurationWindowCommandHandler(ConfigurationParameterAndValueContainer presetConfigurations, bool showOnlyAdvancedConfigurations, bool isPureComponent, SupportedFileFormatType type)
        {
            // Empty is what callers see if the window throws inside the dispatcher call.
            var result = FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>.Empty;

            try
            {
                // Dispatcher.Invoke runs the lambda synchronously on the UI thread and blocks the
                // calling thread until the window closes. It returns an object, hence the cast.
                // presetConfigurations is passed in as the lambda's ps argument.
                result = (FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>)Application.Current.Dispatcher.Invoke(new Func<ConfigurationParameterAndValueContainer, FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>>(
                    ps =>
                    {
                        // An exception inside the lambda is logged here and never reaches the
                        // outer catch. In that case the call returns the captured result, still
                        // Empty, rather than FAIL.
                        try
                        {
                            PresetConfigurationWindowView dialogView = new PresetConfigurationWindowView();
                            PresetConfigurationWindowViewModel viewModel = new PresetConfigurationWindowViewModel(_dataservice, _eventAggregator, _logger, ps, showOnlyAdvancedConfigurations, isPureComponent, type);

                            dialogView.DataContext = viewModel;

                            dialogView.ShowDialog();

                            // Pairs the view model's edited configurations with its own status.
                            // This also writes the captured local, which the lambda then returns.
                            result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(viewModel.GetPresetConfigurations(), viewModel.ResultStatus);
                        }
                        catch (Exception ex)
                        {
                            UILoggerUtils.LogException(ex);
                        }
                        return result;
                    }), presetConfigurations);
            }
            catch (Exception ex)
            {
                // Only a failure of the dispatcher call itself yields an explicit null with FAIL.
                result = new FENROBEXResultStatusPair<ConfigurationParameterAndValueContainer>(null, PQZStatus.FAIL);
                UILoggerUtils.LogException(ex);
            }

            return result;
        }

        private PQZStatus ExportChartToImageCommandHandler(IExportChartToImage iExportImage)
        {
            // Stays OK when the user cancels the file dialog.
            PQZStatus result = PQZStatus.OK;
            try
            {
                SaveFileDialog dlg = new SaveFileDialog();
                // The suggested file name is the translated chart caption.
                dlg.FileName = TranslationManager.Instance.TranslateOrSetDefault("Common_ChartCaption", "Chart");
                dlg.Title = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_SaveAs", "Save As");
                // The filter is supplied by the image provider, so the formats offered depend on
                // the chart.
                dlg.Filter = iExportImage.GetSupportedFileTypesFilter();
                dlg.InitialDirectory = "";

                if (dlg.ShowDialog() == true)
                {
                    // Saving is delegated entirely to the provider, using the chosen path.
                    iExportImage.SaveAs(dlg.FileName);
                }
            }
            catch (Exception ex)
            {
                // Unlike the data exports, a failure here is both logged and shown to the user in
                // an OK message window before FAIL is returned.
                UILoggerUtils.LogException(ex);

                string title = TranslationManager.Instance.TranslateOrSetDefault("Common_Title_Error", "Error");
                string errorMessage = TranslationManager.Instance.TranslateOrSetDefault("Investigation_ExportChartToImage_FailMsg", "Failed to export file, to additional information please refer application log.");
                ShowOKMessage(title, errorMessage);

                result = PQZStatus.FAIL;
            }

            return result;
        }
        #region Save Investigation View as Template
        private void SaveInvestigationViewAsTemplate(InvestigationViewDataSource viewDataSource)
        {
            // The view model is built from the view data source outside the try, so only
            // exceptions thrown while the dialog is shown are caught.
            TemplateDialogViewModel viewModel = new TemplateDialogViewModel(viewDataSource);
            TemplateDialogView dialogView = new TemplateDialogView();
            dialogView.DataContext = viewModel;
            try
            {
                dialogView.ShowDialog();
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }
        #endregion Save Investigation View as Template



        /// <summary>
        /// Returns nothing. The view model receives the units code, the caller's
        /// axisSettingsProvider and whether the Y axis is being edited.
        /// </summary>
        private void AxisSettingsCommandhandler(string unitsCode, IAxisSettingsProvider axisSettingsProvider, bool isAxisY)
        {
            AxisSettingsDialogView dialogView = new AxisSettingsDialogView();
            AxisSettingsDialogViewModel viewModel = new AxisSettingsDialogViewModel(unitsCode, axisSettingsProvider, isAxisY);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();
        }

        private float SetLimitValueCommandHandler()
        {
            // NaN marks "no value". Because NaN never equals itself, callers must test it with
            // float.IsNaN rather than with ==.
            float value = float.NaN;
            SetLimitValueView dialogView = new SetLimitValueView();
            SetLimitValueViewModel viewModel = new SetLimitValueViewModel();
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Only a confirmed dialog yields a real limit.
            if (viewModel.Result)
            {
                value = viewModel.SelectedLimitValue;
            }

            return value;
        }


        /// <summary>
        /// Returns the confirmed bin count, or 0 when the dialog is not confirmed.
        /// </summary>
        private int SetNumberBinsCommandHandler()
        {
            SetNumberBinsView dialogView = new SetNumberBinsView();
            SetNumberBinsViewModel viewModel = new SetNumberBinsViewModel();
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            if (viewModel.Result)
            {
                return viewModel.NumberBinsValue;
            }

            return 0;
        }

        private int SetMaxEventsToDisplayCommandHandler(int currentValue)
        {
            // int.MinValue marks a cancel. For example, passing 500 and cancelling returns
            // int.MinValue, not 500.
            int limit = int.MinValue;
            SetMaxEventsToDisplayView dialogView = new SetMaxEventsToDisplayView();
            SetMaxEventsToDisplayViewModel viewModel = new SetMaxEventsToDisplayViewModel(currentValue);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            if (viewModel.Result)
            {
                limit = viewModel.SelectedLimitValue;
            }

            return limit;
        }

        private double FilterEventsByComponentDataAvailabilityCommandHandler(double defaultValue)
        {
            // Starts at 0, not defaultValue. A cancel and a confirmed 0 therefore return the same
            // value.
            double limit = 0;
            FilterEventsByComponentDataAvailabilityView dialogView = new FilterEventsByComponentDataAvailabilityView();
            FilterEventsByComponentDataAvailabilityViewModel viewModel = new FilterEventsByComponentDataAvailabilityViewModel(defaultValue);
            dialogView.DataContext = viewModel;

            dialogView.ShowDialog();

            // Only a confirmed dialog replaces the 0 with the selected limit.
            if (viewModel.Result)
            {
                limit = viewModel.SelectedLimitValue;
            }

            return limit;
        }

        /// <summary>
        /// Runs the wizard in AddComponentsToExistingInvestigation mode. Cancel and swallowed
        /// exceptions both give null.
        /// </summary>
        private IEnumerable<Tuple<string, Guid>> AddComponentsToExistingInvestigationCommandHandler(AddInvestigationDataSource addinvestigationViewDataSource)
        {
            IEnumerable<Tuple<string, Guid>> result = null;
            AddInvestigationWizardViewModel addInvestigationWizardViewModel = null;

            try
            {
                WizardDialog wizardDialog = new WizardDialog();

                Enums.InvestigationWizardType workspaceType = Enums.InvestigationWizardType.AddComponentsToExistingInvestigation;

                addInvestigationWizardViewModel = new AddInvestigationWizardViewModel
                (
                    workspaceType,
                    _investigationService, _eventAggregator, _logger, this, addinvestigationViewDataSource
                );

                wizardDialog.ViewModel = addInvestigationWizardViewModel;

                wizardDialog.ShowDialog();

                if (addInvestigationWizardViewModel.IsSuccessfulFinish)
                {
                    // The selected components come back as (string, Guid) pairs from the wizard
                    // view model.
                    result = addInvestigationWizardViewModel.GetSelectedComponents();
                }
            }
            catch
            {
            }

            // Guarded CleanUp as in the other wizards. It is skipped when the view model was never
            // created.
            if (addInvestigationWizardViewModel != null)
            {
                addInvestigationWizardViewModel.CleanUp();
            }

            return result;
        }

        /// <summary>
        /// Not exposed as a delegate property: the call and its status are passed straight to the
        /// injected IDialogController.
        /// </summary>
        public PQZStatus MaskUnmaskEvents(List<Tuple<string, Guid, long>> selectedEvents, bool setUnsetMask)
        {
            return _dialogController.MaskUnmaskEvents(selectedEvents, setUnsetMask);
        }
    }
}
