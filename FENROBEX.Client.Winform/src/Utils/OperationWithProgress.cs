/*
 * Runs a caller-supplied operation on a BackgroundWorker while a modal progress form is shown.
 * DoOperation packs the argument and the operation into a ProgressData and hands it to
 * frmProgressStatus. It starts the worker only when the form's Shown event fires. The worker calls
 * the operation with that ProgressData, which the operation uses to report progress, messages,
 * cancellation and its Result. Completion is forwarded through eOperationFinished.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Threading;

namespace FENROBEX.Client.Winform.Utils
{
    public class OperationWithProgress
    {
        public delegate void DoOperationDelegate(object obj);
        /// <summary>
        /// Created once per instance and reused by every DoOperation call; RunWorkerAsync throws
        /// InvalidOperationException if a previous run is still busy.
        /// </summary>
        private BackgroundWorker _OperationWorker;
        private DoOperationDelegate _UserOperationDelegate;
        private string _InitialMessage;
        private string _ThreadName;

        /// <summary>
        /// The handlers are attached before anything can start the worker. Completion and progress
        /// events are raised on the thread that called RunWorkerAsync when it has a synchronization
        /// context, which here is the UI thread running the Shown handler.
        /// </summary>
        public OperationWithProgress(string ThreadName, string InitialMessage, DoOperationDelegate OperationMethod)
        {
            _OperationWorker = new BackgroundWorker();

            _OperationWorker.DoWork += new DoWorkEventHandler(OperationWorker_DoWork);
            _OperationWorker.ProgressChanged += new ProgressChangedEventHandler(OperationWorker_ProgressChanged);
            _OperationWorker.RunWorkerCompleted += new RunWorkerCompletedEventHandler(OperationWorker_RunWorkerCompleted);

            _ThreadName = ThreadName;
            _InitialMessage = InitialMessage;
            _UserOperationDelegate = OperationMethod;
        }

        /// <summary>
        /// The operation will receive this ProgressData as its parameter, so it reads the caller's
        /// argument from ObjectData rather than from the parameter itself.
        /// </summary>
        private ProgressData OnDoOperation(object obj)
        {
            DoOperationDelegate UserOperationDelegate;
            ProgressData ProgData;

            UserOperationDelegate = new DoOperationDelegate(this._UserOperationDelegate);
            ProgData = new ProgressData();
            ProgData.ObjectData = obj;
            ProgData.OperationDelegate = UserOperationDelegate;



            // The worker is started by DoOperation once the progress form is shown; the
            // ProgressData is returned so the form can subscribe to its events.

            return ProgData;
        }

        /// <summary>
        /// Blocks in ShowDialog until the progress form closes. The form receives the ProgressData
        /// so it can subscribe to events that the operation raises from the worker thread.
        /// </summary>
        public void DoOperation(object obj)
        {
            ProgressData ProgData = this.OnDoOperation(obj);
            frmProgressStatus frm = new frmProgressStatus(ProgData, _InitialMessage, frmProgressStatus.StatusIcon.NoIcon);
            frm.StartPosition = FormStartPosition.CenterScreen;
            frm.Shown += (s, e) => _OperationWorker.RunWorkerAsync(ProgData);
            frm.ShowDialog();
        }

        /// <summary>
        /// Error is checked first because reading e.Result throws when the run failed. For a
        /// cancelled run, reading e.Result throws InvalidOperationException, which the catch
        /// absorbs, so eOperationFinished is not raised in that case. The same catch also absorbs
        /// that exception type if a subscriber throws it.
        /// </summary>
        private void OperationWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            try
            {
                NotifyOperationFinished(e.Error != null ? null : e.Result, e.Cancelled, e.Error);
            }
            catch (InvalidOperationException)
            {
            }

        }

        private void OperationWorker_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            NotifyOperationProgress(e.ProgressPercentage);
        }

        /// <summary>
        /// Runs on the worker thread, so every ProgressData event the operation triggers is raised
        /// there too. The operation's outcome is whatever it left in ProgressData.Result. Only
        /// ThreadInterruptedException counts as cancellation; any other exception reaches the
        /// completion handler as e.Error.
        /// </summary>
        private void OperationWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                ((ProgressData)e.Argument).OperationDelegate.Invoke((ProgressData)e.Argument);
                e.Result = ((ProgressData)e.Argument).Result;
            }
            catch (ThreadInterruptedException)
            {
                e.Cancel = true;
                e.Result = false;
            }
        }

        public delegate void NotifyOperationFinishedHandler(object result, bool isCancelled, System.Exception error);
        public delegate void NotifyOperationProgressHandler(int progress);

        public event NotifyOperationFinishedHandler eOperationFinished;
        private void NotifyOperationFinished(object result, bool isCancelled, System.Exception error)
        {
            if ((eOperationFinished != null))
            {
                eOperationFinished(result, isCancelled, error);
            }
        }

        public event NotifyOperationProgressHandler eOperationProgress;
        private void NotifyOperationProgress(int progress)
        {
            if ((eOperationProgress != null))
            {
                eOperationProgress(progress);
            }
        }

        /// <summary>
        /// Shared between the operation on the worker thread and the progress form. Each setter
        /// raises its event synchronously on the thread doing the setting, so subscribers that
        /// touch controls need to marshal to the UI thread.
        /// </summary>
        public class ProgressData
        {
            public delegate void NotifyOperationProgressDataFinished(object result, bool isCancelled, System.Exception error);
            public delegate void NotifyOperationProgressDataProgressHandler(int progress);
            public delegate void NotifyMessageChangedHandler(string Msg);
            public delegate void NotifyCancelledHandler();

            private bool _IsCancelled;
            /// <summary>
            /// ObjectData holds the argument given to DoOperation; Result and Error are left for
            /// the operation to fill.
            /// </summary>
            public object ObjectData;
            public DoOperationDelegate OperationDelegate;
            public object Result;
            public System.Exception Error;

            public bool IsCancelled
            {
                get { return _IsCancelled; }
                // Only assigning true raises eCancelled, and it does so each time it is assigned.
                // Assigning false clears the flag without raising anything.
                set { _IsCancelled = value; if (_IsCancelled) NotifyCancelled(); }
            }

            public int Progress
            {
                // Write-only. Every value is forwarded to eOperationProgress. Exactly 100 also
                // raises eOperationProgressDataFinished with the current Result, IsCancelled and
                // Error, so Result should be set before reporting 100; 99 or 101 never trigger it.
                set { NotifyOperationProgressDataProgress(value); if (value == 100) NotifyOperationFinished(Result, _IsCancelled, Error); }
            }

            public string Message
            {
                // Write-only; the text is not stored, only passed to eMessageChanged subscribers.
                set { NotifyMessageChanged(value); }
            }

            public event NotifyOperationProgressDataFinished eOperationProgressDataFinished;
            private void NotifyOperationFinished(object result, bool isCancelled, System.Exception error)
            {
                if ((eOperationProgressDataFinished != null))
                {
                    eOperationProgressDataFinished(result, isCancelled, error);
                }
            }
            public event NotifyOperationProgressDataProgressHandler eOperationProgress;
            private void NotifyOperationProgressDataProgress(int progress)
            {
                if ((eOperationProgress != null))
                {
                    eOperationProgress(progress);
                }
            }

            public event NotifyMessageChangedHandler eMessageChanged;
            private void NotifyMessageChanged(string Msg)
            {
                if ((eMessageChanged != null))
                {
                    eMessageChanged(Msg);
                }

            }
            public event NotifyCancelledHandler eCancelled;
            private void NotifyCancelled()
            {
                if ((eCancelled != null))
                {
                    eCancelled();
                }

            }

            public ProgressData()
            {
                _IsCancelled = false;
            }
        }
    }
}
