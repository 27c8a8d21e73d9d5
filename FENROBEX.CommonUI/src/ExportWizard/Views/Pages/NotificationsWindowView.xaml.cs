/*
 * Code-behind for a WPF user control whose constructor only builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    /// <summary>
    /// Interaction logic for NotificationsWindowView.xaml
    /// </summary>
    public partial class NotificationsWindowView : UserControl
    {
        public NotificationsWindowView()
        {
            InitializeComponent();
        }
    }
}
