/*
 * Code-behind for a wizard user control that adds nothing beyond loading its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectTemplateView.xaml
    /// </summary>
    public partial class SelectTemplateView : UserControl
    {
        public SelectTemplateView()
        {
            InitializeComponent();
        }
    }
}
