/*
 * Runs database upgrades for server components on a background thread, one component per pass.
 * Upgrade queues the names of components waiting to start and triggers a pass. DoHandleUpgrade,
 * also scheduled every ten minutes, reads the head of the queue, compares its database version
 * with FENROBEXGlobal.Version, stops the component and runs the node or site script. After a
 * successful upgrade it triggers the next pass and restarts the component. The pending queue and
 * the done list are each locked on themselves.
 */
extern alias DBScripts;
using System.Collections.Generic;
using FENROBEX.Server.Common.Threading;
using FENROBEX.SolsaVel;
using FENROBEX.Logger;
using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;
using System.Threading;
using System;
using FENROBEX.DBFramework;
using DatabaseUtilities = DBScripts::FENROBEX.Server.DBScripts.DatabaseUtilities;

namespace FENROBEX.Server
{
    public class DatabaseUpgradeManager : BackgroundServiceHandler
    {
        /// <summary>
        /// Operation id passed to Run and to the periodic schedule; GetHandlers builds its handler
        /// table from this enum.
        /// </summary>
        private enum Handler
        { HandleUpgrade = 1 }

        private SolsaVelLog _Logger;
        /// <summary>
        /// Held weakly; DoHandleUpgrade throws, and so does nothing, once the target is null or no
        /// longer alive.
        /// </summary>
        private FENROBEX.Server.Common.WeakReference<SolsaVelCollection> _Components;
        /// <summary>
        /// Names waiting for upgrade in arrival order. The head stays in the list while it is being
        /// processed, so GetDatabaseToBeUpgradedQueue still shows it. The list also serves as its
        /// own lock.
        /// </summary>
        private LinkedList<string> _ComponentsPendingToUpgrade;
        /// <summary>
        /// Names whose upgrade attempt reached the finally block, whether the script succeeded or
        /// failed.
        /// </summary>
        private List<string> _ComponentsDoneUpgrading;
        private volatile string _ComponentBeingUpgraded;
        private bool _ShouldChngaeDatabaseFileGroth;

        private readonly TimeSpan COMPONENT_STOP_TIMEOUT = TimeSpan.FromMinutes(5);
        private readonly TimeSpan PERIODIC_HANDLE_UPGRADE = TimeSpan.FromMinutes(10);

        public DatabaseUpgradeManager(SolsaVelCollection Components, SolsaVelLog Logger, bool ShouldChngaeDatabaseFileGroth)
            : base("Database Upgrade Manager", TimeSpan.FromMinutes(3))
        {
            this.ThreadPriority = System.Threading.ThreadPriority.BelowNormal;
            // Schedules HandleUpgrade every ten minutes, so queued names are retried even if no
            // Run call arrives.
            this.SetPeriodicOperation((int)Handler.HandleUpgrade, PERIODIC_HANDLE_UPGRADE, false);
            _Logger = Logger;
            _ComponentsPendingToUpgrade = new LinkedList<string>();
            _ComponentsDoneUpgrading = new List<string>();
            _Components = Components;
            _ComponentBeingUpgraded = String.Empty;
            _ShouldChngaeDatabaseFileGroth = ShouldChngaeDatabaseFileGroth;
        }

        public void Upgrade(string PhysicalName)
        {
            lock (_ComponentsPendingToUpgrade)
            {
                // Only components in WaitingForStart are queued; a name in any other status is
                // ignored, but Run below is still triggered.
                if (_Components.Target[PhysicalName].Status == SolsaVelStatus.WaitingForStart)
                {
                    if (!_ComponentsPendingToUpgrade.Contains(PhysicalName))
                    {
                        _ComponentsPendingToUpgrade.AddLast(PhysicalName);
                    }
                }
            }

            Run((int)Handler.HandleUpgrade);
        }

        public void Upgrade()
        {
            // Each name goes through the single-name overload, so each one passes the same status
            // and duplicate checks and triggers its own Run call.
            ICollection<string> PendingComponentsList = _Components.Target.ComponentsNeedingUpgrade;
            foreach (string PhysicalName in PendingComponentsList)
            {
                Upgrade(PhysicalName);
            }
        }

        /// <summary>
        /// Drops every pending name; a script already running continues, and its later removal from
        /// the queue finds nothing.
        /// </summary>
        public void Flush()
        {
            lock (_ComponentsPendingToUpgrade)
            {
                _ComponentsPendingToUpgrade.Clear();
            }
        }

        private void RemovePending(string PhysicalName)
        {
            lock (_ComponentsPendingToUpgrade)
            {
                _ComponentsPendingToUpgrade.Remove(PhysicalName);
            }
        }

        public string ComponentBeingUpgraded { get { return _ComponentBeingUpgraded; } }

        public List<string> GetDatabaseToBeUpgradedQueue()
        {
            // Names are copied under the lock in queue order, so the caller gets a snapshot that
            // later additions or removals do not change.
            List<string> Result = new List<string>(_ComponentsPendingToUpgrade.Count);
            lock (_ComponentsPendingToUpgrade)
            { 
                for (LinkedListNode<string> Node = _ComponentsPendingToUpgrade.First; Node != null; Node = Node.Next)
                {
                    Result.Add(Node.Value);
                }
            }

            return Result;
        }

        public List<string> GetDatabaseFinishedUpgrade()
        {
            List<string> Result = new List<string>(_ComponentsDoneUpgrading.Count);
            lock (_ComponentsDoneUpgrading)
            {
                _ComponentsDoneUpgrading.ForEach(Result.Add);
            }
            return Result;
        }

        /// <summary>
        /// Handles at most one component per call. Only the empty-name, not-found and success paths
        /// trigger another pass. After any other outcome the rest of the queue waits for the
        /// ten-minute schedule or a new Upgrade call.
        /// </summary>
        private void DoHandleUpgrade()
        {
            if ((_Components.Target == null) || (!_Components.IsAlive))
            {
                throw new Exception("Components collection is null or dead");
            }

            _ComponentBeingUpgraded = String.Empty;

            string PhysicalName;

            lock (_ComponentsPendingToUpgrade)
            {
                if ((_ComponentsPendingToUpgrade.Count == 0) || (_ComponentsPendingToUpgrade.Last == null))
                {
                    return;
                }

                // Reads the head without removing it, so the name stays visible in the queue until
                // one of the outcomes below removes it.
                PhysicalName = _ComponentsPendingToUpgrade.First.Value;

                if (String.IsNullOrEmpty(PhysicalName))
                {
                    // Null or empty entries are discarded, and another pass is triggered at once
                    // to reach the next name.
                    _ComponentsPendingToUpgrade.RemoveFirst();
                    Run((int)Handler.HandleUpgrade);
                    return;
                }
            }

            if (!_Components.Target.Contains(PhysicalName))
            {
                // This removal and several below take the queue lock and remove only this name.
                RemovePending(PhysicalName);
                // Triggers the next pass before the throw, so the rest of the queue keeps moving.
                Run((int)Handler.HandleUpgrade);
                throw new Exception("Component was not found");
            }

            SolsaVelBase Component = _Components.Target[PhysicalName];

            Version CurDalnovikVer = Component.DatabaseVersion;

            _Logger.Report(LogType.Info, "Checking component " + PhysicalName + " with database version " + 
                CurDalnovikVer, SolsaVelLog.TagList(LogTag.Database), "system");

            // A null version means it could not be read; the name is dropped and the component is
            // left untouched.
            if (CurDalnovikVer == null)
            {
                RemovePending(PhysicalName);
                _Logger.Report(LogType.Error, "Could not get component " + PhysicalName + " database version.",
                    SolsaVelLog.TagList(LogTag.Database), "system");
                return;
            }

            // If the versions are equal, for example 5.2 against 5.2, the name is dropped. If the
            // component is higher, for example 5.3 against 5.2, it is dropped with a warning. Only
            // a lower version, such as 5.1, reaches the stop and upgrade steps.
            if (CurDalnovikVer == FENROBEXGlobal.Version)
            {
                RemovePending(PhysicalName);
                _Logger.Report(LogType.Assert, "Component " + PhysicalName + " is already in current version",
                    SolsaVelLog.TagList(LogTag.Database), "system");

                return;
            }

            if (CurDalnovikVer > FENROBEXGlobal.Version)
            {
                RemovePending(PhysicalName);
                _Logger.Report(LogType.Warning, "Component " + PhysicalName + " is of higher version and cannot be upgraded",
                    SolsaVelLog.TagList(LogTag.Database), "system");
                return;
            }

            _Logger.Report(LogType.Info, "Stopping Component " + PhysicalName, SolsaVelLog.TagList(LogTag.Database), "system");

            // Stopping comes before any script runs. If the component does not stop within five
            // minutes, the name is dropped and the component is neither upgraded nor restarted
            // here.
            if (!Component.StopSync(COMPONENT_STOP_TIMEOUT))
            {
                RemovePending(PhysicalName);
                _Logger.Report(LogType.Warning, "Component " + PhysicalName + " did not stop and was not upgraded",
                    SolsaVelLog.TagList(LogTag.Database), "system");
                return;
            }

            else
            {
                _Logger.Report(LogType.Info, "Component " + PhysicalName + " was stopped",
                    SolsaVelLog.TagList(LogTag.Database), "system");
            }

            _Logger.Report(LogType.Assert, "Starting to upgrade component " + PhysicalName, SolsaVelLog.TagList(LogTag.Database), "system");
            try
            {
                // Set inside the try, so the finally block clears it on every outcome, including a
                // script exception or an unsupported type.
                _ComponentBeingUpgraded = PhysicalName;
                switch (Component.SolsaVelType)
                {
                    case SolsaVelType.Node:
                        DatabaseUtilities.UpgradeNode(FENROBEXGlobal.Version, Component.DatabaseConnectionString, Component.DataSourceType);
                        break;
                    case SolsaVelType.Site:
                        DatabaseUtilities.UpgradeSite(FENROBEXGlobal.Version, Component.DatabaseConnectionString, Component.DataSourceType);
                        break;
                    default:
                        throw new NotSupportedException("FENROBEX component type " + Component.SolsaVelType.ToString() + " is not supported");
                }
            }
            catch (Exception ex)
            {
                // On failure the method returns after the finally block. The component stays
                // stopped, no further pass is triggered, and the growth change and restart are
                // skipped.
                _Logger.Report(LogType.Error, "Upgrade of component " + PhysicalName + " failed", SolsaVelLog.TagList(LogTag.Database), ex, "system");
                return;
            }
            finally
            {
                _ComponentBeingUpgraded = String.Empty;

                // Runs on success and failure alike, so the done list records every component
                // whose script was attempted.
                lock (_ComponentsDoneUpgrading)
                {
                    _ComponentsDoneUpgrading.Add(PhysicalName);
                }

                lock (_ComponentsPendingToUpgrade)
                {
                    while (_ComponentsPendingToUpgrade.Remove(PhysicalName)) { };
                }
            }

            _Logger.Report(LogType.Info, "Upgrade of component " + PhysicalName + " database has finished",
                SolsaVelLog.TagList(LogTag.Database), "system");

            // change database file growth if wanted
            if (_ShouldChngaeDatabaseFileGroth)
            {
                _Logger.Report(LogType.Info, "Changing databse growth rate for " + PhysicalName, SolsaVelLog.TagList(LogTag.Database), "system");
                DatabaseFileTools.ChangeDataFileGrowth(50, Component.DatabaseConnectionString, Component.DataSourceType);
                DatabaseFileTools.ChangeLogFileGrowth(3, Component.DatabaseConnectionString, Component.DataSourceType);
            }

            _Logger.Report(LogType.Assert, "Component  " + PhysicalName + " was upgraded successfully",
                    SolsaVelLog.TagList(LogTag.Database), "system");

            // Queues the next pass before this component is refreshed and started again.
            Run((int)Handler.HandleUpgrade);

            Component.Refresh();
            Component.Start();
        }

        protected override void OnException(int Op, Exception ex)
        {
            // Logs only the operation name from the Handler enum; the exception itself is not
            // passed to the logger.
            string OpName = GetOpName(Op, typeof(Handler));
            string Message = "Component Upgrade Manager could not execute operation " + OpName;
            _Logger.Report(LogType.Assert, Message, SolsaVelLog.TagList(LogTag.Database), "system");
        }

        protected override BackgroundServiceHandler.HandlersCollection GetHandlers()
        {
            return AutoGenerateHandlers(typeof(Handler));
        }
    }
}
