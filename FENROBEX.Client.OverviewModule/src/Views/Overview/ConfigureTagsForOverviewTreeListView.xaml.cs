/*
 * Code-behind for a DevExpress DXWindow whose layout lives entirely in its XAML.
 */
using DevExpress.Xpf.Core;
using FENROBEX.Client.OverviewModule.ViewModels.Overview;
using System.ComponentModel.Composition;

namespace FENROBEX.Client.OverviewModule.Views.Overview
{
    /// <summary>
    /// Interaction logic for ConfigureTagsForOverviewTreeListView.xaml
    /// </summary>
    public partial class ConfigureTagsForOverviewTreeListView : DXWindow
    {
        public ConfigureTagsForOverviewTreeListView()
        {
            // Builds the XAML-defined controls, so it must run before any of them is touched.
            InitializeComponent();
        }
    }
}
