/*
 * Keeps a set of component physical names and, on a schedule, asks the server to update each one's
 * database status. The constructor registers two periodic operations: a refresh that rebuilds the
 * name set from the server's local components every 60 seconds, and a check that walks that set
 * every 10 seconds. Both also run once when the service reaches Starting. The set is the only
 * state the two share: the refresh writes it and the check reads it. Both do nothing once the
 * weakly held server is gone.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using FENROBEX.Server.Common.Threading;
using FENROBEX.Server.Common.Manager;
using FENROBEX.Server.Common.Exceptions;
using System.ServiceModel;
using FENROBEX.Server;

namespace FENROBEX.Manager
{
    internal class FENROBEXDatabaseMonitorManager : BackgroundServiceHandler
    {
        // An instance of the Server class
        private FENROBEX.Server.Common.WeakReference<FENROBEXServer> _Server;

        // Logger
        private SolsaVelLog _Logger;

        // List to save the FENROBEXDatabase components that need to be monitored
        private HashSet<string> _ComponentsPhysicalNames;
        
        #region CONSTANTS

        /// <summary>
        /// The check's set follows the server's component list only at this interval, so added or
        /// removed components reach the check on the next refresh.
        /// </summary>
        readonly TimeSpan PERIODIC_TIME_TO_REFRESH_COMPONENTS_LIST = TimeSpan.FromSeconds(60);
        readonly TimeSpan PERIODIC_TIME_TO_CHECK_DATABASE_RUNNING = TimeSpan.FromSeconds(10);

        #endregion       

        public enum DatabaseMonitoringOperations
        {
            RefreshComponentsList,
            CheckDatabaseRunning
        }

        public FENROBEXServer Server { get { return _Server; } set { _Server = value; } }

        public FENROBEXDatabaseMonitorManager(SolsaVelLog Logger, FENROBEXServer Server)
            : base("Server - database monitor service", 
                    TimeSpan.FromSeconds(10))
        {
            _Server = Server;
            _Logger = Logger;
            _ComponentsPhysicalNames = new HashSet<string>();
            SetPeriodicOperation((int)DatabaseMonitoringOperations.RefreshComponentsList, PERIODIC_TIME_TO_REFRESH_COMPONENTS_LIST, false);
            SetPeriodicOperation((int)DatabaseMonitoringOperations.CheckDatabaseRunning, PERIODIC_TIME_TO_CHECK_DATABASE_RUNNING, false);
        }

        protected override void OnThreadStarting()
        {
        }

        protected override void OnStatusChanged(BackgroundServiceHandler.BackgroundServiceStatus NewStatus, BackgroundServiceHandler.BackgroundServiceStatus OldStatus)
        {
            base.OnStatusChanged(NewStatus, OldStatus);
            if (NewStatus == BackgroundServiceStatus.Starting)
            {
                // Refresh is requested ahead of the check so that the first check can cover the
                // local components rather than an empty set.
                Run(DatabaseMonitoringOperations.RefreshComponentsList);
                Run(DatabaseMonitoringOperations.CheckDatabaseRunning);
            }
        }

        public void Run(DatabaseMonitoringOperations Op)
        {
            // Rejects values outside the enum because only 0 and 1 are defined; for example,
            // (DatabaseMonitoringOperations)2 throws.
            if (!Enum.IsDefined(Op.GetType(), Op))
            { throw new ArgumentOutOfRangeException("Op doesn't exists in the Enum"); }

            base.Run((int)Op);
        }

        protected override HandlersCollection GetHandlers()
        {
            // Providing handlers for refreshing components list and checking database running
            HandlersCollection Result = new HandlersCollection();
            // The empty collection created above is discarded, and Result becomes the handlers
            // generated from the enum type.
            Result = AutoGenerateHandlers(typeof(DatabaseMonitoringOperations));
            return Result;
        }

        private void DoCheckDatabaseRunning()
        {
            // Checking if the server still holds a reference
            if (_Server == null || !_Server.IsAlive) { return; }
            // Each name gets its own try, so an InvalidOperationException for one component is
            // logged and the rest are still updated; other exception types leave the loop.
            foreach (string physicalName in _ComponentsPhysicalNames)
            {
                try
                {
                    _Server.Target.UpdateComponentDatabaseStatus(physicalName);
                }
                catch (InvalidOperationException)
                {
                    _Logger.Report(LogType.Error, "Failed to check database status for component " + physicalName,
                        SolsaVelLog.TagList(LogTag.RuntimeException), "system");
                }
            }
        }

        private void DoRefreshComponentsList()
        {
            // Checking if the server still holds a reference
            if (_Server == null || !_Server.IsAlive) { return; }
            // The set is rebuilt from scratch, and the server's own name goes in first so it is
            // still checked when the server reports no local components.
            _ComponentsPhysicalNames.Clear();
            _ComponentsPhysicalNames.Add(_Server.Target.PhysicalName);
            HashSet<string> componentsName = new HashSet<string>();
            List<string> componentsToRemoveFromList = new List<string>();
            try
            {
                List<SolsaVelDescriptor> LocalComponents = _Server.Target.GetLocalComponents();
                if (LocalComponents == null || LocalComponents.Count == 0)
                { 
                    // An empty or null component list leaves the set holding only the server's
                    // name.
                    return;
                }
                else
                {
                    // Example: components A and B give componentsName {A, B} and a set of {server,
                    // A, B}.
                    foreach (SolsaVelDescriptor Descriptor in LocalComponents)
                    {
                        componentsName.Add(Descriptor.PhysicalName);
                        // Add databases that weren't previouly in the components physical names list
                        if (!_ComponentsPhysicalNames.Contains(Descriptor.PhysicalName))
                        {
                            _ComponentsPhysicalNames.Add(Descriptor.PhysicalName);
                        }
                    }
                    // Check components that are no longer present
                    foreach (string componentPhysicalName in _ComponentsPhysicalNames)
                    {
                        // The server's own name is kept even though it never appears in
                        // componentsName.
                        if (!componentsName.Contains(componentPhysicalName) && componentPhysicalName != _Server.Target.PhysicalName)
                        { componentsToRemoveFromList.Add(componentPhysicalName); }
                    }

                    // Removal is done after the loop because a HashSet cannot be changed while it
                    // is being enumerated.
                    foreach (string componentPhysicalName in componentsToRemoveFromList)
                    { _ComponentsPhysicalNames.Remove(componentPhysicalName); }
                }                                   
            }
            catch (Exception ex)
            {
                // On failure the set keeps whatever names were added before the exception, which
                // always includes the server's name.
                _Logger.Report(LogType.Error,
                                 "An error occurred while trying to refresh component list in Database Monitor service",
                                 SolsaVelLog.TagList(LogTag.RuntimeException),
                                 ex,
                                 "system");
            }
        }        

        protected override void OnException(int Op, Exception ex)
        {
            // Op arrives as the integer form of the enum value and is turned back into its name
            // for the message; the exception itself is not passed to the report.
            var OpName = GetOpName(Op, typeof(DatabaseMonitoringOperations));
            _Logger.Report(LogType.CriticalError, 
                            "Database Monitor Manager could not execute operation " + OpName,
                            SolsaVelLog.TagList(LogTag.RuntimeException), "system");
        }
    }
}
