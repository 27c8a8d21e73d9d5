/*
 * Drives a save prompt with three outcomes held in Result: Save, DoNotSave or Cancel. SaveCommand
 * switches to PROCESSING, awaits the supplied save delegate, and asks to close only when it
 * returns OK. Any other status, or a thrown exception, leaves the dialog open in ExceptionOccurred
 * with a message. DoNotSave and Cancel set Result and ask to close at once.
 */
namespace FENROBEX.Client.OverviewModule.ViewModels.Overview.Dialogs
{
    using Microsoft.Practices.Prism.Commands;
    using FENROBEX.Client.Infrastructers.Enums;
    using FENROBEX.Client.Infrastructers.ViewModels;
    using FENROBEX.CommonUI.Enums;
    using FENROBEX.CommonUI.ViewModels;
    using FENROBEX.Data.Common;
    using FENROBEX.Translator;
    using System;
    using System.Threading.Tasks;


    public class SaveMapConfigurationsDialogsViewModel : VisualStateViewModel, ICloseViewModel
    {
        public SaveMapConfigurationsDialogsViewModel(Func<Task<PQZStatus>> save)
        {
            CancelCommand = new DelegateCommand(Cancel, () => CanClose);
            SaveCommand = new DelegateCommand(async () =>
                {
                    try
                    {
                        // PROCESSING makes CanClose false, and CanClose is the predicate for all
                        // three commands while the save runs.
                        this.VisualState = WizardVisualState.PROCESSING;
                        this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Saving...");
                        var result = await save();
                        if (result == PQZStatus.OK)
                        {
                            this.Result = SaveConfigurationResultState.Save;
                            // The close is requested before the message changes, so listeners
                            // already see Result set to Save.
                            this.RequestClose?.Invoke(this, EventArgs.Empty);
                        }
                        else
                        {
                            this.VisualState = WizardVisualState.ExceptionOccurred;
                        }
                        // This runs for OK and failure alike, replacing the saving text with the
                        // status description.
                        this.NotificationMessage = result.Description();
                    }
                    catch(Exception ex)
                    {
                        // A throwing save or close handler ends here, out of PROCESSING, so
                        // CanClose is true again.
                        this.VisualState = WizardVisualState.ExceptionOccurred;
                        this.NotificationMessage = ex.Message;
                    }

                }, () => CanClose);

            DoNotSaveCommand = new DelegateCommand(() =>
                {
                    this.Result = SaveConfigurationResultState.DoNotSave;
                    this.RequestClose?.Invoke(this, EventArgs.Empty);
                }, () => CanClose);
        }

        public DelegateCommand CancelCommand { get; set; }
        public DelegateCommand SaveCommand { get; set; }
        public DelegateCommand DoNotSaveCommand { get; set; }

        public SaveConfigurationResultState Result { get; set; }

        public bool CanClose
        {
            // It is computed on each read, so it follows VisualState without a field of its own.
            get { return this.VisualState != WizardVisualState.PROCESSING; }
        }

        public event EventHandler RequestClose;

        public void Cancel()
        {
            // Only the Error state turns a cancel into DoNotSave; every other state,
            // ExceptionOccurred included, reports Cancel.
            if (this.VisualState != WizardVisualState.Error)
            {
                this.Result = SaveConfigurationResultState.Cancel;
                this.RequestClose?.Invoke(this, EventArgs.Empty);
            }
            else
            {
                this.Result = SaveConfigurationResultState.DoNotSave;
                this.RequestClose?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
