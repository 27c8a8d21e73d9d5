/*
 * Code-behind whose constructor only calls InitializeComponent to load the control's XAML; it adds
 * no logic of its own.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.CustomControls.ParametersSelection
{
    /// <summary>
    /// Interaction logic for ItemsGroupViewData.xaml
    /// </summary>
    public partial class ItemsGroupViewData : UserControl
    {
        public ItemsGroupViewData()
        {
            InitializeComponent();
        }
    }
}
