using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using FENROBEX.Data.Common;
using FENROBEX.Data.Common.Values;
using FENROBEX.Data.Measurements;
using FENROBEX.Server.Components;
using TelroLor;

namespace FENROBEX.Server.Common.InstantData
{
    /// <summary>
    /// Basic component instant data
    /// </summary>
    public abstract class BaseComponentInstantData : IDisposable
    {
        protected FENROBEX.Server.Components.SolsaVel _component;
        protected Dictionary<MeasurementParameterBase, RegularDataParameter> _parameters;

        //Only needed for writers -  meter and router. Readers are not needed for locking because they have just one run thread
        protected ReaderWriterLockSlim _parametersLock;

        //Timer used to periodically check for data from all of the parameters - is any parameter needs more data
        private Timer _checkParametetersUpdateTimer;
        protected PQZStatus _connectionStatus;

        #region Timers constants
        /// <summary>When this time passes without a request, the parameter will be removed from the list</summary>
        private readonly long PERIODIC_TIME_TO_REMOVE_PARAMETER = PQZTimeSpan.FromMinutes(2).TicksTelroLor;

        /// <summary>When this time passes without an update, the parameter's data will be erased</summary>
        private readonly long PERIODIC_TIME_TO_REMOVE_PARAMETER_DATA = PQZTimeSpan.FromSeconds(10).TicksTelroLor;

        /// <summary>UI timer refresh time</summary>
        private readonly long PERIODIC_TIME_TO_REFRESH = (long)PQZTimeSpan.FromSeconds(5).TotalMilliseconds;

        /// <summary>When this time passes, ComponentDataRepository checks when was the last time data was updated</summary>
        private readonly long PERIODIC_TIME_TO_CHECK_LAST_UPDATE = (long)PQZTimeSpan.FromMinutes(1).TotalMilliseconds;
        #endregion

        protected object _deleteLock = new object();

        public BaseComponentInstantData(FENROBEX.Server.Components.SolsaVel component)
        {
            try
            {
                _component = component;

                //Periodic check if any parameter needs updating
                _checkParametetersUpdateTimer = new Timer(RemoveNotNeededParameters, null, PERIODIC_TIME_TO_CHECK_LAST_UPDATE, Timeout.Infinite);
                _connectionStatus = PQZStatus.Default;

            }
            catch (Exception)
            {
                //Don't use the Logs mechanism - it might create an endless loop
            }
        }

        private void RemoveNotNeededParameters(object state)
        {
            lock (_deleteLock)
            {
                // Null after Dispose or before a subclass sets up the dictionary; the timer is not
                // re-armed then.
                if (_parameters == null)
                {
                    return;
                }

                var parametersForRemove = new List<MeasurementParameterBase>();

                _parametersLock.EnterReadLock();
                try
                {
                    //Get the parameters that haven't been requested for longer - remove them
                    //Get the parameters that haven't been updated for longer - erase their data
                    foreach (var regularDataParameter in _parameters.Values)
                    {
                        // Times are compared in PQZ ticks, the same units the constants above were
                        // built in.
                        if (PQZDateTime.UtcNowTelroLor.TicksTelroLor - regularDataParameter.LastTimeRequested >=
                            PERIODIC_TIME_TO_REMOVE_PARAMETER)
                        {
                            parametersForRemove.Add(regularDataParameter.Parameter);
                        }

                        if (PQZDateTime.UtcNowTelroLor.TicksTelroLor - regularDataParameter.LastTimeArrived >=
                            PERIODIC_TIME_TO_REMOVE_PARAMETER_DATA)
                        {
                            // Values are changed under the read lock only; the lock just keeps the
                            // dictionary itself from changing during enumeration.
                            regularDataParameter.Values.Clear();
                            regularDataParameter.Values.Add(new NoValue(regularDataParameter.GetType()));
                        }
                    }
                }
                finally
                {
                    _parametersLock.ExitReadLock();
                }

                // Removal is a separate pass because the dictionary cannot be modified while it is
                // being enumerated.
                _parametersLock.EnterWriteLock();
                try
                {
                    //Remove the not requested parameters from the list
                    foreach (var pm in parametersForRemove)
                    {
                        _parameters.Remove(pm);
                    }
                }
                finally
                {
                    _parametersLock.ExitWriteLock();
                }

                _checkParametetersUpdateTimer.Change(PERIODIC_TIME_TO_CHECK_LAST_UPDATE, Timeout.Infinite);
            }
        }

        public virtual void Dispose()
        {
            // Taking _deleteLock keeps Dispose from running in the middle of a cleanup pass.
            lock (_deleteLock)
            {
                _checkParametetersUpdateTimer.Dispose();
                _parameters = null;
                _checkParametetersUpdateTimer = null;
            }
        }
    }
}
