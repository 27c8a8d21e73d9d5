/*
 * Abstract base for a service that owns timed operations keyed by integer ID and moves them
 * through a status lifecycle. Subclasses register operations through AddOperation. Start calls
 * BeforeStart, arms each operation's timer and calls OnStart once the status is Running. Stop
 * calls OnStop first, stops each operation and ends at Stopped. RunOperation triggers one
 * registered operation at once, outside its timer schedule. Log messages go out through the
 * OnLogHandler event and are dropped when nothing is subscribed.
 */
using TelroLor;
using System;
using System.Collections.Generic;
using System.Timers;
using System.Diagnostics;

namespace FENROBEX.Service
{
    public abstract class FENROBEXService
    {
        public delegate void OnLog(string Message, EventLogEntryType type);
        public event OnLog OnLogHandler;
      
        protected string _serviceName;
        protected FENROBEXServiceStatusEnum _serviceStatus;

        /// <summary>
        /// Keyed by the ID given to AddOperation; the same dictionary is also the lock object for
        /// adding, running and stopping operations.
        /// </summary>
        protected Dictionary<int, FENROBEXOperation> _operationCollection;
        
        public abstract void Init();

        
        public FENROBEXService(string serviceName)        
        {
            WriteMessageLog("C'tor " + serviceName, EventLogEntryType.Warning);
            _serviceName = serviceName;
            _operationCollection = new Dictionary<int, FENROBEXOperation>();
            _serviceStatus = FENROBEXServiceStatusEnum.Stopped;
        }       

        public void Start()
        {
            // Start does nothing while Running, Starting or NoLicense; any other status except
            // Stopping, such as Stopped or Error, goes on to start.
            if (_serviceStatus == FENROBEXServiceStatusEnum.Running || _serviceStatus == FENROBEXServiceStatusEnum.Starting || _serviceStatus == FENROBEXServiceStatusEnum.NoLicense)
            {
                return;
            }
            if (_serviceStatus == FENROBEXServiceStatusEnum.Stopping)
            {
                throw  new Exception("Can't start a thread while it is stopping");
            }

            WriteMessageLog("Starting Service : " + Name, EventLogEntryType.Information);

            BeforeStart();
                        

            _serviceStatus = FENROBEXServiceStatusEnum.Starting;
                       

            // Each operation's first run comes one timer interval after this, not immediately.
            foreach (FENROBEXOperation managerAction in _operationCollection.Values)
            {
                managerAction.Start();
            }

            _serviceStatus = FENROBEXServiceStatusEnum.Running;
            OnStart();

            WriteMessageLog("Finished To Start Service : " + Name, EventLogEntryType.Information);
        }

        public void Stop()
        {
            if (_serviceStatus == FENROBEXServiceStatusEnum.Stopped || _serviceStatus == FENROBEXServiceStatusEnum.Stopping)
            {
                return;
            }
            if (_serviceStatus == FENROBEXServiceStatusEnum.Starting)
            {
                throw new Exception("Can't stop a thread while it is strting");
            }

            WriteMessageLog("Stopping Service : " + Name, EventLogEntryType.Information);

            // OnStop runs before the status changes, while the operations are still armed.
            OnStop();
                        
            _serviceStatus = FENROBEXServiceStatusEnum.Stopping;

            lock (_operationCollection)
            {
                foreach (FENROBEXOperation managerAction in _operationCollection.Values)
                {
                    // This only disarms the timer; a run already in progress continues and may
                    // still be running when the service reports Stopped.
                    managerAction.Stop();
                }
            }

            _serviceStatus = FENROBEXServiceStatusEnum.Stopped;

            WriteMessageLog("Finished To Stop Service : " + Name, EventLogEntryType.Information);
        }

        public void RunOperation(int operationType)
        {
            // An unknown ID throws. A known one runs regardless of service status; if the service
            // is not started, it runs once without rearming its timer.
            if(_operationCollection.ContainsKey(operationType) == false)
            {
                throw new ArgumentException("Operation does not exist");
            }

            lock (_operationCollection)
            {
                FENROBEXOperation managerAction;
                if(_operationCollection.TryGetValue(operationType , out managerAction))
                {
                    // Run returns once the action's task is launched and awaited asynchronously,
                    // so the lock is not held for the action's duration.
                    managerAction.Run();
                }                
            }
        }

        public string Name
        {
            get
            {
                return _serviceName;
            }
        }

        public override string ToString()
        {
            return "Service Name : " + _serviceName + "  Status : " + _serviceStatus.ToString();
        }

        public virtual bool IsManagerCanRunWithoutLicense
        {
            get
            {
                return true;
            }
        }

        public FENROBEXServiceStatusEnum Status
        {
            get
            {
                return _serviceStatus;
            }
        }

        

        /// <summary>
        /// When the ID is already registered, the new operation is discarded and the first
        /// registration is kept.
        /// </summary>
        protected void AddOperation(int operationID, Action operationAction, PQZTimeSpan interval, bool isLongRunning = false)
        {
            FENROBEXOperation managerAction = new FENROBEXOperation(operationAction, interval, isLongRunning);
            lock (_operationCollection)
            {
                if (_operationCollection.ContainsKey(operationID) == false)
                {
                    _operationCollection.Add(operationID, managerAction);
                }
            }
        } 

        protected virtual void BeforeStart()
        {
                      
        }

        protected virtual void AfterStop()
        {
            
        }

        protected virtual void OnStart()
        {

        }

        protected virtual void OnStop()
        {

        }

        public void WriteMessageLog(string Message, EventLogEntryType type)
        {
            if (OnLogHandler != null)
            {
                OnLogHandler.Invoke(Message, type);
            }
        }
    }
}
