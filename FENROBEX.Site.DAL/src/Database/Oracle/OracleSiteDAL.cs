/*
 * Binds the shared site data-access base to Oracle: the constructor passes DataSourceType.Oracle
 * to the base, and each new data agent is an OracleDataAgent built from the given connection
 * string. Creating the component, site-event, event and template objects, checking integrity and
 * clearing the pool all throw, while log shrinking and null-row deletion do nothing.
 */
using System;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;

using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.DAL.Database;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;

using FENROBEX.Site.DAL.Request;

namespace FENROBEX.Site.DAL.Database.Oracle
{
	/// <summary>
	/// Oracle variant: construction throws because InitInnerDataObjects is not implemented.
	/// </summary>
	public class OracleSiteDAL : DbSiteDAL, ISiteDAL
	{
		public OracleSiteDAL(string ConnectionString)
			: base(DataSourceType.Oracle, ConnectionString)
		{
			

		}

		protected override void InitInnerDataObjects(out Components prmComponents, out SiteEvents prmSiteEvents)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		protected override void InitInnerDataObjects(out IEvents prmEvents, out IEventsTemplates prmEventsTemplates)
		{
			throw new Exception("The method or operation is not implemented.");
		}

		/// <summary>
		/// Ignores pooling and timeout arguments.
		/// </summary>
		protected override DataAgent InternalNewDataAgent(string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout)
		{
			// The connection string is passed unchanged, so pooling and timeout come only from
			// whatever that string itself specifies.
			return new OracleDataAgent(prmConnectionString);
		}

		protected override bool ValidateDataIntegrity(DataAgent prmDataAgent)
		{
			throw new Exception("The method or operation is not implemented.");
		}
		protected override void ClearConnectionPool()
		{
			throw new Exception("The method or operation is not implemented.");
		}

		public override void ShrinkLogger()
		{
			
		}
		public override void DeleteNullRows()
		{
			
		}
	}
}
