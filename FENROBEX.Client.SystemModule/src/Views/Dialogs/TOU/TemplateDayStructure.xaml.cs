using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Grid;
using FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU;

namespace FENROBEX.Client.SystemModule.Views.Dialogs.TOU
{
    /// <summary>
    /// Interaction logic for TemplateDayStructure.xaml
    /// </summary>
    public partial class TemplateDayStructure : UserControl
    {
        public TemplateDayStructure()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Handles the menu-item click event
        /// </summary>
        private void RemoveTempItemContextMenu_OnClick(object sender, RoutedEventArgs e)
        {
            TemplateDayStructureViewModel viewModel = this.DataContext as TemplateDayStructureViewModel;
            // SelectedDaySet is two-way bound to the list selection. The opening guard below keeps
            // this menu from showing with nothing selected.
            viewModel.RemoveTemplate(viewModel.SelectedDaySet);
        }

        /// <summary>
        /// Handles the context menu opening event for a list-view item
        /// </summary>
        private void TempItem_ContextMenuOpening(object sender, ContextMenuEventArgs e)
        {
            // Marking the event handled stops the menu from opening, so removal can only be run on
            // a selected template.
            if (ListViewDaySetItems.SelectedItem == null)
            {
                e.Handled = true;
            }
        }

    }
}
