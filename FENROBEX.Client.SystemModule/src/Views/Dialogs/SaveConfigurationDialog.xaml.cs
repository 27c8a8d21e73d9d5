/*
 * Code-behind for the save-configuration dialog; the constructor only loads the markup-defined
 * layout, and no further behaviour lives here.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for SaveConfigurationDialog.xaml
    /// </summary>
    public partial class SaveConfigurationDialog
    {
        public SaveConfigurationDialog()
        {
            InitializeComponent(); 
        } 
    }
}
