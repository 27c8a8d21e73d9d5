/*
 * Main view of the energy module, tagged with the view name "EnergyModule" and the region name
 * "MainRegion". The non-shared creation policy makes MEF create a fresh instance for each request.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using TelroLor;
using DevExpress.Xpf.Grid;
using DevExpress.Data;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.Infrastructure.Behaviors;

namespace FENROBEX.Client.EnergyModule.View
{
    /// <summary>
    /// MainEnergyView.xaml
    /// </summary>
    [ViewExport(ViewName = "EnergyModule", RegionName = "MainRegion")]
    [PartCreationPolicy(CreationPolicy.NonShared)]
    public partial class MainEnergyView : UserControl
    {
        /// <summary>
        /// The imported view model is stored as the DataContext, so the XAML bindings resolve
        /// against it. The getter returns null if the DataContext holds any other type.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public MainEnergyViewModel ViewModel { get { return this.DataContext as MainEnergyViewModel; } set { this.DataContext = value; } }

        public MainEnergyView()
        {
            InitializeComponent();
        }
    }
}
