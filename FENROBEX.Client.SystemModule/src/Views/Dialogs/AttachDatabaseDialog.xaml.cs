/*
 * Code-behind for the attach-database dialog; its constructor only loads the layout defined in the
 * matching markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for CreateDatabaseDialog.xaml
    /// </summary>
    public partial class AttachDatabaseDialog
    {
        public AttachDatabaseDialog()
        {
            InitializeComponent(); 
        }
    }
}
