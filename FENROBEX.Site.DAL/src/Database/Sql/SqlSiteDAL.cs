/*
 * SQL Server implementation of the site DAL. It supplies the concrete component, event and
 * template objects, and builds SqlDataAgent instances from the connection string.
 */
using System;
using System.Data.SqlClient;
using System.Data.Common;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;

using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.DAL.Database;
using FENROBEX.DAL.Database.Sql;


using FENROBEX.Site.DAL.Request;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;

namespace FENROBEX.Site.DAL.Database.Sql
{
	public class SqlSiteDAL : DbSiteDAL, ISiteDAL
	{
		public SqlSiteDAL(string ConnectionString)
			: base(DataSourceType.SqlServer, ConnectionString)
		{
			
		}
		
		/// <summary>
		/// Runs from the DbSiteDAL constructor, before this class's constructor body.
		/// </summary>
		protected override void InitInnerDataObjects(out Components prmComponents, out SiteEvents prmSiteEvents)
		{
			prmComponents = new Components(this);
			prmSiteEvents = new SiteEvents(this);
		}


		protected override void InitInnerDataObjects(out IEvents prmEvents, out IEventsTemplates prmEventsTemplates)
		{
			prmEvents = new SqlEvents(this);
			prmEventsTemplates = new FENROBEX.DAL.DalComponents.Shared.EventsTemplates(this);
		}

		protected override DataAgent InternalNewDataAgent(string prmConnectionString, bool prmUseConnectionPooling, TimeSpan Timeout)
		{
			if (String.IsNullOrEmpty(prmConnectionString))
			{
				throw new ArgumentNullException("prmConnectionString");
			}
			
			// Pooling is turned off by rewriting the connection string with Pooling=false; the
			// builder keeps every other setting.
			if (!prmUseConnectionPooling)
			{
				SqlConnectionStringBuilder SqlConnectionStringBuilder = new SqlConnectionStringBuilder(prmConnectionString);
				SqlConnectionStringBuilder["Pooling"] = "false";
				prmConnectionString = SqlConnectionStringBuilder.ConnectionString;
			}

			return new SqlDataAgent(prmConnectionString);
		}

		protected override bool ValidateDataIntegrity(DataAgent prmDataAgent)
		{
			return true;
		}
		protected override void ClearConnectionPool()
		{
			// Empties every SqlClient connection pool in the process, not only the pools for this
			// DAL's connection string.
			SqlConnection.ClearAllPools();
		}

		public override void ShrinkLogger()
		{

		}

		public override void DeleteNullRows()
		{
			
		}
	}
}
