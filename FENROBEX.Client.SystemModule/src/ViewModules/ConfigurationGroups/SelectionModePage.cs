/*
 * Builds the page where the deactivation mode is chosen, offering Online only when the
 * private-label settings allow online activation, and always offering Offline. The first option
 * listed starts out selected, and GetSelectedValue reports the current choice.
 */
using System.Windows;

using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Client.SystemModule.Enums;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class SelectionModePage : SelectPageViewModel<LicenseDeactivateMode>
    {
        public SelectionModePage()
            : base(TranslationManager.Instance.TranslateOrSetDefault("System_License_DeactivationModeTitle", "Select Deactivation Mode"))
        {
            InitData();
        }

        private void InitData()
        {
            OptionViewModel<LicenseDeactivateMode> svm;
            // When online activation is disabled, Offline becomes the only option and so
            // Values[0].
            if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled)
            {
                svm = new OptionViewModel<LicenseDeactivateMode>(EnumHelper.Description(LicenseDeactivateMode.Online),
                    LicenseDeactivateMode.Online, true);
                svm.Margin = new Thickness(10);
                this.AddValue(svm);
            }

            svm = new OptionViewModel<LicenseDeactivateMode>(EnumHelper.Description(LicenseDeactivateMode.Offline),
                LicenseDeactivateMode.Offline, true);
            svm.Margin = new Thickness(10);
            this.AddValue(svm);

            // Setting _selectedValue directly makes SelectedValue valid from construction, which
            // InitFirstPage relies on.
            Values[0].IsSelected = true;
            _selectedValue = Values[0];
        }

        /// <summary>
        /// This returns the first option marked IsSelected, and if none is marked it falls back to
        /// Offline.
        /// </summary>
        public LicenseDeactivateMode GetSelectedValue()
        {
            foreach (var value in Values)
            {
                if (value.IsSelected)
                {
                    return value.Value;
                }
            }

            return LicenseDeactivateMode.Offline;
        }
    }
}
