/*
 * Dialog window that hosts a wizard. Its view model can only be written, and it becomes the
 * DataContext for the XAML bindings.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.EnergyModule.ViewModel.Wizard;
using DevExpress.Xpf.Core;
using System.Windows.Controls.Primitives;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.EnergyModule.View
{
    /// <summary>
    /// Interaction logic for WizardDialog.xaml
    /// </summary>
    public partial class WizardDialog : DXWindow
    {
        public WizardDialog()
        {
            InitializeComponent();
        }

        public FENROBEX.CommonUI.ViewModels.Wizard.WizardViewModel ViewModel
        {
            set
            {
                this.DataContext = value;
            }
        }

        /// <summary>
        /// Once the content has rendered, Topmost is cleared so the dialog no longer stays above
        /// other windows, and Activate brings it to the foreground.
        /// </summary>
        private void DXWindow_ContentRendered(object sender, EventArgs e)
        {
            this.Topmost = false;
            this.Activate();
        }
    }
}
