/*
 * Wizard page for user name and password entry, whose code-behind only loads its markup-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.SetupModule.ViewModels.Users;

namespace FENROBEX.Client.SetupModule.Views.Users.Wizard;

/// <summary>
/// Interaction logic for UserAndPasswordPageView.xaml
/// </summary>
public partial class UserAndPasswordPageView
{
    public UserAndPasswordPageView()
    {
        InitializeComponent();
    }
}
