/*
 * Code-behind for a WPF user control whose constructor does nothing but load its XAML markup.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargeDemandView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargeDemandView : UserControl
    {
        public ChargeDemandView()
        {
            InitializeComponent();
        }
    }
}
