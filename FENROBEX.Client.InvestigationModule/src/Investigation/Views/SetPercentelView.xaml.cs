/*
 * Code-behind for a DevExpress dialog whose OK button is enabled only while its text box holds a
 * number from 0 to 100.
 */
using DevExpress.Xpf.Core;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for SetPercentelView.xaml
    /// </summary>
    public partial class SetPercentelView : DXWindow
    {
        public SetPercentelView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Parses with double.TryParse under the current culture. The range is inclusive, so "0"
        /// and "100" enable OK, while "100.5", "-1" and non-numeric text disable it.
        /// </summary>
        private void Percentele_TextChanged(object sender, TextChangedEventArgs e)
        {
            double result;
            if (double.TryParse((sender as TextBox).Text, out result))
            {
                if (result < 0 || result > 100)
                {
                    this.OKButton.IsEnabled = false;
                    return;
                }
                this.OKButton.IsEnabled = true;
                return;
            }
            this.OKButton.IsEnabled = false;
        }
    }
}
