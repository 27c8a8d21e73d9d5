/*
 * Two view models hold save options. The first holds a start time with several flags and sets its
 * properties without raising change notifications. The second holds a start and end time range.
 * Each time either end is set, it recomputes whether clearing old records is allowed, raises that
 * change and fires TimeRangeChanged.
 */
using Microsoft.Practices.Prism.ViewModel;
using FENROBEX.Data.LocalizationSettings;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups.Save
{
    public class SetAdvancedConfigurationStartTimeViewModel :NotificationObject
    {
        #region Constractor

        /// <summary>
        /// Defaults: start now, no new time chosen, and Recalculate on.
        /// </summary>
        public SetAdvancedConfigurationStartTimeViewModel()
        {
            StartTime = DateTime.Now;
            IsNewTimeSelected = false;
            Recalculate = true;
        }

        #endregion

        #region Properties

        public DateTime StartTime { get; set; }
        public bool IsNewTimeSelected { get; set; }
        public Boolean IsSynchronised { get; set; }
        public Boolean AllowSynchronize { get; set; }
        public bool Recalculate { get; set; }
        public bool IgnoreFetchFromDevice { get; set; }
        #endregion
    }


    public class SetPQConfigurationTimeViewModel :NotificationObject
    {
        #region Fields

        private DateTime _start;
        private DateTime _end;

        #endregion

        #region Events

        public event EventHandler TimeRangeChanged;

        #endregion

        #region Constractor

        /// <summary>
        /// The default range is the last day; both assignments run FireChange, but no handler can
        /// be attached yet.
        /// </summary>
        public SetPQConfigurationTimeViewModel()
        {
            StartTime = DateTime.Now.Subtract(TimeSpan.FromDays(1));
            EndTime = DateTime.Now;
        }

        #endregion

        #region Properties

        public DateTime StartTime
        {
            get { return _start; }
            set
            {
                _start = value;
                FireChange();
            }
        }


        public DateTime EndTime
        {
            get { return _end; }
            set
            {
                _end = value;
                FireChange();
            }
        }

        public bool IsRangeValid { get; set; }

        #endregion

        #region Methods


        public void FireChange()
        {
            // Enabled only when the start is at or before the current UTC time converted by the
            // configured UTC offset.
            IsClearAllOldRecordsEnabled = StartTime<=(LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(TelroLor.PQZDateTime.UtcNowTelroLor).DateTime)  ;
            RaisePropertyChanged("IsClearAllOldRecordsEnabled");
            if (TimeRangeChanged != null)
                TimeRangeChanged(this, EventArgs.Empty);
            
        }

        #endregion

        #region IsValid

        public bool IsValid
        {
            get
            {
                // Equal start and end times count as invalid, so a zero-length range fails.
                return StartTime < EndTime;
            }
        }

        #endregion


        public bool ClearAllOldRecords { get; set; }

        public bool IsClearAllOldRecordsEnabled { get; set; }


        public bool IgnoreFetchFromDevice { get; set; }
    }
}
