/*
 * Inserts an event and attaches name/value parameters to a named component under one DataAgent
 * transaction, rolling back if either step throws. Parent is cast to DbSiteDAL and throws for any
 * other type.
 */
using System.Collections.Generic;

using FENROBEX.DAL.Database;

using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;

namespace FENROBEX.Site.DAL.Database
{
	//---------------------------------------------------------------------
	//Events operations class
	//Operations on not-inserted objects should not be implemented here!
	//------------------------------------------------------------------------

	public class SiteEvents : DbDALComponent, ISiteEvents
	{
		protected internal SiteEvents(DbSiteDAL Parent) : base(Parent) { }

		public new DbSiteDAL Parent
		{
			get { return (DbSiteDAL)base.Parent; }
		}


		#region ISiteEvents Members

		public void InsertEvent(EventBase Event, string ComponentName, Dictionary<string, string> Parameters)
		{
			using (DataAgent DataAgent = this.NewDataAgent())
			{
				DataAgent.OpenConnection();

				DataAgent.BeginTransaction();
				try
				{
					// Events.InsertEvent receives no DataAgent, while the parameter insert runs on
					// the agent opened here. A component name with no match throws and triggers
					// the rollback.
					this.Parent.Events.InsertEvent(Event);
					((Components)this.Parent.Components).InsertComponentsParameters(ComponentName, Parameters, DataAgent);


					DataAgent.CommitTransaction();
				}
				catch
				{
					DataAgent.RollbackTransaction();
					throw;
				}
				finally
				{
					DataAgent.CloseConnection();
				}

			}
		}

		#endregion
	}//-------------------------------------------------------------------------------------------------------------
}
