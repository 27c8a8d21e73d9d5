/*
 * A modal WPF message window shows a title and message and, once loaded, runs a supplied
 * operation, reporting progress and outcome through bound properties. The constructor chosen sets
 * the path: the first runs a synchronous delegate on a BackgroundWorker, and the second awaits an
 * asynchronous delegate inside RunOperationCommand. Both paths set VisualState to LoadingData and
 * then to Fail or SuccessfulFinish, and they store the status in Result and the text in
 * NotificationMessage. Change notifications are raised by hand because the setters raise none.
 * Callers use ShowWindowAndRunOperation, which starts the operation on Loaded and blocks until the
 * window closes.
 */
using FENROBEX.Client.Infrastructers.Enums;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using System;
using System.ComponentModel;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Input;
using Microsoft.Practices.Prism.Commands;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for YesNoMessageWindow.xaml
    /// </summary>
    public partial class YesNoMessageWindow : Window, INotifyPropertyChanged
    {
        /// <summary>
        /// Synchronous operation from the first constructor. It receives _actionParams, the
        /// cancellation token and UpdateNotificationMessage as a progress callback, and it returns
        /// a status with a message.
        /// </summary>
        private Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>> _action;
        /// <summary>
        /// Asynchronous counterpart, set only by the second constructor and awaited on the UI
        /// thread.
        /// </summary>
        private Func<object, CancellationToken, Action<string, double>, Task<Tuple<PQZStatus, string>>> _asyncAction;
        private object _actionParams;

        /// <summary>
        /// The token goes to whichever operation runs, and CancelCommandHandler cancels it only
        /// before a finish; the operation itself has to observe it.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;

        /// <summary>
        /// Used only on the synchronous path; the second constructor never attaches its handlers.
        /// </summary>
        private readonly BackgroundWorker _worker = new BackgroundWorker();

        /// <summary>
        /// Set only when the user cancels before Fail or SuccessfulFinish; closing after a finish
        /// leaves it false.
        /// </summary>
        public bool IsCancelled;

        public string TitleCaption { get; private set; }

        public string Message { get; private set; }

        public string NotificationMessage { get; private set; }

        /// <summary>
        /// Each assignment must be followed by OnPropertyChanged("VisualState") for bindings to see
        /// it.
        /// </summary>
        public MessageWindowVisualState VisualState { get; private set; }

        public MessageWindowButtonType ButtonType { get; private set; }
        public ICommand RunOperationCommand { get; private set; }

        public ICommand CancelCommand { get; private set; }

	    /// <summary>
	    /// Only the second constructor sets this; with the first it stays false unless a caller
	    /// sets it.
	    /// </summary>
	    public bool CloseOnSuccessful { get; set; }

        /// <summary>
        /// Gives "OK" for OKCancel and "Yes" for every other button type, using the English default
        /// when no translation exists.
        /// </summary>
        public string YesOkButtonCaption
        {
            get
            {
                if (ButtonType == MessageWindowButtonType.OKCancel)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_OKButtonCaption", "OK");
                }

                return TranslationManager.Instance.TranslateOrSetDefault("Common_YesButtonCaption", "Yes");
            }
        }

        /// <summary>
        /// After a finish, success or fail, the caption is always "Close"; before that it is
        /// "Cancel" for OKCancel and "No" otherwise. Finishing code therefore raises a change for
        /// this property.
        /// </summary>
        public string NoCancelCloseButtonCaption
        {
            get
            {
                if (ButtonType == MessageWindowButtonType.OKCancel)
                {
                    if (VisualState == MessageWindowVisualState.SuccessfulFinish ||
                        VisualState == MessageWindowVisualState.Fail)
                    {
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    }

                    return TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                }

                if (VisualState == MessageWindowVisualState.SuccessfulFinish ||
                    VisualState == MessageWindowVisualState.Fail)
                {
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                }

                return TranslationManager.Instance.TranslateOrSetDefault("Common_NoButtonCaption", "No");
            }
        }

        /// <summary>
        /// Synchronous-path constructor. A null action is not an error, because the worker then
        /// reports OK with a default success message.
        /// </summary>
        public YesNoMessageWindow(string title, string message, MessageWindowButtonType buttonType, 
                          Func<object, CancellationToken, Action<string, double>, Tuple<PQZStatus, string>> action = null,
                          object actionParams = null)
        {
            TitleCaption = title;
            Message = message;
            ButtonType =  buttonType;
            _action = action;
            _cancelTokenSource = new CancellationTokenSource();

            _actionParams = actionParams;
            InitializeComponent();
            // The window is its own binding source for the XAML.
            this.DataContext = this;

            _worker.DoWork += worker_DoWork;
            _worker.RunWorkerCompleted += worker_RunWorkerCompleted;

            RunOperationCommand = new DelegateCommand(RunOperationCommandHandler);
            CancelCommand = new DelegateCommand(CancelCommandHandler);

			// State until Loaded runs the command.
			VisualState = MessageWindowVisualState.NotificationsHidden;
        }

        public YesNoMessageWindow(string title, string message, MessageWindowButtonType buttonType, bool closeOnSuccess,
                          Func<object, CancellationToken, Action<string, double>, Task<Tuple<PQZStatus, string>>> asyncAction = null,
                          object actionParams = null)
        {
            TitleCaption = title;
            Message = message;
            ButtonType = buttonType;
            _asyncAction = asyncAction;
            _cancelTokenSource = new CancellationTokenSource();

            _actionParams = actionParams;
		    CloseOnSuccessful = closeOnSuccess;

            InitializeComponent();
            this.DataContext = this;

            // Runs on the UI thread, and the await resumes there, so state and notifications are
            // set directly.
            RunOperationCommand = new DelegateCommand(async () =>
            {
                VisualState = MessageWindowVisualState.LoadingData;
                NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                OnPropertyChanged("VisualState");
                OnPropertyChanged("NotificationMessage");
                try
                {
                    var result = await _asyncAction(_actionParams, _cancelTokenSource.Token, UpdateNotificationMessage);

                    // Result is stored even if the window closes just below.
                    Result = result.Item1;
                    if (result.Item1 != PQZStatus.OK)
                    {                        
						VisualState = MessageWindowVisualState.Fail;
                    }
                    else
                    {
						// Close comes before the state change, and the remaining assignments and
						// notifications still run on the closed window.
						if (CloseOnSuccessful)
							this.Close();

						VisualState = MessageWindowVisualState.SuccessfulFinish;						
					}

                    NotificationMessage = result.Item2;
                }
                catch (Exception ex)
                {
                    VisualState = MessageWindowVisualState.Fail;
                    NotificationMessage = ex.ToString();
                }
				
                OnPropertyChanged("VisualState");
                OnPropertyChanged("NotificationMessage");
                OnPropertyChanged("NoCancelCloseButtonCaption");				
			});
            
            CancelCommand = new DelegateCommand(CancelCommandHandler);
            VisualState = MessageWindowVisualState.NotificationsHidden;
        }

        /// <summary>
        /// Runs on a worker thread, where the progress callback is invoked too.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
       {
            if(_action != null)
            {
                // Exceptions thrown here are not caught; BackgroundWorker passes them to
                // RunWorkerCompleted as e.Error.
                var result = _action(_actionParams, _cancelTokenSource.Token, UpdateNotificationMessage);
                e.Result = result;
            }
            else
            {
                e.Result = new Tuple<PQZStatus, string>(PQZStatus.OK, TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded."));
            }
        }

        private void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Detaching both handlers means a later RunWorkerAsync would run no work and report to
            // nothing.
            _worker.DoWork -= worker_DoWork;
            _worker.RunWorkerCompleted -= worker_RunWorkerCompleted;

            // On error Result keeps its default value.
            if (e.Error != null)
            {
                VisualState = MessageWindowVisualState.Fail;
                NotificationMessage = e.Error.ToString();
                OnPropertyChanged("VisualState");
                OnPropertyChanged("NotificationMessage");
                OnPropertyChanged("NoCancelCloseButtonCaption");
                return;
            }

            var result = e.Result as Tuple<PQZStatus, string>;

            Result = result.Item1;
            if (result.Item1 != PQZStatus.OK)
            {	            
                VisualState = MessageWindowVisualState.Fail;
            }
            else
            {
				if (CloseOnSuccessful)
					this.Close();

				VisualState = MessageWindowVisualState.SuccessfulFinish;				
			}

            NotificationMessage = result.Item2;
            OnPropertyChanged("VisualState");
            OnPropertyChanged("NotificationMessage");
            OnPropertyChanged("NoCancelCloseButtonCaption");
        }

        /// <summary>
        /// Bound by the first constructor, this sets the loading state before handing the operation
        /// to the worker.
        /// </summary>
        private void RunOperationCommandHandler()
        {
            VisualState = MessageWindowVisualState.LoadingData;
            NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            OnPropertyChanged("VisualState");
            OnPropertyChanged("NotificationMessage");
            _worker.RunWorkerAsync();
        }

        /// <summary>
        /// For example, while the state is LoadingData a click cancels the token, sets IsCancelled
        /// and closes without waiting for the operation. After a finish it only closes.
        /// </summary>
        private void CancelCommandHandler()
        {
            if (VisualState != MessageWindowVisualState.Fail && VisualState != MessageWindowVisualState.SuccessfulFinish)
            {
                _cancelTokenSource.Cancel();
                IsCancelled = true;
            }

            this.Close();
        }

        public void ShowWindowAndRunOperation()
        {
            // Subscribing before ShowDialog matters because ShowDialog blocks until the window
            // closes; afterwards the caller reads Result and IsCancelled.
            this.Loaded += MessageWindow_Loaded;
            this.ShowDialog();
        }

        public PQZStatus Result { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            // The handler is copied to a local so an unsubscribe between the check and the call
            // cannot leave it null.
            PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        private void MessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // Focuses a button chosen by ButtonType; any other value leaves focus unchanged.
            switch (ButtonType)
            {
                case MessageWindowButtonType.OK:
                    OkButton.Focus();
                    break;
                case MessageWindowButtonType.OKCancel:
                    OkButton.Focus();
                    break;
                case MessageWindowButtonType.YesNo:
                    YesOkButton.Focus();
                    break;
            }

            // Runs through the command, which each constructor binds to its own path.
            RunOperationCommand.Execute(null);
        }

        /// <summary>
        /// Passed to operations as their progress callback; the progress value is ignored and only
        /// the text is shown.
        /// </summary>
        public void UpdateNotificationMessage(string notificationMessage, double progress)
        {
            NotificationMessage = notificationMessage;
            OnPropertyChanged("NotificationMessage");
        }
    }
}
