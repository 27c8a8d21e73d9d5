using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.CommonUI.Data;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.SystemModule.Data.TOU;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// This is a view model class for the shift tab of an application, which displays a list of shifts and provides functionalities to add, remove and edit them.
    /// </summary>
    public class ShiftsViewModel : ViewModelBase
    {
        /// <summary>
        /// These limits bound the total length of all shifts to one day when a shift is added.
        /// </summary>
        private const int MaxHourCount = 24;
        private const int MaxMinutesCount = 60;
        private readonly DataModel _dataModel;
        private ISetupDialogController _sdc;
        private bool _isAddedRemoved;
        private TOUMainViewModel _parent;

        /// <summary>
        /// This is the constructor of ShiftsViewModel that initializes its state with a data model and a reference to the parent view model.
        /// </summary>
        /// <param name="dataModel">The data model for the current instance of the object.</param>
        /// <param name="parent">A reference to the parent view model.</param>
        public ShiftsViewModel(DataModel dataModel, TOUMainViewModel parent)
        {
            _parent = parent;
            DisplayName = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftsTab_Title", "Shifts");
            _sdc = parent.SetupDialogController;
            _dataModel = dataModel;

            // The Remove button is only enabled while a row is selected, so RemoveShiftsValues can
            // assume ShiftSelected is not null.
            ToolBarValuesCommands = new List<ICommand>()
            {
                new ToolbarCommand(AddShiftsValues, null, ToolbarButtonType.Add),
                new ToolbarCommand(RemoveShiftsValues, IsRowSelected, ToolbarButtonType.Remove)
            };

            ShiftList = new RangeObservableCollection<ShiftsDataViewModel>();

            foreach (var item in dataModel.Shifts.Items)
            {
                this.ShiftList.Add(new ShiftsDataViewModel(this, item, parent));
            }

            OpenChooseColorDialog = new DelegateCommand<ShiftsDataViewModel>((shift) =>
            {
                try
                {
                    // The colour dialog acts on the command parameter, or on ShiftSelected when no
                    // parameter is given; failures are logged without being shown to the user.
                    var target = shift ?? ShiftSelected;
                    var color = _sdc.GetColorCommand.Invoke(target.Color);

                    if (color.HasValue)
                    {
                        target.Color = color.Value;
                    }
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex, false);
                }
            }, (color) => true);
        }

        /// <summary>
        /// Property Getter and Setter for managing the ObservableCollection.
        /// Automatically notifies view about changes through INotifyPropertyChanged interface.
        /// </summary>
        public RangeObservableCollection<ShiftsDataViewModel> ShiftList { get; private set; }

        /// <summary>
        /// The ShiftSelected property gets or sets the selected shift in the data grid.
        /// </summary>
        public ShiftsDataViewModel ShiftSelected { get; set; }

        /// <summary>
        /// The OpenChooseColorDialog property is a DelegateCommand that executes an action to show the OpenChooseColorDialog.
        /// </summary>
        public DelegateCommand<ShiftsDataViewModel> OpenChooseColorDialog { get; set; }

        /// <summary>
        /// The ToolBarValuesCommands property represents a collection of ICommand instances that can be used in the toolbar.
        /// </summary>
        public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }
        #region Properties
        /// <summary>
        /// The IsChanged property represents whether any of the shifts have been changed or not.
        /// It returns true if at least one shift has been changed and false otherwise.
        /// </summary>
        public bool IsChanged
        {
            get
            {
                foreach (var item in ShiftList)
                {
                    if (item.IsChanged)
                        return true;
                }
                return false;
            }
            set
            {
                // Setting this only resets the per-shift change flags and records the value; the
                // getter reads the shift flags alone.
                _isAddedRemoved = value;
                foreach (var item in ShiftList)
                {
                    if (item.IsChanged)
                    {
                        item.IsChanged = false;
                    }
                }
            }
        }
        #endregion
        #region Functions

        /// <summary>
        /// Checks if a row is selected in the shiftu list.
        /// </summary>
        /// <returns>True if a row is selected, false otherwise.</returns>
        private bool IsRowSelected()
        {
            if (ShiftSelected != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// This function removes a shift from the list of shifts and updates the data model and notifies the parent view model that changes have been made.
        /// </summary>
        private void RemoveShiftsValues()
        {
            // The item is removed from the data model and from the bound list so that both stay in
            // step.
            _dataModel.RemoveShift(ShiftSelected.ShiftData);
            ShiftList.Remove(ShiftSelected);
            _isAddedRemoved = false;
            _parent.IsConfigurationChanged = true;
            RaisePropertyChanged("ShiftfList");
        }

        /// <summary>
        /// This method adds a new shift to the current list and recalculates total hours and minutes, as well as subtracting the last added time from the specified hour and minute values. The new shift is then added to the model and its properties are set. Finally, the list is updated and a flag indicating that the configuration has changed is set.
        /// </summary>
        public void AddShiftsValues()
        {
            try
            {
                int tID = _dataModel.Shifts.GetFirstAvailableID();
                HoursAndMinutesData duration;
                // This finds where the new shift should start and, if there is a gap between
                // existing shifts, how long that gap is; otherwise the duration is 0:00.
                TimeSpan timeNow = CalculateNextTime(out duration);
                int totalHourCount = 0;
                int totalMinuteCount = 0;
                if (ShiftList.Count > 0)
                {
                    CalculateTotalMinutesAndHour(ref totalHourCount, ref totalMinuteCount);

                    // Adding a shift is refused once the existing durations already reach a full
                    // day.
                    if (totalHourCount >= MaxHourCount)
                    {
                        var title = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_AddNewDayStructure_WarningTitle", "Warning");
                        var message = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftsTab_WarningMessage", "The shift is more than 24 hours");
                        ShowMessage(title, message);
                        return;
                    }
                }
                // This is the time left in the day. For example, existing totals of 17h 30m leave
                // 6h 30m.
                var lastDurationHours = TimeSpan.FromHours(24) - TimeSpan.FromHours(totalHourCount) - TimeSpan.FromMinutes(totalMinuteCount);

                if (duration.Hours == 0 && duration.Minutes == 0)
                {
                    if (totalHourCount != 0 || totalMinuteCount != 0)
                    {
                        // When there is no gap, the new shift fills the rest of the day; when
                        // there are no shifts at all, it fills the whole 24 hours.
                        duration = new HoursAndMinutesData((int)lastDurationHours.Hours, (int)(lastDurationHours - TimeSpan.FromHours(lastDurationHours.Hours)).Minutes);
                    }
                    else
                    {
                        duration = new HoursAndMinutesData(MaxHourCount, 0);
                    }
                }
                else
                {
                    duration = new HoursAndMinutesData(duration.Hours, duration.Minutes);
                }
                var newItem = new ShiftsDataViewModel(this, tID, $"Shift_{tID.ToString()}", timeNow, duration, _parent);

                _dataModel.AddShift(newItem.ShiftData);
                ShiftList.Add(newItem);
                // The list is re-sorted by start time, which also renumbers every ID from 1.
                SortShiftList();
                _isAddedRemoved = false;
                _parent.IsConfigurationChanged = true;
                RaisePropertyChanged("ShiftfList");
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// This method sorts a list of shifts in ascending order and updates the ShiftList collection.
        /// </summary>
        internal void SortShiftList()
        {
            // Sorting
            var sortedList = ShiftList.ToList();
            // Sorting is by time of day, because every StartAt carries today's date.
            sortedList.Sort((x, y) => DateTime.Compare(x.StartAt, y.StartAt));
            ShiftList.Clear();
            ShiftList.AddRange(sortedList);
            // IDs follow display order after each sort, so an ID does not stay fixed to a shift
            // across sorts.
            this.ReWriteIDs();
        }

        /// <summary>
        /// This function sets the "ID" field of each object in the list "ShiftList" with a unique, ascending value beginning at 1.
        /// </summary>
        private void ReWriteIDs()
        {
            var i = 1;
            foreach (var item in ShiftList)
            {
                item.ID = i;
                i++;
            }
        }

        /// <summary>
        /// This method calculates the total number of hours and minutes in a list of shifts. It takes two parameters, an integer to store the total hour count and an integer to store the total minute count, both passed by reference. It then loops through the list of shifts and adds their duration to the hourCount and minutesCount variables. If the minutesCount exceeds 60, it increments the hourCount by 1.
        /// </summary>
        /// <param name="hourCount">Int to store Hours</param>
        /// <param name="minutesCount">Int to store Miniutes</param>
        public void CalculateTotalMinutesAndHour(ref int hourCount, ref int minutesCount)
        {
            for (int i = 0; i < ShiftList.Count; i++)
            {
                // Minutes above 60 carry into the hours. For example, 7h 40m plus 8h 30m gives 16h
                // 10m. Because only one carry happens per shift, a shift holding 60 minutes or
                // more can leave the minute total at 60 or above.
                hourCount += Math.Abs(ShiftList[i].ShiftData.Duration.Hours);
                minutesCount += Math.Abs(ShiftList[i].ShiftData.Duration.Minutes);

                if (minutesCount >= 60)
                {
                    hourCount += 1;
                    minutesCount -= 60;
                }
            }
        }

        /// <summary>
        /// This is a private method which calculates the next time in a shift list and outputs the duration of that missing time. If there are no shifts in the list, a zero TimeSpan is returned.
        /// </summary>
        /// <param name="duration">Duration of the missing shift.</param>
        /// <returns>The next starting point of a missing shift in the list.</returns>
        private TimeSpan CalculateNextTime(out HoursAndMinutesData duration)
        {
            duration = new HoursAndMinutesData(0, 0);
            if (ShiftList.Count == 0)
            {
                return TimeSpan.Zero;
            }

            var last = ShiftList.Last();
            var vtimeSpan = last.ShiftData.StartAt;
            var vtimeEnd = new TimeSpan(last.ShiftData.Duration.Hours, last.ShiftData.Duration.Minutes, 0);

            // The list is assumed to be sorted by start time, and the first gap between
            // neighbouring shifts is the one returned.
            for (int i = 0; i < ShiftList.Count - 1; i++)
            {
                var now = ShiftList[i].ShiftData;
                var duration2 = new TimeSpan(now.Duration.Hours, now.Duration.Minutes, 0);
                var afterTime = ShiftList[i + 1].ShiftData;

                if (now.StartAt + duration2 < afterTime.StartAt)
                {
                    var nextStartAt = now.StartAt + duration2;
                    var missingTime = afterTime.StartAt - nextStartAt;
                    duration.Hours = missingTime.Hours;
                    duration.Minutes = missingTime.Minutes;

                    // A start time past 24 hours is wrapped back into the same day. For example,
                    // 20:00 plus 6 hours gives 02:00. Exactly 24:00 is not wrapped.
                    if (nextStartAt.TotalHours > 24)
                    {
                        return nextStartAt - TimeSpan.FromDays(1);
                    }

                    return nextStartAt;
                }
            }
            var calculatedNext = vtimeSpan + vtimeEnd;
            if (calculatedNext.TotalHours >= 24)
            {
                return calculatedNext - TimeSpan.FromDays(1);
            }
            return calculatedNext;
        }

        /// <summary>
        /// Checks if any of the items in the <see cref="ShiftList"/> are invalid or whether any shifts overlap, or calls the base implementation of HasInvalidValues() if none of these conditions are met.
        /// </summary>
        /// <returns>True if any of the items in the<see cref="ShiftList"/> are invalid or whether any shifts overlap, otherwise calls base implementation.</returns>
        public override bool HasInvalidValues() => ShiftList.Any(x => x.HasInvalidValues()) || this.IsOverlaping() || base.HasInvalidValues();

        /// <summary>
        /// This method checks if any of the shifts in the list are overlapping with each other. If there is an overlap, it returns true and adds an error message to the _parent.ShiftsErrorList. Otherwise, it returns false.
        /// </summary>

        ///<returns>
        /// Returns a boolean value indicating whether any of the shifts are overlapping or not.
        ///</returns>
        private bool IsOverlaping()
        {
            string msgToBeDisplay = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftTimeOverlapping_Message", "Incorrect Input! There is some time overlapping");
            bool isThereOverlap = false;
            if (ShiftList.Count > 1)
            {
                ShiftsDataViewModel firstShift, lastShift;
                for (int i = 0; i < ShiftList.Count; i++)
                {
                    bool isOverlapFound = false;
                    firstShift = ShiftList[i];
                    // Every ordered pair is tested, because IsOverlappingWith is not symmetric at
                    // shared boundaries.
                    for (int j = 0; j < ShiftList.Count; j++)
                    {
                        if (i != j)
                        {
                            lastShift = ShiftList[j];
                            if (firstShift.IsOverlappingWith(lastShift))
                            {
                                // The overlap message is added to the shared error list only once,
                                // however many pairs overlap.
                                if (!_parent.ShiftsErrorList.Contains(msgToBeDisplay))
                                {
                                    _parent.ShiftsErrorList.Add(msgToBeDisplay);
                                }
                                isThereOverlap = true;
                                isOverlapFound = true;
                            }
                            // This is assigned after each comparison, so a flag that is already
                            // true stays true once found for this shift.
                            firstShift.IsOverlaped = isOverlapFound;
                        }
                    }
                }
            }
            if (!isThereOverlap)
            {
                // This also runs with fewer than two shifts, so no stale overlap message or flag
                // is left in place.
                _parent.ShiftsErrorList.Remove(msgToBeDisplay);
                foreach (var shift in ShiftList)
                    shift.IsOverlaped = false;
            }
            return isThereOverlap;
        }
        #endregion
    }
}
