/*
 * Code-behind for a DevExpress window whose Apply and Cancel buttons both simply close it.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.OverviewModule.Views.Overview
{
    /// <summary>
    /// Interaction logic for FloatingWindow.xaml
    /// </summary>
    public partial class FloatingWindow : DXWindow
    {
        public FloatingWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Sets no DialogResult, so Apply and Cancel look identical to whoever opened the window.
        /// </summary>
        private void ApplyButtonHandler(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CancelHandler(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
