/*
 * Window that shows a loading wheel and a translated status line while the task wizard loads,
 * driven by Prism events. Upload events replace the status text, and either the close-dialog event
 * or the application-exit event closes the window. Each handler goes through the window's
 * Dispatcher, because Prism subscriptions made without a thread option run on the publisher's
 * thread.
 */
using DevExpress.Xpf.Core;
using Microsoft.Practices.Prism.Events;
using FENROBEX.Client.Infrastructers.Events;
using FENROBEX.Client.Infrastructers.Events.TaskUpdateEvent;
using FENROBEX.Client.Schedule.Events;
using FENROBEX.CommonUI.Utils;

using System;
using System.Windows.Controls;

namespace FENROBEX.Client.Schedule.Views.Tasks.Wizard
{
    /// <summary>
    /// Interaction logic for DialogMessageLoadingTaskUIView.xaml
    /// </summary>
    public partial class DialogMessageLoadingTaskUIView : DXWindow
    {
        private IEventAggregator _eventAggregator;

        public DialogMessageLoadingTaskUIView(IEventAggregator eventAggregator)
        {
            InitializeComponent();

            this.NotificationTextBox.Text = Translator.TranslationManager.Instance.TranslateOrSetDefault("Schedule_AddTaskWizard_LoadingTaskUI", "Loading task wizard...");
            this.LoadingWheelVisualState.Content = FENROBEX.CommonUI.Enums.WizardVisualState.LoadingWheel;

            _eventAggregator = eventAggregator;

            _eventAggregator.GetEvent<CloseMessageLoadingTaskUIDialogWindowEvent>()
                .Subscribe(OnClose);

            _eventAggregator.GetEvent<TaskUploadEvent>().Subscribe(OnUpload);

            // Both OnClose overloads close the window, but only the one taking the close-dialog
            // arguments catches and logs failures.
            _eventAggregator.GetEvent<ApplicationExitEvent>().Subscribe(OnClose);
        }

        /// <summary>
        /// Dispatcher.Invoke sets the text on the UI thread and blocks the publisher until it is
        /// done; the status message is passed in as the action's argument.
        /// </summary>
        private void OnUpload(TaksUploadEventArgs ags)
        {
            this.Dispatcher.Invoke(new Action<string>((s) => {
                this.NotificationTextBox.Text = s;
            }), ags.StatusMessage);
        }

        /// <summary>
        /// A failure while closing is logged rather than passed back to the event's publisher.
        /// </summary>
        private void OnClose(CloseMessageLoadingTaskUIDialogWindowEventArgs eventArgs)
        {
            try
            {
                this.Dispatcher.Invoke(CloseWindow);
            }
            catch (Exception ex)
            {
                UILoggerUtils.LogException(ex, false);
            }
        }

        /// <summary>
        /// The payload is ignored, and with no try/catch here an exception from closing reaches the
        /// publisher.
        /// </summary>
        private void OnClose(object o)
        {
            this.Dispatcher.Invoke(CloseWindow);
        }

        private void CloseWindow()
        {
            this.Close();
        }
    }
}
