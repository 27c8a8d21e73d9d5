/*
 * Code-behind for a DevExpress DXWindow whose constructor only loads its XAML-defined layout.
 */
using DevExpress.Xpf.Core;

namespace FENROBEX.Client.Investigation.Views
{
    /// <summary>
    /// Interaction logic for ExportViewToExcelView.xaml
    /// </summary>
    public partial class ExportViewToExcelView : DXWindow
    {
        public ExportViewToExcelView()
        {
            InitializeComponent();
        }
    }
}
