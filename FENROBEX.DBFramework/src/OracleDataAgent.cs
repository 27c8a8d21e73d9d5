/*
 * Adapts the DataAgent base class to an Oracle back end by overriding its hooks for opening and
 * closing connections, transactions, executing queries and stored procedures, index and log
 * maintenance, and database status queries. GetDataProviderVersion reports
 * DatabaseProviderVersion.Oracle so that callers holding only a DataAgent can tell which engine
 * they are talking to.
 */
namespace FENROBEX.DBFramework
{
    using System;
    using System.Diagnostics;
    using System.Data.Common;
    using FENROBEX.DBFramework.Queries;
    using FENROBEX.DBFramework.StoredProcedures;

    /// <summary>
    /// DebuggerStepThrough makes the debugger step over this class's methods instead of into them,
    /// so breakpoints set inside it are not reached by stepping.
    /// </summary>
    [DebuggerStepThrough()]
    public class OracleDataAgent : DataAgent
    {
        #region Constructors

        /// <summary>
        /// The connection string is handed straight to the DataAgent constructor, which runs before
        /// this body.
        /// </summary>
        public OracleDataAgent(string prmConnectionString)
            : base(prmConnectionString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion Constructors

        #region Overrides of DataAgent

        protected override void OnDisposing()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void PhysicalOpenConnection()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void PhysicalCloseConnection()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void PhysicalBeginTransaction()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void PhysicalCommitTransaction()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void PhysicalRollbackTransaction()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override int InternalExecuteNonQuery(StoredProcedure prmStoredProcedure, 
            TimeSpan Timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override int InternalExecuteNonQuery(IWriteQuery prmQuery, 
            TimeSpan Timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override int InternalExecuteNonQuery(InsertQuery prmQuery, 
            TimeSpan Timeout, out int? prmIdentity)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override DbDataReader InternalExecuteReader(IReadQuery prmQuery, ReaderBehavior prmReaderBehavior,
            TimeSpan Timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override DbDataReader InternalExecuteReader(StoredProcedure prmStoredProcedure, 
            ReaderBehavior prmReaderBehavior, TimeSpan Timeout)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void ReIndex(string prmTableName)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void RebuildAllIndexes()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void ReindexIfNeeded()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void TruncateLog()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void ShrinkLog()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override void ShrinkDatabase()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override object InternalGetValue(IReadQuery prmQuery)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override DataAgent.DBStatus GetDatabaseStatus()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override int GetDiskFreeSpace()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        public override Version GetDatabaseVersion()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override DbConnection GetConnectionInstance(string prmConnectionString)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion Overrides of DataAgent

        #region DataAgent implementation

        /// <summary>
        ///     Gets the version of the database engine. This allows the programmer to know that kind of features that the 
        ///     database engine can support.
        /// </summary>
        /// <returns>The database engine version.</returns>
        public override DatabaseProviderVersion GetDataProviderVersion()
        {
            // The result is a constant that does not depend on any connection or server state, so
            // it can be read before a connection is opened.
            return DatabaseProviderVersion.Oracle;
        }

        #endregion DataAgent implementation
    }
}
