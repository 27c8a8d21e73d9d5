/*
 * Code-behind for a WPF view whose constructor only loads its paired XAML markup.
 */
namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    using System.Windows;
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SaveOpenFileView.xaml
    /// </summary>
    public partial class SaveOpenFileView
    {    

        public SaveOpenFileView()
        {
            InitializeComponent();
        }


    }
}
