/*
 * Code-behind for a DevExpress DXWindow dialog. Its only constructor loads the XAML-defined layout
 * and adds no logic of its own.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.Dialogs
{
    /// <summary>
    /// Логика взаимодействия для SelectFeederDialog.xaml
    /// </summary>
    public partial class SelectFeederDialog : DXWindow
    {

        public SelectFeederDialog()
        {
            InitializeComponent();
        }
    }
}
