/*
 * Holds the shared state and checks for an export wizard page where the user moves events from an
 * available list into a selected list and sets a pre margin and a post margin, each entered as
 * minutes, seconds and milliseconds. The constructor stores the wizard data source and creates
 * three empty item collections, and InitData then sets the translated list captions; derived
 * classes fill the collections. IsValid passes only when at least one event is selected and
 * neither margin is below 50 milliseconds, and it sets ErrorMessage when a margin is too small.
 * CreatePQZTimeSpan turns the three margin parts into one span.
 */
using FENROBEX.CommonUI.CustomControls;
using FENROBEX.CommonUI.ExportWizard;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.Events;
using FENROBEX.Data.Events.Enums;
using FENROBEX.Translator;
using TelroLor;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

namespace FENROBEX.CommonUI.ExportWizard.ViewModels.Pages
{
    public abstract class EventBaseConfigurationViewModel : WizardPageBase 
    {
        #region Fields
        /// <summary>
        /// Matches any character outside the printable ASCII range, from space to tilde.
        /// </summary>
        private const string NON_ASCII_CHARS_REX = @"[^ -~]";
		private const int MAX_CHARS_ALLOWED_SEARCH_FIELD = 50;
		/// <summary>
		/// Inclusive bounds used by FilterEventsToConfigurableOnes.
		/// </summary>
		protected const int MIN_CONFIGURABLE_EVENT_NUM = 30000;
		protected const int MAX_CONFIGURABLE_EVENT_NUM = 40000;

        /// <summary>
        /// Kept protected so derived pages can read the wizard's shared data.
        /// </summary>
        protected ExportWizardDataSource _wizardDataSource;
        
        private const int MINIMUM_PRE_MARGIN_MS = 50;
        private const int MINIMUM_POST_MARGIN_MS = 50;
                        
        /// <summary>
        /// Each margin is split into three parts that the UI binds to separately. The setters raise
        /// change notification but do no range checks, so limits are enforced only in IsValid.
        /// </summary>
        private int _selectedMinutesPreMargin;
        private int _selectedSecondsPreMargin;
        private int _selectedMilliSecondsPreMargin;

        private int _selectedMinutesPostMargin;
        private int _selectedSecondsPostMargin;
        private int _selectedMilliSecondsPostMargin;

        private string _filter;
        private string _errorMessage;
        #endregion

        #region Properties
        public string SourceName { get; set; }
        public string DestinationName { get; set; }

        /// <summary>
        /// The setter only stores the text and notifies; no filtering of the collections happens
        /// here.
        /// </summary>
        public string Filter
        {
            get { return _filter; }
            set
            {
                _filter = value;
                RaisePropertyChanged("Filter");
            }
        }
        public string FilterWatermark
        {
            get { return FENROBEX.Translator.TranslationManager.Instance.TranslateOrSetDefault("Common_SearchFilterWatermark", "Search..."); }
        }

        /// <summary>
        /// All three collections are created empty in the constructor and are not replaced in this
        /// class.
        /// </summary>
        public ObservableCollection<ISelectableGroupItem> SourceItemsCollection { get; set; }
        public ObservableCollection<ISelectableGroupItem> DestinationItemsCollection { get; set; }
        public ObservableCollection<ISelectableGroupItem> HiddenDestinationItemsCollection { get; set; }

        public int SelectedMinutesPreMargin
        {
            get
            {
                return _selectedMinutesPreMargin;
            }
            set
            {
                _selectedMinutesPreMargin = value;
                RaisePropertyChanged("SelectedMinutesPreMargin");
            }
        }
        public int SelectedSecondsPreMargin
        {
            get
            {
                return _selectedSecondsPreMargin;
            }
            set
            {
                _selectedSecondsPreMargin = value;
                RaisePropertyChanged("SelectedSecondsPreMargin");
            }
        }
        public int SelectedMilliSecondsPreMargin
        {
            get
            {
                return _selectedMilliSecondsPreMargin;
            }
            set
            {
                _selectedMilliSecondsPreMargin = value;
                RaisePropertyChanged("SelectedMilliSecondsPreMargin");
            }
        }

        public int SelectedMinutesPostMargin
        {
            get
            {
                return _selectedMinutesPostMargin;
            }
            set
            {
                _selectedMinutesPostMargin = value;
                RaisePropertyChanged("SelectedMinutesPostMargin");
            }
        }
        public int SelectedSecondsPostMargin
        {
            get
            {
                return _selectedSecondsPostMargin;
            }
            set
            {
                _selectedSecondsPostMargin = value;
                RaisePropertyChanged("SelectedSecondsPostMargin");
            }
        }
        public int SelectedMilliSecondsPostMargin
        {
            get
            {
                return _selectedMilliSecondsPostMargin;
            }
            set
            {
                _selectedMilliSecondsPostMargin = value;
                RaisePropertyChanged("SelectedMilliSecondsPostMargin");
            }
        }

        public string ErrorMessage
        {
            get { return _errorMessage; }
            set
            {
                _errorMessage = value;
                RaisePropertyChanged("ErrorMessage");
            }
        }

        /// <summary>
        /// IsValid fails while this is true. It is computed on each read and raises no change
        /// notification of its own.
        /// </summary>
        public bool IsSelectedParametersEmpty
        {
            get
            {
                return DestinationItemsCollection.Count == 0; 
            }
        }

        public bool DoDisplayEventsMargins { get; set; }
        public bool DoDisplayMinimumMarginsMessage { get; set; }
        
        /// <summary>
        /// Translated once per instance when the object is built, with the English text as the
        /// fallback.
        /// </summary>
        private readonly string MINIMUM_MARGIN_ERROR_MESSAGE = TranslationManager.Instance.TranslateOrSetDefault(
           "Common_Wizard_TimeSelection_MinimumMarginErrorMessage", "Minimum pre or post marging is 50 milliseconds");
        #endregion

        #region Constructor
        /// <summary>
        /// Fields are set before base-class use only through the base(title) call; the collections
        /// exist before InitData runs.
        /// </summary>
        public EventBaseConfigurationViewModel(ExportWizardDataSource wizardDataSource, bool isInEditMode, string title, bool doDisplayEventsMargins, bool doDisplayMinimumMarginsMessage = false) : base(title)
        {
            _wizardDataSource = wizardDataSource;
            SourceItemsCollection = new ObservableCollection<ISelectableGroupItem>();
            DestinationItemsCollection = new ObservableCollection<ISelectableGroupItem>();
            HiddenDestinationItemsCollection = new ObservableCollection<ISelectableGroupItem>();

            DoDisplayEventsMargins = doDisplayEventsMargins;
            DoDisplayMinimumMarginsMessage = doDisplayMinimumMarginsMessage;
        }
        #endregion

        /// <summary>
        /// Derived pages override this to load their events and can call the base to get the
        /// captions.
        /// </summary>
        public virtual void InitData(bool isInEditMode)
        {
            SourceName = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_AvailableEventsCaption", "Available Events");
            DestinationName = TranslationManager.Instance.TranslateOrSetDefault("Common_ExportWizard_AddTaskWizard_UserEventsCaption", "Selected Events");
        }

        /// <summary>
        /// Casts each event to its number and keeps it if it falls within the bounds, so 30000 and
        /// 40000 are kept while 29999 and 40001 are dropped.
        /// </summary>
        protected virtual List<EventClass> FilterEventsToConfigurableOnes(List<EventClass> sourceItemsCollectionAsList)
        {
            //only events between 30000 and 40000 (inclusive) are configurable
            return sourceItemsCollectionAsList.Where(x => (int)x >= MIN_CONFIGURABLE_EVENT_NUM && (int)x <= MAX_CONFIGURABLE_EVENT_NUM).ToList().ToList();
        }

        protected void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        /// <summary>
        /// doNotAdd is set to true only when a group event is given and its EventConfigID is still
        /// 0; otherwise it keeps whatever value the caller passed. For example, a group event with
        /// ID 0 gets eventConfID and eventName, and the caller is told not to add a new entry.
        /// </summary>
        protected void TrySetEventNameAndConfID(SelectedGroupEvent groupEvent, ref bool doNotAdd, uint eventConfID, string eventName)
        {
            //A group has just been added to the list and therefore it will not have an event conf ID, check that group event and set properties
            if (groupEvent != null && groupEvent.EventConfigID == 0)
            {
                groupEvent.EventConfigID = eventConfID;
                groupEvent.DisplayName = eventName;
                doNotAdd = true;
            }
        }

        protected void SourceItemsCollection_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
        }

        #region Protected Methods
        /// <summary>
        /// Sums the tick counts of the three parts. For example, 1, 2 and 3 give the ticks of one
        /// minute plus two seconds plus three milliseconds. Values above 59 or 999 simply add more
        /// time instead of being rejected.
        /// </summary>
        protected PQZTimeSpan CreatePQZTimeSpan(int minutes, int seconds, int milliSeconds)
        {
            long minutesTicks = PQZTimeSpan.FromMinutes(minutes).TicksTelroLor;
            long secondsTicks = PQZTimeSpan.FromSeconds(seconds).TicksTelroLor;
            long milliSecondsTicks = PQZTimeSpan.FromMilliseconds(milliSeconds).TicksTelroLor;

            return new PQZTimeSpan(minutesTicks + secondsTicks + milliSecondsTicks);
        }
        #endregion

        /// <summary>
        /// Adds no cleanup of its own.
        /// </summary>
        public override void CleanUp()
        {
            base.CleanUp();
        }
        public override void SaveData()
        {

            
        }

        /// <summary>
        /// Checks both margins before deciding, so ErrorMessage reflects the margins even when no
        /// events are selected.
        /// </summary>
        public override bool IsValid()
        {
            bool isPreMarginValid, isPostMarginValid;

            // The 50 ms minimum applies only when minutes and seconds are both zero. For example,
            // 0:0:49 fails, 0:0:50 passes, and 0:1:0 passes even though its millisecond part is 0.
            if (SelectedMinutesPreMargin == 0 && SelectedSecondsPreMargin == 0 && SelectedMilliSecondsPreMargin < 50)
            {
                isPreMarginValid = false;
                ErrorMessage = MINIMUM_MARGIN_ERROR_MESSAGE;
            }
            else
            {
                isPreMarginValid = true;
            }

            if (SelectedMinutesPostMargin == 0 && SelectedSecondsPostMargin == 0 && SelectedMilliSecondsPostMargin < 50)
            {
                isPostMarginValid = false;
                // Both margins share one message, so a failing pre margin, a failing post margin,
                // or both give the same text.
                ErrorMessage = MINIMUM_MARGIN_ERROR_MESSAGE;
            }
            else
            {
                isPostMarginValid = true;
            }

            // The message is cleared only when both margins pass. An empty selection sets no
            // message of its own.
            if (isPostMarginValid && isPreMarginValid)
            {
                ErrorMessage = string.Empty;
            }

            // The selection check comes first, but both margin results were already computed
            // above, so their messages are set regardless.
            return !IsSelectedParametersEmpty
                && isPreMarginValid
                && isPostMarginValid;
        }
    } // class
}//namespace
