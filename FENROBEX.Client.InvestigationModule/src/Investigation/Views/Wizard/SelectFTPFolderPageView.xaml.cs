/*
 * Code-behind for a wizard page control, holding no logic of its own beyond construction.
 */
using DevExpress.Xpf.Grid;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectFTPFolderPageView.xaml
    /// </summary>
    public partial class SelectFTPFolderPageView : UserControl
    {
        public SelectFTPFolderPageView()
        {
            // Loads the XAML-declared elements before the control is used.
            InitializeComponent();
        }
    }
}
