/*
 * Runs an asynchronous device command behind a yes/no confirmation whose texts ask about
 * rebooting, and reflects progress through VisualState and NotificationMessage. The dialog
 * controller comes from the service locator when the object is constructed. On confirmation the
 * state moves to PROCESSING and the command disables itself. It then awaits the supplied function
 * and ends in DONE on an OK status, or in ERROR with the status description or the exception
 * message. Declining resets the state to DEFAULT and clears the message.
 */
using FENROBEX.CommonUI.Enums;
using FENROBEX.Client.Infrastructers.Data.Configurations;
using FENROBEX.Client.Infrastructers.Services;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.Threading.Tasks;
using static FENROBEX.CommonUI.Utils.UILoggerUtils;
using IDialogController = FENROBEX.Client.Infrastructers.Services.IDialogController;
using Microsoft.Practices.Prism.Commands;
using Microsoft.Practices.ServiceLocation;

namespace FENROBEX.Client.Infrastructers.ViewModels.Configuration
{
    public class CommandButtonViewModel : VisualStateViewModel, IConfigurationElement
    {
        private IDialogController _controller;

        public CommandButtonViewModel(Func<Task<PQZStatus>> commandFunct, string commandName)
        {
            CommandName = commandName;
            VisualState = WizardVisualState.DEFAULT;
            _controller = ServiceLocator.Current.GetInstance<IDialogController>();
            // The can-execute check compares VisualState with PROCESSING, so a second click is
            // blocked while a command is in flight.
            Command = new DelegateCommand(async () =>
            {
                string rebootHeader =
                    TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_AproveRebootDeviceTitle",
                        "Reboot the device");
                string rebootMessage =
                    TranslationManager.Instance.TranslateOrSetDefault("Inf_Configuration_AproveRebootDevice",
                        "Are you sure you want to reboot the device?");
                if (_controller.ShowYesNoMessage(rebootHeader,rebootMessage))
                {
                    VisualState = WizardVisualState.PROCESSING;
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "Inf_Configuration_SendingRebootCommand", "Trying to reboot the device");
                    // CanExecute only reads VisualState, so this notification is needed for the UI
                    // to disable the button after the state change above.
                    Command.RaiseCanExecuteChanged();

                    try
                    {
                        PQZStatus result = await commandFunct();
                        if (result == PQZStatus.OK)
                        {
                            VisualState = WizardVisualState.DONE;
                            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                                "Inf_Configuration_RebootCommandWasSent",
                                "The reboot command was sent to the device");
                        }
                        else
                        {
                            VisualState = WizardVisualState.ERROR;
                            // Any non-OK status, not just a failure, is shown as ERROR, with the
                            // status enum's description as the message.
                            NotificationMessage = EnumHelper.Description(result);
                        }
                    }
                    catch (Exception e)
                    {
                        VisualState = WizardVisualState.ERROR;
                        NotificationMessage = e.Message;
                    }

                    // This is reached after success, failure or an exception, so the button is
                    // always re-enabled once the awaited call finishes.
                    Command.RaiseCanExecuteChanged();
                }
                else
                {
                    VisualState = WizardVisualState.DEFAULT;
                    NotificationMessage = string.Empty;
                }
            }, () => VisualState != WizardVisualState.PROCESSING);
        }

        public string CommandName { get; set; }
        public DelegateCommand Command { get; set; }

        public bool IsInvalid
        {
            // Unlike the other configuration elements, this getter is hard-wired to true and the
            // setter ignores assignments.
            get =>true;
            set{}
        }
    }
}
