/*
 * Code-behind for a user control whose content and bindings live in its XAML, and the constructor
 * only builds it.
 */
using FENROBEX.Client.Infrastructure;
using FENROBEX.Client.Infrastructure.Behaviors;
using FENROBEX.Client.OverviewModule.ViewModels;
using FENROBEX.Client.OverviewModule.ViewModels.PQ;
using System.ComponentModel.Composition;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.PQ
{
    public partial class PQModuleView : UserControl
    {
        public PQModuleView()
        {
            InitializeComponent();
        }
    }
}
