/*
 * Code-behind for SelectComponentDialog, a DevExpress window that only loads the layout defined in
 * its XAML.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for SelectComponentDialog.xaml
    /// </summary>
    public partial class SelectComponentDialog : DXWindow
    {
        public SelectComponentDialog()
        {
            this.InitializeComponent();
        }
    }
}
