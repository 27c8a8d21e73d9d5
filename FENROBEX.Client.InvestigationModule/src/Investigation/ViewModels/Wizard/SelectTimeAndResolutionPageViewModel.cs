/*
 * Drives a wizard page where the user picks a time range and a data resolution, then writes them
 * to the data source passed in. Choosing an interval type recomputes the start and end dates in
 * the localization offset's local time, which rebuilds the resolution choices and resets the
 * selection to Auto; editing either date directly does the same rebuild. SaveData converts the
 * dates to UTC and turns Auto into a concrete interval, or, for real time, stores only a real-time
 * resolution. CleanUp clears those data-source fields again.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Client.Investigation.Enums;
using FENROBEX.Client.Investigation.Utils;
using FENROBEX.CommonUI.Utils;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.LocalizationSettings;
using FENROBEX.Data.Measurements;
using FENROBEX.Data.Measurements.Enums;
using FENROBEX.Data.Measurements.Utils;
using FENROBEX.Translator;
using TelroLor;
using System;
using System.Collections.Generic;
using System.Linq;
using FENROBEX.CommonUI.Enums.Investigation;

namespace FENROBEX.Client.Investigation.ViewModels.Wizard
{
    public class SelectTimeAndResolutionPageViewModel : WizardPageBase
    {
        /// <summary>
        /// Read for the selected components and written by SaveData and CleanUp.
        /// </summary>
        private AddInvestigationDataSource _addInvestigationDataSource;
        private TimeIntervalType _selectedTimeIntervalType;
        private DateTime _selectedStartDate;
        private DateTime _selectedEndDate;
        private IntervalSynchronized? _selectedResolution;
        private IEnumerable<ValueAndDescription> _availableResolutions;
        /// <summary>
        /// True only after the RealTime interval type is chosen; it switches both the offered
        /// resolutions and what SaveData writes.
        /// </summary>
        private bool _isRealTime;

        public SelectTimeAndResolutionPageViewModel(AddInvestigationDataSource addInvestigationDataSource) : base(TranslationManager.Instance.TranslateOrSetDefault("Investigation_Wizard_SelectTimeAndResolutionCaption", "Time"))
        {
            _addInvestigationDataSource = addInvestigationDataSource;
            // Going through the setter computes the initial dates and resolution list, so the page
            // starts on the All range with Auto resolution.
            SelectedTimeIntervalType = TimeIntervalType.All;
            IsDateTimeRangeValid = true;
        }

        /// <summary>
        /// Rebuilt on every read, so RealTime is offered or not according to the components
        /// selected at that moment.
        /// </summary>
        public IEnumerable<ValueAndDescription> TimeIntervalTypes
        {
            get
            {
                return SetAvailableTimeIntervals();
            }
        }

        public TimeIntervalType SelectedTimeIntervalType
        {
            get
            {
                return _selectedTimeIntervalType;
            }
            set
            {
                _selectedTimeIntervalType = value;
                // The date and resolution notifications are raised inside this call, before the
                // one for the type itself.
                CalculateStartAndEndTimeAccordingTimeIntervalType(_selectedTimeIntervalType);
                RaisePropertyChanged("SelectedTimeIntervalType");
            }
        }

        public IEnumerable<ValueAndDescription> AvailableResolutions => _availableResolutions;

        public IntervalSynchronized? SelectedResolution
        {
            get
            {
                return _selectedResolution;
            }
            set
            {
                _selectedResolution = value;
                RaisePropertyChanged("SelectedResolution");
            }
        }

        public DateTime SelectedStartDate
        {
            get
            {
                return _selectedStartDate;
            }
            set
            {
                _selectedStartDate = value;
                // Any manual date edit rebuilds the resolution list and puts the selection back to
                // Auto.
                SetAvailableResolutions();
                RaisePropertyChanged("SelectedStartDate");
            }
        }

        public DateTime SelectedEndDate
        {
            get
            {
                return _selectedEndDate;
            }
            set
            {
                _selectedEndDate = value;
                SetAvailableResolutions();
                RaisePropertyChanged("SelectedEndDate");
            }
        }

        /// <summary>
        /// Nothing in this class changes it after the constructor sets it true; only callers of the
        /// setter can make IsValid fail through it.
        /// </summary>
        public bool IsDateTimeRangeValid { get; set; }
        public override bool IsValid()
        {
            return base.IsValid() && IsDateTimeRangeValid;
        }

        public override void CleanUp()
        {
            if (_addInvestigationDataSource != null)
            {
                // Clears the range and resolution fields that SaveData writes; ViewDisplayType is
                // left unchanged.
                _addInvestigationDataSource.StartTime = PQZDateTime.MinValue;
                _addInvestigationDataSource.EndTime = PQZDateTime.MinValue;
                _addInvestigationDataSource.Resolution = null;
            }
            base.CleanUp();
        }

        public override void SaveData()
        {
            if (_addInvestigationDataSource != null)
            {
                // In real time the start and end times are not written; only the display type and,
                // when a resolution is selected, one derived from it.
                if (_isRealTime)
                {
                    _addInvestigationDataSource.ViewDisplayType = ViewDisplayType.RealTime;
                    if(SelectedResolution != null)
                        _addInvestigationDataSource.Resolution = CommonInvestigationUtils.CalculateRealTimeResolution(_selectedResolution.Value);
                }
                else
                {
                    _addInvestigationDataSource.ViewDisplayType = ViewDisplayType.Normal;
                    // The selected dates are local to the localization offset, so they are wrapped
                    // and converted to UTC before being stored.
                    PQZDateTime utcStart = new PQZDateTime(SelectedStartDate);
                    PQZDateTime utcEnd = new PQZDateTime(SelectedEndDate);

                    _addInvestigationDataSource.StartTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcStart);
                    _addInvestigationDataSource.EndTime = LocalizationSettings.Instance.UtcOffset.ConvertToUTC(utcEnd);
                    if (SelectedResolution != null)
                    {
                        // Auto spreads the stored UTC range over the wished number of points.
                        // Example: a one-hour range is 3600 seconds; if GetWishedNumOfPoints
                        // returned 600, each point would cover 6 seconds.
                        if (_selectedResolution == IntervalSynchronized.Auto)
                        {
                            PQZTimeSpan timeInterval = _addInvestigationDataSource.EndTime - _addInvestigationDataSource.StartTime;
                            int wishedNumOfPoints = Globals.GetWishedNumOfPoints();
                            double resolution = timeInterval.TotalSeconds / wishedNumOfPoints;

                            _addInvestigationDataSource.Resolution = new SyncInterval(resolution);
                        }
                        else
                        {
                            _addInvestigationDataSource.Resolution = new SyncInterval(_selectedResolution.Value);
                        }
                    }
                }
            }
        }

        private void CalculateStartAndEndTimeAccordingTimeIntervalType(TimeIntervalType _selectedTimeIntervalType)
        {
            // Current time shifted from UTC by the localization offset; every case except All
            // takes its dates from this value.
            DateTime localUtcNow = LocalizationSettings.Instance.UtcOffset.ConvertFromUTC(PQZDateTime.UtcNowTelroLor).DateTime;
            _isRealTime = false;
            switch (_selectedTimeIntervalType)
            {
                case TimeIntervalType.All:
                    {
                        // All runs from midnight at the start of 1970 to DateTime.Now, the machine
                        // clock, rather than to localUtcNow.
                        _selectedStartDate = new DateTime(
                            1970,
                            1,
                            1);
                        _selectedEndDate = DateTime.Now;
                        break;
                    }
                case TimeIntervalType.SelectedInterval:
                    {
                        // End is the current hour with minutes and seconds dropped, start one hour
                        // earlier: at 14:37 the range is 13:00 to 14:00. End must be assigned
                        // first, because the start reads it back through SelectedEndDate.
                        _selectedEndDate = new DateTime(
                            localUtcNow.Year,
                            localUtcNow.Month,
                            localUtcNow.Day,
                            localUtcNow.Hour,
                            0,
                            0);

                        _selectedStartDate = SelectedEndDate.AddHours(-1);

                        break;
                    }
                case TimeIntervalType.RealTime:
                {
                    // Real time uses the full DateTime span and sets the flag that SaveData and
                    // SetAvailableResolutions check; SaveData does not store these dates.
                    _selectedStartDate = DateTime.MinValue;
                    _selectedEndDate = DateTime.MaxValue;
                    _isRealTime = true;
                        break;
                }
                case TimeIntervalType.ThisMonth:
                {
                        _selectedStartDate = new DateTime(localUtcNow.Year, localUtcNow.Month, 1);
                        // Ends at the current time, so today's data is included.
                        _selectedEndDate = localUtcNow;
                        break;
                    }
                case TimeIntervalType.Today:
                    {
                        _selectedStartDate = new DateTime(localUtcNow.Year, localUtcNow.Month, localUtcNow.Day);
                        _selectedEndDate = localUtcNow;
                        break;
                    }
                case TimeIntervalType.LastMonth:
                    {
                        // Both bounds fall on midnight, giving the 30 days before today rather
                        // than a calendar month: at 10:00 on day D the range runs from midnight 30
                        // days before D to midnight on D.
                        _selectedEndDate = new DateTime(localUtcNow.Year, localUtcNow.Month, localUtcNow.Day);
                        _selectedStartDate = SelectedEndDate.AddDays(-30);
                        break;
                    }
                case TimeIntervalType.ThisWeek:
                    {
                        // The week start follows the WeekStartsAt setting; the end is the current
                        // time.
                        _selectedStartDate = DateTimeUtils.GetStartOfWeekDateTime(localUtcNow, LocalizationSettings.Instance.WeekStartsAt);
                        _selectedEndDate = localUtcNow;
                        break;
                    }
                case TimeIntervalType.LastWeek:
                    {
                        // Midnight today back seven days, so today itself is excluded.
                        _selectedEndDate = new DateTime(localUtcNow.Year, localUtcNow.Month, localUtcNow.Day);
                        _selectedStartDate = SelectedEndDate.AddDays(-7);
                        break;
                    }
                case TimeIntervalType.Yesterday:
                    {
                        // The 24 hours ending at the current second, not a calendar day: at
                        // 09:15:20 the range starts at 09:15:20 the day before.
                        _selectedEndDate = new DateTime(localUtcNow.Year, localUtcNow.Month, localUtcNow.Day, localUtcNow.Hour, localUtcNow.Minute, localUtcNow.Second);
                        _selectedStartDate = SelectedEndDate.AddDays(-1);
                        break;
                    }
                case TimeIntervalType.LastHour:
                    {
                        // The hour ending at the current second, with fractions of a second
                        // dropped.
                        _selectedEndDate = new DateTime(localUtcNow.Year, localUtcNow.Month, localUtcNow.Day, localUtcNow.Hour, localUtcNow.Minute, localUtcNow.Second);
                        _selectedStartDate = SelectedEndDate.AddHours(-1);
                        break;
                    }
            }

            // The cases write the backing fields and bypass the setters, so notifications are
            // raised here and the resolution list is rebuilt once rather than once per date.
            base.RaisePropertyChanged(new string[] { "SelectedStartDate", "SelectedEndDate" });
            SetAvailableResolutions();
        }

        private void SetAvailableResolutions()
        {
            List<ValueAndDescription> availableResolutionsList = new List<ValueAndDescription>();

            // Real time gets a fixed list of four resolutions, whatever the dates.
            if (_isRealTime)
            {
                availableResolutionsList.Add(new ValueAndDescription()
                {
                    Value = IntervalSynchronized.AllRecords,
                    Description = EnumHelper.Description(IntervalSynchronized.AllRecords)
                });

                availableResolutionsList.Add(new ValueAndDescription()
                {
                    Value = IntervalSynchronized.OneFromEachTenSeconds,
                    Description = EnumHelper.Description(IntervalSynchronized.OneFromEachTenSeconds)
                });

                availableResolutionsList.Add(new ValueAndDescription()
                {
                    Value = IntervalSynchronized.OneMinute,
                    Description = EnumHelper.Description(IntervalSynchronized.OneMinute)
                });

                availableResolutionsList.Add(new ValueAndDescription()
                {
                    Value = IntervalSynchronized.TenMinutes,
                    Description = EnumHelper.Description(IntervalSynchronized.TenMinutes)
                });
            }     
            else
            {
                int wishedNumOfPoints = Globals.GetWishedNumOfPoints();

                // Other choices come from the utility, given the range, the wished point count and
                // the workspace's hour limit for sub-minute resolutions; the typed range variable
                // casts each returned element to IntervalSynchronized.
                availableResolutionsList.AddRange(from IntervalSynchronized intervalSynchronized
                                  in IntervalSynchronizedUtils.GetIntervalSynchronizedFromTimeInterval(
                                    _selectedStartDate,
                                    _selectedEndDate,
                                    wishedNumOfPoints,
                                    FENROBEXClientWorkspace.Instance.InvestigationSettings.MaxDurationHoursForResolutionsLessThanOneMinute)
                                                  select new ValueAndDescription()
                                                  {
                                                      Value = intervalSynchronized,
                                                      Description = EnumHelper.Description(intervalSynchronized)
                                                  });
            }

            // Auto is appended in every case and always last, so the list is never empty.
            availableResolutionsList.Add(new ValueAndDescription()
            {
                Value = IntervalSynchronized.Auto,
                Description = EnumHelper.Description(IntervalSynchronized.Auto)
            });
            _availableResolutions = availableResolutionsList;
            RaisePropertyChanged("AvailableResolutions");
            // Set after the new list is published, so the selected value is one of its items; any
            // earlier resolution choice is discarded.
            SelectedResolution = IntervalSynchronized.Auto;
        }

        private List<ValueAndDescription> SetAvailableTimeIntervals()
        {
            List<TimeIntervalType> timeIntervalTypesList = EnumHelper.GetValues<TimeIntervalType>().ToList();

           
            // Resolved from the service locator on every read of TimeIntervalTypes.
            IDataService dataService = ServiceLocator.Current.GetInstance<IDataService>();
            bool isRealTimeSupported = false;
            foreach (var selectedComponent in _addInvestigationDataSource.SelectedComponents)
            {
                Component component;
                // Item2 of each selected entry is looked up; entries the service cannot find are
                // skipped, and the loop stops at the first component that supports real-time
                // charts.
                if (dataService.TryGetComponent(selectedComponent.Item2, out component))
                {
                    if (component.SupportRealtimeParametersChart)
                    {
                        isRealTimeSupported = true;
                        break;
                    }
                }
            }
            // With no selected components, or none supporting it, RealTime is not offered.
            if (!isRealTimeSupported)
            {
                timeIntervalTypesList.Remove(TimeIntervalType.RealTime);
            }

            List<ValueAndDescription> allValueAndDescriptionList = new List<ValueAndDescription>();

            foreach (var timeIntervalType in timeIntervalTypesList)
            {
                allValueAndDescriptionList.Add(new ValueAndDescription()
                {
                    Value = timeIntervalType,
                    Description = EnumHelper.Description(timeIntervalType)
                });
            }
            return allValueAndDescriptionList;
        }
    }
}
