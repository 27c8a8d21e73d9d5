/*
 * Code-behind for the custom dashboard control. It only loads its XAML markup, so layout and
 * bindings live entirely in that markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.ComponentModel.Composition;
using FENROBEX.Client.EnergyModule.ViewModel;
using FENROBEX.Client.Infrastructure.Behaviors;
using System.Windows.Controls.Primitives;


namespace FENROBEX.Client.EnergyModule.View
{
    /// <summary>
    /// CustomDashboard.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDashboard : UserControl
    {
        public CustomDashboard()
        {
            InitializeComponent();
        }

    }
}
