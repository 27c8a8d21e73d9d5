/*
 * Hosts the export data wizard. The constructor registers and applies the FENROBEXTheme through
 * DevExpress unless it is already the application theme. CleaAll removes the hosted content.
 */
using System;
using System.Windows.Controls;

namespace FENROBEX.CommonUI.ExportWizard.ExportDataWizard.Views
{
    /// <summary>
    /// Interaction logic for ExportDataWizardControl.xaml
    /// </summary>
    public partial class ExportDataWizardControl : UserControl
    {
        public ExportDataWizardControl()
        {
            InitializeComponent();

            try
            {
                // The name check means the theme is registered at most once per application,
                // however many controls are created; any exception here is caught, so construction
                // still completes.
                if (DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName != "FENROBEXTheme")
                {
                    DevExpress.Xpf.Core.Theme themeName = new DevExpress.Xpf.Core.Theme("FENROBEXTheme", "/DevExpress.Xpf.Themes.FENROBEXTheme.v19.1;component/Themes/Generic.xaml", "Standard Themes", null, null, null)
                    { FullName = "FENROBEXTheme", AssemblyName = "DevExpress.Xpf.Themes.FENROBEXTheme.v19.1" };
                    DevExpress.Xpf.Core.Theme.RegisterTheme(themeName);
                    DevExpress.Xpf.Core.ApplicationThemeHelper.ApplicationThemeName = "FENROBEXTheme";
                }
            }
            catch (Exception)
            {
                
            }
        }

        /// <summary>
        /// This method clean all content
        /// </summary>
        public void CleaAll()
        {
            // Setting Content to null detaches the whole visual tree built from the XAML.
            Content = null;
        }

        /// <summary>
        /// This method clean - depreceted
        /// </summary>
        public void CleanUP()
        {
        }
    }
}
