/*
 * Code-behind for a WPF user control whose constructor only loads its XAML markup.
 */
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.TOU
{
    /// <summary>
    /// ChargesListView.xaml 的交互逻辑
    /// </summary>
    public partial class ChargesListView : UserControl
    {
        public ChargesListView()
        {
            InitializeComponent();
        }
    }
}
