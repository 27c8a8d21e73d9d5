/*
 * Wizard page for choosing a directory user, whose code-behind only loads its markup-defined
 * layout.
 */
using System.Windows;
using System.Windows.Controls;
using FENROBEX.Client.SetupModule.ViewModels.Users;

namespace FENROBEX.Client.SetupModule.Views.Users.Wizard;

/// <summary>
/// Interaction logic for SelectActiveDirectoryUserPageView.xaml
/// </summary>
public partial class SelectActiveDirectoryUserPageView
{
    public SelectActiveDirectoryUserPageView()
    {
        InitializeComponent();
    }
}
