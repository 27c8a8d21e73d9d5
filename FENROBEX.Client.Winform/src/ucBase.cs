/*
 * Base user control with two ways to run work off the UI thread and report back. DoBackgroundWork
 * starts the designer's BackgroundWorker, whose work, progress and completion pass through
 * overridable hooks and then out as eProgressChanged and eProgressComplete. LoadData instead
 * starts a dedicated thread. That thread runs OnUIBeforeGetData on the UI thread, OnGetData on the
 * worker thread and OnUILoadData back on the UI thread, tracks the run in a Progress object and
 * aborts any earlier run first. Language loading, cursor changes and message boxes are also
 * marshalled or wrapped here for derived controls.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;

using FENROBEX.Server.Common;

namespace FENROBEX.Client.Winform
{
    public partial class ucBase : UserControl
    {
        #region embedded methods

        /// <summary>
        /// Argument object for DoBackgroundWork; it reaches OnDoBackgroundWork as e.Argument.
        /// </summary>
        public class BackgroundArgsBase
        {
            public string ThreadName;
            public string UserName;
            public string Password;
        }

        /// <summary>
        /// Subscribers get the worker's percentage plus the message
        /// OnBackgroundWorkerProgressChanged returned, which is null by default.
        /// </summary>
        public delegate void NotifyProgressChanged__delegate(int progress, string message);

        public delegate void NotifyProgressComplete__delegate(object Result, bool IsCancelled, Exception Error, string Message);

        #endregion


        #region events

        public event NotifyProgressChanged__delegate eProgressChanged;

        private void NotifyProgressChanged(int Progress, string message)
        {
            if (eProgressChanged != null)
            {
                eProgressChanged(Progress, message);
            }
        }



        public event NotifyProgressComplete__delegate eProgressComplete;

        private void NotifyProgressComplete(object Result, bool IsCancelled, System.Exception Error, string Message)
        {
            if (eProgressComplete != null)
            {
                eProgressComplete(Result, IsCancelled, Error, Message);
            }
        }

        #endregion


        #region constructor

        public ucBase()
        {
            InitializeComponent();
         
            // OnBackgroundWorkComplete receives this field as isCancelled; nothing in this class
            // sets it true.
            IsOperationTerminated = false;
        }
        #endregion

        #region properties

        protected FENROBEX.Server.Common.LanguagePack LanguageManager
        {
           get
           {
               return FENROBEX.Server.Common.LanguagePack.Instance;
           }
        }

        //Is background work cancellation allowed on this screen (Yes/No)

        public bool IsBackgroundWorkCancellationAllowed
        {
            // Reports the value DoBackgroundWork last set; before any run it is the designer's
            // true.
            get { return bgWorker.WorkerSupportsCancellation; }
        }
        #endregion


        #region public methods
     
       public void LoadLanguage()
        {
            // Skipped at design time, so OnUILoadLanguage overrides run only in a running
            // application.
            if (DesignMode)
            {
                return;
            }

            if (InvokeRequired)
            {
                // Invoke blocks until OnUILoadLanguage has run on the UI thread, so the caller
                // sees translated controls when LoadLanguage returns.
                Invoke(new LoadLanguage_delegate(OnUILoadLanguage));
            }
            else
            {
                OnUILoadLanguage();
            }
        }

        #endregion


        #region virtual public methods

        protected virtual void OnUILoadLanguage() { } 

        #endregion


        #region protected methods

        protected void DoBackgroundWork(ucBase.BackgroundArgsBase args, bool isCancelledAllowed)
        {
            //Set whether cancellations are enabled or disabled
            bgWorker.WorkerSupportsCancellation = isCancelledAllowed;
            // RunWorkerAsync throws InvalidOperationException while an earlier run is still busy.
            bgWorker.RunWorkerAsync(args);
        }

        #endregion


        #region background worker event handlers

        private void bgWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Runs on a thread-pool thread, so OnDoBackgroundWork overrides must not touch
            // controls directly; whatever they store in e.Result becomes the result passed on
            // completion.
            OnDoBackgroundWork(e);
        }

        private void bgWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            // BackgroundWorker raises this on the context that called RunWorkerAsync, normally the
            // UI thread, before the message and percentage go to eProgressChanged.
            string Message = OnBackgroundWorkerProgressChanged((int)e.ProgressPercentage);
            NotifyProgressChanged((int)e.ProgressPercentage, Message);
        }

        private void bgWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // Reading e.Result throws when the work failed or was cancelled, so it is read only
            // after a clean run. An exception from an override is reported below as result false
            // with an empty message.
            try
            {
                object result = (e.Error == null && !e.Cancelled) ? e.Result : null;
                string message = OnBackgroundWorkComplete(result, IsOperationTerminated, e.Error);
                // Subscribers get e.Cancelled, whereas the override above received
                // IsOperationTerminated.
                NotifyProgressComplete(result, e.Cancelled, e.Error, message);
            }
            catch (Exception ex)
            {
                // This can only occur if the error thrown in the bg event handler was not 
                // caught in the ucOrganizationConfigManager bg event handler.
                // The error is typically a communcation error in the context of remoting (i.e. the service is no running)
              
                NotifyProgressComplete(false, false, ex, string.Empty);
            }            
        }
        #endregion


        #region virtual methods - background worker events

        /// <summary>
        /// Default hooks do nothing and return null, so a derived control only overrides the steps
        /// it needs.
        /// </summary>
        protected virtual void OnDoBackgroundWork(DoWorkEventArgs e) { }

        protected virtual string OnBackgroundWorkerProgressChanged(int progress)
        {
            return null;
        }

        protected virtual string OnBackgroundWorkComplete(object result, bool isCancelled, Exception exception)
        {
            return null;
        }

        #endregion


        public bool IsOperationTerminated;

        private bool _IsLoadingData;

        /// <summary>
        /// The LoadData run currently tracked; cleared when that run finishes or aborts, or when
        /// AbortLoadingDataThread stops it.
        /// </summary>
        private Progress _LoadingProgress;

        /// <summary>
        /// Serializes LoadData calls so the abort-then-start steps of two callers cannot
        /// interleave.
        /// </summary>
        private object _LoadingDataFlagLock = new object();

        #region destructor

        /// <summary>
        /// Stops any tracked load thread before disposing components; exceptions in each step are
        /// caught, so a failure there still lets base.Dispose run and never leaves Dispose.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            try
            {
                AbortLoadingDataThread();

                if (disposing && (components != null))
                {
                    components.Dispose();
                }
            }
            catch
            {
            }

            try
            {
                base.Dispose(disposing);
            }
            catch
            {
            }
        }

        #endregion


        #region public methods

        protected void UpdateMouseIcon(Cursor Cursor)
        {
            if (InvokeRequired)
            {
                // Marshals the cursor change to the UI thread when called from a worker thread,
                // blocking until it is applied.
                Invoke(new UpdateMouseIcon__delegate(UpdateMouseIcon__thread), Cursor);
            }
            else
            {
                UpdateMouseIcon__thread(Cursor);
            }
        }

        protected void UpdateMouseIcon__thread(Cursor Cursor)
        {
            this.Cursor = Cursor;
        }

        #endregion


        #region private methods


        #endregion


        #region properties

        protected bool IsLoadingData
        {
            get { return _IsLoadingData; }
        }

        #endregion


        #region public methods

        protected virtual Progress LoadData(params object[] Parameters)
        {
            lock (_LoadingDataFlagLock)
            {
                // Aborting first keeps at most one LoadData run tracked; the previous run's hooks
                // stop wherever the abort reaches them.
                AbortLoadingDataThread();
                // The three delegates are always non-null here, so the overload below never
                // returns null on this path.
                Progress progress = LoadData("LoadingData", new UIBeforeGetData__delegate(OnUIBeforeGetData), new GetData__delegate(OnGetData), new UILoadData__delegate(OnUILoadData), Parameters);
                progress.eFinished += new Progress.FinishedHandler(progress_eFinished);
                progress.eAborted += new Progress.AbortedHandler(progress_eAborted);
                _LoadingProgress = progress;
                return progress;
            }
        }

        private void progress_eFinished(Progress Sender)
        {
            // Only the run still tracked clears _LoadingProgress, so an older run that ends late
            // cannot drop the newer run's reference.
            if (_LoadingProgress == Sender)
            {
                Sender.eFinished -= new Progress.FinishedHandler(progress_eFinished);
                _LoadingProgress = null;
            }
        }

        private void progress_eAborted(Progress Sender)
        {
            if (_LoadingProgress == Sender)
            {
                Sender.eAborted -= new Progress.AbortedHandler(progress_eAborted);
                _LoadingProgress = null;
            }
        }

        protected void AbortLoadingDataThread()
        {
            // Thread.Abort raises ThreadAbortException in the worker, which LoadData__thread
            // catches to mark the Progress as aborted.
            if (_LoadingProgress != null)
            {
                if (_LoadingProgress.WorkingThread != null)
                {
                    _LoadingProgress.WorkingThread.Abort();
                }
                _LoadingProgress = null;
            }
        }
        #endregion


        #region virtual methods

        protected virtual void OnUIBeforeGetData(Progress Progress, params object[] Parameters) { }

        protected virtual object OnGetData(Progress Progress, params object[] Parameters) { return null; }

        protected virtual void OnUILoadData(Progress Progress, object Data, params object[] Parameters) { }

        #endregion

        #region protected methods

        protected Progress LoadData(string ThreadName, UIBeforeGetData__delegate UIBeforeGetDataMethod, GetData__delegate GetDataMethod, UILoadData__delegate UILoadDataMethod, params object[] Parameters)
        {
            // If any delegate is missing, no thread is started and callers get null instead of a
            // Progress.
            if (UIBeforeGetDataMethod == null || GetDataMethod == null || UILoadDataMethod == null)
            {
                return null;
            }
            else
            {
                Thread thread = new Thread(new ParameterizedThreadStart(LoadData__thread));
                // A background thread does not keep the process alive on exit.
                thread.IsBackground = true;
                thread.Name = ThreadName;
                LoadDataArgs argument = new LoadDataArgs();
                argument.UIBeforeGetDataMethod = UIBeforeGetDataMethod;
                argument.GetDataMethod = GetDataMethod;
                argument.UILoadDataMethod = UILoadDataMethod;
                argument.Parameters = Parameters;
                Progress progress = new Progress();
                // WorkingThread is set before Start so AbortLoadingDataThread can reach the thread
                // from the moment the Progress is returned.
                progress.WorkingThread = thread;
                argument.Progress = progress;
                thread.Start(argument);
                return progress;
            }
        }

        private void LoadData__thread(object Args)
        {
            int i = 0;
            // Invoke needs a window handle, so the thread polls for one every 10 ms for at most
            // 1000 tries, about 10 seconds, then continues either way; the count reached is
            // written to the console.
            for (; !this.IsHandleCreated && i < 1000; i++)
            {
                Thread.Sleep(10);
            }
            Console.WriteLine(i);

            LoadDataArgs Argument = Args as LoadDataArgs;

            try
            {
                if (Argument.UIBeforeGetDataMethod != null)
                {
                    // If no handle exists after the wait, InvokeRequired is false, so the hook
                    // runs directly on this worker thread.
                    if (InvokeRequired)
                    {
                        Invoke(Argument.UIBeforeGetDataMethod, Argument.Progress, Argument.Parameters);
                    }
                    else
                    {
                        Argument.UIBeforeGetDataMethod(Argument.Progress, Argument.Parameters);
                    }
                }
      
                object Data = null;
                if (Argument.GetDataMethod != null)
                {
                    // GetData runs on the worker thread between the two UI steps; its return value
                    // is passed to the load step as Data.
                    Data = Argument.GetDataMethod(Argument.Progress, Argument.Parameters);
                }

                if (Argument.UILoadDataMethod != null)
                {
                    if (InvokeRequired)
                    {
                        Invoke(Argument.UILoadDataMethod, Argument.Progress, Data, Argument.Parameters);
                    }
                    else
                    {
                        Argument.UILoadDataMethod(Argument.Progress, Data, Argument.Parameters);
                    }
                }

              

                // Set only when all three steps complete without an exception; a
                // NullReferenceException is caught below without setting any flag on Progress.
                Argument.Progress.IsFinished = true;
            }
            catch(CommunicationException ex)
            {
                // Failures are recorded on the Progress rather than rethrown, so callers learn of
                // them only through that object.
                Argument.Progress.SetIsError(ex);

            }
            catch (ThreadAbortException)
            {
                // Reached when AbortLoadingDataThread aborts this thread mid-run.
                Argument.Progress.IsAborted = true;
            }
            catch (NullReferenceException)
            {
            }
            catch (InvalidOperationException iex)
            {
                Argument.Progress.SetIsError(iex);
            }
            catch (Exception ex)
            {
                Argument.Progress.SetIsError(ex);
            }
            
        }

        /// <summary>
        /// Bundles the delegates, parameters and Progress into the single object that
        /// ParameterizedThreadStart can pass.
        /// </summary>
        class LoadDataArgs
        {
            public UIBeforeGetData__delegate UIBeforeGetDataMethod;
            public GetData__delegate GetDataMethod;
            public UILoadData__delegate UILoadDataMethod;
            public object[] Parameters;
            public Progress Progress;
        }


        #endregion


        #region delegates

        protected delegate void LoadLanguage_delegate();

        /// <summary>
        /// Passes this control as owner to UIUtils.ShowMessage.
        /// </summary>
        protected void ShowMessage(string Message)
        {
            UIUtils.ShowMessage(this, Message);
        }


        #endregion delegates

        protected System.Windows.Forms.DialogResult ShowMessage(string Message, string Caption, System.Windows.Forms.MessageBoxButtons Buttons, System.Windows.Forms.MessageBoxIcon Icon)
        {
            return UIUtils.ShowMessage(this, Message, Caption, Buttons, Icon);
        }

        /// <summary>
        /// Hook signatures: OnGetData matches GetData__delegate and runs off the UI thread, while
        /// the other two hooks are marshalled to the UI thread when a handle exists.
        /// </summary>
        protected delegate object GetData__delegate(Progress Progress, params object[] Parameters);

        protected delegate void UIBeforeGetData__delegate(Progress Progress, params object[] Parameters);

        protected delegate void UILoadData__delegate(Progress Progress, object Data, params object[] Parameters);

        protected delegate void UpdateMouseIcon__delegate(System.Windows.Forms.Cursor Cursor);
    }
}
