/*
 * Adds a test-send feature to a page of e-mail configuration parameters. The command's can-execute
 * check reads the test state and the typed address. TestMail gathers the current value of each
 * parameter view model, adds the test recipient, and awaits the system service. It then maps the
 * returned status onto TestVisualState and TestNotificationMessage. The Busy state set at the
 * start keeps the command disabled until the result is in.
 */
using System;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using System.Windows.Threading;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Translator;
using FENROBEX.CommonUI.Enums;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Common;
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Network;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    /// <summary>
    /// E-mail settings page with a command that sends a test message using the values currently
    /// entered, not the saved ones.
    /// </summary>
    class EmailConfigurationGroupViewModule : ListConfigurationViewModel 
    {
        private ISystemService _service;

        public EmailConfigurationGroupViewModule(BaseDataSourceConfiguration configuration, Dispatcher dispatcher)
            : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_Title_EmailConfiguration", "E-mail configurations"), dispatcher)
        {
            // Resolved once here and not wrapped in a try, so a failed resolution throws out of
            // the constructor.
            _service = ServiceLocator.Current.GetInstance<ISystemService>();
            TestEmailCommand = new RelayCommand(TestMail, () => 
            {
                bool res = false;
                try 
                {
                    // Blocked while a test is running and until the address is a valid e-mail;
                    // exceptions count as not executable.
                    res = _testWizardVisualState != WizardVisualState.Busy && NetworkUtils.IsValidEmail(this.TestMailAddress);
                }
                catch (Exception ex)
                {
                    UILoggerUtils.LogException(ex);
                }
                return res;
            });
        }

        /// <summary>
        /// async void because it is the command handler; every exception inside is caught so none
        /// escape.
        /// </summary>
        private async void TestMail()
        {
            ConfigurationParameterAndValueContainer cont = new ConfigurationParameterAndValueContainer();
            // The command check reads TestVisualState, so no second test starts until the result
            // arrives.
            TestVisualState = WizardVisualState.Busy;
            TestNotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_Configuration_TestingEmailConfiguration", "Validating...");
            var res = PQZStatus.OK;
            try
            {
                // Parameters holding other item types are skipped by the cast below, so only
                // ConfigurationParameterViewModel entries reach the test request.
                foreach (var item in base.Parameters)
                {
                    ConfigurationParameterViewModel pValue = item as ConfigurationParameterViewModel;
                    if (pValue != null)
                    {
                        cont.Add(pValue.Parameter, pValue.Value);
                    }
                }
                // The recipient goes in as a separate EMAIL_TEST_TO parameter typed as an e-mail
                // address, after the entered settings.
                cont.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.EMAIL_TEST_TO), new FENROBEXValue<String>(TestMailAddress, FENROBEXType.EMAIL_ADDRESS));
                // Any status other than OK, including one returned without an exception, ends in
                // the ERROR state below.
                res = await _service.SendTestMailConifuration(this.Configuration.ServerKey, cont);
            }
            catch (Exception ex)
            {
                // Any exception is reported as an invalid e-mail status.
                res = PQZStatus.INVALID_EMAIL;
                UILoggerUtils.LogException(ex);
            }

            if (res != PQZStatus.OK)
            {
                TestVisualState = WizardVisualState.ERROR;
            }
            else
            {
                TestVisualState = WizardVisualState.Success;
            }

            // Both outcomes show the status description, replacing the "Validating..." text set at
            // the start.
            TestNotificationMessage = res.Description();
        }

        /// <summary>
        /// Protected and read directly by the command check, so a derived class that writes it
        /// bypasses the property and raises no change notification.
        /// </summary>
        protected WizardVisualState _testWizardVisualState;

        public WizardVisualState TestVisualState
        {
            get { return _testWizardVisualState; }
            set 
            {
                _testWizardVisualState = value;
                base.RaisePropertyChanged("TestVisualState");
            }
        }

        protected string _testNotificationMessage;

        public string TestNotificationMessage
        {
            get { return _testNotificationMessage; }
            set 
            {
                _testNotificationMessage = value;
                base.RaisePropertyChanged("TestNotificationMessage");
            }
        }

        /// <summary>
        /// Setting this raises no PropertyChanged; the command check validates it with
        /// NetworkUtils.IsValidEmail each time it runs.
        /// </summary>
        public string TestMailAddress { get; set; }

        public RelayCommand TestEmailCommand { get; set; }

        public string Group
        {
            // A fixed key returned on every read, independent of the configuration passed to the
            // constructor.
            get { return "Email"; }
        }
    }
}
