/*
 * A modal window that shows a message, runs a single operation and then reports its status and
 * text. The first constructor runs a synchronous delegate on a BackgroundWorker, and the second
 * awaits an asynchronous delegate. In both cases ShowWindowAndRunOperation hooks Loaded and shows
 * the dialog, and Loaded executes RunOperationCommand. That command sets VisualState to
 * LoadingData, then calls the operation with the shared cancellation token and
 * UpdateNotificationMessage as a progress callback. It then stores Result and moves to Fail or
 * SuccessfulFinish. The window binds to itself, so every state change is followed by a manual
 * PropertyChanged.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Threading;
using System.Threading.Tasks;
using DevExpress.Xpf.Core;
using System.ComponentModel;
using FENROBEX.Data.Common;
using FENROBEX.Translator;
using FENROBEX.Client.Infrastructers.Enums;
using Microsoft.Practices.Prism.Commands;
using FENROBEX.CommonUI.Utils;

namespace FENROBEX.Client.Infrastructers.View.Dialogs
{
    /// <summary>
    /// Interaction logic for MessageWindow.xaml
    /// </summary>
    public partial class MessageWindow : DXWindow, INotifyPropertyChanged
    {        
        #region Properties

        /// <summary>
        /// Only the first constructor's path uses this worker, and its handlers are attached there
        /// and removed once the run completes, so it serves one run.
        /// </summary>
        private readonly BackgroundWorker _worker = new BackgroundWorker();
        /// <summary>
        /// Receives _actionParams, the cancellation token and a progress callback, and returns a
        /// status with a message. When it is null, DoWork reports success with a default text.
        /// </summary>
        private Func<Object, CancellationToken, Action<String, Double>, Tuple<PQZStatus, String>> _action;
        /// <summary>
        /// Set only by the second constructor, where RunOperationCommand awaits it on the UI
        /// thread.
        /// </summary>
        private Func<Object, CancellationToken, Action<String, Double>, Task<Tuple<PQZStatus, String>>> _asyncAction;
        private Object _actionParams;
        /// <summary>
        /// One source per window. Its token is the only cancellation signal passed to the
        /// operation, and CancelCommandHandler is the only caller of Cancel.
        /// </summary>
        private CancellationTokenSource _cancelTokenSource;
        public String TitleCaption { get; private set; }
        public String Message { get; private set; }
        public string NotificationMessage { get; private set; }
        /// <summary>
        /// Auto-properties like this raise nothing on their own, so each assignment is paired with
        /// OnPropertyChanged for the bindings to update.
        /// </summary>
        public MessageWindowVisualState VisualState { get; private set; }
        public MessageWindowButtonType ButtonType { get; private set; }
        public ICommand RunOperationCommand { get; private set; }
        public ICommand CancelCommand { get; private set; }
        /// <summary>
        /// When true, a successful result closes the window. The first constructor leaves it false
        /// unless the caller sets it.
        /// </summary>
        public Boolean CloseOnSuccessful { get; set; }
        /// <summary>
        /// Becomes true only when cancel is pressed before the operation reaches Fail or
        /// SuccessfulFinish.
        /// </summary>
        public Boolean IsCancelled;

        #region Buttons texts

        public String YesOkButtonCaption
        {
            get
            {
                // Every button type except OKCancel, including OK and YesNo, gets the Yes caption.
                if (this.ButtonType == MessageWindowButtonType.OKCancel)
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_OKButtonCaption", "OK");
                else
                    return TranslationManager.Instance.TranslateOrSetDefault("Common_YesButtonCaption", "Yes");
            }
        }

        public String NoCancelCloseButtonCaption
        {
            get
            {
                // After a finish, whether success or failure, the caption is Close for every
                // button type. Before that it is Cancel for OKCancel and No otherwise, so YesNo
                // while LoadingData reads "No". This is why completion raises a change for this
                // property.
                if (ButtonType == MessageWindowButtonType.OKCancel)
                    if (this.VisualState == MessageWindowVisualState.SuccessfulFinish || this.VisualState == MessageWindowVisualState.Fail)
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    else
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_CancelButtonCaption", "Cancel");
                else
                    if (this.VisualState == MessageWindowVisualState.SuccessfulFinish || this.VisualState == MessageWindowVisualState.Fail)
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_CloseButtonCaption", "Close");
                    else
                        return TranslationManager.Instance.TranslateOrSetDefault("Common_NoButtonCaption", "No");
            }
        }
        #endregion
        #endregion        

        #region Constructors

        public MessageWindow(String title, String message, MessageWindowButtonType buttonType,Func<Object, CancellationToken, Action<String, Double>, Tuple<PQZStatus, String>> action = null,Object actionParams = null)
        {

            this.TitleCaption = title;
            this.Message = message;
            this.ButtonType = buttonType;

            this._action = action;
            // Created before anything can run, so the token handed to the operation can always be
            // cancelled from CancelCommand.
            this._cancelTokenSource = new CancellationTokenSource();
            this._actionParams = actionParams;
            
            InitializeComponent();
            
            // The window is its own binding source, so XAML bindings read the properties declared
            // here.
            this.DataContext = this;
            
            //Handle worker events
            this._worker.DoWork += new DoWorkEventHandler(worker_DoWork);
            this._worker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            //Buttons commands
            this.RunOperationCommand = new DelegateCommand(() => this.RunOperationCommandHandler());
            this.CancelCommand = new DelegateCommand(() => this.CancelCommandHandler());
            
            
            this.VisualState = MessageWindowVisualState.NotificationsHidden;
        }

        /// <summary>
        /// Constructor for the async path. Only RunOperationCommand runs the async action; the
        /// Loaded handler runs it through that command.
        /// </summary>
        public MessageWindow(String title, String message, MessageWindowButtonType buttonType, Boolean closeOnSuccess, Func<Object, CancellationToken, Action<String, Double>, Task<Tuple<PQZStatus, String>>> asyncAction = null, Object actionParams = null)
        {
            this.TitleCaption = title;
            this.Message = message;
            this.ButtonType = buttonType;

            this._asyncAction = asyncAction;
            this._cancelTokenSource = new CancellationTokenSource();
            this._actionParams = actionParams;
            this.CloseOnSuccessful = closeOnSuccess;

            InitializeComponent();
            
            this.DataContext = this;
            
            //Buttons commands
            this.RunOperationCommand = new DelegateCommand(async () =>
            {
                    // The loading state and text are published before the await, so the user sees
                    // them while the operation runs.
                    this.VisualState = MessageWindowVisualState.LoadingData;
                    this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
                    this.OnPropertyChanged("VisualState");
                    this.OnPropertyChanged("NotificationMessage");

                    try
                    {
                        var result = await this._asyncAction(this._actionParams, this._cancelTokenSource.Token, this.UpdateNotificationMessage);
                        this.Result = result.Item1;
                        // Status is compared with zero, so only a status whose underlying value is
                        // 0 counts as success.
                        if (result.Item1 != 0)
                        {
                            this.VisualState = MessageWindowVisualState.Fail;
                        }
                        else
                        {
                            // Close comes before the state change, so the lines that follow still
                            // update the properties of the closed window.
                            if (CloseOnSuccessful)
                                this.Close();

                            this.VisualState = MessageWindowVisualState.SuccessfulFinish;
                        }

                        this.NotificationMessage = result.Item2;

                    }
                    catch (Exception ex)
                    {
                        this.VisualState = MessageWindowVisualState.Fail;
                        // The full exception text, including the stack trace, becomes the visible
                        // notification.
                        this.NotificationMessage = ex.ToString();
                    }

                // Raised once after either branch so the view shows the final state and the second
                // button switches to Close.
                this.OnPropertyChanged("VisualState");
                this.OnPropertyChanged("NotificationMessage");
                this.OnPropertyChanged("NoCancelCloseButtonCaption");
            });

            this.CancelCommand = new DelegateCommand(() => this.CancelCommandHandler());


            this.VisualState = MessageWindowVisualState.NotificationsHidden;
        }

        /// <summary>
        /// Runs on a background thread, so any progress the action reports reaches
        /// UpdateNotificationMessage from that thread. The returned tuple travels to the completion
        /// handler through e.Result.
        /// </summary>
        private void worker_DoWork(object sender, DoWorkEventArgs e)
        {
            if (this._action != null)
            {
                var result = this._action(this._actionParams, this._cancelTokenSource.Token, this.UpdateNotificationMessage);
                e.Result = result;
            }
            else
                e.Result = new Tuple<PQZStatus, string>(PQZStatus.OK, TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_OperationSucceeded", "Operation succeeded."));
        }

        void worker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            this._worker.DoWork -= new DoWorkEventHandler(worker_DoWork);
            this._worker.RunWorkerCompleted -= new RunWorkerCompletedEventHandler(worker_RunWorkerCompleted);

            // An exception thrown inside the action arrives here as e.Error instead of a result,
            // and its full text is shown.
            if (e.Error != null)
            {
                this.VisualState = MessageWindowVisualState.Fail;
                this.NotificationMessage = e.Error.ToString();
                this.OnPropertyChanged("VisualState");
                this.OnPropertyChanged("NotificationMessage");
                this.OnPropertyChanged("NoCancelCloseButtonCaption");
                return;
            }

            // When there is no error, DoWork always stores a tuple of this type, so the cast
            // yields a value here.
            Tuple<PQZStatus, String> result = e.Result as Tuple<PQZStatus, String>;
            this.Result = result.Item1;
            if (result.Item1 != 0)
            {
                this.VisualState = MessageWindowVisualState.Fail;
            }
            else
            {
                if (CloseOnSuccessful)
                    this.Close();

                this.VisualState = MessageWindowVisualState.SuccessfulFinish;
            }
            
            this.NotificationMessage = result.Item2;
            this.OnPropertyChanged("VisualState");
            this.OnPropertyChanged("NotificationMessage");
            this.OnPropertyChanged("NoCancelCloseButtonCaption");
        }

        #endregion

        #region Private methods

        private void RunOperationCommandHandler()
        {
            // The state is published before the worker starts so the loading view appears first.
            // RunWorkerAsync throws if the worker is still busy.
            this.VisualState = MessageWindowVisualState.LoadingData;
            this.NotificationMessage = TranslationManager.Instance.TranslateOrSetDefault("Common_Msg_Sending_Request_To_Server", "Sending request to server...");
            this.OnPropertyChanged("VisualState");
            this.OnPropertyChanged("NotificationMessage");

            this._worker.RunWorkerAsync();
        }

        private void CancelCommandHandler()
        {
            // Cancelling only signals the token, and the operation must check it. After Fail or
            // SuccessfulFinish nothing is cancelled and IsCancelled stays false, but the window
            // closes in every state.
            if (this.VisualState != MessageWindowVisualState.Fail && this.VisualState != MessageWindowVisualState.SuccessfulFinish)
            {
                this._cancelTokenSource.Cancel();
                this.IsCancelled = true;
            }
            
            this.Close();
        }

        public void ShowWindowAndRunOperation()
        {
            // The Loaded handler must be attached before ShowDialog, because ShowDialog blocks
            // until the window closes and Loaded is raised while it is open.
            this.Loaded += new RoutedEventHandler(MessageWindow_Loaded);
            this.ShowDialog();
        }
        #endregion

        /// <summary>
        /// Holds the enum's default value until an operation completes, for example when the window
        /// is cancelled first.
        /// </summary>
        public PQZStatus Result { get; set; }

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(String propertyName)
        {
            PropertyChangedEventHandler handler = this.PropertyChanged;
            if (handler != null)
            {
                PropertyChangedEventArgs e = new PropertyChangedEventArgs(propertyName);
                handler(this, e);
            }
        }

        private void MessageWindow_Loaded(object sender, RoutedEventArgs e)
        {
            // OK and OKCancel focus OkButton and YesNo focuses YesOkButton. Any other button type
            // gets no focus.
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
            // Starts the operation as soon as the window loads, with no click needed.
            this.RunOperationCommand.Execute(null);
        }

        /// <summary>
        /// Only the text is shown. The progress value is ignored.
        /// </summary>
        public void UpdateNotificationMessage(string notificationMessage, double progress)
        {
            this.NotificationMessage = notificationMessage;
            OnPropertyChanged("NotificationMessage");
        }
    }
}
