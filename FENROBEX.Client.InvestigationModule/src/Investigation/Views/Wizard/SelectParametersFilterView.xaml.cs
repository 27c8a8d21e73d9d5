/*
 * Code-behind for a wizard user control whose content is declared in its XAML rather than in this
 * class.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectParametersFilterView.xaml
    /// </summary>
    public partial class SelectParametersFilterView : UserControl
    {
        public SelectParametersFilterView()
        {
            InitializeComponent();
        }
    }
}
