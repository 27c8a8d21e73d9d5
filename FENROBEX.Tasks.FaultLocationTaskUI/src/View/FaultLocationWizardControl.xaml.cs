using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Xpf.Core;
using FENROBEX.AddOn.TaskUI.AddOnView;
using FENROBEX.Tasks.FaultLocationTaskUI.ViewModel;
using FENROBEX.Tasks.ExportFaultLocationCommon;

namespace FENROBEX.Tasks.FaultLocationTaskUI.View
{
    /// <summary>
    /// FaultLocationWizardControl.xaml 的交互逻辑
    /// </summary>
    public partial class FaultLocationWizardControl : UIElementView
    {
     
        /// <summary>
        /// Builds the panel, then makes sure the application uses the FENROBEXTheme skin. Any
        /// exception while registering or applying the theme is swallowed, so the panel still opens
        /// with whatever theme was active.
        /// </summary>
        public FaultLocationWizardControl( )
        {
            // Loads the XAML layout before the theme switch.
            this.InitializeComponent();
            try
            {
                //设置皮肤
                if (ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    // Registering before assigning ApplicationThemeName is required; the name must
                    // match a registered theme. The check above skips re-registering once the
                    // theme is already active.
                    Theme theme = new Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null);
                    theme.FullName = "FENROBEXTheme";
                    theme.AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1";
                    Theme.RegisterTheme(theme);
                    ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
