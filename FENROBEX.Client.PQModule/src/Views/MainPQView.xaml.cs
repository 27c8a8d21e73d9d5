/*
 * Code-behind for the main power-quality view: it receives its view model through a composition
 * import, makes it the data context, and clears the time range selection whenever the view model
 * raises its before-query event.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.PQModule.ViewModels;
using FENROBEX.CommonUI.CustomControls;

namespace FENROBEX.Client.PQModule.Views
{
    /// <summary>
    /// Interaction logic for MainPQView.xaml
    /// </summary>
    [ViewExport(RegionName = "MainRegion", ViewName = "PQModule")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MainPQView : UserControl
    {
        private MainPQViewModel _viewModel = null;

        public MainPQView()
        {
            InitializeComponent();
        }

        [Import(AllowRecomposition = false)]
        public MainPQViewModel ViewModel
        {
            // Reads DataContext rather than the stored field, so it returns null if the data
            // context is replaced with something that is not a MainPQViewModel.
            get { return this.DataContext as MainPQViewModel; }
            set
            {
                _viewModel = value;
                _viewModel.BeforeRunningQuery += BeforeRunningQuery;
                this.DataContext = value;
            }
        }

        private void BeforeRunningQuery(object sender, EventArgs e)
        {
            try
            {
                // Any exception from clearing the selection is swallowed, so it never reaches the
                // code raising the event.
                timeRangeControl.ClearSelection();
            }
            catch (System.Exception)
            {
            }
        }




    }
}
