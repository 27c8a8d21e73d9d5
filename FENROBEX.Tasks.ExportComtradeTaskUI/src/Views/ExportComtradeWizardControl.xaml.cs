/*
 * Code-behind for the export wizard's host view. After loading its XAML, it makes the application
 * use a custom DevExpress theme, first registering that theme from its theme assembly when it is
 * not already the active one.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using FENROBEX.Tasks.ExportComtradeTaskUI.Data;
using FENROBEX.Tasks.ExportComtradeTaskUI.ViewModels;
using FENROBEX.Tasks.ExportComtradeTaskUI.Views.Pages;
using FENROBEX.AddOn.TaskUI.AddOnView;

namespace FENROBEX.Tasks.ExportComtradeTaskUI.Views
{
    /// <summary>
    /// Interaction logic for ExportComtradeWizardControl.xaml
    /// </summary>
    public partial class ExportComtradeWizardControl : UIElementView
    {
        public ExportComtradeWizardControl()
        {
            InitializeComponent();
            try 
            {
                // Registration and switching happen only when this theme is not already active.
                // Any exception is swallowed, so construction still finishes and the previous
                // theme stays in place.
                if(ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    Theme.RegisterTheme(new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null) { FullName = "FENROBEXTheme", AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1" });
                    ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception ) { }
        }
    }
}
