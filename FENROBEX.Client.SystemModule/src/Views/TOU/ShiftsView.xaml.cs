/*
 * Validates the cells of a shift grid as the user edits them. Time cells must read hh:mm and be no
 * later than 24:00. A start time is checked for overlap with its neighbouring shifts, with the
 * last row wrapping round to the first. A duration is written into its shift and rejected when all
 * shifts together exceed 24 hours, and a name must not be empty. A failure marks the cell invalid,
 * and most checks also clear the IsValid flag on ShiftsViewModel.
 */
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Translator;
using System;
using System.Windows.Controls;


namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// Interaction logic for ShiftsView.xaml
    /// </summary>
    public partial class ShiftsView : UserControl
    {
        public ShiftsView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns false and flags the cell when the value is not two colon-separated integers or
        /// is out of range; for example, "7:05" and "24:00" pass, while "24:30", "12:60" and "1230"
        /// fail.
        /// </summary>
        private bool OnTimeValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            string[] strs = null;
            if (e.Value != null)
            {
                strs = ((string)e.Value).Split(':');
            }

            if (strs == null || strs.Length != 2 || !int.TryParse(strs[0], out int hour) || !int.TryParse(strs[1], out int min))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                (DataContext as ShiftsViewModel).IsValid = false;
                e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTimeFormat_Message", "Incorrect Input. Please enter the following format for time: hh:mm");
                return false;
            }

            // An hour of 24 is accepted only with zero minutes, so a time can reach exactly the
            // end of the day but not go past it.
            if (hour > 24 || min > 59 || (hour == 24 && min > 0))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                (DataContext as ShiftsViewModel).IsValid = false;
                e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_IncorrectTimeFormat_Message", "Incorrect Input. Please enter the following format for time: hh:mm");
                return false;
            }

            return true;
        }

        private void StartAtValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            var overlappingText = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftTimeOverlapping_Message", "Incorrect Input! There is some time overlapping");
            var model = this.DataContext as ShiftsViewModel;
            var list = model.ShiftList;
            var item = e.Row as ShiftsDataViewModel;
            var index = model.ShiftList.IndexOf(item);
            ShiftsDataViewModel prevItem = null;
            ShiftsDataViewModel nextItem = null;

            // Neighbours are found by list position. The first row has no previous shift, so
            // prevItem stays null, while the last row's next shift is the first row. With three
            // shifts, editing row 2 compares it with rows 1 and 0.
            if (index > 0)
            {
                prevItem = model.ShiftList[index - 1];
            }
            if (index < model.ShiftList.Count - 1)
            {
                nextItem = model.ShiftList[index + 1];
            }
            else if (index == model.ShiftList.Count - 1)
            {
                nextItem = model.ShiftList[0];
            }

            // An overlap marks the cell invalid with the Default error type and no message; unlike
            // the other checks, this one leaves the model's IsValid unchanged.
            if (item.IsOverlappingWith(prevItem) || item.IsOverlappingWith(nextItem))
            {
                e.IsValid = false;
                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Default;
                return;
            }
        }

        private void DurationValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            // Format and range are checked first, so the parse below repeats work that is already
            // known to succeed.
            if (!OnTimeValidate(sender, e))
            {
                return;
            }

            var model = this.DataContext as ShiftsViewModel;
            var list = model.ShiftList;
            var item = (e.Row as ShiftsDataViewModel).ShiftData;
            
            string[] strs = null;

            if (e.Value != null)
            {
                strs = ((string)e.Value).Split(':');
            }

            if (strs != null && strs.Length == 2 && int.TryParse(strs[0], out int hour) && int.TryParse(strs[1], out int min))
            {
                var oldTime = item.StartAt;
                var duration = new TimeSpan(hour, min, 0);
                // The new duration is stored on the shift before the totals are calculated, so
                // CalculateTotalMinutesAndHour includes it in the sum.
                item.Duration = new FENROBEX.Data.TOU.Item.HoursAndMinutesData(hour, min);

                int totalHoursOfShifts = 0;
                int totalMinsOfShifts = 0;

                model.CalculateTotalMinutesAndHour(ref totalHoursOfShifts, ref totalMinsOfShifts);
                // Minutes are added as a TimeSpan, so minutes past 60 still count. Totals of 23
                // hours and 90 minutes make 24:30, which exceeds 24 hours and is rejected, while
                // exactly 24:00 passes.
                if(TimeSpan.FromHours(totalHoursOfShifts) + TimeSpan.FromMinutes(totalMinsOfShifts) > TimeSpan.FromHours(24))
                {
                    e.IsValid = false;
                    e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Default;
                    e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_ShiftsTab_WarningMessage", "The shift is more than 24 hours");
                    model.IsValid = false;
                    return;
                }
            }
        }

        private void OnNameValidate(object sender, DevExpress.Xpf.Grid.GridCellValidationEventArgs e)
        {
            string str = "";

            if (e.Value != null)
            {
                str = (string)e.Value;
            }

            // Only null or empty text is rejected, so a name made of spaces passes. On rejection
            // the empty name is still written to the selected shift before the model rechecks its
            // values.
            if (str == null || str == "")
            {
                e.IsValid = false;
                var model = (this.DataContext as ShiftsViewModel);
                model.ShiftSelected.Name = str;

                model.HasInvalidValues();
                model.IsValid = false;

                e.ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical;
                e.ErrorContent = TranslationManager.Instance.TranslateOrSetDefault("System_TOU_EmptyName_Message", "Incorrect Input. Name field can't be empty");
                return;
            }
        }
    }
}
