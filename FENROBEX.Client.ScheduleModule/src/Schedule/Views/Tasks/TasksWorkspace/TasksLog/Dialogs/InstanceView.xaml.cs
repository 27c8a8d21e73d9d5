/*
 * Code-behind for a DevExpress DXWindow dialog whose constructor only loads the layout defined in
 * its XAML.
 */
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Schedule.Views.Tasks.TasksWorkspace.TasksLog.Dialogs
{
    /// <summary>
    /// Interaction logic for InstanceView.xaml
    /// </summary>
    public partial class InstanceView : DXWindow
    {
        public InstanceView()
        {
            InitializeComponent();
        }
    }
}
