/*
 * Main investigation view, tagged through ViewExport for the region "MainRegion" under the name
 * "InvestigationModule". The non-shared creation policy makes composition build a fresh instance
 * for each request, and its view model arrives through a composition import.
 */
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Investigation.ViewModels;
using FENROBEX.Client.Infrastructure.Behaviors;


namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for MainInvestigationView.xaml
    /// </summary>
    [ViewExport(RegionName = "MainRegion", ViewName = "InvestigationModule")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MainInvestigationView : System.Windows.Controls.UserControl
    {
        public MainInvestigationView()
        {
            InitializeComponent();
        } //MainInvestigationView


        /// <summary>
        /// Filled once during composition; with recomposition off, later catalog changes do not
        /// replace the view model.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public MainInvestigationViewModel ViewModel
        {
            // Reads back through DataContext, so it yields null whenever DataContext holds some
            // other type.
            get { return DataContext as MainInvestigationViewModel; }
            set
            {
                DataContext = value;
            }
        }//ViewModel

    }
}
