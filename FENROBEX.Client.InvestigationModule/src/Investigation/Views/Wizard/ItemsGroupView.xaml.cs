/*
 * Code-behind for a wizard user control; its constructor only loads the layout declared in the
 * XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.Investigation.Views.Wizard
{
    /// <summary>
    /// Interaction logic for ItemsGroupView.xaml
    /// </summary>
    public partial class ItemsGroupView : UserControl
    {
        public ItemsGroupView()
        {
            InitializeComponent();
        }
    }
}
