/*
 * Builds the list of license activation choices for the wizard and records whether the user wants
 * the wizard hidden in future. The constructor stores the startup flag before InitData runs,
 * because InitData reads it to decide between adding a preselected express-mode option and
 * preselecting the first entry. The two supplied actions are wrapped as commands for the view.
 * SaveData writes to the workspace only when the hide box is ticked.
 */
using System;
using System.ComponentModel;
using System.Windows;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.CoreModule.Enums;
using FENROBEX.Client.Infrastructers.Data;
using FENROBEX.Client.Infrastructers.Data.Workspace.License;
using FENROBEX.CommonUI.ViewModels.Wizard;
using FENROBEX.Data.PrivateLabel;
using FENROBEX.Translator;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    public class SelectLicenseActivationModePageViewModel:SelectPageViewModel<LicenseActivationMode>
    {
        public SelectLicenseActivationModePageViewModel(Action activateLicenseWithLicenseFileCommand, Action getTrialProffesional, bool onStartup = true) : base(TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_SelectLicenseActivationModeTitle", "Select License Activation Mode"))
        {
            IsOnStartup = onStartup;
            // IsOnStartup must be assigned before this call; if the two lines were swapped,
            // InitData would always see false and take the else branch.
            InitData();
            RunCommand=new DelegateCommand(activateLicenseWithLicenseFileCommand);
            GetTrialProffessionalLicenseCommand = new DelegateCommand(getTrialProffesional);
            
        }

        public bool DoNotDisplayThisWindowAgain { get; set; }

        public DelegateCommand GetTrialProffessionalLicenseCommand { get; set; }
        public bool ShowGetTrialLicenseOption { get; set; }
        public bool IsOnStartup { get; set; }

        public override void SaveData()
        {
            if (DoNotDisplayThisWindowAgain)
            {
                // Assigns a new settings object with DisplayLicenseWizard set to false; when the
                // box is unticked, nothing is written.
                FENROBEXClientWorkspace.Instance.LicenseSettings = new LicenseSettings() {DisplayLicenseWizard = false};
            }
        } 
        
        public DelegateCommand RunCommand { get; private set; }

        private void InitData()
        {
            // The online option depends on the private-label setting, so the list holds one to
            // three entries and the offline option may sit at index 0 or 1.
            if (FENROBEXPrivateLabel.Instance.IsOnlineLicenseActivationEnabled)
            {
                var optionOnline = new OptionViewModel<LicenseActivationMode>(Translator.EnumHelper.Description(LicenseActivationMode.Online),LicenseActivationMode.Online,true) {Margin = new Thickness(10)};
                AddValue(optionOnline);
            }
           

            var info = TranslationManager.Instance.TranslateOrSetDefault("Core_License_LicenseWizard_IHaveAlicenseFileReceivedViaEMail", "I have a license file received via Email");
            var option2 = new ExtendedOptionViewModel<LicenseActivationMode>(Translator.EnumHelper.Description(LicenseActivationMode.Offline), LicenseActivationMode.Offline,true,info) { Margin = new Thickness(10) };
            AddValue(option2);

            if (IsOnStartup)
            {
                var option3 =new OptionViewModel<LicenseActivationMode>(Translator.EnumHelper.Description(LicenseActivationMode.ContinueWithExpressMode),LicenseActivationMode.ContinueWithExpressMode,true) {Margin = new Thickness(10),IsSelected = true};
                AddValue(option3);
            }
            else
            {
                // Outside startup there is no express option, so the first entry is preselected:
                // online when enabled, otherwise offline. Both the option's flag and the base's
                // _selectedValue are set to that entry.
                Values[0].IsSelected = true;
                _selectedValue = Values[0];
            }
            // The hide checkbox starts cleared for every new page.
            DoNotDisplayThisWindowAgain = false;
        }
    }
}
