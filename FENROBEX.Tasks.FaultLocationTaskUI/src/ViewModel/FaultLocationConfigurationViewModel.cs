/*
 * Backs the wizard page where the user picks the fault location algorithm, fault type, line
 * length, location correction and threshold nominal, and enters the line, SImpedance and
 * RImpedance values. Most setters write straight through to the shared FaultDataContainer, so the
 * container stays current while the user types. The string properties parse the UI text and store
 * NaN or null when parsing fails. Whenever an input mode changes, the impedance input view models
 * are rebuilt through InputUtils. IsValid checks only the inputs the chosen algorithm uses, and
 * SaveData commits their pending edits.
 */
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.ViewModels.Configuration;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Tasks.ExportFaultLocationCommon.Data;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using FENROBEX.Translator.Utils;
using System.Windows.Input;
using FENROBEX.Tasks.FaultLocationTaskUI.Enums;
using FENROBEX.CommonUI.ExportWizard.ViewModels;

namespace FENROBEX.Tasks.FaultLocationTaskUI.ViewModel {
    public class FaultLocationConfigurationViewModel : BaseWorkspaceViewModel, IWizardPage, IDataErrorInfo {

        private AlgorithmType _algorithmType = 0;
        private string _lineLengthStr;
        private FaultLocationInputMode _lineInputMode;
        private FaultLocationInputMode _s1lineInputMode;
        private FaultLocationInputMode _s2lineInputMode;
        private PageStepType _pageType;
        private WizardPageLocation _pageLocation;
        private FaultDataContainer _dataContainer;
        /// <summary>
        /// _onInit is true only while the constructor runs. During that time the input-mode setters
        /// pass _isNew to InputUtils, so an existing configuration is loaded as not new. Outside
        /// construction they always pass true.
        /// </summary>
        private bool _onInit;
        private bool _isNew;
        private double? _length;
        private ExportWizardDataSource _ds;
        private string _angleCorrection; //In %, read / write BY UI inputs ( string )
        /// <summary>
        /// Holds the raw text typed for a custom nominal, kept apart from the parsed value stored
        /// in the container.
        /// </summary>
        private string _UserCurrentNominalStr;
        private bool _isTwoEnded;
        private ThresholdNominalMethod _ThresholdsMethod;


        /// <summary>
        /// The order of steps matters. InputViewModel must exist before SelectedAlgorithmType is
        /// set, because that setter trims the collection. _onInit must stay true until the last
        /// input-mode setter has run.
        /// </summary>
        public FaultLocationConfigurationViewModel(FaultDataContainer dataContainer, bool isNew, ExportWizardDataSource ds)
            : base(TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Wizard_SelectFaultLocationMethodPageName", "Fault location configuratuin")) {
            _ds = ds;
            _dataContainer = dataContainer;
            _isNew = isNew;
            IsEnabled = true;
            _onInit = true;
            InputViewModel = new ObservableCollection<InputBaseViewModel>();
            InitCommands(dataContainer, isNew);
            if (_isNew) {
                // A new configuration starts as X_To_Y, fault type AA0, line length 100 and
                // SecondaryAsPercent for every input, with thresholds based on the system nominal.
                SelectedAlgorithmType = AlgorithmType.X_To_Y;
                // The container's fault type is set directly here as well as through
                // SelectedFaultType, which also writes it to the container.
                _dataContainer.FaultType = FaultType.AA0;
                SelectedFaultType = FaultType.AA0;
                LineLength = 100;
                LineInputMode = FaultLocationInputMode.SecondaryAsPercent;
                S1InputMode = FaultLocationInputMode.SecondaryAsPercent;
                S2InputMode = FaultLocationInputMode.SecondaryAsPercent;
                _angleCorrection = ""; //Default , in case empty
                _ThresholdsMethod = ThresholdNominalMethod.BasedOnSystemNominal;

            } else {
                // The edit path reads every value back from the container. The
                // SelectedAlgorithmType setter already rebuilds the S1 and S2 inputs, and the
                // switch below rebuilds them again for the six offered algorithms.
                SelectedFaultType = _dataContainer.FaultType;
                LineLength = _dataContainer.Line_Length;
                _lineLengthStr = LineLength.ToString();
                SelectedAlgorithmType = dataContainer.AlgorithType;
                _algorithmType = _dataContainer.AlgorithType;
                switch (dataContainer.AlgorithType) {
                    case AlgorithmType.X_To_Y:
                    case AlgorithmType.EquivalentLumpedModel:
                    case AlgorithmType.MinMagnitude:
                    case AlgorithmType.MaxDeltaAngle:
                    case AlgorithmType.Two_Ended:
                    case AlgorithmType.Two_Ended_W_Sigma:
                        S1InputMode = _dataContainer.SImpedance.InputMethod;
                        S2InputMode = _dataContainer.RImpedance.InputMethod;
                        break;
                }
                _angleCorrection = _dataContainer.LocationCorrection.ToString();
                // First() throws if the container holds no line impedance, so an existing
                // configuration must have at least one section. The mode of the first section is
                // applied to all sections.
                LineInputMode = _dataContainer.LineImpedances.First().InputMethod;
                // A stored CurrentNominal marks the threshold method as Custom. Otherwise the
                // field keeps its default value, the first enum member, BasedOnSystemNominal.
                if (dataContainer.CurrentNominal != null) {
                    _ThresholdsMethod = ThresholdNominalMethod.Custom;
                    _UserCurrentNominalStr = dataContainer.CurrentNominal.Value.ToString();
                }
            }
            _onInit = false;
        }

        /// <summary>
        /// The command lambdas capture dataContainer and isNew from the constructor, so every
        /// section added later is created with that construction-time flag.
        /// </summary>
        private void InitCommands(FaultDataContainer dataContainer, bool isNew) {
            AddSectionCommand = new RelayCommand(() =>
            {
                var impedance = new Impedance();
                impedance.InputMethod = _lineInputMode;
                // The new section is appended both to the container and to InputViewModel, so the
                // two lists keep the same order.
                dataContainer.LineImpedances.Add(impedance);
                InputViewModel.Add(InputUtils.CreateInputObject(impedance, _lineInputMode, isNew, true));
            }, () =>
            {
                // Sections can be added only for algorithms outside these four; among the offered
                // values that leaves Two_Ended and Two_Ended_W_Sigma.
                return SelectedAlgorithmType != AlgorithmType.X_To_Y &&
                       SelectedAlgorithmType != AlgorithmType.EquivalentLumpedModel &&
                       SelectedAlgorithmType != AlgorithmType.MinMagnitude &&
                       SelectedAlgorithmType != AlgorithmType.MaxDeltaAngle;
            });

            RemoveSectionCommand = new RelayCommand(() =>
            {
                if (SelectedInputViewModel != null && InputViewModel.Count > 0) {
                    var impedance = SelectedInputViewModel.Impedance;
                    InputViewModel.Remove(SelectedInputViewModel);
                    dataContainer.LineImpedances.Remove(impedance);
                }

            }, () =>
            {
                // Removal needs a selected section and more than one entry, so at least one
                // section always remains.
                return SelectedInputViewModel != null && InputViewModel.Count > 1
                && (SelectedAlgorithmType != AlgorithmType.X_To_Y &&
                       SelectedAlgorithmType != AlgorithmType.EquivalentLumpedModel &&
                       SelectedAlgorithmType != AlgorithmType.MinMagnitude &&
                       SelectedAlgorithmType != AlgorithmType.MaxDeltaAngle);
            });
        }

        public bool IsMultiSection { get; set; }

        public ICommand AddSectionCommand { get; set; }
        public ICommand RemoveSectionCommand { get; set; }



        public double LocationCorrection { //To Xml read / write
            get {
                return _dataContainer.LocationCorrection;
            }
            set {
                _dataContainer.LocationCorrection = value; ;
            }
        }
        public string LocationCorrectionStr { // read / write BY UI inputs ( string )
            get {
                return _angleCorrection;
            }
            set {
                _angleCorrection = value;
                double res;
                // Parsing uses the current culture. Empty or unparsable text stores NaN in the
                // container instead of keeping the last good value.
                if (double.TryParse(value, out res)) {
                    _dataContainer.LocationCorrection = res;
                }
                else
                    _dataContainer.LocationCorrection = Double.NaN;
            }
        }

        /// <summary>
        /// Switching to a single-ended algorithm removes every entry from InputViewModel except the
        /// first. Only the view-model list is trimmed, not the container's LineImpedances.
        /// </summary>
        public AlgorithmType SelectedAlgorithmType {
            get { return _algorithmType; }
            set {
                _algorithmType = value;
                _dataContainer.AlgorithType = value;
                if (value == AlgorithmType.Two_Ended || value == AlgorithmType.Two_Ended_W_Sigma) {
                    IsTwoEnded = true;
                } else {
                    while (InputViewModel.Count > 1) {
                        InputViewModel.Remove(InputViewModel[InputViewModel.Count - 1]);
                    }
                    IsTwoEnded = false;
                }
                // Both branches rebuild the S1 and S2 inputs from the modes stored in the
                // container. They differ only in the arguments passed to LimitComponentSelection:
                // the second group also passes 2.
                switch (value) {
                    case AlgorithmType.X_To_Y:
                    case AlgorithmType.EquivalentLumpedModel:
                    case AlgorithmType.MinMagnitude: {
                            S1InputMode = _dataContainer.SImpedance.InputMethod;
                            S2InputMode = _dataContainer.RImpedance.InputMethod;
                            _ds.LimitComponentSelection(true);
                        }
                        break;
                    case AlgorithmType.MaxDeltaAngle:
                    case AlgorithmType.Two_Ended:
                    case AlgorithmType.Two_Ended_W_Sigma: {
                            S1InputMode = _dataContainer.SImpedance.InputMethod;
                            S2InputMode = _dataContainer.RImpedance.InputMethod;
                            _ds.LimitComponentSelection(true, 2);
                        }
                        break;
                }
                RaisePropertyChanged("SelectedAlgorithmType");
            }
        }
        /// <summary>
        /// The picker offers only these six algorithms, in this order; any other AlgorithmType
        /// member is not offered.
        /// </summary>
        public IEnumerable<ValueAndDescription> AlgorithmTypeValues {
            get {
                var l = new List<AlgorithmType>() { AlgorithmType.X_To_Y, AlgorithmType.EquivalentLumpedModel, AlgorithmType.MinMagnitude, AlgorithmType.MaxDeltaAngle,
                    AlgorithmType.Two_Ended, AlgorithmType.Two_Ended_W_Sigma};
                return EnumHelper.GetValuesAndDescriptions<AlgorithmType>(l);
            }
        }

        public IEnumerable<ValueAndDescription> ThresholdsMethodValues {
            get {
                return EnumHelper.GetAllValuesAndDescriptions<ThresholdNominalMethod>();
            }
        }

        /// <summary>
        /// Choosing BasedOnSystemNominal clears the container's CurrentNominal. Choosing Custom
        /// leaves it alone until UserCurrentNominalStr parses a value, and the typed text is kept
        /// either way.
        /// </summary>
        public ThresholdNominalMethod ThresholdsMethod {
            get { return _ThresholdsMethod; }
            set
            {
                _ThresholdsMethod = value;
                if (_ThresholdsMethod == ThresholdNominalMethod.BasedOnSystemNominal)
                    _dataContainer.CurrentNominal = null;
                RaisePropertyChanged("ThresholdsMethod");
            }
        }
        public double UserCurrentNominal { //To Xml read / write
            get {
                // Returns NaN when no custom nominal is set.
                if (_dataContainer.CurrentNominal != null)
                    return _dataContainer.CurrentNominal.Value;
                return Double.NaN;
            }
            set {
                _dataContainer.CurrentNominal = value;
            }
        }
        public string UserCurrentNominalStr { // read / write BY UI inputs ( string )
            get {
                return _UserCurrentNominalStr;
            }
            set {
                _UserCurrentNominalStr = value;
                double res;
                // Empty or unparsable text sets the nominal to null. A configuration saved that
                // way reloads with BasedOnSystemNominal, because the constructor marks Custom only
                // for a non-null value.
                if (double.TryParse(value, out res)) {
                    _dataContainer.CurrentNominal = res;
                } else {
                    _dataContainer.CurrentNominal = null;
                }
            }
        }

        /// <summary>
        /// A null length is kept here but never written to the container, so the container holds
        /// the last non-null length while IsInputValid fails.
        /// </summary>
        public double? LineLength {
            get {
                return _length;
            }
            set {
                _length = value;
                if (value != null)
                    _dataContainer.Line_Length = value.Value;
            }
        }

        public bool IsTwoEnded {
            get { return _isTwoEnded; }
            set {
                _isTwoEnded = value;
                this.RaisePropertyChanged("IsTwoEnded");
            }
        }

        public string LineLengthStr {
            get { return _lineLengthStr; }
            set {
                _lineLengthStr = value;
                double res;
                // Unparsable text updates only the string, and LineLength keeps its last parsed
                // value. The indexer below reports the error.
                if (double.TryParse(_lineLengthStr, out res)) {
                    LineLength = res;
                }
            }
        }

        private bool IsInputValid() {
            return LineLength != null;
        }

        /// <summary>
        /// Applies the mode to every line section in the container. It then rebuilds InputViewModel
        /// from scratch, one input object per section in container order.
        /// </summary>
        public FaultLocationInputMode LineInputMode {
            get { return _lineInputMode; }
            set {
                _lineInputMode = value;
                bool isnew = true;
                if (_onInit)
                    isnew = _isNew;

                InputViewModel.Clear();
                foreach (var impedance in _dataContainer.LineImpedances) {
                    impedance.InputMethod = value;
                    InputViewModel.Add(InputUtils.CreateInputObject(impedance, _lineInputMode, isnew, true));
                }
                this.RaisePropertyChanged("InputViewModel");
            }
        }

        /// <summary>
        /// Writes the mode into SImpedance and replaces S1InputViewModel with a new object.
        /// S1InputViewModel has a plain setter, so the change notification is raised only here.
        /// </summary>
        public FaultLocationInputMode S1InputMode {
            get { return _s1lineInputMode; }
            set {
                _s1lineInputMode = value;
                _dataContainer.SImpedance.InputMethod = value;
                bool isnew = true;
                if (_onInit)
                    isnew = _isNew;
                S1InputViewModel = InputUtils.CreateInputObject(_dataContainer.SImpedance, _s1lineInputMode, isnew, false);
                this.RaisePropertyChanged("S1InputViewModel");
            }
        }
        public InputBaseViewModel S1InputViewModel { get; set; }

        /// <summary>
        /// Works the same way as S1InputMode, but for RImpedance and S2InputViewModel.
        /// </summary>
        public FaultLocationInputMode S2InputMode {
            get { return _s2lineInputMode; }
            set {
                _s2lineInputMode = value;
                _dataContainer.RImpedance.InputMethod = value;
                bool isnew = true;
                if (_onInit)
                    isnew = _isNew;
                S2InputViewModel = InputUtils.CreateInputObject(_dataContainer.RImpedance, _s2lineInputMode, isnew, false);
                this.RaisePropertyChanged("S2InputViewModel");
            }
        }
        public InputBaseViewModel S2InputViewModel { get; set; }

        public IEnumerable<ValueAndDescription> InputModeTypes {
            get {
                return EnumHelper.GetAllValuesAndDescriptions<FaultLocationInputMode>();
            }
        }

        private FaultType _selectedFaultType;
        public FaultType SelectedFaultType {
            get { return _selectedFaultType; }
            set {
                _selectedFaultType = value;
                _dataContainer.FaultType = value;
            }
        }
        public IEnumerable<ValueAndDescription> FaultTypes { //With this we filter "Auto Detect" 
            get {
                var tls = new List<FaultType>();
                var vals = Enum.GetValues(typeof(FaultType));
                // Enum.GetValues returns the values in order of their underlying numbers, so the
                // list keeps that order minus Auto_Detect.
                foreach (FaultType val in vals) {
                    if (val != FaultType.Auto_Detect)
                        tls.Add(val);
                }
                return EnumHelper.GetValuesAndDescriptions<FaultType>(tls);
            }
        }

        /// <summary>
        /// Holds one entry per line section. Adding, removing or changing the mode keeps it in step
        /// with LineImpedances.
        /// </summary>
        public ObservableCollection<InputBaseViewModel> InputViewModel { get; set; }
        public InputBaseViewModel SelectedInputViewModel { get; set; }

        public PageStepType PageType {
            get { return _pageType; }
            set {
                _pageType = value;
                this.RaisePropertyChanged("PageType");
            }
        }
        public WizardPageLocation PageLocation {
            get { return _pageLocation; }
            set {
                _pageLocation = value;
                this.RaisePropertyChanged("PageLocation");
            }
        }

        public bool IsEnabled { get; set; }

        #region IDataErrorInfo

        /// <summary>
        /// Only per-property errors are reported; the object-level error is always null.
        /// </summary>
        public string Error {
            get {
                return null;
            }
        }

        /// <summary>
        /// Only LineLengthStr is checked. Null or empty text returns one translated message, and
        /// unparsable text returns another. Valid text and every other property return null.
        /// </summary>
        public string this[string columnName] {
            get {
                if (columnName == "LineLengthStr") {
                    if (string.IsNullOrEmpty(LineLengthStr))
                        return TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageLineLength", "The line length can not be null");
                    else {
                        double i;
                        if (!double.TryParse(LineLengthStr, out i))
                            return TranslationManager.Instance.TranslateOrSetDefault("FENROBEX.Tasks.FaultLocationTask_Report_Configuration_ErrorMessageLineLengthNotNumber", "The line length can not be null");
                    }
                }
                 return null;
            }
        }

        #endregion IDataErrorInfo

        /// <summary>
        /// Every algorithm requires each line-section input to be valid and LineLength to be
        /// non-null. X_To_Y, MinMagnitude and Two_Ended_W_Sigma check nothing more.
        /// EquivalentLumpedModel also checks S1 when it exists. MaxDeltaAngle and Two_Ended check
        /// both S1 and S2. A null InputViewModel or any other algorithm returns false.
        /// </summary>
        public bool IsValid() {
            if (InputViewModel != null) {
                switch (SelectedAlgorithmType) {
                    case AlgorithmType.X_To_Y:
                    case AlgorithmType.MinMagnitude:
                    case AlgorithmType.Two_Ended_W_Sigma: {
                            foreach (var i in InputViewModel) {
                                if (!i.IsValid())
                                    return false;
                            }
                            return IsInputValid();
                        }
                case AlgorithmType.EquivalentLumpedModel:
                    if (S1InputViewModel != null) {

                        foreach (var i in InputViewModel) {
                            if (!i.IsValid())
                                return false;
                        }
                        return IsInputValid() && S1InputViewModel.IsValid();
                    } else {
                        foreach (var i in InputViewModel) {
                            if (!i.IsValid())
                                return false;
                        }
                        return IsInputValid();
                    }
                case AlgorithmType.MaxDeltaAngle:
                case AlgorithmType.Two_Ended:
                    {
                        foreach (var i in InputViewModel) {
                            if (!i.IsValid())
                                return false;
                        }
                        return (S1InputViewModel.IsValid() && S2InputViewModel.IsValid() && IsInputValid());
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// Commits pending edits in every line-section input, then in S1 and S2 when they exist.
        /// Only the six offered algorithms reach the S1 and S2 step.
        /// </summary>
        public void SaveData() {
            foreach (var viewModel in InputViewModel) {
                viewModel.AcceptChanges();
            }
            switch (SelectedAlgorithmType) {
                case AlgorithmType.X_To_Y:
                case AlgorithmType.EquivalentLumpedModel:
                case AlgorithmType.MinMagnitude:
                case AlgorithmType.MaxDeltaAngle:
                case AlgorithmType.Two_Ended:
                case AlgorithmType.Two_Ended_W_Sigma:
                    if (S1InputViewModel != null) {
                        S1InputViewModel.AcceptChanges();
                    }
                    if (S2InputViewModel != null) {
                        S2InputViewModel.AcceptChanges();
                    }
                    break;
            }
        }

        public void CleanUp() {
        }
    }
}
