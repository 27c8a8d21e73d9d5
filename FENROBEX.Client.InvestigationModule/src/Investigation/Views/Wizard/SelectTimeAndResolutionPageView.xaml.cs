/*
 * Code-behind for a wizard page control; the constructor only loads its XAML, so the class itself
 * holds no other logic.
 */
using FENROBEX.Client.Investigation.ViewModels.Wizard;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for SelectTimeAndResolutionPageView.xaml
    /// </summary>
    public partial class SelectTimeAndResolutionPageView : UserControl
    {
        public SelectTimeAndResolutionPageView()
        {
            InitializeComponent();
        }
    }
}
