/*
 * Defines the schedule's main view, exported under Globals.MainModuleName for the MainRegion and
 * created anew for each request; MEF imports its view model once, and the view keeps it as its
 * DataContext.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.Schedule.ViewModels;

namespace FENROBEX.Client.Schedule.Views
{
    [ViewExport(ViewName = Globals.MainModuleName, RegionName = "MainRegion")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class ScheduleMainView : UserControl
    {
        public ScheduleMainView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The getter returns null whenever DataContext holds anything other than a
        /// ScheduleMainViewModel.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public ScheduleMainViewModel ViewModel
        {
            get { return DataContext as ScheduleMainViewModel; }
            set { DataContext = value; }
        }
    }
}
