using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views
{
    /// <summary>
    /// Interaction logic for Test.xaml
    /// </summary>
    public partial class Test : UserControl
    {
        /// <summary>
        /// Only builds the XAML-defined content; this control has no logic of its own.
        /// </summary>
        public Test()
        {
            InitializeComponent();          
        }
    }
}
