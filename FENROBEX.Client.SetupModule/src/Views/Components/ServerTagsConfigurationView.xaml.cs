/*
 * Server tags configuration control whose code-behind only loads its markup. Behavior and data
 * come from bindings.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.SetupModule.ViewModels.Components;

namespace FENROBEX.Client.SetupModule.Views.Components;

/// <summary>
/// Interaction logic for ServerTagsConfigurationView.xaml
/// </summary>
public partial class ServerTagsConfigurationView : UserControl
{
    public ServerTagsConfigurationView()
    {
        InitializeComponent();
    }
}
