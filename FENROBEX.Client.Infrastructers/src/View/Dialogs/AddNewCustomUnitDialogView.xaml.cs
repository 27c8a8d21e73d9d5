/*
 * Code-behind for a WPF view that only loads its paired XAML markup when constructed.
 */
using System.Windows;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for AddNewCustomUnitDialogView.xaml
    /// </summary>
    public partial class AddNewCustomUnitDialogView
    {

        public AddNewCustomUnitDialogView()
        {
            InitializeComponent();
        }
    }
}
