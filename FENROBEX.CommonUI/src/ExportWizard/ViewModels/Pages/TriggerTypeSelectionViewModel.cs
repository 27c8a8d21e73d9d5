using System;
using System.Threading.Tasks;
using FENROBEX.CommonUI.ExportWizard.Enums;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Common.Enums;
using FENROBEX.Translator;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public class TriggerTypeSelectionViewModel : SelectPageViewModel<TriggerType>
    {
        #region Private Data Fields

        private ExportWizardDataSource _exportWizardDataSource;
        private bool _isSelectionEnabled;
        private bool _isRunOnlyOnComponentAvailable = false;
        private bool _isRunOnlyOnStartEventAvailable = false;
        private StartEventTriggerType _startEventselectedValue = StartEventTriggerType.End;
        private bool _isRunOnStartEvent = false;
        private bool _isRunOnEndEvent = false;
        private bool _isRunOnStartAndEndEvent = false;

        #endregion        

        #region public Data Properties

        /// <summary>
        /// If it is in edit mode, the trigger type selection should not be allowed be modified so that the 
        /// availability of selecting both model and day should be enforced.
        /// </summary>
        /// <remarks>
        /// Because the user is allowed to re-define the selection range of the date/time/event, 
        /// the selection of day/model needs to be re-defined in the next wizard. It is easier to
        /// define model or day selection at first wizard. 
        /// </remarks>
        public string SelectionDiabledWarning {
            get
            {
                // Empty text when selection is allowed, so no warning is shown for new tasks.
                if (_isSelectionEnabled)
                    return "";
                else
                    return TranslationManager.Instance.TranslateOrSetDefault(
                        "Common_ExportWizard_AddTaskWizard_TriggerTypeCannotBeChangedOnEditMode", 
                        "Task Run Type Cannot Be Changed In Edit Mode");
            }
            // Ignores any value, since the text is derived only from the edit mode.
            private set
            {
                
            }
        }
        /// <summary>
        /// The Selected value of the available start end triggered type value
        /// </summary>
        public StartEventTriggerType StartEventSelectedValue
        {
            get { return _startEventselectedValue; }
            set
            {
                _startEventselectedValue = value;
                this.RaisePropertyChanged("StartEventSelectedValue");
            }
        }

        public bool IsRunOnStartEvent {
            get { return _isRunOnStartEvent;  }
            set
            {
                if (value)
                {
                    // Setting one flag true clears the other two, so at most one of the three
                    // run-on flags is true at a time. Setting a flag false leaves the others and
                    // StartEventSelectedValue unchanged.
                    StartEventSelectedValue = StartEventTriggerType.Start;
                    IsRunOnStartAndEndEvent = false;
                    IsRunOnEndEvent = false;
                }


                // Written after the other two are cleared, because clearing them recurses into
                // their setters only with false, which never touches this flag.
                _isRunOnStartEvent = value;
                this.RaisePropertyChanged("IsRunOnStartEvent");
            }
        }

        public bool IsRunOnEndEvent
        {
            get { return _isRunOnEndEvent; }
            set
            {
                if (value)
                {
                    StartEventSelectedValue = StartEventTriggerType.End;
                    IsRunOnStartEvent = false;
                    IsRunOnStartAndEndEvent = false;
                }


                _isRunOnEndEvent = value;
                this.RaisePropertyChanged("IsRunOnEndEvent");
            }
        }

        public bool IsRunOnStartAndEndEvent
        {
            get { return _isRunOnStartAndEndEvent; }
            set
            {
                if (value)
                {
                    StartEventSelectedValue = StartEventTriggerType.Both;
                    IsRunOnStartEvent = false;
                    IsRunOnEndEvent = false;
                }


                _isRunOnStartAndEndEvent = value;
                this.RaisePropertyChanged("IsRunOnStartAndEndEvent");
            }
        }
        /// <summary>
        /// If the task is trigger after the end of the stop task, then allow the user to select running on the trigered component.
        /// </summary>
        public bool IsRunOnlyOnComponentAvailable {
            get
            {
                // Computed from the current selection; the backing field written by the setter is
                // never read here.
                if (GetValue().Value == TriggerType.EventBase && IsRunOnlyOnEventTriggeredComponentVisible)
                    return true;
                else
                    return false;
            }
            set
            {
                _isRunOnlyOnComponentAvailable = value;
                this.RaisePropertyChanged("IsRunOnlyOnComponentAvailable");
            }
        }
        /// <summary>
        /// If the task is trigger after the start of the stop task, then allow the user to select running on the trigered start event task.
        /// </summary>
        public bool IsRunOnlyOnStartEventAvailable
        {
            get
            {
                // Only the EventBase trigger offers the start/end choice; the setter's field is
                // not read.
                if (GetValue().Value == TriggerType.EventBase)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            set
            {
                _isRunOnlyOnStartEventAvailable = value;
                this.RaisePropertyChanged("IsRunOnlyOnStartEventAvailable");
            }
        }
        /// <summary>
        /// If the task is triggered by event, does it only run based up on the detection of the triggered components.
        /// </summary>
        /// <remarks>
        /// If it is false, then the tasks will run base up the entries in the sbms.
        /// </remarks>
        public bool RunOnlyOnTriggeredComponent { get; set; } = true;

        /// <summary>
        /// Indicate if RunOnlyOnTriggeredComponent is visible.
        /// </summary>
        /// <remarks>
        /// When the automation mode is eighter Realtime or EventBase, the run on triggered component is 
        /// visible. Since 4.0.5.30, the automation mode can be a generic rule, then it can not be always
        /// visible in that mode.
        /// </remarks>
        public bool IsRunOnlyOnEventTriggeredComponentVisible { get; set; } = true;


        #endregion

        #region Override Methods
        public TriggerTypeSelectionViewModel(ExportWizardDataSource exportWizardDataSource, bool isInEditMode)
            : base(TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_SelectTriggerType", "Task Run Type"))
        {
            _exportWizardDataSource = exportWizardDataSource;
            // In edit mode every option is created disabled, which locks the trigger type.
            _isSelectionEnabled = !isInEditMode;
            InitData(isInEditMode);
        }

        public override void CleanUp()
        {
            // Resets the shared data source so a later wizard run does not inherit this page's
            // trigger type.
            if(_exportWizardDataSource != null)
                _exportWizardDataSource.TriggerType = TriggerType.None;

            base.CleanUp();
        }

        #endregion

        #region Protected Methods
        protected override void OnSelectionChanged(TriggerType newSelection)
        {
            base.OnSelectionChanged(newSelection);
            // Both availability properties depend on the selected value but have no setter call on
            // selection, so they must be re-raised here for the view to refresh.
            this.RaisePropertyChanged("IsRunOnlyOnComponentAvailable");
            this.RaisePropertyChanged("IsRunOnlyOnStartEventAvailable");
        }
        #endregion

        #region Private Methods
        private void InitData(bool isInEditMode)
        {
            foreach (var value in _exportWizardDataSource.TriggerTypeOptions)
            {
                OptionViewModel<TriggerType> opt = new OptionViewModel<TriggerType>(EnumHelper.Description(value), value, _isSelectionEnabled);
                // Pre-selects the option matching the data source, so an edited task shows its
                // saved trigger type.
                if (value == _exportWizardDataSource.TriggerType)
                    opt.IsSelected = true;

                this.AddValue(opt);
            }

            // Default for both modes; in edit mode it is overwritten from the data source below.
            StartEventSelectedValue = StartEventTriggerType.End;
            if (!isInEditMode)
            {
                RunOnlyOnTriggeredComponent = true;
                StartEventSelectedValue = StartEventTriggerType.End;
                // New tasks default to running on event end, which also sets
                // StartEventSelectedValue to End and clears the other two flags.
                IsRunOnEndEvent = true;
                // With an empty option list nothing is selected and the method falls through to
                // the end.
                if (_exportWizardDataSource.TriggerType == TriggerType.None && this.Values.Count > 0)
                {
                    this.Values[0].IsSelected = true;
                    // The selected option is also stored directly in the base field, and the
                    // method returns early, so a new task with no trigger type starts on the first
                    // listed option.
                    _selectedValue = this.Values[0];
                    return;
                }
            }
            else
            {
                // Edit mode restores the saved choices instead of the defaults, since the trigger
                // type itself cannot change.
                RunOnlyOnTriggeredComponent = _exportWizardDataSource.RunOnlyOnTriggeredComponent;
                switch (_exportWizardDataSource.StartEventSelectedValue)
                {
                    case StartEventTriggerType.Start:
                        IsRunOnStartEvent = true;
                        IsRunOnStartAndEndEvent = false;
                        IsRunOnEndEvent = false;
                        break;
                    case StartEventTriggerType.End:
                        IsRunOnStartEvent = false;
                        IsRunOnStartAndEndEvent = false;
                        IsRunOnEndEvent = true;
                        break;
                    case StartEventTriggerType.Both:
                        IsRunOnStartEvent = false;
                        IsRunOnStartAndEndEvent = true;
                        IsRunOnEndEvent = false;
                        break;
                    default:
                        IsRunOnStartEvent = false;
                        IsRunOnStartAndEndEvent = false;
                        IsRunOnEndEvent = false;
                        break;
                }
                // Applied after the switch so the stored value wins even though each true setter
                // above overwrote it; for an unrecognised value all three flags stay false but the
                // stored value is still kept.
                StartEventSelectedValue = _exportWizardDataSource.StartEventSelectedValue;
            }  
        }
        #endregion
    }
}
