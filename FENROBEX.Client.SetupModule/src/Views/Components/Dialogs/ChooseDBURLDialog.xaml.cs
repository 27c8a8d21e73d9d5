using DevExpress.Xpf.Core;

namespace FENROBEX.Client.SetupModule.Views.Components.Dialogs;

/// <summary>
/// Lists the database services the server finds (ChooseDBURLDialogViewModel); closes on the view model's RequestClose.
/// </summary>
public partial class ChooseDBURLDialog : DXWindow
{
    public ChooseDBURLDialog()
    {
        InitializeComponent();
    }
}
