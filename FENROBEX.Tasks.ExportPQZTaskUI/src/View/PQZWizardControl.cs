using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using FENROBEX.AddOn.TaskUI.AddOnView;



namespace FENROBEX.Tasks.ExportPQZTaskUI.View {
    /// <summary>
    /// Interaction logic for PQZWizardControl.xaml
    /// </summary>
    public partial class PQZWizardControl : UIElementView {
        public PQZWizardControl() {
            InitializeComponent();

            // Any exception from registering or applying the theme is swallowed, so the control
            // still builds and shows under whatever theme is current.
            try {
                // Only register and switch when the theme isn't already applied, so opening the
                // wizard again neither registers "FENROBEXTheme" a second time nor resets the
                // application theme.
                if (ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme") {
                    //This is how DevExpress themes are registered via an *.xaml file
                    Theme.RegisterTheme(new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null) {
                        FullName = "FENROBEXTheme",
                        AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1"
                    });

                    //This is how DevExpress applies an InstalledFENROBEXTheme as the application theme
                    ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            } catch (Exception) {
            }

        }
    }
}
