/*
 * Edits the investigation chart settings. The constructor copies each value from the shared
 * FENROBEXClientWorkspace.Instance.InvestigationSettings into a private field, and most setters
 * change only that field and set _isChangesExists; the percentile, resolution and IEEE 1366 chart
 * properties instead write straight into the shared settings object. Phase colors come from
 * ParameterColorManager as PhaseColorViewModel rows plus an AdvancedColorSettings object, and are
 * edited through color-picker commands. The base IsChangesExist calls IsChangesExistImpl, which
 * combines the change flag, IDataErrorInfo validation of the four export-size strings and
 * Advanced.IsChanged. SaveWorkspace copies the fields back, saves the workspace, pushes changed
 * colors, resets the flags and clears the change notification.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;

using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.Prism.Logging;
using Microsoft.Practices.ServiceLocation;

using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ParameterColorManager;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.RecordsContainer;
using FENROBEX.Translator;

using ValueAndDescription = FENROBEX.Translator.ValueAndDescription;
    
 
namespace FENROBEX.Client.SetupModule.ViewModels.ClientSettings.Workspace
{
    /// <summary>
    /// Implements IDataErrorInfo so that WPF bindings can show validation errors next to the four
    /// export-size inputs.
    /// </summary>
    public class InvestigationSettingsWorkspaceViewModel : ClientSettingsWorkspaceViewModel, IDataErrorInfo
    {
        #region Members

        ILoggerFacade _logger;

        /// <summary>
        /// Set by every editing setter and by phase color changes, and reset only at the end of
        /// SaveWorkspace, so setting a value back to its original still counts as a change.
        /// </summary>
        private bool _isChangesExists;
        private ChartDisplayMode _currentDisplayMode;
        private ChartCurveMode _currentCurveMode;
        private int _numberOfRanges;
        /// <summary>
        /// Passed as the upper limit to the validation of all four export-size strings.
        /// </summary>
        private readonly int MAX_LIMIT = 10000;
        private TrendChartHorizontalCrosshairMode _currentTrendHorizontalCrosshairMode;
        private EnergyChartLayoutType _currentEnergyChartLayoutType;
        private FlaggedDataMode _currentFlaggedDataMode;
        private AngleModeEnum _currentAngleMode;
        private CalculationBaseMode _currentCalculationBaseMode;
        private PowerFactorDisplayModeEnum _currentPowerFactorDisplayMode;
        /// <summary>
        /// The export sizes are kept as text so that input the user has not finished can be held
        /// and reported by validation; they are parsed only in SaveWorkspace.
        /// </summary>
        private string _currentExportImageWidth;
        private string _currentExportImageHeight;
        private string _currentExportViewImageWidth;
        private string _currentExportViewImageHeight;
        private ISetupDialogController _controller;
        private Color _currentChartsBackgroundColor;
        private FlaggingApproachEnum _currentFlaggingApproach;
        private readonly IDialogController _dialogController;
        private bool _scaleUnits;
        #endregion

        #region Constuctors
        public InvestigationSettingsWorkspaceViewModel(ILoggerFacade logger, IDialogController dialogController)
            : base(EnumHelper.Description(ClientSettingsTreeItemType.InvestigationSettings))
        {
            _logger = logger;
            _dialogController = dialogController;

            _currentDisplayMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsDisplayMode;
            _currentCurveMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsCurveMode;
            // NumberOfRanges is stored as UInt32 and cast back at save; it is held as int here so
            // it matches the items of AvailableNumberOfRanges.
            _numberOfRanges = (int)FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges;
            _currentTrendHorizontalCrosshairMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.TrendChartsHorizontalCrosshairMode;
            _currentEnergyChartLayoutType = FENROBEXClientWorkspace.Instance.InvestigationSettings.EnergyChartLayout;
            _currentFlaggedDataMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode;
            _currentAngleMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode;
            _currentCalculationBaseMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode;
            _currentPowerFactorDisplayMode = FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode;
            _currentExportImageWidth = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx.ToString();
            _currentExportImageHeight = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx.ToString();
            _currentExportViewImageWidth = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageWidthInPx.ToString();
            _currentExportViewImageHeight = FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageHeightInPx.ToString();
            _currentChartsBackgroundColor = FENROBEXClientWorkspace.Instance.InvestigationSettings.DefaultChartsBackgroundColor;
            _currentFlaggingApproach = FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach;
            _scaleUnits = FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits;
            // Resolved from the service locator rather than injected; all three color commands use
            // its GetColorCommand.
            _controller = ServiceLocator.Current.GetInstance<ISetupDialogController>();

            ColorsOfPhases = new ObservableCollection<PhaseColorViewModel>();

            
                // Each configurable color becomes a row, and subscribing to ColorChanged lets any
                // row edit mark the workspace as changed.
                foreach (var color in ParameterColorManager.Instance.GetColorsToConfigure())
                {
                    var vm = new PhaseColorViewModel(color.Item1, color.Item2);
                    vm.ColorChanged += vm_ColorChanged;

                    ColorsOfPhases.Add(vm);
                }
                //Advanced

                var channelColors = ParameterColorManager.Instance.GetCustomPhaseColors();
                var phaseColors = ParameterColorManager.Instance.GetCustomChannelColors();

                Advanced = new AdvancedColorSettings(channelColors, phaseColors);

            //Commands
            OpenChooseColorDialog = new DelegateCommand<PhaseColorViewModel>(colorVM =>
                {
                    try
                    {
                        var color = _controller.GetColorCommand.Invoke(colorVM.Color);
                        if (color.HasValue)
                            colorVM.Color = color.Value;
                    }
                    catch (Exception ex)
                    {
                        UILoggerUtils.LogException(ex);
                    }
                }, (color) => { return true; });

            OpenChooseAdvColorDialog = new DelegateCommand(() =>
            {
                try
                {
					// Same pattern as the row command, applied to the color currently selected in
					// Advanced.
					var color = _controller.GetColorCommand.Invoke(Advanced.SelectedColor);
                    if (color.HasValue)
					    Advanced.SelectedColor = color.Value;
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
            }, () =>
            {
                return true;
            });

            ChangeBackgroundColor = new DelegateCommand(ChangeBackgroundColorHandler);
        }

        /// <summary>
        /// Sets the flag on any row change; which colors are actually saved is decided later by
        /// each row's IsChanged.
        /// </summary>
        void vm_ColorChanged(object sender, EventArgs e)
        {
            _isChangesExists = true;
        }
        #endregion

        #region Properties

        /// <summary>
        /// Built once and cached in _availableBases, and limited to the bases
        /// GetValidCalculationBases returns; the other option lists are rebuilt on every read.
        /// </summary>
        public IEnumerable<ValueAndDescription> AvailableResolutions
        {
            get
            {
                if (_availableBases == null) 
                    _availableBases = EnumHelper.GetValuesAndDescriptions<CalculationBase>(IfrastructuresUtils.GetValidCalculationBases());
                return _availableBases;
            }
        }

        public IEnumerable<ValueAndDescription> AvailableDisplayModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<ChartDisplayMode>(); }
        }

        public IEnumerable<ValueAndDescription> AvailableCurveModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<ChartCurveMode>(); }
        }
        public IEnumerable<ValueAndDescription> AvailableTrendHorizontalCrosshairModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<TrendChartHorizontalCrosshairMode>(); }
        }

        /// <summary>
        /// Like the other editing setters, this stores the field and sets the change flag without
        /// raising PropertyChanged; the value reaches the shared settings only in SaveWorkspace.
        /// </summary>
        public ChartDisplayMode CurrentDisplayMode
        {
            get { return _currentDisplayMode; }
            set
            {
                _currentDisplayMode = value;

                _isChangesExists = true;
            }
        }

        public ChartCurveMode CurrentCurveMode
        {
            get { return _currentCurveMode; }
            set
            {
                _currentCurveMode = value;

                _isChangesExists = true;
            }
        }

        public Int32 CurrentNumberOfRange
        {
            get { return _numberOfRanges; }
            set
            {
                _numberOfRanges = value;

                _isChangesExists = true;
            }
        }

        public TrendChartHorizontalCrosshairMode CurrentTrendHorizontalCrosshairMode
        {
            get { return _currentTrendHorizontalCrosshairMode; }
            set
            {
                _currentTrendHorizontalCrosshairMode = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> AvailableEnergyChartLayoutTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<EnergyChartLayoutType>(); }
        }

        public IEnumerable<ValueAndDescription> AvailableFlaggedDataModeTypes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<FlaggedDataMode>(); }
        }

        /// <summary>
        /// Range with start 5 and count 46 yields 5 through 50 inclusive, since 5 + 46 - 1 = 50.
        /// </summary>
        public IEnumerable<Int32> AvailableNumberOfRanges => Enumerable.Range(5, 46);

        public EnergyChartLayoutType CurrentEnergyChartLayoutType
        {
            get { return _currentEnergyChartLayoutType; }
            set
            {
                _currentEnergyChartLayoutType = value;

                _isChangesExists = true;
            }
        }

        public FlaggedDataMode CurrentFlaggedDataMode
        {
            get { return _currentFlaggedDataMode; }
            set
            {
                _currentFlaggedDataMode = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> AvailableAngleModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<AngleModeEnum>(); }
        }

        public AngleModeEnum CurrentAngleMode
        {
            get { return _currentAngleMode; }
            set
            {
                _currentAngleMode = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> AvailableCalculationBaseModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<CalculationBaseMode>(); }
        }

        public CalculationBaseMode CurrentCalculationBaseMode
        {
            get { return _currentCalculationBaseMode; }
            set
            {
                _currentCalculationBaseMode = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> AvailablePowerFactorDisplayModes
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<PowerFactorDisplayModeEnum>(); }
        }

        public PowerFactorDisplayModeEnum CurrentPowerFactorDisplayMode
        {
            get { return _currentPowerFactorDisplayMode; }
            set
            {
                _currentPowerFactorDisplayMode = value;

                _isChangesExists = true;
            }
        }

        /// <summary>
        /// Holds raw text; GetValidationError checks it and SaveWorkspace stores it only if it
        /// parses as an integer.
        /// </summary>
        public string CurrentExportImageWidth
        {
            get { return _currentExportImageWidth; }
            set
            {
                _currentExportImageWidth = value;

                _isChangesExists = true;
            }
        }

        public string CurrentExportImageHeight
        {
            get { return _currentExportImageHeight; }
            set
            {
                _currentExportImageHeight = value;

                _isChangesExists = true;
            }
        }

        public string CurrentExportViewImageWidth
        {
            get { return _currentExportViewImageWidth; }
            set
            {
                _currentExportViewImageWidth = value;

                _isChangesExists = true;
            }
        }

        public string CurrentExportViewImageHeight
        {
            get { return _currentExportViewImageHeight; }
            set
            {
                _currentExportViewImageHeight = value;

                _isChangesExists = true;
            }
        }

        public IEnumerable<ValueAndDescription> AvailableFlaggingApproaches
        {
            get { return EnumHelper.GetAllValuesAndDescriptions<FlaggingApproachEnum>(); }
        }

        public FlaggingApproachEnum CurrentFlaggingApproach
        {
            get { return _currentFlaggingApproach; }
            set
            {
                _currentFlaggingApproach = value;

                _isChangesExists = true;
            }
        }

        public bool ScaleUnits
        {
            get => _scaleUnits;
            set
            {
                _scaleUnits = value;
                _isChangesExists = true;
            }
        }
        #endregion

        #region Properties

        public DelegateCommand<PhaseColorViewModel> OpenChooseColorDialog { get; set; }

        public DelegateCommand OpenChooseAdvColorDialog { get; set; }
		 
        public ObservableCollection<PhaseColorViewModel> ColorsOfPhases { get; set; }

        public DelegateCommand ChangeBackgroundColor { get; set; }

        /// <summary>
        /// Unlike the other setters this raises PropertyChanged, so the swatch updates after
        /// ChangeBackgroundColorHandler assigns a picked color.
        /// </summary>
        public Color CurrentChartsBackgroundColor
        {
            get { return _currentChartsBackgroundColor; }
            set
            {
                _currentChartsBackgroundColor = value;

                _isChangesExists = true;

                RaisePropertyChanged(() => this.CurrentChartsBackgroundColor);
            }
        }

        public AdvancedColorSettings Advanced { get; set; }

        /// <summary>
        /// Reads and writes the shared settings directly, so a change is visible to other readers
        /// at once, before any save; SaveWorkspace does not copy it because it is already there.
        /// </summary>
        public bool EnablePercentileValuesInGridChart
        {
            get { return FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart; }
            set
            {
                _isChangesExists = true;
                FENROBEXClientWorkspace.Instance.InvestigationSettings.EnablePercentileValuesInGridChart = value;
            }
        }

        public double PercentileValue
        {
            get { return FENROBEXClientWorkspace.Instance.InvestigationSettings.PercentileValue; }
            set
            {
                _isChangesExists = true;
                FENROBEXClientWorkspace.Instance.InvestigationSettings.PercentileValue = value;
            }
        }

        /// <summary>
        /// The resolution is stored as an enum name; an unknown or missing name reads as OneWeek,
        /// e.g. a stored "Foo" fails TryParse and yields OneWeek, and the setter writes the name
        /// back with ToString.
        /// </summary>
        public CalculationBase BasedOnResolution
        {
            get
            {
                CalculationBase resolution;
                if (Enum.TryParse(FENROBEXClientWorkspace.Instance.InvestigationSettings.BasedOnResolution, out resolution))
                    return resolution;
                return CalculationBase.OneWeek;
            }
            set
            {
                _isChangesExists = true;
                FENROBEXClientWorkspace.Instance.InvestigationSettings.BasedOnResolution = value.ToString();
                    
            }
        }

        /// <summary>
        /// Writes straight into the shared settings, like the percentile properties, then flags the
        /// change.
        /// </summary>
        public bool ShowIEE1366Chart
        {
            get { return FENROBEXClientWorkspace.Instance.InvestigationSettings.ShowIEEE1366Chart; }
            set
            {
                FENROBEXClientWorkspace.Instance.InvestigationSettings.ShowIEEE1366Chart = value;
                _isChangesExists = true;
            }
        }

        #endregion

        #region Обработчики команд

        private IEnumerable<ValueAndDescription> _availableBases = null;

        #endregion

        #region Validation and save impl.
        
        #region ClientSettingsWorkspaceViewModel impl.
        
        /// <summary>
        /// Reports a change only when it could be saved, so an invalid pending edit does not raise
        /// the module notification through the base IsChangesExist.
        /// </summary>
        protected override bool IsChangesExistImpl()
        {
            return IsWorkspaceCanBeSaved();
        }
 
        #endregion

        #region ClientSettingsWorkspaceViewModel impl.

        /// <summary>
        /// With edits pending but one export size failing validation, the first part is false, so
        /// the result is false unless Advanced.IsChanged is true, which alone allows a save
        /// regardless of validation.
        /// </summary>
        protected override bool IsWorkspaceCanBeSaved()
        {
            var isValid = _isChangesExists && IsValid();

            var result = isValid || Advanced.IsChanged;

            return result;
        }

        /// <summary>
        /// Copies the fields into the shared settings first, so that
        /// FENROBEXClientWorkspace.Instance.Save persists them together with the directly written
        /// values; colors go to ParameterColorManager afterwards.
        /// </summary>
        protected override Tuple<PQZStatus, string> SaveWorkspace(object data, CancellationToken cancelToken, Action<string, double> updateCallback)
        {
            FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsDisplayMode = _currentDisplayMode;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.ChartsCurveMode = _currentCurveMode;

            FENROBEXClientWorkspace.Instance.InvestigationSettings.NumberOfRanges = (UInt32)_numberOfRanges;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.TrendChartsHorizontalCrosshairMode = _currentTrendHorizontalCrosshairMode;

            FENROBEXClientWorkspace.Instance.InvestigationSettings.EnergyChartLayout = _currentEnergyChartLayoutType;

            FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggedDataMode = _currentFlaggedDataMode;

            FENROBEXClientWorkspace.Instance.InvestigationSettings.AngleMode = _currentAngleMode;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.CalculationBaseMode = _currentCalculationBaseMode;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.PowerFactorDisplayMode = _currentPowerFactorDisplayMode;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.DefaultChartsBackgroundColor = _currentChartsBackgroundColor;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.FlaggingApproach = _currentFlaggingApproach;
            FENROBEXClientWorkspace.Instance.InvestigationSettings.ScaleUnits = _scaleUnits;
            // When TryParse fails the stored width stays as it was; the MinValue start is replaced
            // by TryParse's out value and never stored.
            Int32 width = Int32.MinValue;
            if (Int32.TryParse(_currentExportImageWidth, out width))
            {
                FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageWidthInPx = width;
            }

            Int32 height = Int32.MinValue;
            if (Int32.TryParse(_currentExportImageHeight, out height))
            {
                FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportImageHeightInPx = height;
            }

            Int32 ImageWidth = Int32.MinValue;
            if (Int32.TryParse(_currentExportViewImageWidth, out ImageWidth))
            {
                FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageWidthInPx = ImageWidth;
            }

            Int32 ImageHeight = Int32.MinValue;
            if (Int32.TryParse(_currentExportViewImageHeight, out ImageHeight))
            {
                FENROBEXClientWorkspace.Instance.InvestigationSettings.ExportViewImageHeightInPx = ImageHeight;
            }
            // Persists the whole workspace, including values the direct-write properties already
            // changed.
            FENROBEXClientWorkspace.Instance.Save();

            // Collects only rows reporting IsChanged, and SetColors is skipped when none did.
            var phasesInfo = new List<Tuple<BasePhaseTypeEnum, Color>>();
            for(int i=0;i<ColorsOfPhases.Count;i++)
            {
                if (ColorsOfPhases[i].IsChanged)
                    phasesInfo.Add(new Tuple<BasePhaseTypeEnum, Color>(ColorsOfPhases[i].Phase, ColorsOfPhases[i].Color));
            }
            if (phasesInfo.Count > 0)
                ParameterColorManager.Instance.SetColors(phasesInfo);

            // Advanced colors are passed as a separate phase set and channel set.
            if (Advanced.IsChanged)
            {
                ParameterColorManager.Instance.SetColors(Advanced.GetPhases(), Advanced.GetChannels());
            }

            // Resetting both flags makes the next IsChangesExist report false, and Clear removes
            // this workspace's notification token from SaveModuleDataContainer.
            _isChangesExists = false;
            Advanced.IsChanged = false;

            Clear();

            // Shows a translated confirmation, falling back to the English text when the key has
            // no translation, then returns OK with empty text.
            _dialogController.ShowMessage(DisplayName,
                TranslationManager.Instance.TranslateOrSetDefault("Setup_ClientSettings_InvestigationSettingsChanged", "Investigation settings are changed . The changes will take effect on creating new investigation"));
            return new Tuple<PQZStatus, String>(PQZStatus.OK, String.Empty);

        }

        /// <summary>
        /// Данные также не формируются, т.к. нет сохранения, однако чтобы в потомках была возможность
        /// переопределения возвращается null, если не в потомке нужны какие-либо данные - вернуть их
        /// </summary>
        protected override object[] CreateDataForSavingWorkspace(bool reload)
        {
            // SaveWorkspace reads the fields directly, so no save data is built.
            return null;
        }

        protected override String SaveWorkspaceMessage
        {
            get { return String.Empty; }
        }
        #endregion

        #endregion
        /// <summary>
        /// The picker opens on the current background; a chosen color goes through the property so
        /// the flag is set and PropertyChanged is raised, and a cancel changes nothing.
        /// </summary>
        private void ChangeBackgroundColorHandler()
        {
            try
            {
                var color = _controller.GetColorCommand.Invoke(_currentChartsBackgroundColor);
                if (color.HasValue)
                    CurrentChartsBackgroundColor = color.Value;

            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex);
            }
        }

        #region IDataErrorInfo Members

        /// <summary>
        /// Null means there is no object-level error; only per-property errors are reported.
        /// </summary>
        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        /// <summary>
        /// WPF asks this for each bound property; names outside ValidatedProperties get null,
        /// meaning valid.
        /// </summary>
        string IDataErrorInfo.this[string propertyName]
        {
            get { return GetValidationError(propertyName); }
        }

        #endregion
        /// <summary>
        /// Список свойств для валидации
        /// </summary>
        private static readonly string[] ValidatedProperties = new string[]
            {
                "CurrentExportImageWidth",
                "CurrentExportImageHeight",
                "CurrentExportViewImageWidth",
                "CurrentExportViewImageHeight"
            };

        /// <summary>
        /// Есть ли ошибки валидации
        /// </summary>
        public bool IsValid()
        {
            // Returns at the first property with an error.
            foreach (var property in ValidatedProperties)
            {
                if (GetValidationError(property) != null)
                    return false;
            }

            return true;
        }

        private string GetValidationError(String propertyName)
        {
            // Any name not in ValidatedProperties is valid without further checks.
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
                return null;

            string error = null;

            switch (propertyName)
            {
                case "CurrentExportImageWidth":
                    // A non-null string from the helper is the error message, with MAX_LIMIT
                    // passed as the limit; the other three cases work the same way.
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(CurrentExportImageWidth, MAX_LIMIT);
                    break;
                case "CurrentExportImageHeight":
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(CurrentExportImageHeight, MAX_LIMIT);
                    break;
                case "CurrentExportViewImageWidth":
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(CurrentExportViewImageWidth, MAX_LIMIT);
                    break;
                case "CurrentExportViewImageHeight":
                    error = CommonChartUtils.ValidateIntegerNumberEmptyOrZero(CurrentExportViewImageHeight, MAX_LIMIT);
                    break;
            }

            return error;
        }
    }
}
