/*
 * Base for site data access. It builds the Components and SiteEvents helpers through an abstract
 * factory that the subclass fills, and supplies SiteConfiguration as the configuration object.
 * RequestData and GetOutputFullName each open a DataAgent, hand it to the event component and
 * close it in finally. SiteConfiguration maps ConfigParams values to string keys and falls back to
 * defaults when a key is not stored.
 */
using System;
using System.Data.Common;
using FENROBEX.Site.DAL.Request;
using FENROBEX.Server.Common.Data;
using FENROBEX.Server.Common.Data.Event;
using FENROBEX.Server.Common.SolsaVel;

using FENROBEX.DAL;
using FENROBEX.DAL.Request;
using FENROBEX.DAL.Database;
using FENROBEX.DBFramework;
using System.Threading;


namespace FENROBEX.Site.DAL.Database
{
	public abstract class DbSiteDAL : DbDAL, ISiteDAL
	{
		private Components _Components;
		private SiteEvents _SiteEvents;


		/// <summary>
		/// Called from the constructor below, so a subclass override runs before that subclass's
		/// own constructor body and must not depend on its fields.
		/// </summary>
		protected abstract void InitInnerDataObjects(out Components Components, out SiteEvents SiteEvents);

		protected DbSiteDAL(DataSourceType DataSourceType, string ConnectionString)
			: base(DataSourceType, ConnectionString)
		{
			this.InitInnerDataObjects(out _Components, out _SiteEvents);
		}

		protected override void InitInnerDataObjects(out IConfiguration Configuration)
		{
			Configuration = new SiteConfiguration(this);
		}

		#region IDAL Members

		public IComponents Components
		{
			get { return _Components; }
		}

		public ISiteEvents SiteEvents
		{
			get { return _SiteEvents; }
		}

		/// <summary>
		/// Hides the base property behind the site interface; the 'as' cast yields null if the base
		/// holds another configuration type.
		/// </summary>
		public new ISiteConfiguration Configuration
		{
			get { return base.Configuration as ISiteConfiguration; }
		}

		/// <summary>
		/// Re-exposes the base factory, with and without a timeout, to this assembly.
		/// </summary>
		new internal DataAgent NewDataAgent()
		{
			return base.NewDataAgent();
		}


		new internal DataAgent NewDataAgent(TimeSpan Timeout)
		{
			return base.NewDataAgent(Timeout);
		}

		public override FENROBEX.Server.Common.Data.Package RequestData(DALRequestPackage RequestPackage, out DALErrors Errors)
		{
			if (RequestPackage == null)
			{
				throw new ArgumentNullException("RequestPackage");
			}

			// Errors is returned empty here; failures surface as exceptions instead.
			Errors = new DALErrors();
			Package Result = new Package();

			using (DataAgent DataAgent = NewDataAgent())
			{
				DataAgent.OpenConnection();
				
				try
				{
					DataRecord DataRecord;
					// All requests share one open connection. Only EventRequest items produce
					// records, and any other request type adds no entry to Result.
					foreach (DALRequest Request in RequestPackage)
					{
						DataRecord = null;
						if (Request is EventRequest)
						{
							// The cast to the concrete Events class allows the shared agent to be
							// passed; a different IEvents implementation would throw
							// InvalidCastException.
							DataRecord = ((FENROBEX.DAL.Database.Events)this.Events).GetEvents(Request as EventRequest, DataAgent);
						}
					
						if (DataRecord != null)
						{
							Result.Items.Add(DataRecord);
						}
					}

				}
				finally
				{
					DataAgent.CloseConnection();
				}
			}//using (DataAgent DataAgent = NewDataAgent())

			return Result;
		}


		public string GetOutputFullName(int EventID)
		{
			string Result;
			
			using (DataAgent DataAgent = this.NewDataAgent())
			{
				DataAgent.OpenConnection();
				
				try
				{
					Result = ((FENROBEX.DAL.Database.Events)this.Events).GetOutputFullName(EventID, DataAgent);
				}
				finally
				{
					DataAgent.CloseConnection();
				}
			}

			return Result;
		}
				

		protected override void DeleteData(long StartTime, long EndTime, DataAgent DataAgent)
		{
			
			
		}

		protected override void TruncateData(TimeSpan TimeToTruncate, DataAgent DataAgent)
		{
			
		}

		protected override void TruncateData(double Percent, DataAgent DataAgent)
		{
			
		}

		protected override TimeSpan? GetDataTimeInDatabase_Internal(DataAgent DataAgent)
		{
			return null;
		}


#endregion
	}//--------------------------------------------------------------------------------------------------------------------------------

	/// <summary>
	/// The debugger steps over these members rather than into them.
	/// </summary>
	[System.Diagnostics.DebuggerStepThrough()]
	public class SiteConfiguration : Configuration, ISiteConfiguration
	{
		protected internal SiteConfiguration(DbSiteDAL Parent) : base(Parent) { }

		#region ISiteConfiguration Members

		public T GetConfiguration<T>(FENROBEX.Site.Common.Configuration.ConfigParams Param)
		{
			try
			{
				return this.GetConfiguration<T>(Param.ToString());
			}
			catch (ConfigurationInfoNotFoundException)
			{
				// When the key is not stored, the default for Param is only put in the cache under
				// the same key; it is not written through SetConfiguration.
				T Value = FENROBEX.Site.Common.Configuration.ConfigDefaults.GetDefaultValue<T>(Param);
				this.AddToCache(Param.ToString(), Value);

				return Value;
			}
		}

		
		public bool SetConfiguration<T>(FENROBEX.Site.Common.Configuration.ConfigParams Param, T Value)
		{
			return this.SetConfiguration(Param.ToString(), Value);
		}


		public bool DeleteConfiguration(FENROBEX.Site.Common.Configuration.ConfigParams Param)
		{
			return this.DeleteConfiguration(Param.ToString());
		}
		

		#endregion
	}//----------------------------------------------------------------------------------------------------
}
