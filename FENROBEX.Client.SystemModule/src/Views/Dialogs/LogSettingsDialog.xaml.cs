/*
 * Code-behind for the log settings dialog; the constructor only builds the markup-defined layout,
 * and there is no other logic.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for LogFilterDialog.xaml
    /// </summary>
    public partial class LogSettingsDialog
    {
        public LogSettingsDialog()
        {
            InitializeComponent(); 
        }
    }
}
