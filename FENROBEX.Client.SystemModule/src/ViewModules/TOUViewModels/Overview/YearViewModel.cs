/*
 * Builds the calendar overview for one year by creating a MonthViewModel for each MonthData in
 * YearData.Items, in the same order. Each month in turn builds its own day cells, so the whole
 * tree of year, months and days is created eagerly in this constructor. The data model and the
 * calendar mode are passed unchanged to every month. Because of that, all months share the same
 * billing week start and the same choice between tariff and plan data.
 */
using FENROBEX.Client.SystemModule.Data.TOU;
using FENROBEX.Client.SystemModule.Data.TOU.Calendar;
using FENROBEX.Data.TOU.Enums;
using System.Collections.ObjectModel;

namespace FENROBEX.Client.SystemModule.ViewModules.TOUViewModels.Overview
{
    /// <summary>
    /// The view model used for year
    /// </summary>
    public class YearViewModel : ViewModelBase
    {
        ////--------------------------------------------------------------------------------------------------------
        private readonly DataModel _DataModel;
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// The contents of MonthViewModel for each month of the year.
        /// There are 12 months in a year.
        /// </summary>
        public ObservableCollection<MonthViewModel> Items
        { 
            get;
            private set; 
        }
        ////--------------------------------------------------------------------------------------------------------
        /// <summary>
        /// A reference to the YearData from the data model
        /// </summary>
        public YearData YearData
        {
            get; 
            private set;
        }

        #region Calendar specific
        ////--------------------------------------------------------------------------------------------------------
        public CalendarMode CalendarMode
        {
            get;
            private set;
        }
        #endregion
        ////--------------------------------------------------------------------------------------------------------
        public YearViewModel(DataModel dataModel, YearData yearData, CalendarMode calendarMode)
        {
            ////--------------------------------------------------------------------------------------------------------
            _DataModel = dataModel;
            YearData = yearData;
            CalendarMode = calendarMode;
            // The number of months follows YearData.Items; the constructor itself does not enforce
            // twelve.
            Items = new ObservableCollection<MonthViewModel>();

            ////--------------------------------------------------------------------------------------------------------
            foreach (MonthData item in YearData.Items)
            {
                // Each MonthViewModel reads the billing week start from the data model during its
                // own construction.
                Items.Add(new MonthViewModel(_DataModel, item, calendarMode));
            }
        }
    }
}
