using System.Windows.Controls;

namespace FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog
{
    /// <summary>
    /// Interaction logic for LogList.xaml
    /// </summary>
    public partial class LogList : UserControl
    {
        /// <summary>
        /// View only; all behaviour comes from the XAML and its bindings.
        /// </summary>
        public LogList()
        {
            InitializeComponent();
        }
    }
}
