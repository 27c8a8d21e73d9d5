/*
 * Code-behind for a WPF user control that only loads its paired XAML markup when it is
 * constructed.
 */
namespace FENROBEX.Client.Infrastructers.View
{
    using System.Windows;
    using System.Windows.Controls;

    using FENROBEX.Client.Infrastructers.ViewModels;
    using FENROBEX.Translator;

    /// <summary>
    ///     Interaction logic for SelectParametersView.xaml
    /// </summary>
    public partial class SelectParametersView : UserControl
    {
        public SelectParametersView()
        {
            this.InitializeComponent();
        }
    }
}
