/*
 * Code-behind for a WPF user control whose constructor loads its XAML markup and does nothing
 * else.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.Infrastructers.ViewModels.Tags;
using FENROBEX.Security;

namespace FENROBEX.Client.Infrastructers.View.Tags
{
    /// <summary>
    /// Interaction logic for TagsSelectionView.xaml
    /// </summary>
    public partial class TagsSelectionView : UserControl
    {
        public TagsSelectionView()
        {
            InitializeComponent();
        }
    }
}
