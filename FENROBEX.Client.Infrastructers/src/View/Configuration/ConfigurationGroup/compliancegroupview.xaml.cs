/*
 * Code-behind for a view whose DevExpress grid PQParameterGrid shows a PQGroupViewModel's
 * parameters. When the grid's view loads, the grid is made read-only and disabled unless the view
 * model reports IsEditable. Opening or closing the parameters expander resizes AuxilaryRow, and
 * opening also scrolls the grid to the top. Errors in the expander handlers are logged, not
 * thrown.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using DevExpress.Xpf.Grid;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.CommonUI.Utils;


namespace FENROBEX.Client.Infrastructers.View.Configuration.ConfigurationGroup
{
    /// <summary>
    /// Interaction logic for ComplianceGroupView.xaml
    /// </summary>
    public partial class ComplianceGroupView : UserControl
    {
        public ComplianceGroupView()
        {
            // This static switch applies to every DevExpress grid, and it is set before
            // InitializeComponent so it is in place when this grid is built.
            DataControlBase.AllowInfiniteGridSize = true;
            this.InitializeComponent();
        }
      
        private void TableView_ShownEditor(object sender, EditorEventArgs e)
        {

        }

        private void TableView_ShowingEditor(object sender, ShowingEditorEventArgs e)
        {
        }

        private void TableView_Loaded(object sender, RoutedEventArgs e)
        {
            var vm = this.DataContext as PQGroupViewModel;
            for (int i = 0; i < PQParameterGrid.Columns.Count; i++ )
            {
                // Only column 0 is changed, and it becomes read-only when IsEditable is false.
                // With no columns, or a DataContext of another type, nothing changes.
                if (i == 0 && vm != null)
                    PQParameterGrid.Columns[0].ReadOnly = !vm.IsEditable;
            }
            vm = this.DataContext as PQGroupViewModel;
            if (vm != null)
            {
                PQParameterGrid.View.IsEnabled = vm.IsEditable;
            }

        }

        private void Parameters_Expanded(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AuxilaryRow.Height = new GridLength(12, GridUnitType.Star);
                // This expects the grid's first visual child to be a Decorator wrapping a
                // ScrollViewer, and any other shape skips the scroll. A grid with no visual
                // children makes GetChild throw, and the catch logs it.
                var decorator = VisualTreeHelper.GetChild(this.PQParameterGrid, 0) as Decorator;
                if (decorator != null)
                {
                    var grid = decorator.Child as ScrollViewer;
                    if (grid != null)
                    {
                        grid.ScrollToVerticalOffset(0);
                    }
                }
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        private void Parameters_Collapsed(object sender, RoutedEventArgs e)
        {
            try
            {
                this.AuxilaryRow.Height = new GridLength(1, GridUnitType.Auto);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }
    }
}
