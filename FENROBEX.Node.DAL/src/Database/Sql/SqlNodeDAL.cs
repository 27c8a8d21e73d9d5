using System;
using System.Data.SqlClient;
using FENROBEX.DBFramework;

namespace FENROBEX.Node.DAL.Database.Sql
{
   /// <summary>
   /// Provides database access to the Node / UnitConnected / GlobalSet Node using SqlServer Database
   /// </summary>
   public class SqlNodeDAL : DbNodeDAL
   {
      #region Constructor
      /// <summary>
      /// Initializes a new instance of the SqlNodeDAL class
      /// </summary>
      /// <param name="ConnectionString">The connection string that the instance will initialize with</param>
      public SqlNodeDAL(string ConnectionString)
         : base(DataSourceType.SqlServer, ConnectionString)
      {
      }
      #endregion
      #region Protected Methods (Overriding)
      /// <summary>
      /// Creates and initializes all data access objects (complex scheme of objects)
      /// </summary>
      /// <param name="prmBinaries">Reference to the created and initialized Binaries data component</param>
      /// <param name="prmSummaries">Reference to the created and initialized Summaries data component</param>
      /// <param name="prmCompliance">Reference to the created and initialized Compliance data component</param>
      /// <param name="prmEnergy">Reference to the created and initialized Energy data component</param>
      /// <param name="prmFlickering">Reference to the created and initialized Flickering data component</param>
      /// <param name="prmTemperature">Reference to the created and initialized Temperature data component</param>
      /// <param name="prmPQZipFiles">Reference to the created and initialized PQZipFiles data component</param>
      /// <param name="prmPQZipDirectories">Reference to the created and initialized PQZipDirectories data component</param>
      /// <param name="prmExportEvents">Reference to the created and initialized ExportEvents data component</param>
      protected override void InitInnerDataObjects(out Binaries prmBinaries,
          out Summaries prmSummaries, out Compliance prmCompliance,
          out Energy prmEnergy, out Flickering prmFlickering, out Temperature prmTemperature,
          out PQZipFiles prmPQZipFiles, out PQZipDirectories prmPQZipDirectories, out ExportEvents prmExportEvents)
      {
         // Each data component receives this DAL instance, so all of them share its connection
         // settings and data agent handling.
         prmBinaries = new SqlBinaries(this);
         prmSummaries = new SqlSummaries(this);
         prmCompliance = new SqlCompliance(this);
         prmEnergy = new SqlEnergy(this);
         prmFlickering = new SqlFlickering(this);
         prmTemperature = new SqlTemperature(this);
         prmPQZipFiles = new SqlPQZipFiles(this);
         prmPQZipDirectories = new SqlPQZipDirectories(this);
         prmExportEvents = new ExportEvents(this);
      }
      /// <summary>
      /// Creates and initializes all data access objects (simple scheme of objects)
      /// </summary>
      /// <param name="prmEvents">Reference to the created and initialized Event data component</param>
      /// <param name="prmEventsTemplates">Reference to the created and initialized EventsTemplates data component</param>
      protected override void InitInnerDataObjects(out FENROBEX.DAL.IEvents prmEvents,
         out FENROBEX.DAL.IEventsTemplates prmEventsTemplates)
      {
         // Events uses the SQL Server implementation, while EventsTemplates uses the shared
         // component with this same DAL.
         prmEvents = new FENROBEX.DAL.Database.Sql.SqlEvents(this);
         prmEventsTemplates = new FENROBEX.DAL.DalComponents.Shared.EventsTemplates(this);
      }
      /// <summary>
      /// Creates the new DataAgent that is used by the DAL to support its operations
      /// </summary>
      /// <param name="prmConnectionString">The ConnectionString that the DataAgent will Use</param>
      /// <param name="prmUseConnectionPooling">Determines the connection pooling status to the DataBase</param>
      /// <param name="Timeout">The connection timeout applied when pooling is disabled</param>
      /// <returns>The DataAgent that has created</returns>     
      protected override DataAgent InternalNewDataAgent(string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout)
      {
         // An empty string is rejected along with null, and both are reported as
         // ArgumentNullException.
         if (string.IsNullOrEmpty(prmConnectionString))
         {
            throw new ArgumentNullException("prmConnectionString");
         }
         // Only when pooling is off is the string rebuilt with Pooling=false and the given
         // timeout; with pooling on, the string is passed through unchanged and the Timeout
         // argument is not applied.
         if (!prmUseConnectionPooling)
         {
            // The builder parses the string, so a malformed connection string throws an
            // ArgumentException here rather than when the agent first connects.
            SqlConnectionStringBuilder scsb = new SqlConnectionStringBuilder(prmConnectionString);
            if (!prmUseConnectionPooling) { scsb.Pooling = false; }
            // ConnectTimeout takes whole seconds, so the fraction is cut off: 1.9 s becomes 1 and
            // anything under one second becomes 0, which SqlClient treats as waiting without
            // limit. A negative span makes the setter throw.
            scsb.ConnectTimeout = (int)Timeout.TotalSeconds;
            prmConnectionString = scsb.ConnectionString;
         }
         return new SqlDataAgent(prmConnectionString);
      }
      /// <summary>
      /// Validates the data integrity of the DataBase and makes sure the DataBase can be used
      /// </summary>
      /// <param name="prmDataAgent">The DataAgent used to access the DataBase</param>
      /// <returns>Always true</returns>
      protected override bool ValidateDataIntegrity(DataAgent prmDataAgent)
      {
         // Every database passes this check, so the DAL is always treated as usable at this point.
         return true;
      }
      /// <summary>
      /// Clears all the used connections in the connection pool
      /// </summary>
      protected override void ClearConnectionPool()
      {
         // ClearAllPools empties every SqlClient pool in the process, not only the pool for this
         // connection string, so other SQL Server users in the same process lose their idle pooled
         // connections too.
         System.Data.SqlClient.SqlConnection.ClearAllPools();
      }
      #endregion
      #region Public Methods (Overriding)
      /// <summary>
      /// Log shrinking does nothing for SQL Server here.
      /// </summary>
      public override void ShrinkLogger()
      {
      }
      /// <summary>
      /// Null-row cleanup does nothing for SQL Server here.
      /// </summary>
      public override void DeleteNullRows()
      {
      }
      public override void InitCodeTranslator()
      {
         base.InitCodeTranslator();
      }
      #endregion
   }
}
