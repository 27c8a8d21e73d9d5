/*
 * Hosts a day clock that shows the day's tariff pieces and lets the user rebuild them through a
 * dialog. Dependency properties feed the control: DayParts is drawn onto the clock once the
 * control loads, WeekDays fills the label and IsEditable is pushed to the clock. The edit click
 * needs at least one tariff. It opens the dialog on a new list built from DayParts, and on apply
 * it rebuilds the clock, replaces DayParts and notifies the DaySetViewModel. Clock change events
 * are re-raised as OnDataChanged.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.View.Dialogs;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;
using FENROBEX.Client.SystemModule.Views.Dialogs.TOU;
using FENROBEX.Client.SystemModule.Views.UserControls.TOU.Clock;
using FENROBEX.Data.TOU.Item;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// Interaction logic for DaysSetView.xaml
    /// </summary>
    public partial class DaysSetView : UserControl
    {
        public List<TariffData> TariffDataList
        {
            get { return (List<TariffData>)GetValue(TariffDataListProperty); }
            set { SetValue(TariffDataListProperty, value); }
        }

        /// <summary>
        /// Holds the tariffs available to the edit dialog; when this is null or empty, the edit
        /// click shows a warning and returns without opening the dialog.
        /// </summary>
        public static readonly DependencyProperty TariffDataListProperty =
           DependencyProperty.Register("TariffDataList", typeof(List<TariffData>), typeof(DaysSetView), new PropertyMetadata(null, IsTariffDataListPropertyChanged));

        private static void IsTariffDataListPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var test = ((DaysSetView)obj).DayParts;
        }



        public bool IsEditable
        {
            get { return (bool)GetValue(IsEditableProperty); }
            set { SetValue(IsEditableProperty, value); }
        }

        /// <summary>
        /// Defaults to true, and each change is copied onto DayClock.IsEditable, so the clock
        /// follows this property instead of being bound to it.
        /// </summary>
        public static readonly DependencyProperty IsEditableProperty =
           DependencyProperty.Register("IsEditable", typeof(bool), typeof(DaysSetView), new PropertyMetadata(true, IsEditablePropertyChanged));

        private static void IsEditablePropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((DaysSetView)obj).DayClock.IsEditable = (bool)e.NewValue;
        }


        public String WeekDays
        {
            get { return (string)GetValue(WeekDaysProperty); }
            set { SetValue(WeekDaysProperty, value); }
        }

        public static readonly DependencyProperty WeekDaysProperty =
           DependencyProperty.Register("WeekDays", typeof(string), typeof(DaysSetView), new PropertyMetadata(string.Empty, IsWeekDaysPropertyChanged));

        private static void IsWeekDaysPropertyChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            ((DaysSetView)obj).LabelWeekDays.Content = (string)e.NewValue;
        }


        public List<DayPartData> DayParts
        {
            get { return (List<DayPartData>)GetValue(DayPartsProperty); }
            set { SetValue(DayPartsProperty, value); }
        }
        
        /// <summary>
        /// Registered without a change callback, so assigning DayParts does not redraw the clock;
        /// the clock is filled in the Loaded handler and rebuilt in OnApplyChanges.
        /// </summary>
        public static readonly DependencyProperty DayPartsProperty =
            DependencyProperty.Register("DayParts", typeof(List<DayPartData>), typeof(DaysSetView), new PropertyMetadata(null));
        
        public delegate void DataChangedHandler(object obj, EventArgs e);
        public event DataChangedHandler OnDataChanged;
        /// <summary>
        /// Re-raises the event with this view as sender, whatever sender was passed in, so
        /// listeners see the DaysSetView rather than the clock.
        /// </summary>
        protected void DataChanged(object obj, EventArgs e)
        {
            if (OnDataChanged != null)
                OnDataChanged(this, e);
        }
        
        public ucDayClock Clock
        {
            get { return DayClock; }
            set { DayClock = value; }
        }
        
        public DaysSetView()
        {
            InitializeComponent();

            DayClock.OnDataChanged += DayClock_OnDataChanged;
        }

        /// <summary>
        /// Draws one clock piece per stored part, using that part's own start, end and tariff.
        /// </summary>
        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            foreach (DayPartData piece in DayParts)
            {
                DayClock.AddNewPiece(piece.Start, piece.End, piece.Tariff);
            }
        }

        private void ControlGrid_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            var rowHeight = ControlGrid.RowDefinitions[0].ActualHeight;
            var colWidth = ControlGrid.ColumnDefinitions[0].ActualWidth;

            // Sizes the clock to the shorter side of the first grid cell so the round clock fits
            // it; for example, a row 200 high and a column 300 wide give a width of 200.
            Clock.Width = Math.Min(rowHeight, colWidth);
        }

        private void DayClock_OnDataChanged(object sender, EventArgs e)
        {
            DataChanged(sender, e);
        }

        private void DayClock_OnEditClicked(object obj, System.Windows.Input.MouseButtonEventArgs e)
        {
            if (TariffDataList == null || TariffDataList.Count < 1)
            {
                // The warning goes through the application dispatcher so that the modal window is
                // shown on the UI thread.
                Application.Current.Dispatcher.Invoke(() =>
                {
                    MessageWindow messageBox = new MessageWindow("Warning", "Add Tariffs before configure day part!", MessageWindowButtonType.OK);
                    messageBox.ShowDialog();
                });
                return;
            }

            try
            {
                var shifts = (DataContext as DaySetViewModel).DataContainer;
                AddNewDayStructureDialog window = new AddNewDayStructureDialog();

                List<DayPartData> innerDayPartdataList = new List<DayPartData>();

                // The dialog gets new DayPartData objects built from DayParts rather than the
                // DayParts list itself, so the bound list is only replaced when changes are
                // applied.
                foreach (var item in DayParts)
                {
                    innerDayPartdataList.Add(new DayPartData(item));
                }

                AddNewDayStructureDialogViewModel dialogViewModel = new AddNewDayStructureDialogViewModel(shifts);
                // OnApplyChanges is the only path back from the dialog, and it removes this
                // subscription itself once it has run.
                dialogViewModel.ApplyConfiguration += OnApplyChanges;
                window.DataContext = dialogViewModel;


                window.InitWindow(innerDayPartdataList);
                window.ShowDialog();
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Rebuilds the day from the dialog's selection: each part ends where the next one starts,
        /// and the last part runs to HoursAndMinutesData.Last.
        /// </summary>
        private void OnApplyChanges(object sender, EventArgs e)
        {
            var model = sender as AddNewDayStructureDialogViewModel;

            DayClock.ClearDayParts();

            if (model.SelectedDayPartDataList.Count > 0)
            {
                // The loop stops one short of the end because each piece takes its end from the
                // following item. For example, starts of 00:00, 08:00 and 18:00 give 00:00-08:00
                // and 08:00-18:00 here, and 18:00 to the day end below.
                for (int i = 0; i < model.SelectedDayPartDataList.Count - 1; i++)
                {
                    var item = model.SelectedDayPartDataList[i];
                    var nextItem = model.SelectedDayPartDataList[i + 1];

                    DayClock.AddNewPiece(item.Start, nextItem.Start, item.Tariff);
                    // End is written back into the selected item so that the list stored as
                    // DayParts carries the same boundaries the clock draws.
                    item.End = nextItem.Start;
                }
                var lastItem = model.SelectedDayPartDataList.Last();
                DayClock.AddNewPiece(lastItem.Start, HoursAndMinutesData.Last, lastItem.Tariff);
                lastItem.End = HoursAndMinutesData.Last;
            }

            DayParts = model.SelectedDayPartDataList;

            // After unsubscribing, one dialog opening can apply to this view at most once; the
            // view model is then told that the day set changed.
            model.ApplyConfiguration -= OnApplyChanges;

            (DataContext as DaySetViewModel).DaySetChanged(true);
        }
    }    
}
