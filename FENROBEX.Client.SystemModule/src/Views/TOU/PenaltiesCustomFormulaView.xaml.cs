/*
 * Code-behind for a WPF user control that loads its XAML and handles a right mouse button release
 * on a list box by removing a statement from the view model's list.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using FENROBEX.Client.SystemModule.ViewModules.TOUViewModels;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// PenaltiesCustomFormulaView.xaml 的交互逻辑
    /// </summary>
    public partial class PenaltiesCustomFormulaView : UserControl
    {
        public PenaltiesCustomFormulaView()
        {
            InitializeComponent();
        }

        #region Event methods
        /// <summary>
        /// When the DataContext is not a PenaltiesCustomFormulaViewModel, this handler does
        /// nothing. Otherwise it removes the view model's current Statement from its Statements
        /// collection.
        /// </summary>
        private void ListBox_MouseRightButtonUp(object sender, MouseButtonEventArgs e)
        {
            PenaltiesCustomFormulaViewModel vm = this.DataContext as PenaltiesCustomFormulaViewModel;
            if (vm == null) return;
            vm.Statements.Remove(vm.Statement);
        }
        #endregion
    }
}
