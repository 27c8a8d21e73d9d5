/*
 * Code-behind for a WPF wizard page user control that only builds its markup-defined content.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectChartDisplayTypePageView.xaml
    /// </summary>
    public partial class SelectChartDisplayTypePageView : UserControl
    {
        public SelectChartDisplayTypePageView()
        {
            // Creates the declared elements so they exist after construction.
            InitializeComponent();
        } //SelectChartDisplayTypePageView
    }
}
