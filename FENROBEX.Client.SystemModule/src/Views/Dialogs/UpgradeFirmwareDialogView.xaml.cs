/*
 * Code-behind for the firmware upgrade dialog view; its constructor only loads the markup-defined
 * layout.
 */
using System.Windows;
namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for UpgradeFirmwareDialogView.xaml
    /// </summary>
    public partial class UpgradeFirmwareDialogView  
    {
        public UpgradeFirmwareDialogView()
        {
            InitializeComponent();             
        }       
    }
}
