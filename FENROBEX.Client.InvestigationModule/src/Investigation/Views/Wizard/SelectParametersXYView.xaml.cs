/*
 * Code-behind for a wizard user control that only runs the generated XAML loader when constructed.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectParametersXYView.xaml
    /// </summary>
    public partial class SelectParametersXYView : UserControl
    {
        public SelectParametersXYView()
        {
            InitializeComponent();
        }
    }
}
