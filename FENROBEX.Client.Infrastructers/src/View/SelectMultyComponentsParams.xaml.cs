/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup; any behaviour
 * comes from that markup.
 */
namespace FENROBEX.Client.Infrastructers.View
{
    using System.Windows;
    using System.Windows.Controls;

    using DevExpress.Xpf.Grid;

    using FENROBEX.Client.Infrastructers.ViewModels;
    using FENROBEX.Translator;

    /// <summary>
    ///     Interaction logic for SelectMultyComponentsParams.xaml
    /// </summary>
    public partial class SelectMultyComponentsParams : UserControl
    {
        public SelectMultyComponentsParams()
        {
            this.InitializeComponent();
        }
    }
}
