/*
 * Code-behind for the recalculate-data dialog view; its constructor only loads the layout declared
 * in the matching markup.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.Dialogs
{
    /// <summary>
    /// Interaction logic for RecalculateDataDialogView.xaml
    /// </summary>
    public partial class RecalculateDataDialogView
    {
        public RecalculateDataDialogView()
        {
            InitializeComponent();
        } 
    }
}
