/*
 * Drives the SMS configuration page's test action. A command that is enabled only while a test
 * phone number is entered gathers the page's current parameter values plus that number and asks
 * the system service to send a test message. It reports the outcome through two bound properties:
 * the visual state goes from Loading to Success or Fail, and the message text changes from a
 * validating note to the description of the returned status.
 */
using Microsoft.Practices.ServiceLocation;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.ViewModels.Configuration;
using FENROBEX.Client.SystemModule.Services;
using FENROBEX.CommonUI.Commands;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.Utils;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Configurations;
using FENROBEX.Data.Configurations.Enums;
using FENROBEX.Translator;
using System;
using System.Windows.Threading;

namespace FENROBEX.Client.SystemModule.ViewModules.ConfigurationGroups
{
    public class SMSConfigurationViewModel : ListConfigurationViewModel
    {
        /// <summary>
        /// Resolved from the service locator in the constructor and used only for the test send.
        /// </summary>
        private ISystemService _service;

        protected WizardVisualState _testWizardVisualState;
        protected string _testNotificationMessage;

        public SMSConfigurationViewModel(BaseDataSourceConfiguration configuration, Dispatcher dispatcher) : base(configuration, TranslationManager.Instance.TranslateOrSetDefault("System_Title_SMSConfiguration", "SMS configurations"), dispatcher)
        {
            _service = ServiceLocator.Current.GetInstance<ISystemService>();
            // The command counts as executable only while TestPhoneNumber is non-empty; the
            // TestPhoneNumber setter raises no property change of its own.
            TestSmsCommand = new RelayCommand(TestSms, () => !string.IsNullOrEmpty(TestPhoneNumber));
        }

        /// <summary>
        /// Runs as async void so the command can start it without awaiting; failures in building
        /// the container or in the service call are caught below, so the state ends as Success or
        /// Fail rather than staying on Loading.
        /// </summary>
        private async void TestSms()
        {
            var parameterAndValueContainer = new ConfigurationParameterAndValueContainer();
            TestVisualState = WizardVisualState.Loading;
            TestNotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("System_Configuration_TestingEmailConfiguration", "Validating...");
            PQZStatus status = PQZStatus.OK;
            try
            {
                // Only items that are ConfigurationParameterViewModel contribute a parameter and
                // value; any other entries in Parameters are skipped.
                foreach (var param in Parameters)
                {
                    if (param is ConfigurationParameterViewModel item)
                    {
                        parameterAndValueContainer.Add(item.Parameter, item.Value);
                    }
                }
                // The test number is added last, under the standard SMS phone-number parameter, as
                // a string value.
                parameterAndValueContainer.Add(StandardConfigurationMapping.Instance.GetParameterBase(StandardConfigurationEnum.SMS_R_PhoneNumber), new FENROBEXValue<string>(TestPhoneNumber, FENROBEXType.STRING));

                status = await _service.SendTestSmsConifuration(Configuration.ServerKey, parameterAndValueContainer);
            }
            catch (Exception ex)
            {
                // Any exception becomes a failure status, so the code below still shows Fail and a
                // description instead of leaving the loading message.
                status = PQZStatus.An_error_occurred_during_testing_configuration;
                UILoggerUtils.LogException(ex);
            }

            if (status != PQZStatus.OK)
            {
                TestVisualState = WizardVisualState.Fail;
            }
            else
            {
                TestVisualState = WizardVisualState.Success;
            }

            // Set after the state in both outcomes, e.g. an OK status gives Success plus the
            // description of OK.
            TestNotificationMessage = EnumHelper.Description(status);
        }

        public RelayCommand TestSmsCommand { get; set; }

        public string TestPhoneNumber { get; set; }

        public WizardVisualState TestVisualState
        {
            get { return _testWizardVisualState; }
            set
            {
                _testWizardVisualState = value;
                RaisePropertyChanged();
            }
        }

        public string TestNotificationMessage
        {
            get
            {
                return _testNotificationMessage;
            }
            set
            {
                _testNotificationMessage = value;
                RaisePropertyChanged();

            }
        }
    }
}
