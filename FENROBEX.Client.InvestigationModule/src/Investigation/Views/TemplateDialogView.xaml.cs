/*
 * Code-behind for a DevExpress DXWindow dialog that only builds the content declared in its
 * markup.
 */
using System.Windows;
using DevExpress.Xpf.Core;
using FENROBEX.Client.Investigation.ViewModels;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for TemplateDialogView.xaml
    /// </summary>
    public partial class TemplateDialogView : DXWindow
    {
        public TemplateDialogView()
        {
            // Creates the window's declared elements before it can be shown.
            InitializeComponent();
        } //TemplateDialogView
    }
}
