/*
 * Retries a per-device operation on a one-shot timer until it succeeds for each registered serial.
 * Start registers a serial and arms the timer, and each tick calls Run. Run executes the operation
 * for each serial, drops those that return true, and rearms the timer while any serials remain.
 * Stop removes one serial or all of them and halts the timer once none are left. One lock guards
 * the serial set and the running flag.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Timers;

namespace FENROBEX.Telbetec.Gateway
{
    public  class TelbetecOperation
    {
        private Timer _timer;
        private bool _isRuuning;
        private bool _isLongRunning;
        private object oprtaionLock;

        public Dictionary<string, bool> IsOperationActiveForDevice { get; private set; }
        HashSet<string> _serial;
        public Func<string, bool> Operation { get; private set; }

        public TelbetecOperation(Func<string, bool> operationAction, PQZTimeSpan interval,  bool isLongRunning)
        {
            oprtaionLock = new object();
            Operation = operationAction;
             // AutoReset is false, so the timer fires once per start; Run restarts it itself,
             // which keeps a new tick from overlapping a slow pass.
             _timer = new Timer(interval.TotalMilliseconds) { AutoReset = false };
            _timer.Elapsed += Time_Event;
            _isRuuning = false;
            _isLongRunning = isLongRunning;
            IsOperationActiveForDevice = new Dictionary<string, bool>();
            _serial = new HashSet<string>();
        }
        protected void Time_Event(object obj, ElapsedEventArgs Args)
        {
            Run();
        }
        public void Start(string serial)
        {
            lock (oprtaionLock)
            {
                _timer.Start();
                _serial.Add(serial);
                IsOperationActiveForDevice[serial] = true;
            }
        }
        public async void Run()
        {
            // If a pass is already under way, a second call returns at once rather than running
            // the operation twice for the same serial.
            lock (oprtaionLock)
            {
                if (_isRuuning)
                {
                    return;
                }
                _isRuuning = true;
            }
            _timer.Stop();
            List<string> goodResultSerials = new List<string>();
            try
            {
                List<string> serials;
                lock (oprtaionLock)
                {
                    // Works on a copy so that Start and Stop can change the set during a pass; a
                    // serial stopped in the middle of a pass may still run once.
                    serials = new List<string>(_serial);
                }
                foreach (var serial in serials)
                {
                    // Operations run one serial at a time on the thread pool; with A returning
                    // true and B returning false, only B is left for the next tick.
                    if (await Task.Factory.StartNew(() => { return Operation(serial); }))
                    {
                        IsOperationActiveForDevice[serial] = false;
                        goodResultSerials.Add(serial);
                    }
                }
                // Every serial that succeeded in this pass is removed.
                lock (oprtaionLock)
                {
                    foreach (var goodResultSerial in goodResultSerials)
                    {
                        _serial.Remove(goodResultSerial);
                    }
                }
            }
            catch { }
            finally
            {
                // Rearms the timer even after an exception, so the remaining serials keep being
                // retried.
                lock (oprtaionLock)
                {
                    if (_serial.Count > 0)
                    {
                        _timer.Start();
                    }
                    _isRuuning = false;
                }
            }
        }
        public void Stop(string serial)
        {
            lock (oprtaionLock)
            {
                _serial.Remove(serial);
                if (_serial.Count == 0)
                {
                    _timer.Stop();
                }
            }
        }
        public void Stop()
        {
            lock (oprtaionLock)
            {
                _serial.Clear();
                _timer.Stop();
            }
        }
    }

}
