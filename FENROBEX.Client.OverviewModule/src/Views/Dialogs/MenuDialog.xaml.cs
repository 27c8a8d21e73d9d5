/*
 * Code-behind for a DevExpress DXWindow dialog. Its constructor does nothing but load the layout
 * defined in the XAML.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для MenuDialog.xaml
    /// </summary>
    public partial class MenuDialog : DXWindow
    {
        public MenuDialog()
        {
            InitializeComponent();
        }
    }
}
