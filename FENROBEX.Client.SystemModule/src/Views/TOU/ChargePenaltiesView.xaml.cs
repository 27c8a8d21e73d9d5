/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargePenaltiesView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargePenaltiesView : UserControl
    {
        public ChargePenaltiesView()
        {
            InitializeComponent();
        }
    }
}
