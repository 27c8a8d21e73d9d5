/*
 * Confirms removal of time-of-use configurations through a supplied async remove function. OK runs
 * it and shows Busy while waiting; CanClose is false while Busy, so all three commands are
 * disabled then. An OK status closes with Result Valid; any other status or an exception shows the
 * Exception state with a message and keeps the dialog open. Don't-save and Cancel close with
 * DoNotSave or NotSelected.
 */
using System;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Client.Infrastructers.ViewModels;
using FENROBEX.CommonUI.Enums;
using FENROBEX.CommonUI.ViewModels;
using FENROBEX.Data.Common;
using FENROBEX.Translator;

namespace FENROBEX.Client.SystemModule.ViewModules.Dialogs.TOU
{
    public class RemoveTOUConfigurationsDialogsViewModel : VisualStateViewModel, ICloseViewModel
    {
        public RemoveTOUConfigurationsDialogsViewModel(Func<System.Threading.Tasks.Task<PQZStatus>> remove)
        {
            CancelCommand = new DelegateCommand(Cancel, () => CanClose);

            OKCommand = new DelegateCommand(async () =>
            {
                try
                {
                    VisualState = WizardVisualState.Busy;
                    // Re-querying right after switching to Busy disables the commands for the
                    // duration of the await.
                    RaiseCommandsCanExecuteChanged();
                    NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault(
                        "System_TOU_RemoveConfiguration_RemovingProcess",
                        "Removing...");
                    var status = await remove();

                    if (status == PQZStatus.OK)
                    {
                        Result = SaveConfigurationResultState.Valid;
                        RequestClose?.Invoke(this, EventArgs.Empty);
                    }
                    else
                    {
                        VisualState = WizardVisualState.Exception;
                        RaiseCommandsCanExecuteChanged();
                    }

                    // Runs on both branches, so after a successful close the message still changes
                    // to the status description.
                    NotificationMessage = status.Description();
                }
                catch (Exception e)
                {
                    VisualState = WizardVisualState.Exception;
                    RaiseCommandsCanExecuteChanged();
                    NotificationMessage = e.Message;
                }
                

            }, () => CanClose);

            DoNotSaveCommand = new DelegateCommand(() =>
            {
                Result = SaveConfigurationResultState.DoNotSave;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }, () => CanClose);
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand OKCommand { get; set; }
        public DelegateCommand DoNotSaveCommand { get; set; }
        public SaveConfigurationResultState Result { get; set; }

        /// <summary>
        /// Every command's can-execute is this property, re-queried through
        /// RaiseCommandsCanExecuteChanged.
        /// </summary>
        public bool CanClose => VisualState != WizardVisualState.Busy;

        public event EventHandler RequestClose;

        private void RaiseCommandsCanExecuteChanged()
        {
            CancelCommand.RaiseCanExecuteChanged();
            OKCommand.RaiseCanExecuteChanged();
            DoNotSaveCommand.RaiseCanExecuteChanged();
        }

        public void Cancel()
        {
            // DoNotSave is chosen only in the Error state; every other state, including the
            // Exception state set by OK, closes with NotSelected.
            if (VisualState != WizardVisualState.Error)
            {
                Result = SaveConfigurationResultState.NotSelected;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                Result = SaveConfigurationResultState.DoNotSave;
                RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
