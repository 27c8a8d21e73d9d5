namespace FENROBEX.Client.Investigation.CustomControls.Filter
{
    using Microsoft.Practices.Prism.ViewModel;
    using FENROBEX.CommonUI.Commands;
    using FENROBEX.CommonUI.Data;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.CommonUI.Utils;
    using FENROBEX.Client.Infrastructers.ViewModels.LogicOperators;
    using FENROBEX.Client.Investigation.ViewModels;
    using FENROBEX.Data.Events.Enums;

    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Windows.Input;

    using FENROBEX.Client.Investigation.ViewModels.Wizard;
    using Microsoft.Practices.Prism.Commands;
    using FENROBEX.Client.Investigation.Data;

    /// <summary>
    /// The view model class for adding filter.
    /// </summary>
    public class AddFilterViewModel : NotificationObject, ICloseViewModel, IDataErrorInfo
    {
        #region Private members.

        /// <summary>
        /// The names of the properties that are validated.
        /// </summary>
        private static readonly string[] ValidatedProperties =
        {
            "DeviationA",
            "DeviationB",
            "SelectedParameter",
            "OperatorA"
        };

        /// <summary>
        /// Represents the chart view model (ChartViewModelBase).
        /// </summary>
        private ChartViewModelBase _chartViewModel;

        /// <summary>
        /// Represents the parameter A button content which is of string type.
        /// </summary>
        private string _parameterA_ButtonContent;

        /// <summary>
        /// Represents the Operator A which is OperatorItemViewModel type.
        /// </summary>
        private OperatorItemViewModel _operatorA;

        /// <summary>
        /// Represents the boolean value binded to the visiblity of controls for Deviation B.
        /// </summary>
        private bool _isDeviationBVisible;

        /// <summary>
        /// Represents the boolean value to enable or disable the Logic operator combobox in the UI.
        /// </summary>
        private bool _isLogicOperatorEnabled;

        /// <summary>
        /// Represents the Deviation A which is a parameter for the filter. It's of string type.
        /// </summary>
        private string _deviationA;

        /// <summary>
        /// Represents the Deviation B which is a parameter for the filter. It's of string type.
        /// </summary>
        private string _deviationB;

        /// <summary>
        /// Represents the selected parameter, which is of MeasurementParameterDataSource type.
        /// </summary>
        private MeasurementParameterDataSource _selectedParameter;

        /// <summary>
        /// Represents the error content displayed in the Wizard pop-up window. This is of string type.
        /// </summary>
        private string _errorContent;

        private readonly string CHOOSE_OPERATOR_A = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryFieldOperatorA", "Mandatory field: Choose logic operator");
        private readonly string FIRST_THRESHOLD_ERROR = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_FirstThresholdError", "Threshold: ");
        private readonly string SECOND_THRESHOLD_ERROR = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondThresholdError", "Second threshold: ");
        private readonly string MANDATORY_FIELD_SELECTED_PARAMETER = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_MandatoryFieldSelectParameter", "Mandatory field: Select parameter");
        private readonly string SECOND_VALUE_SHOULD_BE_GREATER_THAN_FIRST = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("System_EventWizard_CreateStandardEvent_SecondValueShouldBeGreater", "The second value should be greater than the first value");
        #endregion Private members.

        /// <summary>
        /// Initializes a new instance of the AddFilterViewModel class.
        /// </summary>
        /// <param name="chartViewModel">
        /// The view model of chart which has the filter to add/edit.
        /// </param>
        public AddFilterViewModel(ChartViewModelBase chartViewModel)
        {
            // Kept so Init can read the existing filter and ChooseParameter can open the parameter
            // wizard.
            this._chartViewModel = chartViewModel;
            this.OKCommand = new DelegateCommand(this.OKCommandHandler);
            this.CancelCommand = new DelegateCommand(this.Close);
            // Must run after the commands are created; Init sets properties that raise change
            // events.
            this.Init();
        }

        #region Properties.

        /// <summary>
        /// Gets or sets the command mapped with the Choose parameter button.
        /// </summary>
        public ICommand ParameterA_ButtonCommand
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the list of Operator A items of OperatorItemViewModel type.
        /// </summary>
        public List<OperatorItemViewModel> OperatorAItems
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the parameter button content that will be used 
        /// in the filter setting.
        /// </summary>
        public string ParameterA_ButtonContent
        {
            get
            {
                return this._parameterA_ButtonContent;
            }

            set
            {
                this._parameterA_ButtonContent = value;
                this.RaisePropertyChanged("ParameterA_ButtonContent");
                this.RaisePropertyChanged("IsValidFilter");
            }
        }

        /// <summary>
        /// Gets or sets the operator for filter.
        /// </summary>
        public OperatorItemViewModel OperatorA
        {
            get
            {
                return this._operatorA;
            }

            set
            {
                this._operatorA = value;

                // The between operators need two thresholds, so the second box is shown only for
                // them.
                if (this.IsOperatorBetween())
                {
                    this.IsLogicOperatorEnabled = true;
                    this.IsOperationBEnabled(true);
                }
                else
                {
                    this.IsLogicOperatorEnabled = false;
                    this.IsOperationBEnabled(false);
                }

                // IsLogicOperatorEnabled raises no event of its own, so it is raised here.
                this.RaisePropertyChanged("IsLogicOperatorEnabled");
                this.RaisePropertyChanged("OperatorA");
                this.RaisePropertyChanged("IsValidFilter");
            }
        }

        /// <summary>
        /// Gets or sets the value indicating whether to show the Deviation B control.
        /// </summary>
        public bool IsDeviationBVisible
        {
            get
            {
                return this._isDeviationBVisible;
            }

            set
            {
                this._isDeviationBVisible = value;
                this.RaisePropertyChanged("IsDeviationBVisible");
                this.RaisePropertyChanged("IsValidFilter");
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether the Logic operator controls are enabled or not.
        /// </summary>
        public bool IsLogicOperatorEnabled
        {
            get
            {
                return this._isLogicOperatorEnabled;
            }

            set
            {
                this._isLogicOperatorEnabled = value;
            }
        }

        /// <summary>
        /// Gets or sets the Deviation A which is set as a filter parameter.
        /// </summary>
        public string DeviationA
        {
            get
            {
                return this._deviationA;
            }

            set
            {
                this._deviationA = value;
                // Raises only IsValidFilter and not DeviationA, so a value set in code does not
                // refresh the text box.
                this.RaisePropertyChanged("IsValidFilter");
            }
        }

        /// <summary>
        /// Gets or sets the Deviation B which is set as a filter parameter.
        /// </summary>
        public string DeviationB
        {
            get
            {
                return this._deviationB;
            }

            set
            {
                this._deviationB = value;

                this.RaisePropertyChanged("IsValidFilter");
            }
        }

        /// <summary>
        /// Gets or sets the selected parameter.
        /// </summary>
        public MeasurementParameterDataSource SelectedParameter
        {
            get
            {
                return this._selectedParameter;
            }

            set
            {
                this._selectedParameter = value;
                // Throws when set to null; callers only assign non-null values.
                this.ParameterA_ButtonContent = this._selectedParameter.GetLegendName(null, false, true, true, true);
            }
        }

        /// <summary>
        /// Gets or sets the error content visible in the Wizard window. 
        /// This is of string type.
        /// </summary>
        public string ErrorContent
        {
            get
            {
                return this._errorContent;
            }

            set
            {
                this._errorContent = value;
                this.RaisePropertyChanged("ErrorContent");
            }
        }                

        #endregion Properties.

        /// <summary>
        /// Defines if the operator is between the two selected operators in Operator A.
        /// </summary>
        /// <returns>Returns true/false.</returns>
        public bool IsOperatorBetween()
        {
            if (this._operatorA == null)
            {
                return false;
            }

            // IsBetween, IsNotBetween, IsBetweenInclusive and IsNotBetweenInclusive are the only
            // two-threshold operators.
            if (this._operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetween ||
               this._operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetween ||
               this._operatorA.OperatorEnum == CustomEventOperatorEnum.IsBetweenInclusive ||
               this._operatorA.OperatorEnum == CustomEventOperatorEnum.IsNotBetweenInclusive)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        #region Commands.

        /// <summary>
        /// Gets the OK command.
        /// </summary>
        public DelegateCommand OKCommand { get; private set; }

        /// <summary>
        /// Gets the Cancel command.
        /// </summary>
        public DelegateCommand CancelCommand { get; private set; }

        /// <summary>
        /// Gets the result.
        /// </summary>
        public bool Result { get; private set; }
        #endregion Commands.
                
        #region Private methods.

        /// <summary>
        /// Collect all necessary properties for this.
        /// </summary>
        private void Init()
        {
            this.ParameterA_ButtonContent = FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectParameterFilter_SelectParameter", "Select parameter");

            // The parameter button is always enabled.
            this.ParameterA_ButtonCommand = new RelayCommand(this.ChooseParameter, () => ( true ));
            this.DeviationA = "";
            this.Result = false;

            this.OperatorAItems = new List<OperatorItemViewModel>();

            // Lists every operator value, in enum order, with its image and translated name.
            foreach (CustomEventOperatorEnum operatorEnum in Enum.GetValues(typeof(CustomEventOperatorEnum)))
            {
                this.OperatorAItems.Add(new OperatorItemViewModel()
                {
                    OperatorImage = new OperatorsUtil().GetOperatorImage(operatorEnum),
                    OperatorName = FENROBEX.Translator.EnumHelper.Description(operatorEnum),
                    OperatorEnum = operatorEnum
                });
            }

            var scatterParametersChartDataSource = this._chartViewModel.ChartDataSource as ScatterParametersChartDataSource;
            
            // Fills the fields only when the chart is a scatter chart that already has a filter;
            // otherwise the dialog opens empty.
            if (scatterParametersChartDataSource != null && scatterParametersChartDataSource.FilterParamSource != null)
            {
                this.DeviationA = scatterParametersChartDataSource.FilterParamSource.DeviationA.ToString();
                this.DeviationB = scatterParametersChartDataSource.FilterParamSource.DeviationB.ToString();
                // OperatorA is set before the parameter so DeviationB visibility matches the
                // stored operator.
                this.OperatorA = this.GetOperator(scatterParametersChartDataSource.FilterParamSource.Operator);
                this.SelectedParameter = scatterParametersChartDataSource.FilterParamSource.Parameter;
            }

            // Raised at the end so the OK button reflects the loaded values.
            this.RaisePropertyChanged("IsValidFilter");
        }

        /// <summary>
        /// Gets the operator.
        /// </summary>
        /// <param name="operatorEnu">A type of operator</param>
        /// <returns>Returns operator item view model.</returns>
        private OperatorItemViewModel GetOperator(CustomEventOperatorEnum operatorEnu)
        {
            foreach (var op in this.OperatorAItems)
            {
                if (op.OperatorEnum == operatorEnu)
                {
                    return op;
                }
            }

            // Null when the stored operator is not in the list; validation then asks for an
            // operator.
            return null;
        }        

        /// <summary>
        /// Handles the command to choose a parameter.
        /// </summary>
        private void ChooseParameter()
        {
            //Create Investigation Data Source
            var invest = new AddInvestigationDataSource();
            // The wizard gets the time range, resolution and components of the parent
            // investigation view.
            invest.SelectedComponents = this._chartViewModel.ChartDataSource.ParentViewDataSource.SelectedComponents;
            invest.StartTime = this._chartViewModel.ChartDataSource.ParentViewDataSource.StartTime;
            invest.EndTime = this._chartViewModel.ChartDataSource.ParentViewDataSource.EndTime;
            invest.Resolution = this._chartViewModel.ChartDataSource.ParentViewDataSource.Resolution;

            invest.ChartType = this._chartViewModel.ChartDataSource.ChartType;
            // Marks the wizard request as a scatter filter parameter choice.
            invest.IsScatterParameterFilter = true;
            invest.ComponentsNamesMap = this._chartViewModel.ChartDataSource.ParentViewDataSource.ParentInvestigationDataSource.ComponentsNamesMap;
            invest.SelectedParametersPerComponent = new ComponentsWithSelectedParametersContainer(_chartViewModel.ChartDataSource.GetAllComponentsIDs());

            var xySource = this._chartViewModel.InvestigationDialogController.SelectParameterWizardCommand(invest);

            if (xySource != null)
            {
                // Only the X side of the wizard result is used as the filter parameter.
                var parameterDataSource = xySource.XDataSource;

                if (parameterDataSource != null)
                {
                    // A cancelled wizard or a null X source keeps the earlier parameter.
                    this.SelectedParameter = parameterDataSource;
                }
            }
        }

        /// <summary>
        /// Defines if the Deviation sets are enabled or not based on the selected operator from Operator A.
        /// </summary>
        /// <param name="value">
        /// The operator A value. Accepted values are: is between/is not between/is between inclusive/
        /// is not between inclusive.
        /// </param>
        private void IsOperationBEnabled(bool value)
        {
            this.IsDeviationBVisible = value;
        }

        #endregion Private methods.

        #region IDataErrorInfo Members

        /// <summary>
        /// Gets a value indicating whether this instance is valid filter.
        /// </summary>
        public bool IsValidFilter
        {
            get
            {
                return this.IsValid();
            }
        }

        string IDataErrorInfo.Error
        {
            get { return null; }
        }

        string IDataErrorInfo.this[string propertyName]
        {
            get { return this.GetValidationError(propertyName); }
        }

        #endregion

        /// <summary>
        /// Indicates if the current values of properties are valid.
        /// </summary>
        public bool IsValid()
        {
            foreach (string property in ValidatedProperties)
            {
                if (this.GetValidationError(property) != null)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Validate properties on every change.
        /// </summary>
        /// <param name="propertyName">Name of the validated property.</param>
        private string GetValidationError(string propertyName)
        {
            if (Array.IndexOf(ValidatedProperties, propertyName) < 0)
            {
                return null;
            }

            string error = null;

            switch (propertyName)
            {
                case "DeviationA":
                    // A format error comes first and gets the "Threshold: " prefix; the range
                    // check runs only when the number parses.
                    error = CommonChartUtils.ValidateFloatNumber(this.DeviationA);

                    if (string.IsNullOrEmpty(error))
                    {
                        error = this.ValidateDeviation(this.DeviationA);
                    }
                    else
                    {
                        error = this.FIRST_THRESHOLD_ERROR + error;
                    }

                    break;
                case "DeviationB":
                    // The second threshold is checked only for the between operators; otherwise it
                    // never blocks OK.
                    if (this.IsOperatorBetween())
                    {
                        error = CommonChartUtils.ValidateFloatNumber(this.DeviationB);
                        if (string.IsNullOrEmpty(error))
                        {
                            error = this.ValidateDeviation(this.DeviationB);
                        }
                        else
                        {
                            error = this.SECOND_THRESHOLD_ERROR + error;
                        }
                    }

                    break;
                case "SelectedParameter":
                    if(this.SelectedParameter == null)
                    {
                        error = MANDATORY_FIELD_SELECTED_PARAMETER;
                    }

                    break;
                case "OperatorA":
                    if (this.OperatorA == null)
                    {
                        error = CHOOSE_OPERATOR_A;
                    }

                    break;
            }

            // Each check overwrites ErrorContent, so the red text shows the last property checked.
            // IsValid stops at the first error, so that error is the one left.
            this.ErrorContent = error;

            return error;
        }

        /// <summary>
        /// Validate deviation.
        /// </summary>
        /// <returns>
        /// Error string which represents an error message.
        /// </returns>
        private string ValidateDeviation(string deviation)
        {
            // Threshold checks need an operator first, because the operator decides whether
            // DeviationB counts.
            if (this.OperatorA == null)
            {
                return CHOOSE_OPERATOR_A;
            }

            float deviationA;
            float deviationB = float.NaN;

            // Both values are parsed again whichever one is checked, so either edit can raise the
            // ordering error.
            float.TryParse(this.DeviationA, out deviationA);
            if (this.IsOperatorBetween() && !string.IsNullOrEmpty(this.DeviationB))
            {
                float.TryParse(this.DeviationB, out deviationB);
                // The second threshold must be strictly greater. For example, 5 and 5 fail, while
                // 5 and 6 pass.
                if (deviationA >= deviationB)
                {
                    return this.SECOND_VALUE_SHOULD_BE_GREATER_THAN_FIRST;
                }
            }

            return null;
        }

        #region ICloseViewModel
        /// <summary>
        /// Occurs when [request close].
        /// </summary>
        public event EventHandler RequestClose;

        /// <summary>
        /// Gets a value indicating whether this instance can close.
        /// </summary>
        public bool CanClose
        {
            get { return true; }
        }

        /// <summary>
        /// Cancels this instance.
        /// </summary>
        public void Cancel()
        {
            this.Close();
        }
        #endregion

        private void Close()
        {
            if (this.RequestClose != null)
            {
                this.RequestClose(this, null);
            }
        }

        /// <summary>
        /// Occurs when pressing the ok button.
        /// </summary>
        private void OKCommandHandler()
        {
            this.Result = true;
            this.Close();
        }
    }
}
