/*
 * Holds the before and after data time intervals for the Priredor wizard's configuration page,
 * along with the running-time choice. InitData fills the four interval fields from one of three
 * sources: an investigation configuration, the saved task when editing, or defaults covering the
 * last day. IsValid checks both intervals and raises change notifications for the two flags the
 * view binds to. It then defers to the advanced offset settings. SaveData copies the intervals
 * back to the Priredor data source before the base save runs, and the task summary later reads
 * them from there.
 */
using System;

namespace FENROBEX.Tasks.ExportPriredorTaskUI.ViewModel
{
    using CommonUI.ExportWizard.CustomControls;
    using CommonUI.ExportWizard.ViewModels;
    using CommonUI.ExportWizard.ViewModels.Pages;
    using FENROBEX.Data.LocalizationSettings;
    using FENROBEX.Data.LocalizationSettings.Enums;
    using FENROBEX.Tasks.ExportPriredorTaskUI.View;
    using FENROBEX.Translator;
    using System.Windows;
    using System.Windows.Controls;

    public class PriredorSingleConfigurationViewModel : SingleConfigurationViewModel
    {
        #region Members

        private PriredorExportReportWizardDataSource _exportWizardDataSource;

        DateTime _beforeStartTime;
        DateTime _beforeEndTime;
        DateTime _afterStartTime;
        DateTime _afterEndTime;
        #endregion

        #region CTOR

        /// <summary>
        /// Initializes a new instance of the <see cref="PriredorSingleConfigurationViewModel"/> class.
        ///</summary>
        public PriredorSingleConfigurationViewModel(ExportWizardDataSource exportWizardDataSource, bool isInEditMode)
            : base(exportWizardDataSource, isInEditMode, true, true)
        {
            _exportWizardDataSource = exportWizardDataSource as PriredorExportReportWizardDataSource;
            InitData(isInEditMode);
        }
        #endregion

        /// <summary>
        /// The branches are checked in order, so an investigation configuration takes precedence
        /// over edit mode. In every branch all four interval fields and the running time are set.
        /// </summary>
        void InitData(bool isInEditMode)
        {


            // Both intervals start as the same range, rebuilt from the tick counts of the
            // investigation's data start and end times.
            if (_exportWizardDataSource.IsConfFromInvestigation)
            {
                this.IsRunningNow = true;
                // Running now is selected, and the specific time is prefilled one hour ahead in
                // case the user switches to a scheduled run.
                this.SpecificRunningTime = DateTime.Now.AddHours(1);
                _beforeStartTime = new DateTime(_exportWizardDataSource.DataStartTime.TicksDateTimeFormat);
                _beforeEndTime = new DateTime(_exportWizardDataSource.DataEndTime.TicksDateTimeFormat);
                _afterStartTime = _beforeStartTime;
                _afterEndTime = _beforeEndTime;
            }
            else if (isInEditMode)
            {
                // A saved task that has no specific running time reopens as run now. The intervals
                // come back exactly as SaveData stored them.
                this.IsRunningNow = !_exportWizardDataSource.IsSpecificRunningTime;
                if (this.IsRunningNow)
                {
                    this.SpecificRunningTime = DateTime.Now.AddHours(1);
                }
                else
                {
                    this.SpecificRunningTime = new DateTime(_exportWizardDataSource.RunningTime.TicksDateTimeFormat);
                }
                _beforeStartTime = _exportWizardDataSource.BeforeStartTime;
                _beforeEndTime =_exportWizardDataSource.BeforeEndTime;
                _afterStartTime = _exportWizardDataSource.AfterStartTime;
                _afterEndTime = _exportWizardDataSource.AfterEndTime;

            }
            else
            {
                this.IsRunningNow = true;
                this.SpecificRunningTime = DateTime.Now.AddHours(1);
                // A new task defaults both intervals to the last day; with Now at 10:00 on day D,
                // each runs from 10:00 on D-1 to about 10:00 on D.
                _beforeStartTime = DateTime.Now.AddDays(-1);
                _beforeEndTime = DateTime.Now;
                _afterStartTime = DateTime.Now.AddDays(-1);
                _afterEndTime = DateTime.Now;
            }

            // The advanced offset settings are built after the branches, from the data source's
            // offset type, time zone and manual offset, whichever branch ran.
            this.AdvancedOffsetSettings = new TaskOffsetAdvancedSettingsViewModel((_exportWizardDataSource as ExportWizardDataSource),
                _exportWizardDataSource.UTCOffsetTypeTask,
                _exportWizardDataSource.TimeZoneID,
                _exportWizardDataSource.ManualUTCOffset);
        }
        #region Properties
        //BeforeStartTime
        public DateTime BeforeStartTime
        {
            get { return _beforeStartTime; }
            set { _beforeStartTime = value; }
        }

        //BeforeEndTime
        public DateTime BeforeEndTime
        {
            get { return _beforeEndTime; }
            set { _beforeEndTime = value; }
        }

        //AfterStartTime
        public DateTime AfterStartTime
        {
            get { return _afterStartTime; }
            set { _afterStartTime = value; }
        }

        //AfterEndTime
        public DateTime AfterEndTime
        {
            get { return _afterEndTime; }
            set { _afterEndTime = value; }
        }

        //DoDataStartDateBeforeTurbineNotValidate
        public bool DoDataStartDateBeforeTurbineNotValidate { get; set; }

        //DoDataStartDateAfterTurbineNotValidate
        public bool DoDataStartDateAfterTurbineNotValidate { get; set; }


        #endregion
        public override void SaveData()
        {
            // Times are copied back only for a Priredor data source; base.SaveData runs in every
            // case.
            var dataSource = _exportWizardDataSource;
            if (dataSource != null)
            {
                dataSource.BeforeStartTime = this.BeforeStartTime;
                dataSource.BeforeEndTime = this.BeforeEndTime;
                dataSource.AfterStartTime = AfterStartTime;
                dataSource.AfterEndTime = AfterEndTime;
            }

            base.SaveData();
        }
        /// <summary>
        /// Determines whether this instance is valid.
        /// </summary>
        /// <returns>
        ///   <c>true</c> if this instance is valid; otherwise, <c>false</c>.
        ///   </returns>
        public override bool IsValid()
        {
            // The flag is set when either interval fails. Both intervals are still checked, so
            // each of their flags is updated before the method returns false.
            bool isValid = false;


            // Equal ticks also fail, so a start and end both at 12:00 is rejected.
            if (this.BeforeStartTime.Ticks >= this.BeforeEndTime.Ticks)
            {
                UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_EndTimeMustBeGreaterThenStartTime",
                       "End time must be greater then start time"));
                DoDataStartDateBeforeTurbineNotValidate = true;
                isValid = true;
            }
            else
            {
                DoDataStartDateBeforeTurbineNotValidate = false;
            }
            if (this.AfterStartTime.Ticks >= this.AfterEndTime.Ticks)
            {
                UpdateValidationErrorMessageToolTip(TranslationManager.Instance.TranslateOrSetDefault("Common_AddTaskWizard_EndTimeMustBeGreaterThenStartTime",
                       "End time must be greater then start time"));
                DoDataStartDateAfterTurbineNotValidate = true;
                isValid = true;
            }
            else
            {
                DoDataStartDateAfterTurbineNotValidate = false;
            }
            // Notifications are raised after both checks, so the view sees each flag's new value,
            // including one cleared by a now-valid range.
            this.RaisePropertyChanged("DoDataStartDateBeforeTurbineNotValidate");
            this.RaisePropertyChanged("DoDataStartDateAfterTurbineNotValidate");
            if (isValid)
            {
                return false;
            }


            // The tooltip is cleared only when both intervals pass, and the result then depends
            // solely on the advanced offset settings.
            this.UpdateValidationErrorMessageToolTip("");
            return this.AdvancedOffsetSettings.IsValid();
        }
    }
}
