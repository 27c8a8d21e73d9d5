/*
 * Option view model that adds an optional DataDisplayName next to the display name, value and
 * selection flag passed on to OptionViewModel; when omitted, DataDisplayName stays null and
 * selection stays enabled.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class ExtendedOptionViewModel<TValue> : OptionViewModel<TValue>
    {
        public ExtendedOptionViewModel(string displayName,
                                       TValue value,
                                       bool isSelectionEnabled = true,
                                       string dataDisplayName = null)
            : base(displayName, value, isSelectionEnabled)
        {
            DataDisplayName = dataDisplayName;
        }

        public string DataDisplayName { get; set; }
    }
}
