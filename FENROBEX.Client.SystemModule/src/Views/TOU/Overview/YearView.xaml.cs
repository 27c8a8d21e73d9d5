/*
 * User control that shows the wait cursor from construction until its Loaded handler runs, by
 * setting and then clearing the global Mouse.OverrideCursor.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace FENROBEX.Client.SystemModule.Views.TOU.Overview
{
    /// <summary>
    /// Interaction logic for YearView.xaml
    /// </summary>
    public partial class YearView : UserControl
    {
        public YearView()
        {
            InitializeComponent(); Mouse.OverrideCursor = Cursors.Wait;
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Clearing the override hands cursor control back to the elements under the mouse.
            Mouse.OverrideCursor = null;  
        }
    }
}
