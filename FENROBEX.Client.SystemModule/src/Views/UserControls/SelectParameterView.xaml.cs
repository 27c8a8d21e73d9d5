/*
 * Code-behind for the parameter selection view; it only builds the XAML content, so any behaviour
 * comes from its bindings.
 */
using FENROBEX.Client.Infrastructers.Utils;
using FENROBEX.Client.Infrastructers.ViewModels;
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para SelectParameterView.xaml
    /// </summary>
    public partial class SelectParameterView : UserControl
    {
        public SelectParameterView()
        {
            InitializeComponent();
        }        
    }
}
