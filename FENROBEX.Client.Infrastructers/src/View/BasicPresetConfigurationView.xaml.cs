/*
 * Code-behind for the basic preset view that only builds its XAML-defined layout through
 * InitializeComponent, with no further logic.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace FENROBEX.Client.Infrastructers.View
{
    /// <summary>
    /// Lógica de interacción para BasicPresetConfigurationView.xaml
    /// </summary>
    public partial class BasicPresetConfigurationView : UserControl
    {
        public BasicPresetConfigurationView()
        {
            InitializeComponent();
        }
    }
}
