/*
 * WPF user control code-behind whose constructor only loads its XAML through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.CustomControls.ParametersSelection
{
    public partial class ItemsGroupViewComtrade : UserControl
    {
        public ItemsGroupViewComtrade()
        {
            InitializeComponent();
        }
    }
}
