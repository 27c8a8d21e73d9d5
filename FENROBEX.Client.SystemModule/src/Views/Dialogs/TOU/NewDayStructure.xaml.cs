using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using DevExpress.Xpf.Grid;

using FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock;
using FENROBEX.Translator;
using Item = FENROBEX.Data.TOU.Item;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for NewDayStructure.xaml
    /// </summary>
    public partial class NewDayStructure : UserControl
    {
        /// <summary>Indicates that the data within the grid is changed from code and there's no need
        /// to handle the ChildrenCollectionChanged event </summary>
        private bool _OnInitialize;
        /// <summary>Indicates if the top-left most cell is still not edited </summary>
        private bool _DataChanged;

        public NewDayStructure()
        {
            InitializeComponent();
            // _OnInitialize is true only while SetClock is redrawing the clock from code.
            _OnInitialize = false;
            _DataChanged = false;

            // The clock is display-only here; periods are edited in the grid.
            DayClock.IsEditable = false;
        }

        // initialize the new day structure from one list of day parts
        public void InitWindow(List<Item.DayPartData> dayParts)
        {
            // DataContext must already be a NewDayStructureViewModel, because it is used before
            // the null check below.
            NewDayStructureViewModel newDayStructureVM = this.DataContext as NewDayStructureViewModel;
            foreach (Item.DayPartData dp in dayParts)
            {
                // adding the day structure to the view-model (this would also add it to the day clock)
                newDayStructureVM.AddDayStructureValues(dp);
            }

            // assign the currently selected day structure as the day structure (avoid exceptions when trying to save it)
            newDayStructureVM.DayData = dayParts;

            // add binding for updating the clock
            if (newDayStructureVM != null)
            {
                // Each call to InitWindow adds another OnChanged handler, so the clock is then
                // redrawn once per call.
                newDayStructureVM.OnChanged += DayStructure_OnChanged;
            }

            DayClock.IsEditable = false;

            // draws the clock directly
            SetClock();

        }

        private void SetClock()
        {
            _OnInitialize = true;
            // j counts the drawn periods but is not read afterwards.
            int j = 1;
            DayClock.ClearDayParts();

            // set the clock
            foreach (var day_part in (this.DataContext as NewDayStructureViewModel).DayStructureList)
            {
                var day_part_obj = day_part.DayPartData;
                DayClock.AddNewPiece(day_part_obj.Start, day_part_obj.End, day_part_obj.Tariff);
                j += 1;
            }
            _OnInitialize = false;
        }

        private void DayStructure_OnChanged(object obj, EventArgs e)
        {
            NewDayStructureViewModel thisViewModel = this.DataContext as NewDayStructureViewModel;
            DayClock.ClearDayParts();

            // Each period ends where the next one starts. For example, starts 00:00, 07:00 and
            // 22:00 give the pieces 00:00–07:00 and 07:00–22:00, and the last piece 22:00–end of
            // day is added below.
            for (int i = 0; i < thisViewModel.DayStructureList.Count - 1; i++)
            {
                DayStructureValueDataViewModel dayStructValue = thisViewModel.DayStructureList[i];
                DayStructureValueDataViewModel nextDayStructValue = thisViewModel.DayStructureList[i + 1];
                DayClock.AddNewPiece(dayStructValue.GetStartTime(), nextDayStructValue.GetStartTime(), dayStructValue.Tariff);
            }

            // An empty list draws nothing; the guard keeps Last() from throwing.
            if (thisViewModel.DayStructureList.Count > 0)
            {
                DayStructureValueDataViewModel lastDayStructValue = thisViewModel.DayStructureList.Last();
                // The last period always runs to HoursAndMinutesData.Last, so together the pieces
                // cover the rest of the day.
                DayClock.AddNewPiece(lastDayStructValue.GetStartTime(), Item.HoursAndMinutesData.Last, lastDayStructValue.Tariff);
            }

        }

        /// <summary>
        /// Validating the entered time in the time column. If the entered value can't be
        /// converted to time, it's incorrect.
        /// </summary>
        private void OnTimeValidate(object sender, GridCellValidationEventArgs e)
        {
            TimeSpan time_span;
            // TryParse accepts more formats than hh:mm, for example "7" or "1.02:00". Any value
            // that parses is allowed through.
            if (!TimeSpan.TryParse((string)e.Value, out time_span))
            {
                e.IsValid = false;
                // A critical error keeps the cell invalid until the input parses.
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTimeFormat_Message", "Incorrect Input! Please enter time in the following format: hh:mm");
            }


        }



    }
}
