/*
 * Runs an action repeatedly on a one-shot timer, so each run starts one interval after the
 * previous run ends and runs never overlap. Start arms the timer. When it fires, Run claims a
 * running flag under the lock, launches the action as a task (LongRunning when requested), waits
 * for it and discards any exception. It then clears the flag and rearms the timer only while the
 * operation is still started. Stop clears the started flag and disarms the timer, but a run
 * already in progress finishes.
 */
using TelroLor;
using System;
using System.Timers;
using System.Threading.Tasks;

namespace FENROBEX.Service
{
    public class FENROBEXOperation
    {
        private Action _operationAction;
        private System.Timers.Timer _timer;
        private bool _isRuuning;
        private bool _isLongRunning;
        private bool _isStarted;
        private object oprtaionLock;

     
        public FENROBEXOperation(Action operationAction , PQZTimeSpan interval , bool isLongRunning)            
        {
            oprtaionLock = new object();
            _operationAction = operationAction;
            _timer = new System.Timers.Timer(interval.TotalMilliseconds);
            // Without auto-reset the timer fires once per Start; Run rearms it after each run,
            // which spaces runs by the interval.
            _timer.AutoReset = false;
            _timer.Elapsed += Time_Event;
            _isRuuning = false;
            _isLongRunning = isLongRunning;
        }

        protected void Time_Event(object obj , ElapsedEventArgs Args)
        {
           
            Run();            
        }

        public void Start()
        {
            lock (oprtaionLock)
            {
                _isStarted = true;
                _timer.Start();
            }
        }

        public async void Run()
        {
            lock (oprtaionLock)
            {
                // A call made while a run is in progress returns at once without queuing another
                // run.
                if (_isRuuning == true)
                {
                    return;
                }
                _isRuuning = true;
            }
            _timer.Stop();
            TaskCreationOptions taskCreationOptions = TaskCreationOptions.None;
            if(_isLongRunning == true)            
            {
                taskCreationOptions = TaskCreationOptions.LongRunning;
            }           

            try
            {
                await Task.Factory.StartNew(_operationAction, taskCreationOptions);
            }
            catch
            {

            }
            

            lock (oprtaionLock)
            {
                _isRuuning = false;
                // The timer is restarted only while the operation is started, so a stopped
                // operation stays stopped after its current run ends.
                if (_isStarted)
                {
                    _timer.Start();
                }
            }
        }

        public void Stop()
        {
            lock (oprtaionLock)
            {
                _isStarted = false;
                _timer.Stop();
            }
        }
    }
}
