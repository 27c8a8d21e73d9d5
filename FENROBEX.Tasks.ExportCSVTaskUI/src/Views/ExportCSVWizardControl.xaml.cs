/*
 * WPF control hosting the CSV export wizard; its constructor loads the XAML content, then
 * registers a custom DevExpress theme and sets it as the application theme.
 */
using FENROBEX.AddOn.TaskUI.AddOnView;
using DevExpress.Xpf.Core;
using System;

namespace FENROBEX.Tasks.ExportCSVTaskUI.Views
{
    /// <summary>
    /// Interaction logic for ExportCSVWizardControl.xaml
    /// </summary>
    public partial class ExportCSVWizardControl : UIElementView
    {
        public ExportCSVWizardControl()
        {

            InitializeComponent();

            try
            {
                // Registration and switching happen only when another theme is active, and any
                // exception from them is ignored so the control still opens.
                if (ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    Theme lTheme = new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml")
                    {
                        FullName = "FENROBEXTheme",
                        AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1"
                    };
                    Theme.RegisterTheme(lTheme);
                    ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
