/*
 * Code-behind for a wizard view that builds its XAML content and then makes the custom FENROBEX
 * DevExpress theme the application-wide theme, registering it from its theme assembly when another
 * theme is active.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Data;
using System;

namespace FENROBEX.Tasks.ExportBasedOnTemplateTaskUI.Views
{
    /// <summary>
    /// Interaction logic for ExportBasedOnTemplateWizardControl.xaml
    /// </summary>
    public partial class ExportBasedOnTemplateWizardControl : UIElementView
    {

        public ExportBasedOnTemplateWizardControl()
        {
            this.InitializeComponent();

            // Any failure while registering or applying the theme is swallowed, so the control
            // still loads with whatever theme is current.
            try
            {
                
                // The name check stops later instances from registering the same theme again.
                if (DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    DevExpress.Xpf.Core.Theme customTheme = new DevExpress.Xpf.Core.Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null) { FullName = "FENROBEXTheme", AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1" };
                    DevExpress.Xpf.Core.Theme.RegisterTheme(customTheme);
                    DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
