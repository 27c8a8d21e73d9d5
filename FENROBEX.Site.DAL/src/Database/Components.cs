/*
 * Reads and writes component rows and their name/value parameters through stored procedures. Each
 * public method opens its own DataAgent and hands it to an internal overload that does the work,
 * and those overloads let callers such as SiteEvents run several steps on one agent.
 * InsertComponent and the parameter inserts run inside a transaction that is rolled back on any
 * exception, and a component's parameters are linked to it by the ID the insert procedure returns.
 * Reads load the matching components first, then fetch their parameters in ID batches and attach
 * them by ID. Stored-procedure failures are rethrown as the nested exception types, which carry
 * the key values in Exception.Data.
 */
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Text;

using FENROBEX.Server.Common;
using FENROBEX.Server.Common.SolsaVel;

using FENROBEX.DAL;
using FENROBEX.DAL.Database;

using FENROBEX.DBFramework;
using FENROBEX.DBFramework.Queries;
using FENROBEX.DBFramework.StoredProcedures;

using FENROBEX.Site.DAL.Request;
using System.Linq;
using DataException = FENROBEX.DAL.Database.DataException;

namespace FENROBEX.Site.DAL.Database
{
	public class Components : DbSiteDALComponent, IComponents
	{
		public class UpdateStatusException : DataException
		{
			public UpdateStatusException(string ComponentPhysicalName, Exception InnerException)
				: base(String.Format("Could not chake status of component '{0}'", ComponentPhysicalName), InnerException)
			{
				this.Data.Add("ComponentPhysicalName", ComponentPhysicalName);
			}
		}


		/// <summary>
		/// Wraps a failed component read; its message lists only the filters that were set on the
		/// request.
		/// </summary>
		public class GetComponentException : DataException
		{
			public GetComponentException(ComponentRequest Request, Exception InnerException)
				: base(GetMessage(Request), InnerException)
			{
			}

			private static string GetMessage(ComponentRequest Request)
			{
				StringBuilder ResultMessage = new StringBuilder();
					ResultMessage.Append("Could not ferch component information");

				if ( !String.IsNullOrEmpty(Request.PhysicalName) ||
					 Request.ComponentType.HasValue)
				{
					ResultMessage.Append(" (");

					if (!String.IsNullOrEmpty(Request.PhysicalName))
					{
						ResultMessage.AppendFormat("PhisicalName = {0};", Request.PhysicalName);
					}

					if (Request.ComponentType.HasValue)
						ResultMessage.AppendFormat("ComponentType = {0};", Request.ComponentType.Value.ToString());

					// The outer check guarantees that at least one 'name = value;' pair was
					// appended, so dropping the last character removes the trailing ';' before ')'
					// closes the list. For example, with only ComponentType set, the text ends
					// with 'ComponentType = X)' and then '.'.
					ResultMessage.Remove(ResultMessage.Length - 1, 1);

					ResultMessage.Append(")");
				}

				ResultMessage.Append(".");

				return ResultMessage.ToString();
			}
		}

		/// <summary>
		/// Used both when a full insert fails and, through the second constructor, when
		/// UpdateConnectionStatus fails.
		/// </summary>
		public class InsertComponentException : DataException
		{
			internal InsertComponentException(ComponentRecord Component, string AdditionalInfo, Exception InnerException)
				: base(GetMessage(Component, AdditionalInfo), InnerException)
			{
				this.Data.Add("Component", Component);
			}

			internal InsertComponentException(string PhysicalName, DateTime? LastConnection, DateTime? LastSync, Exception InnerException)
				: base(String.Format("Could not update connection information for component {0}", PhysicalName), InnerException)
			{
				this.Data.Add("PhysicalName", PhysicalName);
				// Only timestamps that carry a value go into Data, so readers of Data must treat
				// both keys as optional.
				if (LastConnection.HasValue)
				{
					this.Data.Add("LastConnection", LastConnection);
				}

				if (LastSync.HasValue)
				{
					this.Data.Add("LastSync", LastSync);
				}
			}

			private static string GetMessage(ComponentRecord Component, string AdditionalInfo)
			{
				StringBuilder ResultMessage = new StringBuilder();
					ResultMessage.AppendFormat("Could not insert Component '{0}'. ", Component.PhysicalName);

				// AdditionalInfo follows the '. ' separator directly; null or empty leaves the
				// message ending in that space.
				if (!String.IsNullOrEmpty(AdditionalInfo))
				{
					ResultMessage.Append(AdditionalInfo);
				}

				return ResultMessage.ToString();
			}
		}


		public class DeleteComponentException : DataException
		{
			internal DeleteComponentException(string PhysicalName, Exception InnerException)
				: base(String.Format("Could not delete component '{0}' from site database", PhysicalName), InnerException)
			{
				this.Data.Add("PhysicalName", PhysicalName);
			}
		}

		/// <summary>
		/// Created by the owning DAL; SqlSiteDAL does so while it is being constructed.
		/// </summary>
		protected internal Components(DbSiteDAL Parent) : base(Parent) { }


		#region IComponents & internals
		/// <summary>
		/// Opens and disposes its own agent; the internal overload lets a caller share one.
		/// </summary>
		public void UpdateConnectionStatus(string PhysicalName, DateTime? LastConnection, DateTime? LastSync)
		{
			using (DataAgent DataAgent = NewDataAgent())
			{
				this.UpdateConnectionStatus(PhysicalName, LastConnection, LastSync, DataAgent);
			}
		}

		
		internal virtual void UpdateConnectionStatus(string PhysicalName, DateTime? LastConnection, DateTime? LastSync, DataAgent DataAgent)
		{
			if (DataAgent == null)
			{
				throw new ArgumentNullException("DataAgent");
			}
			
			
			// A lifted comparison on nullables is false when either side is null, so
			// LastConnection is raised only when both are given and it is the older one. For
			// example, connection 10:00 and sync 10:05 sends 10:05 for both, while a missing
			// LastConnection stays missing.
			if (LastConnection < LastSync)
			{
				LastConnection = LastSync;
			}

			
			// Uses the same insert procedure as InsertComponent but sends only the name and
			// whichever timestamps are set; an unset timestamp is left out of the call entirely
			// rather than sent as NULL.
			StoredProcedure InsertSP = new StoredProcedure("Comp_Components_INSERT");
			SPParameters Parameters = InsertSP.Parameters;
			
			Parameters.AddInputParam("PhysicalName", 255, PhysicalName);

			if (LastConnection.HasValue)
			{
				Parameters.AddInputParam("LastConnection", LastConnection);
			}

			if (LastSync.HasValue)
			{
				Parameters.AddInputParam("LastSync", LastSync);
			}



			// No transaction is begun here. Only stored-procedure failures are wrapped, and other
			// exceptions pass through unchanged.
			try
			{
				DataAgent.ExecuteNonQuery(InsertSP);
			}
			catch (DataAgent.CouldNotRunStoredProcedureException Ex)
			{
				throw new InsertComponentException(PhysicalName, LastConnection, LastSync, Ex);
			}
		}

		
		/// <summary>
		/// Rejects null before any agent is created.
		/// </summary>
		public void InsertComponent(ComponentRecord Component)
		{
			if(Component == null)
			{
				throw new ArgumentNullException("Component");
			}

			using (DataAgent DataAgent = NewDataAgent())
			{
				this.InsertComponent(Component, DataAgent);
			}
		}

		internal virtual void InsertComponent(ComponentRecord Component, DataAgent DataAgent)
		{
			if (DataAgent == null)
			{
				throw new ArgumentNullException("DataAgent");
			}

			if (Component == null)
			{
				throw new ArgumentNullException("Component");
			}
			
			// The component row and its parameters share this transaction, so a failure in either
			// step rolls back both.
			DataAgent.OpenConnection();
			DataAgent.BeginTransaction();
			
			try
			{
				StoredProcedure InsertSP = new StoredProcedure("Comp_Components_INSERT");
				SPParameters Parameters = InsertSP.Parameters;

				Parameters.AddInputParam("PhysicalName", 255, Component.PhysicalName);
				Parameters.AddInputParam("Description", 1024, Component.Description);
				Parameters.AddInputParam("ComponentType", (int)Component.ComponentType);

				// A null URL is sent as an empty string, whereas a null Description or Path is
				// passed on as it is.
				if (Component.URL == null)
				{
					Parameters.AddInputParam("URL", 1024, String.Empty);
				}
				else
				{
					Parameters.AddInputParam("URL", 1024, Component.URL);
				}

				Parameters.AddInputParam("Path", 1024, Component.Path);
				Parameters.AddInputParam("Status", (int)Component.Status);
				if (Component.LastConnection.HasValue)
				{
					Parameters.AddInputParam("LastConnection", Component.LastConnection.Value);
				}

				if (Component.LastSync.HasValue)
				{
					Parameters.AddInputParam("LastSync", Component.LastSync.Value);

				}

				// The procedure's return value is the new component ID, read after execution
				// below.
				Parameters.AddReturnParam();

				try
				{
					DataAgent.ExecuteNonQuery(InsertSP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException Ex)
				{
					throw new InsertComponentException(Component, String.Empty, Ex);
				}

				// The cast requires the return parameter to hold an int. This ID links every
				// parameter row to the component.
				int NewID = (int)InsertSP.Parameters.GetReturnParam().Value;

				try
				{
					// This overload returns at once for an empty dictionary; otherwise it begins,
					// commits or rolls back its own transaction on the same agent before control
					// comes back here.
					this.InsertComponentsParameters(NewID, Component.Parameters, DataAgent);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException Ex)
				{
					throw new InsertComponentException(Component, "Could not insert component parameters", Ex);
				}

				// ID is set only after both inserts have run, so a failed insert leaves the
				// caller's record with its earlier ID.
				Component.ID = NewID;

				DataAgent.CommitTransaction();
				
			}
			catch
			{
				// Any exception, wrapped or not, rolls back first and is then rethrown with its
				// stack trace intact.
				DataAgent.RollbackTransaction();
				throw;
			}
			finally
			{
				// Closed in finally so the connection is released on success and failure alike;
				// the caller's using block disposes the agent.
				DataAgent.CloseConnection();
			}
		}

		public void InsertComponentsParameters(string ComponentName, Dictionary<string, string> Parameters)
		{
			using (DataAgent DataAgent = this.NewDataAgent())
			{
				this.InsertComponentsParameters(ComponentName, Parameters, DataAgent);
			}
		}
		
		/// <summary>
		/// Resolves the component by physical name, then delegates to the ID overload inside a
		/// transaction of its own.
		/// </summary>
		internal void InsertComponentsParameters(string ComponentName, Dictionary<string, string> Parameters, DataAgent DataAgent)
		{
			DataAgent.OpenConnection();
			DataAgent.BeginTransaction();

			try
			{
				SelectQuery GetIDQuery = new SelectQuery("SELECT ID FROM Comp_Components WHERE PhysicalName = @PhysicalName");
					GetIDQuery.AddParameter("PhysicalName", ComponentName);

				int ComponentID = DataAgent.GetValue<int>(GetIDQuery);
				// A result of 0 is treated as no such component, so nothing is written and the
				// transaction rolls back.
				if (ComponentID == 0)
				{
					throw new InvalidOperationException(String.Format("Could not find component '{0}'", ComponentName));
				}

				this.InsertComponentsParameters(ComponentID, Parameters, DataAgent);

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

		internal void InsertComponentsParameters(int ComponentID, Dictionary<string, string> Parameters, DataAgent DataAgent)
		{
			// Returns before the connection or any transaction is touched when there is nothing to
			// insert.
			if (Parameters.Count == 0)
			{
				return;
			}

			DataAgent.OpenConnection();
			DataAgent.BeginTransaction();
			
			try
			{
				string Value;

				foreach (var ComponentParam in Parameters)
				{
					// Null values are stored as empty strings, and the length checks below use
					// that substituted value.
					Value = ComponentParam.Value ?? String.Empty;
					
					// A key longer than 255 chars aborts the whole loop, and the rows already
					// inserted in it are rolled back.
					if (ComponentParam.Key.Length > 255)
					{
						throw new InvalidOperationException(String.Format("Parameter name too long '{0}'. Can be only 255 chars.", ComponentParam.Key));
					}

					// Key length plus value length plus 3 must stay within 4000. For example, a
					// 10-char key leaves room for a 3987-char value, which is the figure the
					// message reports.
					if (ComponentParam.Key.Length + Value.Length + 3 > 4000)
					{
						throw new InvalidOperationException(String.Format("Parameter value too long. Can be only {0} chars.", 4000 - ComponentParam.Key.Length - 3));
					}

					// One procedure call per entry, in the dictionary's enumeration order.
					StoredProcedure InsertSP = new StoredProcedure("Comp_ComponentParam_INSERT");
					
					InsertSP.Parameters.AddInputParam("ComponentID", ComponentID);
					InsertSP.Parameters.AddInputParam("ParamName", ComponentParam.Key);
					InsertSP.Parameters.AddInputParam("ParamValue", Value);

					DataAgent.ExecuteNonQuery(InsertSP);
				}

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
		
		public void DeleteComponent(string PhysicalName)
		{
			// An empty name is rejected too, though the exception type is ArgumentNullException.
			if(String.IsNullOrEmpty(PhysicalName))
			{
				throw new ArgumentNullException("PhysicalName");
			}

			using (DataAgent DataAgent = NewDataAgent())
			{
				this.DeleteComponent(PhysicalName, DataAgent);
			}
		}


		internal virtual void DeleteComponent(string PhysicalName, DataAgent DataAgent)
		{
			if (String.IsNullOrEmpty(PhysicalName))
			{
				throw new ArgumentNullException("PhysicalName");
			}
			
			// A single statement, so no transaction is opened; the connection is still closed in
			// finally.
			DataAgent.OpenConnection();

			try
			{
				StoredProcedure DeleteSP = new StoredProcedure("Comp_Components_DELETE");
				SPParameters Parameters = DeleteSP.Parameters;
				Parameters.AddInputParam("PhysicalName", 255, PhysicalName);

				try
				{
					DataAgent.ExecuteNonQuery(DeleteSP);
				}
				catch (DataAgent.CouldNotRunStoredProcedureException Ex)
				{
					throw new DeleteComponentException(PhysicalName, Ex);
				}
			}
			finally
			{
				DataAgent.CloseConnection();
			}
		}


		/// <summary>
		/// Public entry point that rejects a null request and then uses its own agent.
		/// </summary>
		public ICollection<ComponentRecord> GetComponents(ComponentRequest Request)
		{
			if(Request == null)
			{
				throw new ArgumentNullException("Request");
			}

			using (DataAgent DataAgent = NewDataAgent())
			{
				return this.GetComponents(Request, DataAgent);
			}
		}


		internal virtual ICollection<ComponentRecord> GetComponents(ComponentRequest Request, DataAgent DataAgent)
		{
			if (Request == null)
			{
				throw new ArgumentNullException("Request");
			}
			
			if (DataAgent == null)
			{
				throw new ArgumentNullException("DataAgent");
			}

			DataAgent.OpenConnection();
			
			try
			{
				Dictionary<int, ComponentRecord> ComponentsDic = new Dictionary<int, ComponentRecord>();
				List<int> ComponentIDs = new List<int>();
				
				StoredProcedure ComponentsSP = new StoredProcedure("Comp_Components_GET");
				SPParameters Parameters = ComponentsSP.Parameters;

				if (!String.IsNullOrEmpty(Request.PhysicalName))
					Parameters.AddInputParam("PhysicalName", Request.PhysicalName);

				if (Request.ComponentType.HasValue)
					Parameters.AddInputParam("ComponentType", Request.ComponentType.Value);

				// IgnoreDeleted is always sent, including false. The name and type filters are
				// sent only when set, so a request with neither applies no name or type filter.
				Parameters.AddInputParam("IgnoreDeleted", Request.IgnoreDeleted);

				using (DbDataReader DataReader = DataAgent.ExecuteReader(ComponentsSP))
				{
					// An empty result returns here and skips the parameter query; finally still
					// closes the connection.
					if (!DataReader.HasRows)
					{
						return new List<ComponentRecord>(0);
					}

					// Ordinals are looked up once so that the row loop reads by index.
					int iID = DataReader.GetOrdinal("ID");
					int iPhysicalName = DataReader.GetOrdinal("PhysicalName");
					int iURL = DataReader.GetOrdinal("URL");
					int iPath = DataReader.GetOrdinal("Path");
					int iStatus = DataReader.GetOrdinal("Status");
					int iDescription = DataReader.GetOrdinal("Description");
					int iComponentType = DataReader.GetOrdinal("ComponentType");
					int iLastConnection = DataReader.GetOrdinal("LastConnection");
					int iLastSync = DataReader.GetOrdinal("LastSync");
					ComponentRecord ComponentRecord;

					while (DataReader.Read())
					{
						ComponentRecord = new ComponentRecord();
						ComponentRecord.URL = DataAgent.GetDataReaderValue<string>(DataReader, iURL);
						ComponentRecord.Path = DataAgent.GetDataReaderValue<string>(DataReader, iPath);
						ComponentRecord.ID = DataAgent.GetDataReaderValue<int>(DataReader, iID);
						ComponentRecord.PhysicalName = DataAgent.GetDataReaderValue<string>(DataReader, iPhysicalName);
						ComponentRecord.Description = DataAgent.GetDataReaderValue<string>(DataReader, iDescription);
						ComponentRecord.ComponentType = (SolsaVelType)DataAgent.GetDataReaderValue<int>(DataReader, iComponentType);
						
						// NULL timestamps become null instead of being read through
						// GetDataReaderValue<DateTime>.
						if (DataReader.IsDBNull(iLastConnection))
						{
							ComponentRecord.LastConnection = null;
						}
						else
						{
							ComponentRecord.LastConnection = DataAgent.GetDataReaderValue<DateTime>(DataReader, iLastConnection);
						}

						if (DataReader.IsDBNull(iLastSync))
						{
							ComponentRecord.LastSync = null;
						}
						else
						{
							ComponentRecord.LastSync = DataAgent.GetDataReaderValue<DateTime>(DataReader, iLastSync);
						}

						ComponentRecord.Status = (ComponentRecord.ComponentStatus)DataAgent.GetDataReaderValue<int>(DataReader, iStatus);

						// Dictionary.Add throws ArgumentException on a repeated ID. The list keeps
						// the IDs in read order for batching.
						ComponentsDic.Add(ComponentRecord.ID, ComponentRecord);
						ComponentIDs.Add(ComponentRecord.ID);

					}//while (DataReader.Read())

				}//using (DbDataReader DataReader = DataAgent.ExecuteReader(ComponentsSP))

				// IDs are sent in comma-separated batches, each limited to 4000 chars.
				int BatchStart = 0;
				// Each pass builds one batch, and every ID after the first also counts one char
				// for its separator comma. For example, IDs 7, 12 and 305 cost 1, 3 and 4 chars, a
				// total of 8 for '7,12,305'. An ID that would push the total past 4000 starts the
				// next pass instead.
				while (BatchStart < ComponentIDs.Count)
				{
				List<int> BatchIDs = new List<int>();
				int BatchLength = 0;
				while (BatchStart < ComponentIDs.Count)
				{
					int IDLength = ComponentIDs[BatchStart].ToString().Length + (BatchIDs.Count > 0 ? 1 : 0);
					// The first ID of a batch is always taken, so every pass advances BatchStart
					// and the outer loop ends.
					if (BatchIDs.Count > 0 && BatchLength + IDLength > 4000)
					{
						break;
					}
					BatchIDs.Add(ComponentIDs[BatchStart]);
					BatchLength += IDLength;
					BatchStart++;
				}

				StoredProcedure ComponentParamsSP = new StoredProcedure("dbo.Comp_ComponentParams_GET");
				ComponentParamsSP.Parameters.AddInputParam("ComponentIDs", 4000, StringUtils.CollectionToString(BatchIDs, ","));
				
				using (DbDataReader DataReader = DataAgent.ExecuteReader(ComponentParamsSP))
				{
					if (DataReader.HasRows)
					{
						int iComponentID = DataReader.GetOrdinal("ComponentID");
						int iParamName = DataReader.GetOrdinal("ParamName");
						int iParamValue = DataReader.GetOrdinal("ParamValue");
						int ComponentID;
						string ParamName, ParamValue;

						while (DataReader.Read())
						{
							ComponentID = FENROBEX.DBFramework.DataAgent.GetDataReaderValue<int>(DataReader, iComponentID);
							ParamName = DataAgent.GetDataReaderValue<string>(DataReader, iParamName);
							ParamValue = DataAgent.GetDataReaderValue<string>(DataReader, iParamValue);

							// Rows with a null or empty parameter name are skipped.
							if (!String.IsNullOrEmpty(ParamName))
							{
								// The indexer throws KeyNotFoundException for an ID not read
								// above, and Parameters.Add throws on a name repeated for one
								// component.
								ComponentsDic[ComponentID].Parameters.Add(ParamName, ParamValue);
							}
						}//while (DataReader.Read())
					}//if (DataReader.HasRows)
				}//using (DbDataReader DataReader = DataAgent.ExecuteReader(ComponentParamsSP))
				}//while (BatchStart < ComponentIDs.Count)

				// Returns the dictionary's value collection; its order is the dictionary's
				// enumeration order, which the type does not promise will match the read order.
				return ComponentsDic.Values;
			}
			catch (DataAgent.CouldNotRunStoredProcedureException Ex)
			{
				// Only stored-procedure failures from either query are wrapped, and the request is
				// passed so that the message names its filters.
				throw new GetComponentException(Request, Ex);
			}
			finally
			{
				DataAgent.CloseConnection();
			}
		}
		
		#endregion
	}
	//------------------------------------------------------------------------------------------------------------------------
}
