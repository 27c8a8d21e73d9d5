/*
 * Code-behind for a DevExpress rename dialog window that, once shown, places the caret at the end
 * of the name text box and focuses it.
 */
using DevExpress.Xpf.Core;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.CustomControls
{
    /// <summary>
    /// RenameView
    /// </summary>
    public partial class RenameView : DXWindow
    {
        public RenameView()
        {
            InitializeComponent();
            // Waits for Loaded so the caret, scroll and focus act on the displayed text box.
            this.Loaded += (sender, args) =>
            {
                NameTextBox.CaretIndex = NameTextBox.Text.Length;
                NameTextBox.ScrollToEnd();
                NameTextBox.Focus();
            };
        }
    }
}
