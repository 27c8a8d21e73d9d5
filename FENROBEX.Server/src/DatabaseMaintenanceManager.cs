/*
 * Runs database maintenance as a background service for the server and its components. The
 * constructor registers six of the seven operations with fixed periods. Run and the public
 * wrappers hand one operation to the base class by its enum number, after checking that the value
 * is defined. Each Do method checks the master enable flag and its own configuration flag. It then
 * walks a snapshot of component names, calling the matching IDatabaseMaintenance method on each,
 * and ends with the same call on the parent server. Shrinking the logger touches only the parent,
 * and a failure on one target is logged and skipped.
 */
namespace FENROBEX.Server
{
    using System;

    using FENROBEX.DBFramework;
    using FENROBEX.Logger;
    using FENROBEX.SolsaVel;
    using FENROBEX.Security;
    using FENROBEX.Server.Common;
    using FENROBEX.Server.Common.Configuration;
    using FENROBEX.Server.Common.Threading;

    using FENROBEX.Server.DAL;

    public class DatabaseMaintenanceManager : BackgroundServiceHandler
    {

        /// <summary>
        /// These values are the operation numbers exchanged with the base class. Run rejects any
        /// number outside 0 to 6, and OnException maps a number back to its name.
        /// </summary>
        public enum MaintenanceOperation
        {
            TruncateDatabaseLogIfNeeded = 0,
            ReindexTablesIfNeeded = 1,
            RebuildAllIndexes = 2,
            ShrinkDatabseLogIfNeeded = 3,
            ShrinkDatabaseIfNeeded = 4,
            ShrinkLoggerIfNeeded = 5,
            DeleteNullRowsIfNeeded = 6
        }

        #region Private Data members
        /// <summary>
        /// The server that owns this manager. It supplies the DAL configuration flags read by every
        /// operation and is itself maintained last in each pass. It is never null after
        /// construction.
        /// </summary>
        private FENROBEXServer _Parent;

        // The components of this FENROBEX
        private SolsaVelCollection _Components;

        // The logger
        private SolsaVelLog _Logger;
        #endregion

        
        #region Constants for data members
        /// <summary>
        /// Periods for the registered operations: truncate log every 4 hours, reindex every 6
        /// hours, shrink log and shrink logger every 18 hours, and shrink database and delete null
        /// rows every 14 days.
        /// </summary>
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_REINDEX_TIMESPANE = TimeSpan.FromHours(6);
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_TRUNCATE_LOG_TIMESPANE = TimeSpan.FromHours(4);
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_LOG_TIMESPANE = TimeSpan.FromHours(18);
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_LOGGER_TIMESPANE = TimeSpan.FromHours(18);
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_DATABASE_TIMESPANE = TimeSpan.FromDays(14);
        readonly TimeSpan DATABASE_MAINTENANCE_PERIODIC_TIME_DELETEDATABASENULLROWS_TIMESPANE = TimeSpan.FromDays(14);
        #endregion

        /// <summary>
        /// Components and Parent are required and throw ArgumentNullException when null. Logger is
        /// not checked here, though every operation reports through it.
        /// </summary>
        public DatabaseMaintenanceManager(FENROBEXServer Parent, SolsaVelLog Logger, SolsaVelCollection Components)
            : base("Server - Database maintenance service", TimeSpan.FromSeconds(10))
        {
            if (Components == null)
            {
                throw new ArgumentNullException("Components");
            }

            if (Parent == null)
            {
                throw new ArgumentNullException("Parent");
            }
            _Components = Components;
            _Logger = Logger;
            _Parent = Parent;


            // populate periodic operations
            SetPeriodicOperation((int)MaintenanceOperation.ReindexTablesIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_REINDEX_TIMESPANE, false);
            // RebuildAllIndexes gets no periodic registration in this constructor. In this class
            // it is requested only through RebuildAllIndexes() or Run.
            SetPeriodicOperation((int)MaintenanceOperation.TruncateDatabaseLogIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_TRUNCATE_LOG_TIMESPANE, false);
            SetPeriodicOperation((int)MaintenanceOperation.ShrinkDatabseLogIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_LOG_TIMESPANE, false);
            SetPeriodicOperation((int)MaintenanceOperation.ShrinkDatabaseIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_DATABASE_TIMESPANE, false);
            SetPeriodicOperation((int)MaintenanceOperation.ShrinkLoggerIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_SHRINK_LOGGER_TIMESPANE, false);
            SetPeriodicOperation((int)MaintenanceOperation.DeleteNullRowsIfNeeded, DATABASE_MAINTENANCE_PERIODIC_TIME_DELETEDATABASENULLROWS_TIMESPANE, false);
        }

        /// <summary>
        /// Passes one operation to the base class. An undefined value such as
        /// (MaintenanceOperation)7 fails Enum.IsDefined and throws ArgumentOutOfRangeException
        /// before the base Run is reached.
        /// </summary>
        public void Run(MaintenanceOperation Op)
        {
            if (Enum.IsDefined(Op.GetType(), Op) == false)
            {
                throw new System.ArgumentOutOfRangeException("Op doesn't exists in the Enum");
            }

            // The enum value is passed as its integer, the same key used by SetPeriodicOperation
            // and received by OnException.
            base.Run((int)Op);
        }


        #region BackgroundServiceHandler methods
        protected override HandlersCollection GetHandlers()
        {
            HandlersCollection Out = new HandlersCollection();
            // The handler table comes from the base class, built from the MaintenanceOperation
            // enum type.
            Out = base.AutoGenerateHandlers(typeof(MaintenanceOperation));

            return Out;
        }

        protected override void OnBeforeThreadStart()
        {
            if (_Parent == null)
            {
                return;
            }
            
        }

        /// <summary>
        /// Each public wrapper goes through Run, so it gets the same enum check as any other
        /// caller.
        /// </summary>
        public void ReindexTablesIfNeeded()
        {
            this.Run(MaintenanceOperation.ReindexTablesIfNeeded);
        }

        public void RebuildAllIndexes()
        {
            this.Run(MaintenanceOperation.RebuildAllIndexes);
        }

        public void TruncateDatabaseLogIfNeeded()
        {
            this.Run(MaintenanceOperation.TruncateDatabaseLogIfNeeded);
        }

        public void ShrinkDatabseLogIfNeeded()
        {
            this.Run(MaintenanceOperation.ShrinkDatabseLogIfNeeded);
        }

        public void ShrinkDatabaseIfNeeded()
        {
            this.Run(MaintenanceOperation.ShrinkDatabaseIfNeeded);
        }

        protected override void OnException(int Op, Exception ex)
        {
            // The number is resolved against the MaintenanceOperation type, so the log line names
            // the operation rather than its number.
            string OpName = base.GetOpName(Op, typeof(MaintenanceOperation));

            _Logger.Report(LogType.Error, "DAL Maintenance could not execute operation " + OpName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
        }
        #endregion

        #region Operation methods
        /// <summary>
        /// Reindexes each component's database and then the parent's, provided both the master
        /// enable flag and the reindex flag are on.
        /// </summary>
        void DoReindexTablesIfNeeded()
        {
            // IsAutoMaintenaceEnabeld rereads configuration on every access. Switching it off
            // therefore takes effect at this check, after each component, and before the parent.
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // should we reindex?
            bool NeedToReindex = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_REINDEX);
            // This flag is read once before the loop and not reread per component. Only the master
            // flag can stop a pass that has already started.
            if (NeedToReindex == false)
            {
                return;
            }
            // Names are copied into a new list so the loop walks a snapshot. A name whose
            // component is gone when it is reached fails TryGetComponent and is skipped.
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {


                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    // A successful lookup that yields a null component is skipped as well.
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    // The component is used through its IDatabaseMaintenance interface, and that
                    // implementation decides which tables are touched.
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Reindexing database of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.ReindexTablesIfNeeded();
                    _Logger.Report(LogType.Debug, "Done reindexing database of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    // A failure for one component is logged at Error with its name and the loop
                    // moves on, so one failing database does not stop the rest.
                    _Logger.Report(LogType.Error, "Exception occurred while re-indexing " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                // Example: with three components, if the flag is turned off while the second runs,
                // the second still finishes or fails normally. The loop then breaks, and neither
                // the third component nor the parent is touched.
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)

            if (IsAutoMaintenaceEnabeld == false)
                return;
            // The parent server is maintained after all components, through the same interface and
            // inside its own try, so its failure is logged separately.
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        // Assigning the server to IDatabaseMaintenance means the parent receives
                        // the same maintenance calls as any component.
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Reindexing database of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.ReindexTablesIfNeeded();
                        _Logger.Report(LogType.Debug, "Done reindexing database of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Error, "Exception occurred while re-indexing " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Reads the same reindex flag as DoReindexTablesIfNeeded, so that one setting gates both
        /// partial reindexing and full index rebuilds.
        /// </summary>
        void DoRebuildAllIndexes()
        {
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // should we reindex?
            bool NeedToReindex = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_REINDEX);
            if (NeedToReindex == false)
            {
                return;
            }
            // Same snapshot-and-skip walk as the reindex pass; only the called method and the log
            // wording differ.
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {
                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Rebuilding indexes database of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.RebuildAllIndexes();
                    _Logger.Report(LogType.Debug, "Done rebuilding indexes database of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    _Logger.Report(LogType.Error, "Exception occurred while re-indexing " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)

            if (IsAutoMaintenaceEnabeld == false)
                return;
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Rebuilding indexes database of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.RebuildAllIndexes();
                        _Logger.Report(LogType.Debug, "Done rebuilding indexes database of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Error, "Exception occurred while re-indexing " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Truncates each component's database log and then the parent's, when the master flag and
        /// the truncate-log flag are both on.
        /// </summary>
        void DoTruncateDatabaseLogIfNeeded()
        {
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // A false truncate-log setting ends the pass before any component is visited.
            bool NeedToTruncate = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_TRUNCATELOG);
            if (NeedToTruncate == false)
            {
                return;
            }
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {
                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Truncating database log file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.TruncateDatabaseLog();
                    _Logger.Report(LogType.Debug, "Done truncating database log file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    // A failure here is reported at Info level rather than Error, and the next
                    // component is tried.
                    _Logger.Report(LogType.Info, "Exception occurred while truncating log for " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)

            if (IsAutoMaintenaceEnabeld == false)
                return;
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Truncating database log file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.TruncateDatabaseLog();
                        _Logger.Report(LogType.Debug, "Done truncating database log file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Error, "Exception occurred truncating log for " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks each component's database log file and then the parent's, under the master flag
        /// and the shrink-log flag.
        /// </summary>
        void DoShrinkDatabseLogIfNeeded()
        {
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // The shrink-log flag is separate from the truncate-log flag, so a log can be
            // truncated every 4 hours without ever being shrunk.
            bool NeedToShrink = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKLOG);
            if (NeedToShrink == false)
            {
                return;
            }
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {
                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Shrinking database log file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.ShrinkDatabaseLog();
                    _Logger.Report(LogType.Debug, "Done shrinking database log file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    // Failures in this pass are also reported at Info level, for components and
                    // for the parent alike.
                    _Logger.Report(LogType.Info, "Exception occurred while shrinking DB log file for " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)

            if (IsAutoMaintenaceEnabeld == false)
                return;
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Shrinking database log file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.ShrinkDatabaseLog();
                        _Logger.Report(LogType.Debug, "Done shrinking database log file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Info, "Exception occurred while shrinking DB log file for " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks each component's database data file and then the parent's, under the master flag
        /// and the shrink-database flag. It is registered with a 14-day period.
        /// </summary>
        void DoShrinkDatabaseIfNeeded()
        {
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            bool NeedToShrink = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKDATABASE);
            if (NeedToShrink == false)
            {
                return;
            }
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {
                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Shrinking database file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.ShrinkDatabase();
                    _Logger.Report(LogType.Debug, "Done shrinking database file of component " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    _Logger.Report(LogType.Error, "Exception occurred while shrinking DB data file for " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)
            if (IsAutoMaintenaceEnabeld == false)
                return;
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Shrinking database file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.ShrinkDatabase();
                        _Logger.Report(LogType.Debug, "Done shrinking database file of component " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Error, "Exception occurred while shrinking DB data file for " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Removes empty summary rows; it is switched by Maintenance_EnableDeleteNullRowsDatabase,
        /// which does not share the FENROBEXConfig_DatabaseMaintenance_ prefix of the other flags.
        /// </summary>
        void DoDeleteNullRowsIfNeeded()
        {
            // Gated like the other operations: the master flag first, then the delete-null-rows
            // flag read below.
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // should we DeleteSummaryNullRows?
            bool NeedToDelete = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_DELETEDATABASENULLROWS);
            if (NeedToDelete == false)
            {
                return;
            }
            System.Collections.Generic.List<System.String> n = new System.Collections.Generic.List<System.String>(_Components.PhysicalNames);
            foreach (string i in n)
            {
                // go over all components..
                try
                {
                    SolsaVelBase Component;
                    if (_Components.TryGetComponent(i, out Component) == false)
                    {
                        continue;
                    }
                    if (Component == null)
                    {
                        continue;
                    }
                    // DeleteNullRows is called on each component and then on the parent, with a
                    // failure logged at Error for each target.
                    IDatabaseMaintenance Maintenance = Component;
                    _Logger.Report(LogType.Info, "Deleting null rows from summaries tables " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    Maintenance.DeleteNullRows();
                    _Logger.Report(LogType.Debug, "Done Deleting null rows from summaries tables " + Component.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                catch
                {
                    _Logger.Report(LogType.Error, "Exception occurred while Deleting null rows from summaries tables for " + i, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                }
                if (IsAutoMaintenaceEnabeld == false)
                    break;
            }

            // now the DAL... (no race check i know, i am lazy)
            if (IsAutoMaintenaceEnabeld == false)
                return;
            if (_Parent != null)
            {
                if (_Parent != null)
                {
                    try
                    {
                        IDatabaseMaintenance Maintenance = _Parent;
                        _Logger.Report(LogType.Info, "Deleting null rows from summaries tables " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                        Maintenance.DeleteNullRows();
                        _Logger.Report(LogType.Debug, "Done Deleting null rows from summaries tables " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                    catch
                    {
                        _Logger.Report(LogType.Error, "Exception occurred while Deleting null rows from summaries tables for " + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                    }
                }
            }
        }

        /// <summary>
        /// Shrinks logger records only through the parent server. No component is visited, so the
        /// master flag is checked just once, at the start.
        /// </summary>
        void DoShrinkLoggerIfNeeded()
        {
            if (IsAutoMaintenaceEnabeld == false)
            {
                return;
            }

            // This flag is independent of the shrink-log flag that governs database log files.
            bool NeedToShrink = _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.DATABASE_MAINTENANCE_DO_SHRINKLOGGER);
            if (NeedToShrink == false)
            {
                return;
            }

            try
            {
                // The whole call sits in one try, so a failure is logged at Info with the parent's
                // name and the method returns without rethrowing.
                IDatabaseMaintenance Maintenance = _Parent;
                _Logger.Report(LogType.Info, "Shrinking logs in database", SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
                Maintenance.ShrinkLogger();
                _Logger.Report(LogType.Info, "Done shrinking logs in database", SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
            }
            catch
            {
                _Logger.Report(LogType.Info, "Exception occurred while shrinking Logger records in Server:" + _Parent.PhysicalName, SolsaVelLog.TagList(LogTag.Maintenance, LogTag.Database), "system");
            }
        }
        #endregion

        #region Private Properties
        /// <summary>
        /// Not cached: each read calls into the DAL configuration. That is what lets the
        /// per-component checks in every operation see a change made partway through a pass.
        /// </summary>
        bool IsAutoMaintenaceEnabeld
        {
            get
            {
                return _Parent.DAL.Configuration.GetConfiguration<bool>(ConfigParams.ENABLE_DATABASE_MAINTENANCE);
            }
        }
        #endregion

    }
}
