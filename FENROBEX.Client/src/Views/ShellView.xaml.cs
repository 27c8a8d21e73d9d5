/*
 * Code-behind for the main window: MEF injects the shell view model, which becomes the data
 * context. Once the content first renders, the window drops always-on-top and activates itself.
 */
using System;
using System.ComponentModel.Composition;
using System.Windows;
using System.Windows.Controls;

using DevExpress.Xpf.Core;

using FENROBEX.Client.ViewModels;

namespace FENROBEX.Client.Views
{
    /// <summary>
    /// Interaction logic for ShellView.xaml
    /// </summary>
    [Export]
    public partial class ShellView : DXWindow
    {
        public ShellView()
        {
            this.InitializeComponent();
        }


        #region MEF INJECTION
        /// <summary>
        /// The view for this instance.
        /// </summary>
        [Import(AllowRecomposition = false)]
        public ShellViewModel ViewModel
        {
            // Returns null when DataContext is not a ShellViewModel.
            get { return (base.DataContext as ShellViewModel); }
            set
            {
                base.DataContext = value;
            }
        }
        #endregion

        private void DXWindow_ContentRendered(object sender, EventArgs e)
        {
            // Clearing Topmost lets other windows cover the shell after it first appears.
            this.Topmost = false;
            this.Activate();
        }
    }
}
