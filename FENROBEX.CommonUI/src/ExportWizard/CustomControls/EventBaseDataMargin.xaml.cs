/*
 * Code-behind for an export-wizard user control whose constructor only loads the layout declared
 * in its XAML.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    /// <summary>
    /// Interaction logic for EventBaseDataMargin.xaml
    /// </summary>
    public partial class EventBaseDataMargin : UserControl
    {
        public EventBaseDataMargin()
        {
            InitializeComponent();
        }
    }
}
