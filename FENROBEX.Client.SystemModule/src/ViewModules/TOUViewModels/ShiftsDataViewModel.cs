using FENROBEX.Client.SystemModule.Utils.TOU;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;
using System;
using System.Linq;
using System.Windows.Media;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels
{
    /// <summary>
    /// Represents a view model for shifts data.
    /// </summary>
    public class ShiftsDataViewModel : ViewModelBase
    {
        /// <summary>
        /// Represents the default duration of a shift as a TimeSpan object.
        /// The default value is 8 hours, which is the typical working duration per shift in many scenarios.
        /// </summary>
        public static readonly TimeSpan defaultDuration = new TimeSpan(8, 00, 00);
        private ShiftData _shiftData;
        private TOUMainViewModel _parent;
        private ShiftsViewModel _sVM;
        private bool isOverlaped;

        /// <summary>
        /// This is the constructor of ShiftsDataViewModel that takes in the following parameters:
        ///
        /// <list type="bullet">
        /// <item>sVM (ShiftsViewModel) - a reference to the parent ShiftsViewModel object</item>
        /// <item>id (int) - the id of this shift</item>
        /// <item>name (string) - the name of this shift</item>
        /// <item>startTime (TimeSpan) - the start time of this shift</item>
        /// <item>parent (TOUMainViewModel) - a reference to the parent TOUMainViewModel object</item>
        /// </list>
        ///
        /// The constructor creates a new ShiftData object with the given id, name and start time, a duration derived from the start time and a dark blue color. It also sets the parent and ShiftsViewModel references.
        /// </summary>
        /// <param name="sVM">A reference to the parent ShiftsViewModel.</param>
        /// <param name="id">The id of this shift.</param>
        /// <param name="name">The name of this shift.</param>
        /// <param name="startTime">The start time of this shift.</param>
        /// <param name="parent">A reference to the parent TOUMainViewModel.</param>
        public ShiftsDataViewModel(ShiftsViewModel sVM, int id, string name, TimeSpan startTime, TOUMainViewModel parent)
        {
            // The default duration runs from the start time to midnight, so a 06:30 start gives
            // 17 hours and 30 minutes, and a start on the hour carries 0 minutes.
            _shiftData = new ShiftData(id, name, startTime, new HoursAndMinutesData(23 - startTime.Hours + (startTime.Minutes == 0 ? 1 : 0), (60 - startTime.Minutes) % 60), Colors.DarkBlue.ToString());
            _parent = parent;
            _sVM = sVM;
        }

        /// <summary>
        /// This is the constructor of ShiftsDataViewModel that takes in the following parameters:
        /// sVM (type: ShiftsViewModel) - a reference to the parent ShiftsViewModel object
        /// id (type: int) - the id of the shift
        /// name (type: string) - the name of the shift
        /// startTime (type: TimeSpan) - the starting time of the shift
        /// duration (type: HoursAndMinutesData) - the duration of the shift
        /// parent (type: TOUMainViewModel) - a reference to the parent TOUMainViewModel object
        /// The constructor creates a new ShiftData object using the provided parameters and a dark blue color. It also sets the parent and ShiftsViewModel fields to the provided values.
        /// </summary>
        /// <param name="sVM">Reference to the parent 'ShiftsViewModel'.</param>
        /// <param name="id">The ID of the shift.</param>
        /// <param name="name">The name of the shift.</param>
        /// <param name="startTime">The starting time of the shift.</param>
        /// <param name="duration">The duration of the shift.</param>
        /// <param name="parent">Reference to the parent 'TOUMainViewModel'.</param>
        public ShiftsDataViewModel(ShiftsViewModel sVM, int id, string name, TimeSpan startTime, HoursAndMinutesData duration, TOUMainViewModel parent)
        {
            _shiftData = new ShiftData(id, name, startTime, duration, Colors.DarkBlue.ToString());
            _parent = parent;
            _sVM = sVM;
        }

        /// <summary>
        /// This is a constructor for ShiftsDataViewModel that accepts a ShiftData object as a parameter.
        /// </summary>
        /// <param name="sVM">The ShiftsViewModel object.</param>
        /// <param name="shiftData">The ShiftData object that contains the values for this instance of ShiftsDataViewModel.</param>
        /// <param name="parent">The TOUMainViewModel object.</param>
        public ShiftsDataViewModel(ShiftsViewModel sVM, ShiftData shiftData, TOUMainViewModel parent)
        {
            // The given ShiftData is shared rather than copied, so every setter below writes
            // straight into the data model's own item.
            _shiftData = shiftData;
            _parent = parent;
            _sVM = sVM;
        }

        /// <summary>
        /// This property represents whether a change was made to the current instance of the ShiftsDataViewModel class.
        /// </summary>
        public bool IsChanged { get; set; }

        /// <summary>
        /// This property represents the ID of a shift.
        /// It is of type int, meaning it can only contain whole numbers.
        /// Whenever the value of this property is changed, it sets the value of the ID field in the internal ShiftData object.
        /// </summary>
        public int ID
        {
            get { return _shiftData.ID; }
            set
            {
                _shiftData.ID = value;
            }
        }

        /// <summary>
        /// This property getter returns a string value representing the name of the shift.
        /// </summary>
        /// <returns>
        /// The string value containing the name of the shift.
        /// </returns>
        public string Name
        {
            get { return _shiftData.Name; }
            set
            {
                // The configuration is flagged as changed before the name is stored, on every
                // assignment, even when the value is unchanged.
                _parent.IsConfigurationChanged = true;
                _shiftData.Name = value;
            }
        }

        /// <summary>
        /// This property represents the color of this shift.
        /// </summary>
        /// <returns>
        /// A color object.
        /// </returns>
        public Color Color
        {
            // The stored colour is a string; a value that ColorConverter cannot parse throws here
            // on every read.
            get { return (Color)ColorConverter.ConvertFromString(_shiftData.Color); }
            set
            {
                _shiftData.Color = value.ToString();
                RaisePropertyChanged("Color");
                _parent.IsConfigurationChanged = true;
            }
        }

        /// <summary>
        /// The StartAt property gets or sets the starting time of the shift as a DateTime object.
        /// </summary>
        /// <returns>
        /// A DateTime object that represents the starting time of the shift.
        /// </returns>
        public DateTime StartAt
        {
            get
            {
                // Only the time of day matters; today's date is added so that DatePicker-style
                // controls and DateTime comparisons can work with it. Overlap checks and sorting
                // depend on every shift sharing this same date.
                var now = DateTime.Now;
                var dateTimeNow = new DateTime(now.Year, now.Month, now.Day, _shiftData.StartAt.Hours, _shiftData.StartAt.Minutes, 0);
                return dateTimeNow;

            }

            set
            {
                // Seconds and the date part of the incoming value are dropped, and the change flag
                // is only raised when the hour or minute actually differ.
                var ts = new TimeSpan(value.Hour, value.Minute, 0);
                if (_shiftData.StartAt != ts)
                {
                    _shiftData.StartAt = ts;
                    _parent.IsConfigurationChanged = true;
                }

            }
        }

        /// <summary>
        /// The Duration property represents the length of time that a 'shift' is active.
        /// </summary>
        /// <value>
        /// The getter converts _shiftData.Duration to string using ToString(). The setter only stores the value if it can be parsed into HoursAndMinutesData format.
        /// </value>
        public string Duration
        {
            get { return _shiftData.Duration.ToString(); }
            set
            {
                // Text that does not parse is silently ignored, so the previous duration is kept
                // and no change is flagged.
                if (HoursAndMinutesData.TryParse(value, out HoursAndMinutesData tsValue))
                {
                    _shiftData.Duration = tsValue;
                    _parent.IsConfigurationChanged = true;
                }
            }
        }

        /// <summary>
        /// This property represents the shift data.
        /// It provides access to an instance of ShiftData class. The setter method sets the _shiftData field with the provided value.
        /// </summary>
        public ShiftData ShiftData
        {
            get
            {
                return _shiftData;
            }
            private set
            {
                _shiftData = value;
            }
        }

        /// <summary>
        /// The IsOverlaped property gets or sets a value indicating whether the shift overlaps with another shift.
        /// </summary>
        public bool IsOverlaped
        {
            get
            {
                return isOverlaped;
            }
            set
            {
                isOverlaped = value;
                // A change in overlap state re-raises StartAt rather than IsOverlaped, so the
                // validation indexer re-evaluates the StartAt column and shows or clears the
                // overlap message.
                RaisePropertyChanged("StartAt");
            }
        }

        /// <summary>
        /// The indexer for the ViewModel. This allows access to read or write values using an index key (string) and also provides validation data for UI controls like TextBoxes in WPF.
        /// </summary>
        /// <param name="name">the name of property being accessed or updated</param>
        /// <returns>error message if any, otherwise null.</returns>
        public override string this[string name]
        {
            get
            {
                string result = null;
                switch (name)
                {
                    case "Name":
                        // Reading the Name error also sets the owning list to valid, whatever the
                        // duplicate check below finds.
                        _sVM.IsValid = true;
                        // A duplicate is another row with the same name and a different ID; this
                        // relies on IDs being unique within the list.
                        foreach (ShiftsDataViewModel shift in _sVM.ShiftList)
                            if (shift.Name == _shiftData.Name && shift.ID != _shiftData.ID)
                                result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_NameCannotBeTheSameToAnother", "Name can not be the same as another record.");
                        break;
                    case "StartAt":
                        if (IsOverlaped)
                        {
                            result = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftTimeOverlapping_Message", "Incorrect Input! There is some time overlapping");
                        }
                        break;
                }
                return result;
            }
        }

        /// <summary>
        /// Checks if the current instance of the ViewModel has any invalid values.
        /// Returns true if there are at least one invalid value and false otherwise
        /// </summary>
        /// <returns>True, if there are any invalid values; else False.</returns>
        public override bool HasInvalidValues()
        {
            // Raising change notifications for each checked property makes bound controls re-query
            // the indexer and refresh their error display.
            foreach (var propertyName in this.GetPropertiesToCheck())
                base.RaisePropertyChanged(propertyName);
            // Names are gathered from the data model rather than from ShiftList, keyed by ID, so a
            // later shift with the same ID overwrites an earlier one.
            var nameDictionary = new System.Collections.Generic.Dictionary<int, string>();
            foreach (var shift in this._parent.DataModel.Shifts.Items)
                nameDictionary[shift.ID] = shift.Name;
            bool nameIsValid = BillingErrorMessagesUtils.AreCollectionNamesValid(this.ID, this.Name, nameDictionary, _parent.ShiftsErrorList);
            return !nameIsValid;
        }

        /// <summary>
        /// This method checks if the current instance of ShiftsDataViewModel overlaps with another given instance.
        /// </summary>
        /// <param name="other">The ShiftsDataViewModel to compare.</param>
        /// <returns>

        /// Returns true if both instances overlap; returns false otherwise.
        /// </returns>
        public bool IsOverlappingWith(ShiftsDataViewModel other)
        {
            if (other == null)
            {
                return false;
            }
            // Duration is formatted by HoursAndMinutesData and parsed back as a TimeSpan; if
            // either string fails to parse, the pair is reported as not overlapping.
            if (TimeSpan.TryParse(this.Duration, out TimeSpan firstDuration))
            {
                var firstStartAt = new DateTime(this.StartAt.Ticks);
                var firstEndAt = this.StartAt + firstDuration;
                if (TimeSpan.TryParse(other.Duration, out TimeSpan secondDuration))
                {
                    var secondStartAt = other.StartAt;
                    var secondEndAt = other.StartAt + secondDuration;

                    // In this first pass, a shift that starts exactly where the other ends is not
                    // an overlap, because the end bounds are compared strictly.
                    var startAtOfFirstInRange = secondStartAt <= firstStartAt && firstStartAt < secondEndAt;
                    var startAtOfSecondInRange = firstStartAt <= secondStartAt && secondStartAt < firstEndAt;
                    if (startAtOfFirstInRange || startAtOfSecondInRange)
                    {
                        return true;
                    }
                    else
                    {
                        // When one shift runs past midnight, the other is moved to the next day so
                        // that a shift after midnight can be compared with it. For example, 22:00
                        // for 4 hours ends on the next day, so a 01:00 shift is tested as 01:00
                        // the following day.
                        if (secondEndAt.Date > firstEndAt.Date) // Case: First starts from today, second starts from tomorrow.
                        {
                            firstStartAt = firstStartAt.AddDays(1);
                            firstEndAt = firstEndAt.AddDays(1);
                        }
                        else if (firstEndAt.Date > secondEndAt.Date)// Case: Second starts from today, first starts from tomorrow.
                        {
                            secondStartAt = secondStartAt.AddDays(1);
                            secondEndAt = secondEndAt.AddDays(1);
                        }
                        startAtOfFirstInRange = secondStartAt < firstStartAt && firstStartAt < secondEndAt;
                        // In this second pass the start comparison is strict, so shifts that start
                        // at the same moment only count as overlapping through the first pass.
                        startAtOfSecondInRange = firstStartAt < secondStartAt && secondStartAt < firstEndAt;
                        if (startAtOfFirstInRange || startAtOfSecondInRange)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }
    }
}
