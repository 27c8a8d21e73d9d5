using FENROBEX.Data.TOU.Item;
using System;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    /// <summary>
    /// Representation of diarystructure vaue in the observablecollection
    /// </summary>
    public class DayStructureValueDataViewModel
    {
        DayPartData _dayStructureValueData;

        /// <summary>
        /// Constucotor used to create a day structure value data object
        /// </summary>
        /// <param name="id"></param>
        /// <param name="startTime"></param>
        /// <param name="tarrifData"></param>
        public DayStructureValueDataViewModel(int id, HoursAndMinutesData startTime, TariffData tarrifData, NewDayStructureViewModel vmParent)
        {
            // A new row runs from the given start to HoursAndMinutesData.Last; the end is not set
            // here.
            _dayStructureValueData = new DayPartData(startTime, HoursAndMinutesData.Last, tarrifData);
            ID = id;
            this.Parent = vmParent;
        }

        /// <summary>
        /// Constucotor used to create a day structure value data object
        /// </summary>
        /// <param name="id">the id=rowIncrement</param>
        /// <param name="dayPartData">New DayPartData Data</param>
        public DayStructureValueDataViewModel(int id, DayPartData dayPartData, NewDayStructureViewModel vmParent)
        {
            _dayStructureValueData = dayPartData;
            ID = id;
            this.Parent = vmParent;
        }

        /// <summary>
        /// The id of the daystructure viewmodel
        /// </summary>
        public int ID { get; set; }

        /// <summary>
        /// Start time of the daystructure value
        /// </summary>
        public string StartAt
        {
            get
            {
                return _dayStructureValueData.Start.ToString();
            }
            // A start time already used by another part is dropped silently. An accepted change
            // re-sorts the rows before notifying, so listeners see the new order.
            set
            {
                HoursAndMinutesData HoursAndMinutesDataOriginal = _dayStructureValueData.Start;
                try
                {
                    HoursAndMinutesData newHoursAndMinutes = new HoursAndMinutesData(value);
                    if (Parent.HasDuplicateParts(newHoursAndMinutes))
                    {
                        _dayStructureValueData.Start = HoursAndMinutesDataOriginal;
                    }
                    else
                    {
                        _dayStructureValueData.Start = newHoursAndMinutes;
                        Parent.SortDayStructDataCollection();
                        Parent.FireChanges(this);
                    }
                }
                catch (Exception)
                {
                    // Parsing failed: writes the old text back through this setter; it parses
                    // again and reaches the duplicate check, which keeps the original start as
                    // long as that start also counts as a duplicate.
                    StartAt = HoursAndMinutesDataOriginal.ToString();
                }
            }
        }

        /// <summary>
        /// The tarrif of the day structure viewmodel
        /// </summary>
        public TariffData Tariff
        {
            get
            {
                return _dayStructureValueData.Tariff;
            }
            set
            {
                _dayStructureValueData.Tariff = value;
                // Tariff changes notify the parent without re-sorting, since the order depends
                // only on start times.
                Parent.FireChanges(this);
            }
        }

        /// <summary>
        /// Get the parent view model
        /// </summary>
        public NewDayStructureViewModel Parent { get; private set; }

        /// <summary>
        /// the day part data object
        /// </summary>
        public DayPartData DayPartData
        {
            get { return _dayStructureValueData; }
            private set { _dayStructureValueData = value; }
        }

        /// <summary>
        /// get the startime
        /// </summary>
        /// <returns></returns>
        public HoursAndMinutesData GetStartTime()
        {
            return _dayStructureValueData.Start;
        }
    }
}
