using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using FENROBEX.CommonUI.ViewModels.Wizard;

namespace FENROBEX.Client.CoreModule.ViewModels.InstallLicenseWizard
{
    /// <summary>
    /// The trial licence form: who asks for the trial (full name, e-mail, phone, country), sent by
    /// ILicenseService.SendRequestForTrialVersion when the wizard moves on.
    /// </summary>
    public class TrialLicenseUserUnputPageViewModel : WizardPageBase
    {
        /// <summary>
        /// The countries offered in the form: the regions the framework knows, by English name.
        /// </summary>
        public static readonly IEnumerable<string> COUNTRIES = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
            .Select(c => { try { return new RegionInfo(c.Name).EnglishName; } catch (ArgumentException) { return null; } })
            .Where(n => !string.IsNullOrEmpty(n)).Distinct().OrderBy(n => n).ToList();

        private string _fullName = string.Empty;
        private string _email = string.Empty;
        private string _phone = string.Empty;
        private string _country = string.Empty;

        public TrialLicenseUserUnputPageViewModel(string title) : base(title)
        {
            Countries = new ObservableCollection<string>();
        }

        public ObservableCollection<string> Countries { get; private set; }

        public string FullName
        {
            get { return _fullName; }
            set { _fullName = value; RaisePropertyChanged(() => FullName); }
        }

        public string Email
        {
            get { return _email; }
            set { _email = value; RaisePropertyChanged(() => Email); }
        }

        public string Phone
        {
            get { return _phone; }
            set { _phone = value; RaisePropertyChanged(() => Phone); }
        }

        public string Country
        {
            get { return _country; }
            set { _country = value; RaisePropertyChanged(() => Country); }
        }

        /// <summary>
        /// Name, e-mail and country are needed; the phone is optional.
        /// </summary>
        public override bool IsValid()
        {
            return !string.IsNullOrWhiteSpace(FullName) && !string.IsNullOrWhiteSpace(Email) && Email.Contains("@")
                && !string.IsNullOrWhiteSpace(Country);
        }
    }
}
