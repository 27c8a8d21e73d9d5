/*
 * Code-behind for the general custom-event form; it only builds the XAML content and has no logic
 * of its own.
 */
using System.Windows;
using System.Windows.Controls;

namespace FENROBEX.Client.SystemModule.Views.UserControls
{
    /// <summary>
    /// Lógica de interacción para CreateCustomEventGeneralUserControl.xaml
    /// </summary>
    public partial class CreateCustomEventGeneralUserControl : UserControl
    {

        public CreateCustomEventGeneralUserControl()
        {
            InitializeComponent();
        }
    }
}
