/*
 * Binds the node DAL base to Oracle: the constructor passes DataSourceType.Oracle and the
 * connection string to DbNodeDAL, and data agents are created as OracleDataAgent instances.
 */
using System;
using FENROBEX.DBFramework;

namespace FENROBEX.Node.DAL.Database.Oracle
{
    /// <summary>
    /// Represents a DAL for a node in Oracle environment.
    /// </summary>
    public class OracleNodeDAL : DbNodeDAL
    {
        /// <summary>
        /// Initializes a new instance of the OracleNodeDAL class.
        /// </summary>
        /// <param name="ConnectionString">The connection string of the DAL component.</param>
        public OracleNodeDAL (string ConnectionString)
            : base(DataSourceType.Oracle, ConnectionString)
        {}

        #region Inner DAL Components Initialization

        protected override void InitInnerDataObjects (
            out Binaries prmBinaries,
            out Summaries prmSummaries,
            out Compliance prmCompliance,
            out Energy prmEnergy,
            out Flickering prmFlickering,
            out Temperature prmTemperature,
            out PQZipFiles prmPQZipFiles,
            out PQZipDirectories prmPQZipDirectories,
            out ExportEvents prmExportEvents)
        {
            throw new Exception ("The method or operation is not implemented.");
        }
        protected override DataAgent InternalNewDataAgent (string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout)
        {
            // A new agent is built on each call, and only the connection string is passed to it.
            return (new OracleDataAgent(prmConnectionString));
        }
        protected override void InitInnerDataObjects (out FENROBEX.DAL.IEvents prmEvents, out FENROBEX.DAL.IEventsTemplates prmEventsTemplates)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Database Validation

        protected override bool ValidateDataIntegrity(DataAgent prmDataAgent)
        {
            throw new Exception("The method or operation is not implemented.");
        }

        protected override void ClearConnectionPool()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        #endregion

        #region Maintenance

        public override void ShrinkLogger()
        {
        }

        public override void DeleteNullRows()
        {
        }

        #endregion

    }
}
