/*
 * Code-behind for the event-based configuration page, which only loads its XAML layout and leaves
 * content and bindings to the markup.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels;
using FENROBEX.Data;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Views.Pages
{
    /// <summary>
    /// Interaction logic for EventBaseConfigurationViewComtrade.xaml
    /// </summary>
    public partial class EventBaseConfigurationViewComtrade : UserControl
    {        
        public EventBaseConfigurationViewComtrade()
        {
            InitializeComponent();                       
        }       
    }
}
