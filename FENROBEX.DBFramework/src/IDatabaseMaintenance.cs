namespace FENROBEX.DBFramework
{
	/// <summary>
	/// Maintenance operations for one database; most implementations hold long-running server work,
	/// so run them outside peak load.
	/// </summary>
	public interface IDatabaseMaintenance
	{
		/// <summary>
		/// Checks the DB connection.
		/// Use this to check DB connection
		/// </summary>
		bool CheckDatabaseConnection();
		
		/// <summary>
		/// Trancatas a very large database transactions logs.
		/// Use this only when the transaction log has become very large.
		/// </summary>
		void TruncateDatabaseLog();
		
		/// <summary>
		/// Shrinks the data base transactions log files.
		/// Use this as part of your maintanence activities when the transaction log size information is advisable.
		/// </summary>
		void ShrinkDatabaseLog();
		
		/// <summary>
		/// Shrinkses the database files.
		/// Use this as part of your maintanence activities when the database files size information is advisable.
		/// </summary>
		void ShrinkDatabase();
		
		/// <summary>
		/// Shrinkses the logger database files (which is used by all applications / DLL involved in the system).
		/// </summary>
		void ShrinkLogger();

		/// <summary>
		/// Reindexes tables indexes by analyzing the fragmentation of table's indexes and if needed ReIndex them.
		/// </summary>
		void ReindexTablesIfNeeded();

		/// <summary>
		/// Rebuild all indexes.
		/// Use this as part of your maintanence activities when heavy load fragmenation or indexes ReIndex is advisable.
		/// </summary>
		void RebuildAllIndexes();

		/// <summary>
		/// Deletes the database null rows as part of your maintanence activities.
		/// </summary>
		void DeleteNullRows();

	}
}
