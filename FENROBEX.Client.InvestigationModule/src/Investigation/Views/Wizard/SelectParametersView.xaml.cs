/*
 * Code-behind for a wizard user control; construction just loads its markup, and the class adds no
 * other code.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectParametersView.xaml
    /// </summary>
    public partial class SelectParametersView : UserControl
    {
        public SelectParametersView()
        {
            InitializeComponent();
        }
    }
}
