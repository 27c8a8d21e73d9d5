/*
 * Groups child background services under one BackgroundServiceHandler, so they can be started,
 * stopped, waited on, looked up and disposed together. Children can be added only while the
 * manager is stopped. Starting consults an optional predicate for each child. Stopping the
 * manager, through WaitForStopped or the OnStopping hook, first tells every child to stop and
 * waits for those still stopping. Only then does the base handler's own stop logic run. Exceptions
 * from starting or stopping a single child are swallowed, so the remaining children are still
 * handled.
 */
namespace FENROBEX.Server.Common.Threading
{
    using System;
    using System.Collections.Generic;
    using FENROBEX.Logger;
    using System.Threading;

    public class BackgroundServiceManager : BackgroundServiceHandler
    {
        List<BackgroundServiceData> _Services;

        
        public delegate bool CheckIfServiceShouldBeRunning__delegate(BackgroundServiceHandler Service);

        BackgroundServiceManager.CheckIfServiceShouldBeRunning__delegate _CheckIfServiceShouldBeRunningMethod;

        public BackgroundServiceManager(string ThreadName, TimeSpan InternalPeriodicDealy)
            : this(ThreadName, InternalPeriodicDealy, null)
        {
        }

        /// <summary>
        /// Applies to each stopping child separately, so the total wait can reach two minutes per
        /// child.
        /// </summary>
        readonly TimeSpan DEFAULT_TIME_TO_WAIT_FOR_ALL_SERVICES_TO_STOP = TimeSpan.FromMinutes(2);

        public BackgroundServiceManager(string ThreadName, TimeSpan InternalPeriodicDealy, BackgroundServiceManager.CheckIfServiceShouldBeRunning__delegate CheckIfServiceShouldBeRunningMethod)
            : base(ThreadName, InternalPeriodicDealy)
        {
            // This runs after the base constructor has already received the name.
            if (string.IsNullOrEmpty(ThreadName))
            {
                throw new ArgumentNullException("ThreadName");
            }
            _Services = new List<BackgroundServiceData>();
            _CheckIfServiceShouldBeRunningMethod = CheckIfServiceShouldBeRunningMethod;
        }

        protected override void OnDisposing()
        {
            foreach (var item in _Services)
            {
                // Children are disposed before the manager's own base cleanup runs.
                item.Service.Dispose();
            }
            base.OnDisposing();
        }

        public void AddService(BackgroundServiceData Service)
        {
            // Any status other than Stopped throws, including Starting and Stopping.
            if (this.ServiceStatus != BackgroundServiceStatus.Stopped)
            {
                throw new InvalidOperationException("Can only add a service if the service manager is stopped");
            }
            _Services.Add(Service);
        }

        public void StartAllServices()
        {
            foreach (var item in _Services)
            {
                // An exception from the predicate or from Start is swallowed, which leaves that
                // child unstarted without affecting the rest.
                try
                {
                    bool WasStartCommandSent = _CheckIfServiceShouldBeRunningMethod == null;
                    // With no predicate given, every child is started.
                    if (_CheckIfServiceShouldBeRunningMethod != null)
                    {
                        if (_CheckIfServiceShouldBeRunningMethod.Invoke(item.Service))
                        {
                            WasStartCommandSent = true;
                        }
                    }
                    if (WasStartCommandSent)
                    {
                        item.Service.Start();
                    }
                }
                catch { }
            }
        }

        public void StopAllServices()
        {
            foreach (var item in _Services)
            {
                try
                {
                    item.Service.Stop();
                }
                catch { }
            }
        }

        public bool AllServicesWaitForRunning(TimeSpan Timeout)
        {
            foreach (var item in _Services)
            {
                // Waits only on children that are currently Starting; any other status counts as
                // success. Returns false at the first timeout, leaving later children unchecked.
                if (item.Service.ServiceStatus == BackgroundServiceHandler.BackgroundServiceStatus.Starting)
                {
                    if (!item.Service.WaitForRunning(Timeout))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public bool AllServicesWaitForStopped(TimeSpan Timeout)
        {
            foreach (var item in _Services)
            {
                if (item.Service.ServiceStatus == BackgroundServiceHandler.BackgroundServiceStatus.Stopping)
                {
                    if (!item.Service.WaitForStopped(Timeout))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        public override bool WaitForStopped(TimeSpan Timeout)
        {
            // The children's wait result is ignored. The caller's Timeout applies only to the
            // manager itself, after the child waits, which can each take up to two minutes.
            StopAllServices();
            AllServicesWaitForStopped(DEFAULT_TIME_TO_WAIT_FOR_ALL_SERVICES_TO_STOP);
            return base.WaitForStopped(Timeout);
        }

        public BackgroundServiceHandler GetService(string ServiceName)
        {
            foreach (var Service in _Services)
            {
                // Exact, case-sensitive match; the first child in insertion order wins, and null
                // means no child has that name.
                if (Service.Service.ServiceName == ServiceName)
                {
                    return Service.Service;
                }
            }
            return null;
        }

        protected override void OnStopping()
        {
            // Children are stopped and waited on before the base stop logic runs.
            StopAllServices();
            AllServicesWaitForStopped(DEFAULT_TIME_TO_WAIT_FOR_ALL_SERVICES_TO_STOP);
            base.OnStopping();
        }

        /// <summary>
        /// Empty override, so exceptions reported to this hook are dropped.
        /// </summary>
        protected override void OnException(int Op, Exception ex)
        {
        }

    }
}
