/*
 * Main-region view for the overview module; MEF creates a new instance per request and injects its
 * view model.
 */
using System.ComponentModel.Composition;
using System.Windows.Controls;

using Microsoft.Practices.Prism.Regions;
using FENROBEX.Client.Infrastructure;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.OverviewModule.Properties;
using FENROBEX.Client.OverviewModule.ViewModels;

namespace FENROBEX.Client.OverviewModule.Views
{
    [ViewExport(RegionName = "MainRegion", ViewName = Globals.ModuleName)]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class OverviewMainView : UserControl
    {
        public OverviewMainView()
        {
            InitializeComponent();
        }
        
        /// <summary>
        /// MEF sets this once during composition, and with recomposition off it is not replaced
        /// afterwards.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public OverviewMainViewModule ViewModel
        {
            // Yields null if DataContext is unset or holds another type.
            get { return (DataContext as OverviewMainViewModule); }
            set { DataContext = value; }
        }
    }
}
