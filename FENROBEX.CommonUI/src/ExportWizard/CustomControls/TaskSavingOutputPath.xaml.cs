/*
 * Code-behind for an export-wizard user control that only loads its XAML-defined layout, with no
 * logic of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.CustomControls
{
    /// <summary>
    /// Interaction logic for TaskSavingOutputPath.xaml
    /// </summary>
    public partial class TaskSavingOutputPath : UserControl
    {
        public TaskSavingOutputPath()
        {
            this.InitializeComponent();
        }
    }
}
