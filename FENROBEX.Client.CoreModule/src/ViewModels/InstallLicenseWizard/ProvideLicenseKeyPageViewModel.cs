/*
 * Wizard page that holds the license key the user types and judges the page valid by the key's
 * length alone, without checking its characters.
 */
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class ProvideLicenseKeyPageViewModel:WizardPageBase
    {
        private const int NUMBER_OF_CHARACTERS_IN_KEY=32;
        private const int NUMBER_OF_CHARACTERS_IN_KEY_WITH_HYPHENS = 36;

        private string _licenseKey;

        public ProvideLicenseKeyPageViewModel():base(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_LicenseKey", "License Key"))
        {
            // Starting with an empty string keeps IsValid from reading Length on null before
            // anything is typed; a fresh page is therefore invalid.
            _licenseKey = "";
        }
     
        public string LicenseKey
        {
            get { return _licenseKey; }
            set
            {
                _licenseKey = value; 
                RaisePropertyChanged(() => LicenseKey);
            }
        }

        public override bool IsValid()
        {
            // Only lengths 32 or 36 pass: a 35-character entry fails, and assigning null to
            // LicenseKey would throw here.
            if (LicenseKey.Length == NUMBER_OF_CHARACTERS_IN_KEY || LicenseKey.Length == NUMBER_OF_CHARACTERS_IN_KEY_WITH_HYPHENS)
            {
                return true;
            }
            return false;

        }
    }
}
