/*
 * Builds a wizard control from its XAML and then registers and applies a named DevExpress theme
 * for the whole application, unless that theme is already active. Any exception from the theme
 * setup is swallowed, so the control is still constructed.
 */
using DevExpress.Xpf.Core;
using System;
using System.Windows.Controls;
using System.Windows.Markup;

namespace FENROBEX.CommonUI.ExportWizard.Views.Pages
{
    public partial class ExportCommonReportWizardControl : FENROBEX.AddOn.TaskUI.AddOnView.UIElementView
    {
        public ExportCommonReportWizardControl()
        {
            InitializeComponent();

            try
            {
                // The check limits registration to the case where another theme is current.
                if (ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    Theme.RegisterTheme(new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes")
                    {
                        FullName = "FENROBEXTheme",
                        AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1"
                    });
                    ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception e)
            {

            }
        }

    }
}
