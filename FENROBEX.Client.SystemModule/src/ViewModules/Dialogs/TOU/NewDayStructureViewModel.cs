/*
 * Edits the list of day parts in a time-of-use day structure, each holding a start time and a
 * tariff. After each toolbar add or remove, the list is sorted by start text, each part's end is
 * set to the next part's start with the last ending at 24:00, and IDs are renumbered from 1.
 * Changes are reported to listeners through OnChanged. A part added from the toolbar gets the
 * first free hour as its start, or failing that a free minute counted from midnight.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using FENROBEX.Client.Infrastructers.Commands;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.CommonUI.Data;
using FENROBEX.Data.TOU.Item;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    public class NewDayStructureViewModel : DayStructureBaseViewModel
    {
        private HoursAndMinutesData _startAt;

        public NewDayStructureViewModel(DataModel dataModel) : base(dataModel)
        {
            // Remove is enabled only while a part is selected.
            ToolBarValuesCommands = new List<ICommand>
			{
				new ToolbarCommand(AddDayStructureValues, null, ToolbarButtonType.Add),
				new ToolbarCommand(RemoveDayStructureValue, () => DayStructureValueSelected != null, ToolbarButtonType.Remove)
			};
        }

        public List<DayPartData> DayData { get; set; }
        public List<TariffData> TariffList => _dataModel.Tariffs.Items;

        public IEnumerable<ICommand> ToolBarValuesCommands { get; protected set; }

        public event ChangedHandler OnChanged;

        /// <summary>
        /// The new part takes the first free ID, a free start time and the first tariff of the data
        /// model; First() throws when there are no tariffs.
        /// </summary>
        private void AddDayStructureValues()
        {
            var id = GetFirstAvailableID();
            var time = FindAvailiableTime();

            HoursAndMinutesData HAM = new HoursAndMinutesData(time.Hours, time.Minutes);

            var item = new DayStructureValueDataViewModel(id, HAM, _dataModel.Tariffs.Items.First(), this);
            DayStructureList.Add(item);
            SortDayStructDataCollection();
            FireChanges(this);
        }

        private void RemoveDayStructureValue()
        {
            DayStructureList.Remove(DayStructureValueSelected);
            SortDayStructDataCollection();
            FireChanges(this);
        }

        /// <summary>
        /// First pass probes hours 0, 1, 2 and so on, one step per existing part, and returns the
        /// first hour no part starts in; with parts at 00:00 and 01:30 it ends the loop at 2h and
        /// returns 02:00 below. An empty list returns 00:00.
        /// </summary>
        private TimeSpan FindAvailiableTime()
        {
            TimeSpan time = new TimeSpan(0, 0, 0);
            foreach (var item in DayStructureList)
            {
                item.GetStartTime();
                if (DayStructureList.Any(x => x.GetStartTime().Hours == time.Hours))
                {
                    time = time.Add(new TimeSpan(1, 0, 0));
                }
                else
                {
                    return time;
                }
            }

            if (DayStructureList.Any(x => x.GetStartTime().Hours == time.Hours) == false)
                return time;
            else
                time = new TimeSpan(0, 0, 0);
            // Second pass, used only when the probed hours are all taken, steps one minute at a
            // time from 00:00 while some part starts at exactly that hour and minute.
            foreach (var item in DayStructureList)
            {
                item.GetStartTime();
                if (DayStructureList.Any(x => x.GetStartTime().Hours == time.Hours && x.GetStartTime().Minutes == time.Minutes))
                {
                    try
                    {
                        time = time.Add(new TimeSpan(0, 1, 0));
                        continue;
                    }
                    catch (Exception)
                    {
                        continue;
                    }

                }

                return time;
            }

            return time;
        }

        /// <summary>
        /// Compares the given time with each part's StartAt converted to HoursAndMinutesData; on
        /// the first match it shows a warning and stops.
        /// </summary>
        public bool HasDuplicateParts(HoursAndMinutesData time)
        {
            var isDuplicated = false;

            foreach (var item in DayStructureList)
            {
                if (time.Equals(new HoursAndMinutesData(item.StartAt)))
                {
                    var title = TranslationManager.Instance.TranslateOrSetDefault(
                            "System_TOU_AddNewDayStructure_WarningTitle", "Warning");
                    var message = TranslationManager.Instance.TranslateOrSetDefault(
                        "System_TOU_AddNewDayStructure_WarningMessage", "Same day part has allready configured...");
                    ShowMessage(title, message);
                    isDuplicated = true;

                    break;
                }
            }

            return isDuplicated;
        }

        /// <summary>
        /// Linear probe from 1: with IDs 1, 2 and 4 it returns 3.
        /// </summary>
        public int GetFirstAvailableID()
        {
            int id = 1;

            while (DayStructureList.Any(item => item.ID == id))
                id++;

            return id;
        }

        public void SortDayStructDataCollection()
        {
            var tempList = DayStructureList.ToList();
            // Order comes from comparing the StartAt strings, not numeric times.
            tempList.Sort((x, y) => string.Compare(x.StartAt, y.StartAt));

            // With starts 00:00, 08:00 and 20:00 the ends become 08:00, 20:00 and 24:00.
            for (int i = 0; i < tempList.Count - 1; i++)
            {
                tempList[i].DayPartData.End = tempList[i + 1].DayPartData.Start;
            }

            if (tempList.Count > 0)
                tempList.Last().DayPartData.End = new HoursAndMinutesData(24, 0);

            // Replaces the collection instance rather than reordering it in place, then renumbers
            // IDs in the sorted order.
            DayStructureList = new RangeObservableCollection<DayStructureValueDataViewModel>(tempList);
            ReWriteIDs();

            RaisePropertyChanged(() => DayStructureList);
        }

        private void ReWriteIDs()
        {
            int counter = 1;
            foreach (var item in DayStructureList)
            {
                item.ID = counter;
                counter++;
            }
        }

        /// <summary>
        /// Unlike the toolbar add, this neither sorts nor recalculates end times.
        /// </summary>
        public void AddDayStructureValues(DayPartData dayPartData)
        {
            var newStructDayDataVM = new DayStructureValueDataViewModel(GetFirstAvailableID(),
                dayPartData, this);
            DayStructureList.Add(newStructDayDataVM);
            RaisePropertyChanged("StructureDayList");
        }

        /// <summary>
        /// Invokes OnChanged directly with the given sender and null event arguments.
        /// </summary>
        public void FireChanges(object obj)
        {
            OnChanged(obj, null);
        }

        public delegate void ChangedHandler(object obj, EventArgs e);
    }
}
