/*
 * Code-behind for a user control defined entirely in XAML, with no logic beyond building its
 * content.
 */
using FENROBEX.Client.Infrastructure;
using FENROBEX.Client.Infrastructure.Behaviors;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.PQ
{
    public partial class SystemFaultsView : UserControl
    {
        public SystemFaultsView()
        {
            InitializeComponent();
        }
    }
}
