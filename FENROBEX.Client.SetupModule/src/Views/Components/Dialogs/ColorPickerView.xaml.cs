using DevExpress.Xpf.Core;

namespace FENROBEX.Client.SetupModule.Views.Components.Dialogs;

/// <summary>
/// Picks a color for the client settings (ColorPickerViewModel); closes on the view model's RequestClose.
/// </summary>
public partial class ColorPickerView : DXWindow
{
    public ColorPickerView()
    {
        InitializeComponent();
    }
}
